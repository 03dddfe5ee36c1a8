/*
 * Settings screen in which each toggle flips a stored setting (sound effects, music, GDPR consent,
 * notifications) and then calls the matching Update method. That method redraws the on/off images
 * from the stored value. OnShow refreshes all of these, fills the profile picture, first name, app
 * version and user ID, and shows the debug button only in debug or editor builds or when the
 * MKNet_Debug flag is stored. The remaining buttons hand off to the privacy URL, preference reset,
 * purchase restore, support and debug screens.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;
using TMPro;
using System;
using TorvaRa.Networking.UserIdentification;
using TorvaRa.Networking.UserData;

public class SettingsPanel : Panel {

    [Header("Actions")]

    [SerializeField]
    private Image soundOff;

    [SerializeField]
    private Image musicOff;

    [SerializeField]
    private Image notificationsOff;

    [SerializeField]
    private Image notificationsOn;

    [SerializeField]
    private Image gdprOff;

    [SerializeField]
    private Image gdprOn;

    [SerializeField]
    private Image soundIcon;

    [SerializeField]
    private Image musicIcon;

    [SerializeField]
    private Image facebookProfilePic;

    [SerializeField]
    private GameObject debugButton;

    [SerializeField]
    private GameObject restorePurchasesButton;

    [SerializeField]
    private TextMeshProUGUI facebookFullName;

    [SerializeField]
    private KittyButton notificationsButton;

    [Header("Privacy Policy")]
    [SerializeField]
    private string privacyPolicyUrl;

    [Header("Version")]
    [SerializeField]
    private TextMeshProUGUI version;

    [SerializeField]
    private TextMeshProUGUI mknetId;

    /// <summary>
    /// Counts taps on the ID trigger since the panel was last shown.
    /// </summary>
    private int forceGenerateIDTapCount;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnShow()
    {
        base.OnShow();

        forceGenerateIDTapCount = 0;

        if (Application.platform == RuntimePlatform.Android)
        {
            // Restore purchases is hidden on Android; on other platforms it keeps whatever active
            // state the scene gives it.
            restorePurchasesButton.gameObject.SetActive(false);
        }

        debugButton.SetActive((Debug.isDebugBuild || Application.isEditor || MKUserData.GetBool("MKNet_Debug")));

        UpdateSound();
        UpdateMusic();
        UpdateGDPR();
        UpdateNotifications();
        // Profile fields are overwritten only when logged in and the value exists; otherwise the
        // previous sprite and text remain.
        if (FacebookManager.Instance.IsLoggedIn)
        {
            if (FacebookManager.Instance.ProfilePicture != null)
            {
                facebookProfilePic.sprite = FacebookManager.Instance.ProfilePicture;
            }

            if (!string.IsNullOrEmpty(FacebookManager.Instance.FirstName))
            {
                facebookFullName.text = FacebookManager.Instance.FirstName;
            }
        }

        version.text = string.Format("v{0}", Application.version);

        if (notificationsButton != null)
        {
            // The notifications toggle becomes usable only after NotificationsPanel has introduced
            // notifications, and the null check allows the field to be left unassigned.
            notificationsButton.Interactable = NotificationsPanel.HaveNotificationsBeenIntroduced;
        }

        // The ID line is shown only while a current user exists.
        if (MKUserID.CurrentUser != null)
        {
            mknetId.gameObject.SetActive(true);

            mknetId.text = "ID: " + MKUserID.CurrentUser.userId;
        }
        else
        {
            mknetId.gameObject.SetActive(false);
        }

    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    public void OnSoundToggle() {
        MKAudioManager.SoundEffectsEnabled = !MKAudioManager.SoundEffectsEnabled;

        UpdateSound();
    }

    public void OnGDPRToggle()
    {
        // Saves the inverse of the stored consent, then reads it again for display.
        GDPR.Instance.SaveGDPR(!GDPR.Instance.LoadGDPR());
        UpdateGDPR();
    }

    /// <summary>
    /// When effects are off, shows the off overlay and drops the icon to half alpha; when on, full
    /// alpha. Only the alpha channel changes.
    /// </summary>
    private void UpdateSound() {
        soundOff.gameObject.SetActive(!MKAudioManager.SoundEffectsEnabled);
        Color tempColor = soundIcon.color;
        tempColor.a = MKAudioManager.SoundEffectsEnabled ? 1.0f : .5f;
        soundIcon.color = tempColor;
    }

    private void UpdateGDPR()
    {
        gdprOff.gameObject.SetActive(!GDPR.Instance.LoadGDPR());
        gdprOn.gameObject.SetActive(GDPR.Instance.LoadGDPR());
    }

    public void OnMusicToggle() {
        MKAudioManager.MusicEnabled = !MKAudioManager.MusicEnabled;

        UpdateMusic();
    }

    /// <summary>
    /// Same display rule as UpdateSound, applied to music.
    /// </summary>
    private void UpdateMusic() {
        musicOff.gameObject.SetActive(!MKAudioManager.MusicEnabled);
        Color tempColor = musicIcon.color;
        tempColor.a = MKAudioManager.MusicEnabled ? 1.0f : .5f;
        musicIcon.color = tempColor;
    }

    public void OnPrivacyPolicy() {
        Application.OpenURL(privacyPolicyUrl);
    }

    /// <summary>
    /// Clears stored preferences only, without refreshing anything on screen.
    /// </summary>
    public void OnResetData() {
        MKPlayerPrefs.ClearPrefs();
    }

    public void OnRestorePurchases() {
        MKIAPManager.RestorePurchases();
    }

    public void OnDebugPressed() {
        DebugMenu.Instance.Show();
        Hide();
    }

    public void OnSupportPressed() {
        PanelManager.Instance.GetPanel<SupportPanel>().Show();
    }

    /// <summary>
    /// Flips notifications from the current Active state, then redraws from the resulting state.
    /// </summary>
    public void NotificationButtonPressed()
    {
        if (Notifications.Instance.Active)
        {
            Notifications.Instance.DeactivateNotifications();
        }
        else
        {
            Notifications.Instance.ActivateNotifications();
        }
        UpdateNotifications();
    }

    private void UpdateNotifications()
    {
        notificationsOff.gameObject.SetActive(!Notifications.Instance.Active);
        notificationsOn.gameObject.SetActive(Notifications.Instance.Active);
    }

    /// <summary>
    /// The tenth tap since the panel was shown starts user ID initialisation on demand. Because the
    /// check is for exactly 10, taps eleven and later do nothing until OnShow resets the count.
    /// </summary>
    public void ForceGenerateUserIdPressed()
    {
        ++forceGenerateIDTapCount;

        if (forceGenerateIDTapCount == 10)
        {
            MKNetInitializeState.InitOnDemand();
        }
    }
}
