/*
 * Fills one save-data summary card from a user data collection and runs a stored action when the
 * card's button is pressed. Display stores that action, then writes the title, level, coin, gem
 * and cat counts, and the last-save time. Level defaults to 1 and the counts to 0 when a key is
 * missing.
 */
using TorvaRa.Networking.UserData;
using System;
using TMPro;
using UnityEngine;

public class DataSummaryDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI typeText;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI coinsText;
    [SerializeField]
    private TextMeshProUGUI gemsText;
    [SerializeField]
    private TextMeshProUGUI catsText;
    [SerializeField]
    private TextMeshProUGUI lastSaveText;

    private Action onSelected;

    public void Display(bool isLocal, MKUserDataCollection data, Action onSelected)
    {
        // Replaces any earlier action, so a reused card only ever triggers the choice from its
        // latest Display call.
        this.onSelected = onSelected;

        typeText.text = Translation.Get($"MKNet/UserData/Title/{(isLocal ? "Local" : "Remote")}");
        levelText.text = $"{Translation.Get("Panels/Common/Term/Level")} {data.GetInt("PlayerManager_Level", 1)}";
        coinsText.text = data.GetInt("PlayerCurrency_Coins", 0).ToString();
        gemsText.text = data.GetInt("PlayerCurrency_Gems", 0).ToString();
        catsText.text = data.GetInt("PlayerKitties_CollectionCount", 0).ToString();
        // A missing or unparsable save time falls back to the current time, so the card always
        // shows some date.
        DateTime saveTime = GetLastSaveAsDateTime(data.GetString("MKUserData_LastSavedDateTime", string.Empty), DateTime.Now);
        lastSaveText.text = saveTime.ToString("MMM d, HH:mm:ss");
    }

    private DateTime GetLastSaveAsDateTime(string dateString, DateTime defaultValue)
    {
        if (string.IsNullOrEmpty(dateString) || !DateTime.TryParse(dateString, out DateTime dateTimeValue))
        {
            return defaultValue;
        }

        // Parsed values are converted to local time before being formatted as, for example, month,
        // day, hours, minutes and seconds.
        return dateTimeValue.ToLocalTime();
    }

    public void ButtonEvent_Selected()
    {
        // Does nothing if Display has not yet been called.
        onSelected?.Invoke();
    }
}
