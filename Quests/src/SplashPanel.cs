/*
 * Shows the intro splash for the current special event: its theme supplies a logo prefab, placed
 * under the logo container, and an intro sprite for the splash image. OnShow configures from the
 * manager's current event before the base show runs, and OnHide unloads the sprite and destroys
 * the logo to free memory. Back presses are ignored, so the panel closes only through OnClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashPanel : Panel
{
    #region Variables

    public delegate void FtuCompletionDelegate();

    [Header("Segment reference")]
    [SerializeField] private LuckySpinSegment segmentPrefab;

    [Header("Segment positions")]
    [SerializeField] private Transform[] segmentPositions;

    [SerializeField] private KittyButton closeButton = null;

    private Animator animator;

    private FtuCompletionDelegate ftuCompletionDelegate;
    #endregion

    #region Properties
    #endregion

    #region Events
    #endregion

    #region Methods

    [SerializeField] private Transform logoContainer = null;
    private GameObject logoPrefab;

    /// <summary>
    /// Initialise the splash
    /// </summary>
    public void Configure(SpecialEvent specialEvent)
    {
        // Without an event the panel keeps whatever it showed before and only logs an error.
        if (specialEvent == null)
        {
            Debug.LogError("no event");
            return;
        }

        var eventTheme = SpecialEventManager.GetTheme(specialEvent);
        if (eventTheme != null)
        {
            // Prepare the logo
            if (this.logoContainer != null)
            {
                // Any logo from an earlier Configure is destroyed first so that repeated calls
                // never stack logos in the container.
                CleanUpLogoPrefab();
                if (eventTheme.Splash.LogoPrefab != null)
                {
                    this.logoPrefab = GameObject.Instantiate(eventTheme.Splash.LogoPrefab, this.logoContainer);
                }
            }

            // Apply the splash
            if (this.splashImage != null)
            {
                // The previous splash sprite is unloaded before the new one is assigned, so only
                // one intro image stays in memory.
                UnloadedSplash();
                this.splashImage.sprite = eventTheme.Splash.Intro;
            }
        }
    }

    [SerializeField] private Image splashImage;

    /// <summary>
    /// Clears the image before unloading so it never holds an unloaded asset.
    /// </summary>
    private void UnloadedSplash()
    {
        if (this.splashImage.sprite != null)
        {
            Sprite unload = this.splashImage.sprite;
            this.splashImage.sprite = null;
            Resources.UnloadAsset(unload);
        }
    }

    private void CleanUpLogoPrefab()
    {
        if (this.logoPrefab != null)
        {
            Destroy(this.logoPrefab);
        }
    }


    protected override void OnShow()
    {
        this.Configure(SpecialEventManager.Instance.GetCurrentEvent());
        base.OnShow();
    }

    protected override void OnHide()
    {
        // Destory the logo and unload the image to free up memory
        UnloadedSplash();
        CleanUpLogoPrefab();
        base.OnHide();
    }
    #endregion

    #region Methods - PanelBase

    /// <summary>
    /// Left empty on purpose of the override: the back button does not close the splash.
    /// </summary>
    public override void OnBackPressed()
    {

    }

    #endregion Methods - PanelBase

    #region Implementation

    #endregion

    #region Event Trigger Methods

    public void OnClose()
    {
        Hide();
    }

    /// <summary>
    /// Shifting right by one halves each dimension, so a 1920 by 1080 screen gives (960, 540); odd
    /// sizes round down.
    /// </summary>
    private Vector3 GetCentreScreenSpace()
    {
        return new Vector3(Screen.width >> 1, Screen.height >> 1);
    }
    #endregion
}
