/*
 * Picks a random yard reward from weighted chances: coins, gems or one hardware item. It shows the
 * reward and credits it with a particle burst. One ConfigureRewards overload credits the reward at
 * once. The other stores a tween sequence and waits for OnDismiss, which credits the reward, kills
 * that sequence and calls the completion delegate once. Configuration must run before OnDismiss,
 * because it sets rewardType, amount and hardwareItem.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YardReward : MonoBehaviour
{
    [SerializeField] private Image reward;
    [SerializeField] private TextMeshProUGUI count;
    [SerializeField] private Sprite coin, gem;

    private int amount;
    private MaterialItem hardwareItem;
    private Transform tree;
    private Sequence sequence;
    public CompleteDelegate completeDelegate;
    private YardRewardType rewardType;

    private void Start()
    {
        transform.Rotate(90, 180, 0);
    }

    private YardRewardType ChooseRewardType()
    {
        // Gives an integer from 0 to 99. The configured chances are fractions, so they are scaled
        // by 100 for the comparison.
        int chooseNum = UnityEngine.Random.Range(0, 100);

        float hardwareChanceLimit = PlayerDataManager.Instance.YardRewards.YardHardwareChance;
        float coinChanceLimit = hardwareChanceLimit + PlayerDataManager.Instance.YardRewards.YardCoinChance;

        // For example, hardware 0.2 and coin 0.5 give limits of 20 and 70. Rolls 0–19 give
        // hardware, 20–69 give coins and 70–99 give gems, so gems take whatever chance remains.
        return chooseNum >= (coinChanceLimit * 100)
            ? YardRewardType.Gem
            : chooseNum >= (hardwareChanceLimit * 100) ? YardRewardType.Coin : YardRewardType.Hardware;
    }

    // Setup this reward item and apply it immediately when dismissed
    public void ConfigureRewards(Transform tree, CompleteDelegate completeDelegate = null)
    {
        this.tree = tree;
        this.completeDelegate = completeDelegate;

        rewardType = ChooseRewardType();

        switch (rewardType)
        {
            case YardRewardType.Coin:
                reward.sprite = coin;
                // Integer Random.Range excludes its maximum, so the amount runs from min up to max
                // minus one.
                amount = UnityEngine.Random.Range(PlayerDataManager.Instance.YardRewards.YardCoinMinRange, PlayerDataManager.Instance.YardRewards.YardCoinMaxRange);
                // Credits the reward before the sprite and count are written below, since this
                // overload has no sequence to wait on.
                OnDismiss();   // Apply the reward (immediate)
                break;
            case YardRewardType.Gem:
                reward.sprite = gem;
                amount = UnityEngine.Random.Range(PlayerDataManager.Instance.YardRewards.YardGemMinRange, PlayerDataManager.Instance.YardRewards.YardGemMaxRange);
                OnDismiss();   // Apply the reward (immediate)
                break;
            case YardRewardType.Hardware:
                var allHardware = HardwareManager.Instance.AllHardware;

                // Every hardware entry has the same chance, whatever the reward weights are.
                hardwareItem = allHardware[UnityEngine.Random.Range(0, allHardware.Count)];
                reward.sprite = hardwareItem.Sprite;
                amount = 1;
                OnDismiss();   // Apply the reward (immediate)
                break;
            default:
                return;
        }
        reward.preserveAspect = true;
        count.text = amount.ToString();
    }

    // Setup this reward item and apply it after the animation is complete
    public void ConfigureRewards(ref Sequence sequence, Transform tree, CompleteDelegate completeDelegate = null)
    {
        // Only the sequence's value at this call is kept; later changes to the caller's variable
        // are not seen.
        this.sequence = sequence;
        this.tree = tree;
        this.completeDelegate = completeDelegate;

        rewardType = ChooseRewardType();

        switch (rewardType)
        {
            case YardRewardType.Coin:
                reward.sprite = coin;
                amount = UnityEngine.Random.Range(PlayerDataManager.Instance.YardRewards.YardCoinMinRange, PlayerDataManager.Instance.YardRewards.YardCoinMaxRange);
                break;
            case YardRewardType.Gem:
                reward.sprite = gem;
                amount = UnityEngine.Random.Range(PlayerDataManager.Instance.YardRewards.YardGemMinRange, PlayerDataManager.Instance.YardRewards.YardGemMaxRange);
                break;
            case YardRewardType.Hardware:
                var allHardware = HardwareManager.Instance.AllHardware;

                hardwareItem = allHardware[UnityEngine.Random.Range(0, allHardware.Count)];
                reward.sprite = hardwareItem.Sprite;
                amount = 1;
                break;
            default:
                return;
        }
        reward.preserveAspect = true;
        count.text = amount.ToString();
    }

    /// <summary>
    /// Credits the amount chosen during configuration and spawns a storm at the object's screen
    /// position, with a particle count based on that amount.
    /// </summary>
    void ApplyWeightedReward()
    {
        switch (rewardType)
        {
            case YardRewardType.Coin:
                PlayerCurrency.Instance.AddCoins(amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_Yard", string.Empty);
                Singleton<ParticleStorms>.Instance.SpawnCoinStorm(Camera.main.WorldToScreenPoint(transform.position),
                    ParticleStorms.GetParticleCoutForRewardSize(amount));
                break;
            case YardRewardType.Gem:
                PlayerCurrency.Instance.AddGems(amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_Yard", string.Empty);
                Singleton<ParticleStorms>.Instance.SpawnGemStorm(Camera.main.WorldToScreenPoint(transform.position),
                    ParticleStorms.GetParticleCoutForRewardSize(amount));
                break;
            case YardRewardType.Hardware:
                HardwareManager.Instance.AddHardware(hardwareItem, amount);
                Singleton<ParticleStorms>.Instance.SpawnHardwareStorm(Camera.main.WorldToScreenPoint(transform.position),
                    ParticleStorms.GetParticleCoutForRewardSize(amount), hardwareItem);
                break;
        }
    }

    public void OnDismiss()
    {
        ApplyWeightedReward();

        // Stops the stored tween sequence once the reward has been credited.
        sequence.Kill();

        if (completeDelegate != null)
        {
            completeDelegate(transform);
        }

        // Cleared so the completion delegate fires at most once per configuration.
        completeDelegate = null;
    }

    private IEnumerator DestroyIE()
    {
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }

    /// <summary>
    /// Receives this reward's own transform, not the tree passed to ConfigureRewards.
    /// </summary>
    public delegate void CompleteDelegate(Transform tree);

    private enum YardRewardType
    {
        Coin = 0,
        Gem = 1,
        Hardware = 2,
    }
}
