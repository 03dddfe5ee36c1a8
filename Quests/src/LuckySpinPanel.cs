/*
 * Runs a lucky-spin wheel panel: it fills the wheel's segments from LuckySpinManager's reward
 * list, charges gems (or nothing for tutorial and ad-earned spins), spins the wheel and then pays
 * out the reward the wheel landed on. Control moves from OnShow (set up the wheel) to OnSpin and
 * Spin (pay and spin), to the wheel callback (reveal the reward), to OnCollectRewards (grant it),
 * and finally to RewardCollectionComplete (refill the wheel or close the panel). The index of a
 * reward in LuckySpinManager.Rewards is also the index of its segment position and the value the
 * wheel reports back, so all three must stay in the same order. SpinState is the shared state that
 * decides whether a spin may start and how the panel recovers after collection.
 */
using System;
using System.Collections;
using System.Linq;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LuckySpinPanel : Panel
{
    [Header("Segment reference")]  
    [SerializeField] private LuckySpinSegment segmentPrefab = null;

    [Header("Spin wheel")]
    [SerializeField] private Image wheel = null;
    [SerializeField] private Image pin = null;
    [SerializeField] private KittyButton spinButton = null;
    [SerializeField] private TextMeshProUGUI spinLabel = null;
    [SerializeField] private Image spinGem = null;
    [SerializeField] private TextMeshProUGUI spinAmount = null;

    [Header("Rewards")]  
    [SerializeField] private Transform framePanel = null;
    [SerializeField] private Transform rewardsPanel = null;
    [SerializeField] private Image rewardItem = null;
    [SerializeField] private TextMeshProUGUI rewardAmount = null;
    [SerializeField] private Image lightRays = null;
    
    [Header("Segment positions")]  
    [SerializeField] private Transform[] segmentPositions = null;

    [Header("Ads")]  
    [SerializeField] private WatchVideoCamera watchVideoCamera = null;

    [SerializeField] private KittyButton closeButton = null;
    [SerializeField] private KittyButton collectRewardButton = null;
    
    private Animator animator;

    private enum SpinStates
    {
        Ready,
        Spinning,
        CollectingRewardWithPanels,
        CollectingRewardSimple,
    }
    /// <summary>
    /// Starts as Ready, the first enum value.
    /// </summary>
    private SpinStates spinState;
    private SpinStates SpinState
    {
        get { return spinState; }
        // Every state change is logged, so this property should be set rather than the backing
        // field.
        set { spinState = value; MKLog.Log($"SPIN STATE SET TO: {value.ToString()}", "green"); }
    }

    /// <summary>
    /// Null until the wheel reports a landing position; OnShow clears it and OnHide reads it to
    /// decide whether the tutorial callback fires.
    /// </summary>
    private LuckySpinManager.LuckySpinReward? collectedReward = null;
    
    public bool ForcedFtuReward { get; set; }
    public bool ForcedFtuRewardWin { get; set; }
    
    public delegate void FtuCompletionDelegate();
    private FtuCompletionDelegate ftuCompletionDelegate;
    private bool adWatchFreeSpin = false;

    private UnlockSpecialPanel unlockSpecialPanel;

    public UnlockSpecialPanel UnlockSpecialPanel
    {
        get { return unlockSpecialPanel; }
    }

    /// <summary>
    /// Gives zero for forced tutorial spins and for a spin earned by an ad; otherwise the price
    /// depends on how many spins have been made so far.
    /// </summary>
    private int GemCost
    {
        get
        {
            if (ForcedFtuReward || ForcedFtuRewardWin || adWatchFreeSpin)
            {
                return 0;
            }
            
            return PlayerDataManager.Instance.LuckySpin.GetGemCost(LuckySpinManager.Instance.SpinCount);
        }
    }

    /// <summary>
    /// The ad is offered only when exactly one spin has been made and no free spin is already in
    /// effect.
    /// </summary>
    private bool CanOfferAd
    {
        get { return LuckySpinManager.Instance.SpinCount == 1 && !ForcedFtuReward && !ForcedFtuRewardWin && !adWatchFreeSpin; }
    }

    private void OnEnable()
    {
        // Cat and furniture rewards leave this state set while another panel takes over; when this
        // object is enabled again, the refresh that simple rewards start right away runs from here
        // instead.
        if (SpinState == SpinStates.CollectingRewardWithPanels)
        {
            StartCoroutine(RewardCollectionComplete());
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Runs before the cost and the button state are read, since both depend on the spin count.
        LuckySpinManager.Instance.CheckForFreeSpin();
        
        collectedReward = null;

        animator = GetComponent<Animator>();
        
        // The spin button stays enabled only while the spin count is below 12;
        // RewardCollectionComplete applies the same check.
        spinButton.Interactable = LuckySpinManager.Instance.SpinCount < 12;
        UpdateSpinDetails();
        PopulateRewards();
        ShowAdOffer(CanOfferAd);
        // Watching the ad hides the offer, marks the next spin as free and shows the cost as zero
        // straight away.
        watchVideoCamera.SetPlayDelegate(() =>
        {
            ShowAdOffer(false);
            adWatchFreeSpin = true;
            UpdateSpinDetails();
        });
    }

    private void ShowAdOffer(bool show)
    {
        bool canShowAds = watchVideoCamera.CanShowAds;

        // The ad camera is shown only when it is requested and an ad is actually available.
        watchVideoCamera.gameObject.SetActive(show && canShowAds);

        if (show && !canShowAds)
        {
            Debug.Log("Ad not available for Lucky Spin. Check back later");
        }
    }

    public void ShowWithFtuDelegate(FtuCompletionDelegate ftuCompletionDelegate = null)
    {
        this.ftuCompletionDelegate = ftuCompletionDelegate;
        // Locks the close button so the tutorial flow can't be dismissed; OnHide unlocks it again.
        closeButton.Interactable = false;
        Show();
    }

    private void UpdateSpinDetails()
    {
        // At zero cost the gem icon is hidden and the button pulses.
        spinAmount.text = $"{GemCost}";
        spinGem.gameObject.SetActive(GemCost > 0);
        spinButton.Pulsing = GemCost == 0;
    }
    
    private void ClearRewards()
    {
        foreach (Transform transform in segmentPositions)
        {
            // Only the first segment found under each position is destroyed. Destroy takes effect
            // at the end of the frame, so that segment still exists until then.
            if (transform.GetComponentInChildren<LuckySpinSegment>() != null)
            {
                Destroy(transform.GetComponentInChildren<LuckySpinSegment>().gameObject);
            }
        }
    }

    private void PopulateRewards()
    {
        ClearRewards();
        
        // The reward list is regenerated each time, so every refill can show a different set of
        // rewards.
        LuckySpinManager.Instance.GenerateRewardTypes();
        
        var rewards = LuckySpinManager.Instance.Rewards;

        int position = 0;
        foreach (var reward in rewards)
        {
            // position++ places reward i under segmentPositions[i], the same index the wheel
            // callback later uses to look the reward up.
            var segment = Instantiate(segmentPrefab, segmentPositions[position++]);
            if (segment == null) continue;
            segment.Configure(reward);
        }
    }

    protected override void OnHide()
    {
        foreach (Transform transform in segmentPositions)
        {
            if (transform.GetComponentInChildren<LuckySpinSegment>() != null)
            {
                Destroy(transform.GetComponentInChildren<LuckySpinSegment>().gameObject);
            }
        }

        ForcedFtuReward = false;
        ForcedFtuRewardWin = false;
        closeButton.Interactable = true;

        // For cat and furniture rewards the tutorial callback is passed to the unlock panel
        // instead, in CatReward or FurnitureReward, so it does not fire here.
        if (collectedReward.HasValue &&
            collectedReward.Value.type != LuckySpinManager.LuckySpinRewardType.Cat &&
            collectedReward.Value.type != LuckySpinManager.LuckySpinRewardType.Furniture)
        {
            if (ftuCompletionDelegate != null)
            {
                ftuCompletionDelegate();
            }
            ftuCompletionDelegate = null;
        }
        
        base.OnHide();
    }

    private void Update()
    {
        if (lightRays != null && lightRays.gameObject.activeInHierarchy)
        {
            // Uses unscaled time, so the rays keep turning when Time.timeScale is zero.
            lightRays.transform.Rotate(0.0f, 0.0f, -50.0f * Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Left empty, so the back button has no effect on this panel.
    /// </summary>
    public override void OnBackPressed()
    {
        
    }

    /// <summary>
    /// ForcedFtuReward is checked first and lands next to the cat (a near miss), while
    /// ForcedFtuRewardWin lands on the cat. -1 means there is no forced position, and it is also
    /// the result when no cat reward is on the wheel.
    /// </summary>
    private int GetForcedPosition()
    {
        if (ForcedFtuReward)
        {
            return GetPositionCloseToReward(LuckySpinManager.LuckySpinRewardType.Cat);
        }

        if (ForcedFtuRewardWin)
        {
            return GetPositionForRewardType(LuckySpinManager.LuckySpinRewardType.Cat);
        }
        
        return -1;
    }
    
    private void Spin()
    {
        // Cleared before the re-entry guard. OnSpin has already read GemCost while this flag was
        // still set, so a spin earned by an ad is priced at zero.
        adWatchFreeSpin = false;
        
        if (SpinState == SpinStates.Spinning)
        {
            return;
        }
        
        spinButton.Interactable = false;
        closeButton.Interactable = false;
        SpinState = SpinStates.Spinning;
        
        if (LuckySpinManager.Instance.SpinCount == 0)
        {
            // The first spin of a run stores the current local time as the last spin date.
            LuckySpinManager.Instance.LastSpinDate.Value = DateTime.Now;
        }
        
        if (LuckySpinManager.Instance.SpinCount < PlayerDataManager.Instance.LuckySpin.MaxSpinCount)
        {
            // The count stops increasing once it reaches MaxSpinCount.
            LuckySpinManager.Instance.SpinCount.Value += 1;
        }
        
        wheel.GetComponent<LuckySpin>().SpinWheel(GetForcedPosition(), (position) =>
        {
            // The wheel reports the segment index it stopped on, and that index is used directly
            // into Rewards.
            collectedReward = LuckySpinManager.Instance.Rewards[position];
      
            if (collectedReward == null)
            {
                return;
            }
            
            rewardAmount.text = LuckySpinManager.Instance.GetItemAmount(collectedReward.Value);;
            rewardItem.preserveAspect = true;
            rewardItem.sprite = LuckySpinManager.Instance.GetSpriteForReward(collectedReward.Value);

            MKAudioManager.Play(LuckySpinManager.Instance.RewardRevealClip);
            
            // The "Reward" trigger plays the reveal; the player then presses collect, which calls
            // OnCollectRewards.
            animator.SetTrigger("Reward");
        });
    }
    
    public void OnSpin()
    {
        // When the spend fails, no spin happens and the shop's currency panel is switched to tab
        // 1.
        bool didSpend = PlayerCurrency.Instance.SpendGems(GemCost, string.Empty, "luckySpin");

        if (didSpend)
        {
            ShowAdOffer(false);
            Spin();
        }
        else
        {
            var shopPanel = PanelManager.Instance.GetPanel<ShopCurrencyPanel>();
            if (shopPanel != null)
            {
                shopPanel.SelectTab(1);
            }
        }
    }

    private void ShowRewards(bool show = true)
    {
        rewardsPanel.gameObject.SetActive(show);
        framePanel.gameObject.SetActive(!show);
    }

    private void CatReward()
    {
        SpinState = SpinStates.CollectingRewardWithPanels;

        // Creates a copy of the registered UnlockSpecialPanel under ScalarParent rather than
        // reusing the registered panel itself.
        unlockSpecialPanel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
        if (unlockSpecialPanel != null)
        {
            var values = Enum.GetValues(typeof(KittyController.Gender));
            // Random.Range with ints excludes its upper bound, so each gender value has an equal
            // chance.
            var gender = (KittyController.Gender)values.GetValue(UnityEngine.Random.Range(0, values.Length));
            var kittyAttributes = KittyGenerator.Instance.GenerateNewKittyAttributes(gender);

            if (ForcedFtuReward || ForcedFtuRewardWin)
            {
                // In tutorial spins the unlock panel gets a callback that runs the tutorial
                // delegate once and then clears it.
                unlockSpecialPanel.ConfigureKittyForLuckySpin(kittyAttributes, StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU(),
                    () =>
                {
                    if (ftuCompletionDelegate != null)
                    {
                        ftuCompletionDelegate();
                    }
                    ftuCompletionDelegate = null;
                });
            }
            else
            {
                unlockSpecialPanel.ConfigureKitty(kittyAttributes, StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU());
            }
            
            unlockSpecialPanel.Show();
        }
    }

    private void FurnitureReward()
    {
        SpinState = SpinStates.CollectingRewardWithPanels;

        unlockSpecialPanel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
        if (unlockSpecialPanel != null)
        {
            if (ForcedFtuReward || ForcedFtuRewardWin)
            {
                // Looks up the shop item whose ItemId matches the reward's identifier;
                // FirstOrDefault gives null when there is no match.
                unlockSpecialPanel.ConfigureShopItemForLuckSpin(ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == collectedReward.Value.identifier),
                    StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU(), () =>
                    {
                        if (ftuCompletionDelegate != null)
                        {
                            ftuCompletionDelegate();
                        }
                        ftuCompletionDelegate = null;
                    });
            }
            else
            {
                unlockSpecialPanel.ConfigureShopItem(ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == collectedReward.Value.identifier), StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU());
            }
            
            unlockSpecialPanel.Show();
        }
    }

    private Vector3 GetCentreScreenSpace()
    {
        // Halving by shift gives the centre in pixels; for example, 1920x1080 gives (960, 540).
        return new Vector3(Screen.width >> 1, Screen.height >> 1);
    }
    
    public void OnCollectRewards()
    {
        if (collectedReward == null)
        {
            // Without a reward there is nothing to grant, so the panel simply closes.
            Debug.LogErrorFormat("No collected reward found!");
            Hide();
            return;
        }

        // Disabled until RewardCollectionComplete re-enables it, so a second press can't grant the
        // reward twice.
        collectRewardButton.Interactable = false;
        
        switch (collectedReward.Value.type)
        {
            case LuckySpinManager.LuckySpinRewardType.Gift:
                // Range(0, 100) gives 0 to 99, so 50 of the 100 values pick a cat, an even split.
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    CatReward();
                }
                else
                {
                    FurnitureReward();
                }
                break;
            
            // Cat, furniture and gift rewards set CollectingRewardWithPanels in their handlers, so
            // the refresh below does not run for them.
            case LuckySpinManager.LuckySpinRewardType.Cat:
                CatReward();
                MKAudioManager.Play(LuckySpinManager.Instance.CatRewardClip);
                break;
            
            case LuckySpinManager.LuckySpinRewardType.Furniture:
                FurnitureReward();
                MKAudioManager.Play(LuckySpinManager.Instance.FurnitureRewardClip);
                break;
            
            case LuckySpinManager.LuckySpinRewardType.Coins:
                SpinState = SpinStates.CollectingRewardSimple;
                ParticleStorms.Instance.SpawnCoinStorm(GetCentreScreenSpace(), 32);
                PlayerCurrency.Instance.AddCoins(collectedReward.Value.amount, PlayerCurrency.CurrencyTypes.Soft, "LuckySpin");
                
                MKAudioManager.Play(LuckySpinManager.Instance.CoinRewardClip);
                break;
            
            case LuckySpinManager.LuckySpinRewardType.Gems:
                SpinState = SpinStates.CollectingRewardSimple;
                ParticleStorms.Instance.SpawnGemStorm(GetCentreScreenSpace(), 32);
                PlayerCurrency.Instance.AddGems(collectedReward.Value.amount, PlayerCurrency.CurrencyTypes.Soft, "LuckySpin");

                MKAudioManager.Play(LuckySpinManager.Instance.GemRewardClip);
                break;
            
            case LuckySpinManager.LuckySpinRewardType.Hardware:
                SpinState = SpinStates.CollectingRewardSimple;
                // The item is looked up once and used both to grant the hardware and for the
                // particle effect.
                var hardestItem = HardwareManager.Instance.GetHardwareItem(collectedReward.Value.identifier);
                HardwareManager.Instance.AddHardware(hardestItem, collectedReward.Value.amount);
                ParticleStorms.Instance.SpawnHardwareStorm(GetCentreScreenSpace(), 32, hardestItem);

                MKAudioManager.Play(LuckySpinManager.Instance.HardwareRewardClip);
                break;
            
            case LuckySpinManager.LuckySpinRewardType.Treats:
                SpinState = SpinStates.CollectingRewardSimple;
                var treat = PlayerTreats.Instance.GetTreat(collectedReward.Value.identifier);
                // An unknown treat grants nothing and plays no sound, but the state is still set
                // to simple, so the wheel still refreshes.
                if (treat != null)
                {
                    treat.amount += collectedReward.Value.amount;
                    PlayerTreats.Instance.SaveTreats();
                    ParticleStorms.Instance.SpawnTreatsStorm(GetCentreScreenSpace(), 32, TreatsManager.Instance.GetTreatWithName(PlayerTreats.Instance.GetTreat(collectedReward.Value.identifier).name));

                    MKAudioManager.Play(LuckySpinManager.Instance.TreatRewardClip);
                }
                break;
        }

        animator.SetTrigger("Idle");

        // Removes the segments now; RewardCollectionComplete fills the wheel again.
        ClearRewards();

        if (SpinState == SpinStates.CollectingRewardSimple)
        {
            // Started on PanelManager because a Unity coroutine stops when the object running it
            // is deactivated; the routine itself waits for this panel to be active.
            PanelManager.Instance.StartCoroutine(RewardCollectionComplete());
        }
    }

    private IEnumerator RewardCollectionComplete(float delay = 0.5f)
    {
        // Realtime waits ignore Time.timeScale, so the 0.5 s default still passes when the game is
        // paused.
        yield return new WaitForSecondsRealtime(delay);

        // Waits while another panel keeps this one hidden, so the refill only happens once the
        // panel is visible again.
        while (!gameObject.activeInHierarchy)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // Tutorial spins close the panel instead of refilling it; OnHide then clears the forced
        // flags.
        if (ForcedFtuReward || ForcedFtuRewardWin)
        {
            collectRewardButton.Interactable = true;
            Hide();
            yield break;
        }
        
        PopulateRewards();
        ShowAdOffer(CanOfferAd);
        rewardsPanel.gameObject.SetActive(false);
        closeButton.Interactable = true;
        UpdateSpinDetails();

        // A second delay keeps the spin button disabled briefly after the refill, and the state
        // goes back to Ready only at the end.
        yield return new WaitForSecondsRealtime(delay);
        
        spinButton.Interactable = LuckySpinManager.Instance.SpinCount < 12;
        collectRewardButton.Interactable = true;
        SpinState = SpinStates.Ready;
    }

    private int GetPositionForRewardType(LuckySpinManager.LuckySpinRewardType type)
    {
        // Returns the first matching index; a wheel with two segments of the same type only ever
        // reports the first one.
        for (var i = 0; i < LuckySpinManager.Instance.Rewards.Count; i++)
        {
            if (LuckySpinManager.Instance.Rewards[i].type == type)
            {
                return i;
            }
        }
        
        return -1;
    }

    /// <summary>
    /// Finds the segment next to the given type, wrapping around the wheel and avoiding the
    /// furniture segment. With 8 rewards and the cat at 7, the next index is 0; if furniture is at
    /// 0, the result is 6 instead. With the cat at 0 and furniture at 1, the result is 7.
    /// </summary>
    private int GetPositionCloseToReward(LuckySpinManager.LuckySpinRewardType type)
    {
        var index = GetPositionForRewardType(type);
        // Gives -1 when the type is missing, the same "no forced position" value that
        // GetForcedPosition returns.
        if (index < 0) return -1;
        
        var newIndex = index + 1;
        if (newIndex >= LuckySpinManager.Instance.Rewards.Count)
        {
            newIndex = 0;
        }

        var furnitureIndex = GetPositionForRewardType(LuckySpinManager.LuckySpinRewardType.Furniture);
        if (furnitureIndex == newIndex)
        {
            newIndex = index - 1;

            if (index - 1 < 0)
            {
                newIndex = LuckySpinManager.Instance.Rewards.Count - 1;
            }
        }

        return newIndex;
    }
}
