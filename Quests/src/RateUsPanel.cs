/*
 * Offers a rate-the-app prompt once the player reaches minLevel; accepting opens the store page
 * and saves a preference flag, after which ShowIfPossible no longer shows it.
 */
using TorvaRa;
using UnityEngine;

public class RateUsPanel : Panel
{
    const string RATE_PREF = "RateApp_Complete";

    [SerializeField]
    int minLevel = 7;

    public bool ShowIfPossible()
    {
        if (PlayerLevel.Instance.Level.Value >= minLevel)
        {
            bool done = MKPlayerPrefs.GetBool(RATE_PREF, false);

            if (!done)
            {
                Show();
                return true;
            }
        }
        
        return false;
    }

    public void OnLaterPressed()
    {
        Hide();
    }

    public void OnSurePressed()
    {
        string url = "market://details?id=com.torvara.kk";

        Application.OpenURL(url);
        MKPlayerPrefs.SetBool(RATE_PREF, true);
        Hide();
    }

    /// <summary>
    /// Empty, so the back button never closes this prompt.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
