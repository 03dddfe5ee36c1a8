/*
 * Drives the side drawer UI for cat visits. Every 0.3 seconds Update refreshes the visit
 * countdown, the hurry cost and which buttons are interactable from several game singletons, and
 * LateUpdate then dims the watch icon and text to match. Hurry and watch handlers force a visit
 * through ProcessAction. A separate drawer ad pays coins or gems picked in SetWatchAdRewards.
 * SetSlideState and OnSlide move between Appear, Close and Open and fire Animator triggers, while
 * ToggleLights blinks the lights every frame while the current lucky spin is free.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SlidingDrawer : MonoBehaviour
{
    /// <summary>
    /// Callback that OnLuckySpin runs at most once and then clears, so a tutorial step can learn
    /// that the lucky spin was opened.
    /// </summary>
    public delegate void FtuCompletionDelegate();

    [SerializeField]
    private SlideState slideState;

    [Header("Components"), SerializeField]
    private KittyButton slideButton;

    [SerializeField]
    private KittyButton hurryButton;

    [SerializeField]
    private KittyButton watchButton;

    [SerializeField]
    private Image watchIcon;

    [SerializeField]
    private TextMeshProUGUI watchText;

    [SerializeField]
    private KittyButton luckySpinButton;

    [SerializeField]
    private Image kittyVisitImage;

    [SerializeField]
    private TextMeshProUGUI kittyTime;
    
    [SerializeField]
    private TextMeshProUGUI hurryCost;

    [SerializeField]
    private RectTransform frameTransform;

    [SerializeField]
    private Transform lights;

    [SerializeField]
    private WatchVideoCamera watchAdButton;

    [SerializeField]
    private Image speechBubble;

    [SerializeField]
    private TextMeshProUGUI speechText;

    [SerializeField]
    private Image speechIcon;

    [SerializeField]
    private TextMeshProUGUI speechAmount;
    
    /// <summary>
    /// Blink intervals in seconds. lightDisplayTime starts at 0.5 and swaps after each flip, so
    /// flips come after 0.5 s, then 1 s, then 0.5 s again.
    /// </summary>
    private const float lightOnTime = 1f;
    private const float lightOffTime = 0.5f;
    private float lightDisplayTime = lightOffTime;
    private float lightTime;

    private Animator animator;

    public KittyButton SlideButton
    {
        get { return slideButton; }
    }

    public KittyButton HurryButton
    {
        get { return hurryButton; }
    }

    public KittyButton WatchButton
    {
        get { return watchButton; }
    }

    public Image WatchIcon
    {
        get { return watchIcon; }
    }

    public TextMeshProUGUI WatchText
    {
        get { return watchText; }
    }
    
    public KittyButton LuckySpinButton
    {
        get { return luckySpinButton; }
    }
    
    public Image KittyVisitImage
    {
        get { return kittyVisitImage; }
    }
    
    /// <summary>
    /// random keeps the 0 to 99 roll from SetWatchAdRewards and isGems its result. OnFreeCurrency
    /// reads isGems later, so the payout matches the bubble text.
    /// </summary>
    private float random;
    private bool isGems;

    public bool IsSlideOpen
    {
        get { return slideState == SlideState.Open; }
    }

    public FtuCompletionDelegate ftuCompletionDelegate;

    /// <summary>
    /// Both start at the 0.3 s threshold, so the first Update and LateUpdate refresh at once.
    /// </summary>
    private float uiUpdateDelay = 0.3f;
    private float uiLateUpdateDelay = 0.3f;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        slideState = SlideState.Appear;
    }

    /// <summary>
    /// Each enable resets the state and rolls a fresh reward. It also binds the ad button callback,
    /// which pays out, stamps the time that the cooldown check in Update measures from, and rolls
    /// the next reward.
    /// </summary>
    void OnEnable()
    {
        slideState = SlideState.Appear;
        SetWatchAdRewards();
        watchAdButton.SetPlayDelegate(() =>
        {
            OnFreeCurrency();
            DataController.Instance.lastWatchSlidingDrawerAdDate.Value = DateTime.Now;
            SetWatchAdRewards();
        });
    }

    private HUDPanel HudPanel
    {
        get { return PanelManager.Instance.GetPanel<HUDPanel>(); }
    }

    public void SetFtuCompletionDelegate(FtuCompletionDelegate ftuCompletionDelegate = null)
    {
        this.ftuCompletionDelegate = ftuCompletionDelegate;
    }

    /// <summary>
    /// Offered only in VisitingState once all tutorial groups are done. The spin count must also be
    /// below 12 and the room with TerracedGardenFY02Identifier must be renovated.
    /// </summary>
    private bool LuckySpinAvailability()
    {
        if (!HouseController.Instance.StateMachine.IsState(typeof(VisitingState)))
        {
            return false;
        }

        var renovationRoom = HouseController.Instance.GetRoom(HouseController.Instance.TerracedGardenFY02Identifier);

        return StoryMomentManager.Instance.AllTutorialGroupsCompleted()
               && (int) LuckySpinManager.Instance.SpinCount < 12
               && HouseController.Instance.RoomsRenovated.Contains(renovationRoom);
    }

    void Update()
    {
        // Lights run every frame, outside the 0.3 s throttle below.
        ToggleLights();
        
        uiUpdateDelay += Time.deltaTime;

        if (uiUpdateDelay < 0.3f)
        {
            return;
        }

        // A cat visit lock or a negative time to the next spawn shows the paused label instead of
        // a countdown.
        if (LockdownManager.Instance.LockCatVisits || KittySpawner.Instance.SpawnTimeSpan() < new TimeSpan(0, 0, 0))
        {
            kittyTime.text = Translation.Get("Panels/Common/Term/Paused");
        }
        else
        {
            kittyTime.text = Utils.Date.TimeFormat(KittySpawner.Instance.SpawnTimeSpan());
        }
        
        hurryCost.text = KittySpawner.Instance.CurrentSkipCost.ToString();
        
        luckySpinButton.Interactable = LuckySpinAvailability();

        bool showFreePlayTutorial = StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU()
                                    || HudPanel.OverrideTutorialLockOnSkipButtons;

        bool isDrawerOpen = gameObject.activeSelf;
        bool hudActionButtonsVisible = !HudPanel.HidingButtons;
        bool isKittySpawnerPaused = !KittySpawner.Instance.IsPaused;
        bool doesKittySpawnerHaveSkipCost = KittySpawner.Instance.CurrentSkipCost > 0;
        bool fwHousePassiveRewardsCollected = !HouseController.Instance.IsCollectingPassiveRewards;
        
        var timespan = KittySpawner.Instance.SpawnTimeSpan();
        
        hurryButton.gameObject.SetActive(true);
        watchButton.gameObject.SetActive(true);
        
        // Every listed condition must hold, including a skip cost above zero. The button stays
        // active and only Interactable changes.
        hurryButton.Interactable = showFreePlayTutorial             // No tutorial blocking
                                   && isDrawerOpen                  // Kitty slide is open
                                   && hudActionButtonsVisible       // Not being blocked by something else
                                   && isKittySpawnerPaused          // So the spawner timer doesn't jump
                                   && doesKittySpawnerHaveSkipCost  // Visiting non free cats
                                   && fwHousePassiveRewardsCollected
                                   && !RoomSelectionManager.Instance.IsSelectingRoom
                                   && !StoryMomentMysteryIsland.handIsTapping;
        
        hurryCost.text = KittySpawner.Instance.CurrentSkipCost.ToString();
        
        // Nearly the same gates as hurry, without the skip cost but with under an hour left to the
        // next spawn. Only then are ads being enabled and available and cat visits unlocked
        // checked.
        if (showFreePlayTutorial                // No tutorial blocking
            && isDrawerOpen                     // Kitty slide is open
            && hudActionButtonsVisible          // Not being blocked by something else
            && timespan.TotalHours < 1          // Not a new cat
            && isKittySpawnerPaused             // So the spawner timer doesn't jump
            && fwHousePassiveRewardsCollected
            && !RoomSelectionManager.Instance.IsSelectingRoom
            && !StoryMomentMysteryIsland.handIsTapping)
        {
            watchButton.Interactable = TorvaRa.MKAdManager.AdsEnabled
                                       && TorvaRa.MKAdManager.AdAvailable()
                                       && !LockdownManager.Instance.LockCatVisits;
        }
        else
        {
            watchButton.Interactable = false;
        }

        // True only when tutorials are done and the drawer ad cooldown, counted from
        // lastWatchSlidingDrawerAdDate, has expired.
        var allTutorialsCompleted = StoryMomentManager.Instance.AllTutorialGroupsCompleted() &&
                                    Utils.Date.HasCooldownExpired(DataController.Instance.lastWatchSlidingDrawerAdDate,
                                        PlayerDataManager.Instance.Ads.SlidingDrawerAdWatchCooldown);

        watchAdButton.CanShowAds = allTutorialsCompleted;

        // While this holds, the date is set to DateTime.MinValue on each refresh. The next payout
        // in the OnEnable callback stamps it with the current time again.
        if (allTutorialsCompleted)
        {
            DataController.Instance.lastWatchSlidingDrawerAdDate.Value = DateTime.MinValue;
        }

        // Overrides the bubble state from SetSlideState: the bubble shows only while Open and ads
        // can be shown, and the ad button pulses on the same condition.
        speechBubble.gameObject.SetActive(slideState == SlideState.Open && watchAdButton.CanShowAds);

        watchAdButton.Pulsing = watchAdButton.CanShowAds;
        
        uiUpdateDelay = 0f;
    }

    /// <summary>
    /// Runs after Update, so on frames where both throttles fire it sees the Interactable value
    /// just set. Alpha becomes 1 or 0.4 and RGB is kept.
    /// </summary>
    void LateUpdate() {
        uiLateUpdateDelay += Time.deltaTime;

        if (uiLateUpdateDelay < 0.3f) {
            return;
        }

        uiLateUpdateDelay = 0f;

        var color = watchIcon.color;
        color.a = watchButton.Interactable ? 1f : 0.4f;
        watchIcon.color = color;

        color = watchText.color;
        color.a = watchButton.Interactable ? 1f : 0.4f;
        watchText.color = color;
    }

    /// <summary>
    /// Uses unscaled time so blinking goes on while Time.timeScale is 0. When the current spin
    /// costs no gems, each due tick flips every image under lights, inactive ones included, and
    /// swaps the interval. Otherwise all images are switched off and lightTime is not reset, so
    /// that branch repeats every frame.
    /// </summary>
    private void ToggleLights()
    {
        lightTime += Time.unscaledDeltaTime;

        if (lightTime >= lightDisplayTime)
        {
            if (StoryMomentManager.Instance.AllTutorialGroupsCompleted()
                && PlayerDataManager.Instance.LuckySpin.GetGemCost((int) LuckySpinManager.Instance.SpinCount) == 0)
            {
                var images = lights.GetComponentsInChildren<Image>(true);

                foreach (var image in images)
                {
                    image.gameObject.SetActive(!image.gameObject.activeInHierarchy);
                }

                lightDisplayTime = (lightDisplayTime == lightOnTime) ? lightOffTime : lightOnTime;

                lightTime = 0f;
            }
            else
            {
                var images = lights.GetComponentsInChildren<Image>(true);

                foreach (var image in images)
                {
                    image.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Puts the frame back at anchored x = -40 so the next enable starts from there.
    /// </summary>
    void OnDisable()
    {
        slideState = SlideState.Appear;

        var pos = frameTransform.anchoredPosition;

        pos.x = -40f;

        frameTransform.anchoredPosition = pos;
    }

    /// <summary>
    /// The int overload of Random.Range returns 0 to 99. With a CoinsChance of 70, rolls 0 to 69
    /// pick coins and 70 to 99 pick gems. Text, icon and amount, with thousands separators, follow
    /// that pick.
    /// </summary>
    private void SetWatchAdRewards()
    {
        random = UnityEngine.Random.Range(0, 100);
        isGems = random >= PlayerDataManager.Instance.Ads.CoinsChance;
        speechText.text = $"FREE {(isGems ? "GEMS" : "COINS")}!";
        speechIcon.sprite = SpriteLookup.Instance.GetSprite((isGems ? "MainGem" : "MainCoin"));
        speechIcon.preserveAspect = true;
        speechAmount.text = $"{(isGems ? PlayerDataManager.Instance.Ads.GemsReward.ToString("n0") : PlayerDataManager.Instance.Ads.CoinsReward.ToString("n0"))}";
    }

    /// <summary>
    /// Setting the current state again does nothing. Only Close and Open fire Animator triggers;
    /// Appear just hides the bubble.
    /// </summary>
    public void SetSlideState(SlideState state)
    {
        if (slideState == state)
        {
            return;
        }

        slideState = state;

        switch (slideState)
        {
            case SlideState.Close:
                animator.SetTrigger("Close");
                break;
            case SlideState.Open:
                animator.SetTrigger("Open");
                break;
        }

        speechBubble.gameObject.SetActive(slideState == SlideState.Open);
    }

    /// <summary>
    /// Any state but Open, including the initial Appear, goes to Open.
    /// </summary>
    public void OnSlide()
    {
        SetSlideState((slideState == SlideState.Open) ? SlideState.Close : SlideState.Open);
    }

    public void OnLuckySpin()
    {
        PanelManager.Instance.ShowPanel(typeof(LuckySpinPanel), false);

        if (ftuCompletionDelegate != null)
        {
            ftuCompletionDelegate();
        }

        ftuCompletionDelegate = null;
    }

    /// <summary>
    /// Pays the currency from the last roll and spawns a matching particle storm at the ad button's
    /// screen position.
    /// </summary>
    public void OnFreeCurrency()
    {
        var amount = isGems ? PlayerDataManager.Instance.Ads.GemsReward : PlayerDataManager.Instance.Ads.CoinsReward;

        if (isGems)
        {
            PlayerCurrency.Instance.AddGems(amount, PlayerCurrency.CurrencyTypes.Soft, "AdWatchFreeGems");
            ParticleStorms.Instance.SpawnGemStorm(watchAdButton.GetScreenSpace(), 32);
        }
        else
        {
            PlayerCurrency.Instance.AddCoins(amount, PlayerCurrency.CurrencyTypes.Soft, "AdWatchFreeCoins");
            ParticleStorms.Instance.SpawnCoinStorm(watchAdButton.GetScreenSpace(), 32);
        }
    }

    /// <summary>
    /// The visit is forced before the gems are spent. If the player can't afford the skip cost, the
    /// shared cannot-afford flow runs instead.
    /// </summary>
    public void OnHurry()
    {
        var skipCost = KittySpawner.Instance.CurrentSkipCost;

        if (PlayerCurrency.Instance.CanSpendGems(skipCost))
        {
            ProcessAction();
            PlayerCurrency.Instance.SpendGems(skipCost, string.Empty, "hurryVisitKitty");
        }
        else
        {
            TorvaRa.MKLog.Log("Not enough gems");
            Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Gem, skipCost);
        }
    }

    /// <summary>
    /// ProcessAction runs only in the success callback; a failure just logs its message.
    /// </summary>
    public void OnWatch()
    {
        TorvaRa.MKAdManager.ShowAd(Utils.AdPlacementIds.Default, () =>
        {
            ProcessAction();
        }, (string obj) =>
        {
            Debug.LogError($"Ad failed: {obj}");
        });
    }

    void ProcessAction()
    {
        KittySpawner.Instance.ForceCatVisit();

        // Reset since they have watched the ad
        DataController.Instance.lastWatchAdHudDate.Value = DateTime.Now;
    }

    /// <summary>
    /// Appear is the value after every enable and disable, before the player opens or closes the
    /// drawer.
    /// </summary>
    public enum SlideState
    {
        Appear = 0,
        Close = 1,
        Open = 2
    }
}
