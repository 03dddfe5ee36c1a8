/*
 * Shows gift-box tier progress on a slider and grants tier rewards. Configure loads the saved
 * state from player prefs, saving a Small tier at 0 if none exists, and hides the bar once every
 * tier is done. Otherwise it sets the divider and present sprite, animates the slider to progress
 * over the tier size, and works off pending purchases counted by CandyManager. Each purchase runs
 * IncrementProgress, which calls back into CheckItemsBoughtCount. A full tier shows its rewards in
 * a panel, moves to the next gift, resets progress to 0, saves and redraws.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GiftBoxProgressBar : MonoBehaviour
{
    /// <summary>
    /// Order matters: values are cast to int to index dividers and rewards, and UpdateGiftType
    /// steps to the next value, so None must stay last to mark all tiers done.
    /// </summary>
    public enum Gift
    {
        Small,
        Medium,
        Large,
        None
    }

    [Header("Present sprite"), SerializeField]
    private Image present;

    [Header("Dividers"), SerializeField]
    private Transform[] dividers;

    [Header("Gift progress"), SerializeField]
    private Slider progressSlider;

    [SerializeField]
    private TextMeshProUGUI progress;

    [Header("Gift rewards"), SerializeField]
    private GiftBoxReward[] rewards;

    private GiftBoxData giftBoxProgress;

    private const string prefsKey = "GiftBoxProgressBar_Progress";

    /// <summary>
    /// Purchases needed to fill the current tier: 3, 4, then 7; None gives 0, which
    /// IncrementProgress checks before dividing.
    /// </summary>
    private int BarsToUnlock
    {
        get
        {
            switch (giftBoxProgress.gift)
            {
                case Gift.Small:
                    return 3;
                case Gift.Medium:
                    return 4;
                case Gift.Large:
                    return 7;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Activates one of the three decorations
    /// on the slider.
    /// </summary>
    private void UpdateDividers()
    {
        foreach (Transform t in dividers)
            t.gameObject.SetActive(false);

        // Only the divider at the gift's index stays visible, so dividers needs one entry for each
        // tier before None.
        dividers[(int)giftBoxProgress.gift].gameObject.SetActive(true);
    }

    private Sprite GetPresentSprite()
    {
        switch (giftBoxProgress.gift)
        {
            case Gift.Medium:
                return SpriteLookup.GetResourceSprite("GiftBoxProgression/Present_XmasM");

            case Gift.Large:
                return SpriteLookup.GetResourceSprite("GiftBoxProgression/Present_XmasL");

            case Gift.Small:
            default:
                return SpriteLookup.GetResourceSprite("GiftBoxProgression/Present_XmasS");
        }
    }

    private IEnumerator AnimateExperience(float start, float end)
    {
        // The slider rises one unit per unscaled second, so a move from 1/3 to 2/3 takes about a
        // third of a second even while the game is paused. A downward range skips the loop and the
        // final value is simply set.
        for (float value = start; value <= end; value += Time.unscaledDeltaTime)
        {
            progressSlider.value = value;
            yield return null;
        }

        progressSlider.value = end;
        yield return null;
    }

    public void LoadGiftBoxProgress()
    {
        if (!TorvaRa.MKPlayerPrefs.HasKey(prefsKey))
        {
            giftBoxProgress = new GiftBoxData
            {
                gift = Gift.Small,
                progress = 0
            };

            SaveGiftBoxProgress();
            return;
        }

        string json = TorvaRa.MKPlayerPrefs.GetString(prefsKey, string.Empty);
        // The saved value is a one-element array, as written by SaveGiftBoxProgress, so the first
        // element is taken.
        giftBoxProgress = JsonHelper.FromJson<GiftBoxData>(json).ToList()[0];

        SaveGiftBoxProgress();
    }

    public void SaveGiftBoxProgress()
    {
        string json = JsonHelper.ToJson(new GiftBoxData[] { giftBoxProgress });
        TorvaRa.MKPlayerPrefs.SetString(prefsKey, json);
        TorvaRa.MKPlayerPrefs.Save(true);
    }

    public void Configure()
    {
        LoadGiftBoxProgress();

        if (giftBoxProgress.gift == Gift.None)
        {
            gameObject.SetActive(false);
            return;
        }

        UpdateUI();
        UpdateProgress();
    }

    private void UpdateUI()
    {
        UpdateDividers();

        present.sprite = GetPresentSprite();
    }

    private void UpdateProgress()
    {
        // For example, Medium with progress 2 animates the slider to 0.5 and shows "2 / 4".
        StartCoroutine(AnimateExperience(progressSlider.value, (float)giftBoxProgress.progress / BarsToUnlock));
        progress.text = $"{giftBoxProgress.progress} / {BarsToUnlock}";

        CheckItemsBoughtCount();
    }

    /// <summary>
    /// Uses one pending purchase per call. Because IncrementProgress calls back here, purchases are
    /// worked off one at a time until the count reaches zero.
    /// </summary>
    private void CheckItemsBoughtCount()
    {
        if (CandyManager.Instance.ItemsBoughtCount == 0)
            return;

        if (CandyManager.Instance.ItemsBoughtCount > 0)
        {
            CandyManager.Instance.ItemsBoughtCount--;
            StartCoroutine(IncrementProgress());
        }
    }

    public IEnumerator IncrementProgress()
    {
        if (giftBoxProgress.gift == Gift.None || BarsToUnlock == 0)
            yield break;

        giftBoxProgress.progress++;

        // Waits for the slider to finish before updating the label and checking whether the tier
        // is full.
        yield return StartCoroutine(AnimateExperience(progressSlider.value, (float)giftBoxProgress.progress / BarsToUnlock));

        progress.text = $"{giftBoxProgress.progress} / {BarsToUnlock}";

        // A full tier hands off to GetRewards. That chain resets progress and saves, so no save is
        // made here.
        if (giftBoxProgress.progress >= BarsToUnlock)
        {
            GetRewards();

            yield break;
        }

        SaveGiftBoxProgress();
        CheckItemsBoughtCount();
    }

    /// <summary>
    /// Activates the gift box rewards based
    /// on the present type.
    /// </summary>
    private void GetRewards()
    {
        if (giftBoxProgress.gift == Gift.None)
            return;

        // The gift's int value picks its reward asset, so rewards must be ordered Small, Medium,
        // Large.
        int index = (int)giftBoxProgress.gift;

        ShowRewards(rewards[index]);
    }

    private void ShowRewards(GiftBoxReward reward)
    {
        List<IReward<PlayerReward>> rewardList = new List<IReward<PlayerReward>>();

        if (reward.HasCandy)
        {
            PlayerReward pReward = new PlayerReward(PlayerReward.Reward.Candy, reward.CandyCane, string.Empty);
            rewardList.Add(new CandyReward(pReward, reward.CandyCane));
        }

        if (reward.HasCoins)
        {
            PlayerReward pReward = new PlayerReward(PlayerReward.Reward.Coins, reward.Coins, string.Empty);
            rewardList.Add(new CoinReward(pReward));
        }

        if (reward.HasGems)
        {
            PlayerReward pReward = new PlayerReward(PlayerReward.Reward.Gems, reward.Gems, string.Empty);
            rewardList.Add(new GemReward(pReward));
        }

        // Any kitty entries grant a single cat reward built from KittyManager's Snowy, whatever
        // the array holds, and report an analytics event.
        if (reward.HasKitties)
        {
            PlayerReward pReward = new PlayerReward(PlayerReward.Reward.Cat, 1, string.Empty);
            rewardList.Add(new CatReward(pReward, KittyManager.Instance.Snowy, PanelManager.Instance.ScalarParent));

            TorvaRa.MKAnalytics.ReportKittyEvent("gift_box_progress_yeti_acquired", new Dictionary<string, object>()
            {
                { "type", "Cat" },
                { "cat_name", "Yeti" },
                { "source", "GiftBoxProgressBar" }
            });
        }

        // If the panel comes back null, the method returns before UpdateGiftType, so the gift
        // stays at its current tier.
        GiftBoxRewardsPanel panel = Instantiate(PanelManager.Instance.GetPanel<GiftBoxRewardsPanel>(), PanelManager.Instance.ScalarParent);
        if (panel == null)
            return;
        
        panel.Configure(giftBoxProgress.gift, rewardList, null);

        PanelManager.Instance.GetPanel<CandyStorePanel>().Hide();

        UpdateGiftType();
    }

    private void UpdateGiftType()
    {
        // Steps Small to Medium to Large to None. Reaching None hides the bar, and Configure hides
        // it again on later loads.
        giftBoxProgress.gift += 1;
        giftBoxProgress.progress = 0;
        SaveGiftBoxProgress();

        if (giftBoxProgress.gift == Gift.None)
        {
            gameObject.SetActive(false);
            return;
        }

        UpdateUI();
        UpdateProgress();
    }
}
