/*
 * Shows one timed hat or treat bonus for a cat. Configure looks up the hat or treat named in the
 * attributes, sets its sprite and its full duration in hours, and then Update recomputes the time
 * left every frame from the stored start time. The timer text is rewritten only when the clamped
 * remaining time changes. A None type or null attributes put the cell into an empty state that
 * shows zero and skips all timer work.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryCatCollectionBonusCell : MonoBehaviour
{
    public enum BonusType { None, Hat, Treat }

    [SerializeField] private Image bonusImage;
    [SerializeField] private TextMeshProUGUI bonusTimerText;

    private CustomKittyAttributes attributes;
    private BonusType type;

    private ShopHatItem hat;
    private TimeSpan hatDuration;
    private TreatItem treat;
    private TimeSpan treatDuration;

    /// <summary>
    /// Zero span, used both as the timer text of an empty cell and as the floor for remaining time.
    /// </summary>
    private TimeSpan zeroTimeRemaining = new TimeSpan();
    private TimeSpan currentTimeRemaining = new TimeSpan();

    public void Configure(CustomKittyAttributes attributes, BonusType type = BonusType.None)
    {
        this.type = type;

        this.attributes = attributes;

        if (type == BonusType.None || attributes == null)
        {
            this.type = BonusType.None;
            ConfigureEmpty();
            return;
        }

        switch (this.type)
        {
            case BonusType.Hat:
                hat = HatManager.Instance.GetHatWithId(attributes.hatId);
                // Duration is read as whole hours, so a hat with Duration 3 gives a three-hour
                // span before the elapsed time is subtracted.
                hatDuration = new TimeSpan(hat.Duration, 0, 0);
                bonusImage.sprite = hat.Sprite;
                break;

            case BonusType.Treat:
                treat = TreatsManager.Instance.GetTreatWithName(attributes.treatId);
                treatDuration = new TimeSpan(treat.Duration, 0, 0);
                bonusImage.sprite = treat.Sprite;
                break;
        }

        // this will then need to be updated by an update style
        currentTimeRemaining = TimeSpan.MinValue;
        // currentTimeRemaining was just set to MinValue, which no clamped remaining time can
        // equal, so this first call always writes the timer text.
        UpdateTimer();
    }

    private void ConfigureEmpty()
    {
        bonusTimerText.text = Utils.Date.TimeFormat(zeroTimeRemaining);
        bonusImage.sprite = null;

        hatDuration = zeroTimeRemaining;
        treatDuration = zeroTimeRemaining;
        hat = null;
        treat = null;
        attributes = null;
    }

    private void UpdateTimer()
    {
        if (type == BonusType.None)
        {
            return;
        }

        TimeSpan remainingDurationForEffect = zeroTimeRemaining;
        switch (type)
        {
            case BonusType.Hat:
                remainingDurationForEffect = GetRemainingTimeSpan(attributes.hatStart, hatDuration);
                break;

            case BonusType.Treat:
                remainingDurationForEffect = GetRemainingTimeSpan(attributes.treatStart, treatDuration);
                break;
        }

        // A bonus that has run out gives a negative span, and clamping holds the text at zero. For
        // example, a 2-hour hat started 3 hours ago gives minus 1 hour, which is shown as zero.
        if (remainingDurationForEffect <= zeroTimeRemaining)
        {
            remainingDurationForEffect = zeroTimeRemaining;
        }

        // This runs every frame, but comparing with the last value shown limits text writes to the
        // frames where the value changes.
        if (currentTimeRemaining != remainingDurationForEffect)
        {
            currentTimeRemaining = remainingDurationForEffect;
            bonusTimerText.text = Utils.Date.TimeFormat(remainingDurationForEffect);
        }
    }

    /// <summary>
    /// Remove the current time since the effect was added from the full duration
    /// </summary>
    private TimeSpan GetRemainingTimeSpan(DateTime startTime, TimeSpan duration)
    {
        // Example: a 2-hour treat started 30 minutes ago returns 1 hour 30 minutes. The result
        // goes negative once the elapsed time exceeds the duration.
        return duration - (DateTime.Now - startTime);
    }

    // update the timer every frame
    private void Update()
    {
        UpdateTimer();
    }
}
