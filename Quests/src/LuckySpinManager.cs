/*
 * Builds and serves the lucky spin wheel's rewards. On Start it creates the pref-backed last spin
 * date and spin count, registers a debug reset and fills the rewards list. Each reward type gets
 * as many slots as its inspector count, with values rolled from the lucky spin settings and
 * identifiers picked from the item, hardware and treat managers, and the list is then shuffled.
 * The wheel reads slots by index through GetReward, sizes each slot with AnglePerItem, and asks
 * for each slot's sprite and amount text. CheckForFreeSpin clears the spin count once the cooldown
 * in hours has passed since the stored date.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Manages the lucky spin wheel
/// </summary>
public class LuckySpinManager : MonoBehaviour 
{
    public static LuckySpinManager Instance { get; private set; }

    const string prefsKey = "LuckySpinManager_LastSpinDate";
    const string spinCountPrefsKey = "LuckySpinManager_SpinCount";

    /// <summary>
    /// This is the upper bound for each inspector count below, so each reward type fills at most
    /// this many slots.
    /// </summary>
    const int REWARDS_COUNT = 2;

    public enum LuckySpinRewardType
    {
        Gift,
        Cat,
        Furniture,
        Coins,
        Gems,
        Hardware,
        Treats
    }

    [Serializable]
    public struct LuckySpinReward
    {
        public LuckySpinManager.LuckySpinRewardType type;
        public int amount;
        public string identifier;

        public LuckySpinReward(LuckySpinRewardType type, int amount, string identifier = null)
        {
            this.type  = type;
            this.amount = amount;
            this.identifier = identifier;
        }
    }

    [Header("Reward types (total count: 8)")]
    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfCatRewards;

    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfFurnitureRewards;

    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfCoinRewards;

    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfGemRewards;

    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfHardwareRewards;

    [SerializeField, Range(0, REWARDS_COUNT)]
    private int numberOfTreatRewards;

    [Header("Audio for spins")]
    [SerializeField]
    private AudioClip spinLoopClip;

    [SerializeField]
    private AudioClip spinSlowClip;

    [Header("Audio for rewards")]
    [SerializeField]
    private AudioClip rewardRevealClip;

    [SerializeField]
    private AudioClip catRewardClip;

    [SerializeField]
    private AudioClip furnitureRewardClip;

    [SerializeField]
    private AudioClip coinRewardClip;

    [SerializeField]
    private AudioClip gemRewardClip;

    [SerializeField]
    private AudioClip hardwareRewardClip;

    [SerializeField]
    private AudioClip treatRewardClip;

    /// <summary>
    /// The list is serialized so the generated rewards can be seen in the inspector, and
    /// GenerateRewardTypes replaces its contents.
    /// </summary>
    [Header("Generated rewards (populated on runtime)")]
    [SerializeField]
    private List<LuckySpinReward> rewards;

    ObservablePrefDateTime lastSpinDate;
    public ObservablePrefDateTime LastSpinDate { get { return lastSpinDate; } set { lastSpinDate = value; } }

    ObservablePrefInt _spinCount;
    public ObservablePrefInt SpinCount { get { return _spinCount; } set { _spinCount = value; } }

    public AudioClip SpinLoopClip { get { return spinLoopClip; } }
    public AudioClip SpinSlowClip { get { return spinSlowClip; } }

    public AudioClip RewardRevealClip { get { return rewardRevealClip; } }
    public AudioClip CatRewardClip { get { return catRewardClip; } }
    public AudioClip FurnitureRewardClip { get { return furnitureRewardClip; } }
    public AudioClip CoinRewardClip { get { return coinRewardClip; } }
    public AudioClip GemRewardClip { get { return gemRewardClip; } }
    public AudioClip HardwareRewardClip { get { return hardwareRewardClip; } }
    public AudioClip TreatRewardClip { get { return treatRewardClip; } }

    public List<LuckySpinReward> Rewards { get { return rewards; } }
    /// <summary>
    /// Each slot gets an equal slice of the circle; for example, 8 rewards give 45 degrees each.
    /// </summary>
    public float AnglePerItem {  get { return 360f / Rewards.Count; } }

    /// <summary>
    /// Unlike the other managers here, a later instance replaces the earlier one as Instance.
    /// </summary>
    void Awake ()
    {
        Instance = this;
    }

    void Start ()
    {
        // DateTime.MaxValue is the default when nothing is stored, and it is also the value that
        // the resets write back.
        LastSpinDate = new ObservablePrefDateTime(prefsKey, DateTime.MaxValue);
        SpinCount = new ObservablePrefInt(spinCountPrefsKey, 0);

        DebugMenu.Instance.SetFunction("ResetLuckySpin", "Reset Lucky Spin", DebugResetLuckySpin);

		GenerateRewardTypes();

	}

	/// <summary>
	/// Resets the lucky spin manager.
	/// </summary>
    void DebugResetLuckySpin()
    {
        SpinCount.Value = 0;
        LastSpinDate.Value = DateTime.MaxValue;

        DebugMenu.Instance.Close();
    }

    /// <summary>
    /// The existing list is reused when there is one, so anyone holding the Rewards reference sees
    /// the new contents.
    /// </summary>
    public void GenerateRewardTypes()
    {
        if (rewards == null)
        {
            rewards = new List<LuckySpinReward>();
        }
        else
        {
            rewards.Clear();
        }
			
        for (var i = 0; i < numberOfCatRewards; i++)
        {
                rewards.Add(GenerateReward(LuckySpinRewardType.Cat).Value);
        }

        for (var i = 0; i < numberOfFurnitureRewards; i++)
        {
            rewards.Add(GenerateReward(LuckySpinRewardType.Furniture).Value);
        }

        for (var i = 0; i < numberOfCoinRewards; i++)
        {
            rewards.Add(GenerateReward(LuckySpinRewardType.Coins).Value);
        }

        for (var i = 0; i < numberOfGemRewards; i++)
        {
            rewards.Add(GenerateReward(LuckySpinRewardType.Gems).Value);
        }

        for (var i = 0; i < numberOfHardwareRewards; i++)
        {
            rewards.Add(GenerateReward(LuckySpinRewardType.Hardware).Value);
        }

        for (var i = 0; i < numberOfTreatRewards; i++)
        {
                rewards.Add(GenerateReward(LuckySpinRewardType.Treats).Value);
        }

        // The list is shuffled after filling so that slots of one type are not grouped together on
        // the wheel.
        rewards.Shuffle<LuckySpinReward>();
    }

    /// <summary>
    /// This returns null only for Gift, which GenerateRewardTypes never requests, so its .Value
    /// calls always get a reward.
    /// </summary>
    LuckySpinReward? GenerateReward(LuckySpinRewardType type)
    {
        switch (type)
        {
            case LuckySpinRewardType.Gift:
                break;

            case LuckySpinRewardType.Cat:
            case LuckySpinRewardType.Furniture:
            {
                // Cat and furniture slots always carry an amount of 1, and a cat slot's identifier
                // is null.
                return new LuckySpinReward(type, 1, GetRewardIdentifier(type));
            }

            case LuckySpinRewardType.Coins:
            {
                // Unity's integer Random.Range excludes the maximum, so MaxCoins itself is never
                // rolled.
                var amount = UnityEngine.Random.Range(PlayerDataManager.Instance.LuckySpin.MinCoins, PlayerDataManager.Instance.LuckySpin.MaxCoins);

                // Coins are rounded to the nearest hundred; for example, a roll of 1260 becomes
                // 12.6, rounds to 13 and gives 1300.
                return new LuckySpinReward(type, (int)(Mathf.Round(amount / 100f) * 100));
            }

            case LuckySpinRewardType.Gems:
            {
                var amount = UnityEngine.Random.Range(PlayerDataManager.Instance.LuckySpin.MinGems, PlayerDataManager.Instance.LuckySpin.MaxGems);

                return new LuckySpinReward(type, amount);
            }

            case LuckySpinRewardType.Hardware:
            {
                var amount = UnityEngine.Random.Range(PlayerDataManager.Instance.LuckySpin.MinHardware, PlayerDataManager.Instance.LuckySpin.MaxHardware);

                return new LuckySpinReward(type, amount, GetRewardIdentifier(type));
            }

            case LuckySpinRewardType.Treats:
            {
                var amount = UnityEngine.Random.Range(PlayerDataManager.Instance.LuckySpin.MinTreats, PlayerDataManager.Instance.LuckySpin.MaxTreats);

                return new LuckySpinReward(type, amount, GetRewardIdentifier(type));
            }
        }

        return null;
    }

    string GetRewardIdentifier(LuckySpinRewardType type)
    {
        switch (type)
        {
            case LuckySpinRewardType.Gift:
                return string.Empty;

            case LuckySpinRewardType.Cat:
                return null;

            case LuckySpinRewardType.Furniture:
            {
                // The furniture level is the player level plus an offset that the lucky spin
                // settings work out from that level, and a random shop item is drawn for the
                // result.
                var level = (int)PlayerLevel.Instance.Level + PlayerDataManager.Instance.LuckySpin.GetFurnitureLevelOffset((int)PlayerLevel.Instance.Level);
                return ItemManager.Instance.GetRandomItem(level).ItemId;
            }

            case LuckySpinRewardType.Hardware:
            {
                string terracedGardenIdentifier = HouseController.Instance.TerracedGardenFY02Identifier;

                // Until the terraced garden has been renovated, only give paint brushes
                if (!HouseController.Instance.RoomsRenovated.Contains(HouseController.Instance.GetRoom(terracedGardenIdentifier)))
                {
                    return HardwareManager.Instance.GetRandomItem(new List<MaterialItem>{ HardwareManager.Instance.GetHardwareItem("paintBrush")}).MaterialKey;
                }

                return HardwareManager.Instance.GetRandomItem().MaterialKey;
            }

            case LuckySpinRewardType.Treats:
            {
                return TreatsManager.Instance.GetRandomItem().TreatId;
            }
        }

        return string.Empty;
    }

    public LuckySpinReward? GetReward(int pos)
    {
        // A position out of range, including any index into an empty list, returns null instead of
        // throwing.
        if (pos < 0 || pos > rewards.Count - 1) { return null; }

        return rewards[pos];
    }

    public Sprite GetSpriteForReward(LuckySpinReward reward)
    {
        switch (reward.type)
        {
            case LuckySpinRewardType.Gift:
            {
                // The gift sprite is chosen again on every call, half the time the unknown
                // silhouette and half the time the shop thumbnail, so repeated calls for one
                // reward can differ.
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    return PlayerKitties.Instance.UnknownSilhouette;
                }
                else
                {
                    ShopItem shopItem = GetShopItem(reward.identifier);
                    return shopItem.SpriteThumbnail;
                }
            }

            case LuckySpinRewardType.Cat:
            {
                return PlayerKitties.Instance.UnknownSilhouette;
            }

            case LuckySpinRewardType.Furniture:
            {
                ShopItem shopItem = GetShopItem(reward.identifier);
                return shopItem.SpriteThumbnail;
            }

            case LuckySpinRewardType.Coins:
            {
                return SpriteLookup.Instance.GetSprite("MainCoin");
            }

            case LuckySpinRewardType.Gems:
            {
                return SpriteLookup.Instance.GetSprite("MainGem");
            }

            case LuckySpinRewardType.Hardware:
            {
                MaterialItem materialItem = HardwareManager.Instance.GetHardwareItem(reward.identifier);
                return materialItem.Sprite;
            }

            case LuckySpinRewardType.Treats:
            {
                TreatItem treatItem = TreatsManager.Instance.GetTreatWithName(reward.identifier);
                return treatItem.Sprite;
            }
        }

        return null;
    }

    public string GetItemAmount(LuckySpinReward reward)
    {
        switch (reward.type)
        {
            // Cat and furniture slots show no number, since their amount is always 1.
            case LuckySpinRewardType.Cat:
            case LuckySpinRewardType.Furniture:
                return string.Empty;

            default:
                // The "n0" format adds group separators and no decimals; for example, 1200 shows
                // as "1,200" under an English culture.
                return string.Format("{0}", reward.amount.ToString("n0"));
        }
    }

    private ShopItem GetShopItem(string identifier)
    {
        return ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == identifier);
    }

    public void CheckForFreeSpin()
    {
        // Once the hours since the stored date reach the configured cooldown, the count is cleared
        // and the date goes back to DateTime.MaxValue, the same state a debug reset leaves.
        if ((DateTime.Now - LastSpinDate).TotalHours >= PlayerDataManager.Instance.LuckySpin.SpinCountCooldown)
        {
            SpinCount.Value = 0;
            LastSpinDate.Value = DateTime.MaxValue;
        }
    }
}
