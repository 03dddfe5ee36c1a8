/*
 * Offers to turn on notifications once: OnShow records in player prefs that the offer was made.
 * HaveNotificationsBeenIntroduced reads that flag, and also returns true once all tutorial groups
 * are done.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;

public class NotificationsPanel : Panel
{
    // Prevents presentation of the panel if already seen.
    private const string SHOWN_PREFS_KEY = "Notifications_Introduced";

    public static bool HaveNotificationsBeenIntroduced
    {
        get
        {
            if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
            {
                return true;
            }

            return MKPlayerPrefs.GetBool(SHOWN_PREFS_KEY, false);
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        MKPlayerPrefs.SetBool(SHOWN_PREFS_KEY, true);
        MKAnalytics.ReportKittyEvent("enable_notifications_offer");
    }

    protected override void OnHide()
    {
        base.OnHide();

        // Fires on every hide, whichever button closed the panel.
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.NotificationsPanelShown);
    }

    public void OnLaterPressed()
    {
        MKAnalytics.ReportKittyEvent("enable_notifications_declined");

        Hide();
    }

    public void OnOkPressed()
    {
        MKAnalytics.ReportKittyEvent("enable_notifications_accepted");

        Notifications.Instance.ActivateNotifications();

        Hide();
    }

    /// <summary>
    /// Back is ignored, so the player must answer Later or OK.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
