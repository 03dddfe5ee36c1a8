/*
 * Creates, persists and displays a week of daily rewards. Rewards are generated once from the
 * inspector's type list, one type per day in order, stored in MKPlayerPrefs as JSON, and reloaded
 * on later calls until UpdateDailyRewards regenerates them. Coin, gem and treat amounts come from
 * ranges in PlayerDataManager, and furniture and treat identifiers are random picks from their
 * managers. GetSpriteForReward turns a stored reward back into an icon by looking up its
 * identifier.
 */
using System;
using System.Linq;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsManager : MonoBehaviour
{
    const string prefsKey = "DailyRewards_RandomisedRewards";

	public DailyReward[] DailyRewardsRandomisedRewards { get; set; }

    [Header("Randomised")]
    [SerializeField] private DailyRewardsType[] types;

    /// <summary>
    /// Set by Awake with no guard, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static DailyRewardsManager Instance { get; private set; }
        
	void Awake()
	{
		Instance = this;
	}

    public DailyReward[] LoadDailyRewards(int week = 7)
    {
        DailyRewardsRandomisedRewards = new DailyReward[week];

        if(!MKPlayerPrefs.HasKey(prefsKey))
        {
            DailyRewardsRandomisedRewards = GenerateRandomisedDailyRewards(week);

            SaveDailyRewards();
        }
        else
        {
            var randomDailyTypesCsv = MKPlayerPrefs.GetString(prefsKey, string.Empty);
            // Once saved, the stored array is returned as it is, so its length comes from the save
            // and the week argument matters only the first time.
            DailyRewardsRandomisedRewards = JsonHelper.FromJson<DailyReward>(randomDailyTypesCsv);
        }

        return DailyRewardsRandomisedRewards;
    }

    public void SaveDailyRewards()
    {
        var returnValToJSON = JsonHelper.ToJson(DailyRewardsRandomisedRewards);

        MKPlayerPrefs.SetString(prefsKey, returnValToJSON);
        MKPlayerPrefs.Save();
    }

    public DailyReward[] UpdateDailyRewards(int week = 7)
    {
        DailyRewardsRandomisedRewards = GenerateRandomisedDailyRewards(week);

        SaveDailyRewards();
        return DailyRewardsRandomisedRewards;
    }

    public DailyReward[] GenerateRandomisedDailyRewards(int week)
    {
        // Each day takes the type at its own index, so types must hold exactly one entry per day;
        // otherwise nothing is generated and an error is logged.
        if(types.Length != week)
        {
            Debug.LogErrorFormat("Mismatch with types length and week count");
            return null;
        }

        var ret = new DailyReward[week];

        for(int i = 0; i < week; i++)
        {
            ret[i] = GenerateReward(types[i]).Value;
        }

        return ret;
    }
    
    DailyReward? GenerateReward(DailyRewardsType type)
    {
        switch(type)
        {
            case DailyRewardsType.Cat:
                
            // Cat rewards carry a null identifier, since no specific cat is chosen here.
            return new DailyReward(PlayerReward.Reward.Cat,GetRewardIdentifier(type),1,true);
            
            case DailyRewardsType.Furniture:
            
            return new DailyReward(PlayerReward.Reward.Furniture,GetRewardIdentifier(type),1,true);
            
            case DailyRewardsType.Coins:
            // Integer Random.Range excludes MaxCoins, and the draw is then rounded to the nearest
            // 100, so 1260 becomes 12.6, then 13, then 1300.
            int coin = UnityEngine.Random.Range(PlayerDataManager.Instance.DailyRewards.MinCoins,PlayerDataManager.Instance.DailyRewards.MaxCoins);
            return new DailyReward(PlayerReward.Reward.Coins,(int)(Mathf.Round(coin / 100.00f) * 100.00f),true);
            
            case DailyRewardsType.Gems:
            
            int gem = UnityEngine.Random.Range(PlayerDataManager.Instance.DailyRewards.MinGems,PlayerDataManager.Instance.DailyRewards.MaxGems);
            return new DailyReward(PlayerReward.Reward.Gems,gem,true);
            
            case DailyRewardsType.Treats:

            int treat = UnityEngine.Random.Range(PlayerDataManager.Instance.DailyRewards.MinTreats,PlayerDataManager.Instance.DailyRewards.MaxTreats);
            return new DailyReward(PlayerReward.Reward.Treat,GetRewardIdentifier(type),treat,true);
        }
        // Types with no case above, Special and Hat, produce no reward.
        return null;
    }

    string GetRewardIdentifier(DailyRewardsType type)
    {
        switch(type)
        {
            case DailyRewardsType.Cat:
            return null;

            case DailyRewardsType.Furniture:
            // Picks a random shop item for the player's current level and stores its ItemId.
            return ItemManager.Instance.GetRandomItem((int)PlayerLevel.Instance.Level,false,null).ItemId;

            case DailyRewardsType.Treats:
            // The stored identifier is TreatId, which GetSpriteForReward later passes to
            // GetTreatWithName.
            return TreatsManager.Instance.GetRandomItem().TreatId;
        }

        return string.Empty;
    }
    
    ShopItem GetShopItem(string identifier)
    {
        return ItemManager.Instance.ShopItems.FirstOrDefault(x=>x.ItemId == identifier);
    }

    ShopHatItem GetHatItem(string identifier)
    {
        return HatManager.Instance.HatItems.FirstOrDefault(x => x.ItemId == identifier);
    }

    public Sprite GetSpriteForReward(DailyReward dailyReward)
    {
        // Each reward kind resolves its icon differently: shop and hat items by ItemId, treats by
        // name, and coins and gems by fixed sprite keys.
        switch(dailyReward.reward)
        {
            case PlayerReward.Reward.Cat:
            return PlayerKitties.Instance.UnknownSilhouette;

            case PlayerReward.Reward.Furniture:
            return GetShopItem(dailyReward.identifier).SpriteThumbnail;

            case PlayerReward.Reward.Coins:
            return Singleton<SpriteLookup>.Instance.GetSprite("MainCoin");

            case PlayerReward.Reward.Gems:
            return Singleton<SpriteLookup>.Instance.GetSprite("MainGem");

            case PlayerReward.Reward.Treat:
            return TreatsManager.Instance.GetTreatWithName(dailyReward.identifier).Sprite;

            case PlayerReward.Reward.Hat:
            return GetHatItem(dailyReward.identifier).SpriteThumbnail;
        }
        
        return null;
    }

    /// <summary>
    /// Unity stores enum fields by numeric value, so inserting or reordering members changes what
    /// existing inspector type lists mean.
    /// </summary>
    public enum DailyRewardsType
    {
        Special,
        Cat,
        Furniture,
        Coins,
        Gems,
        Treats,
        Hat
    }
}

[Serializable]
public struct DailyReward
{
    public PlayerReward.Reward reward;
    public string identifier;
    public int amount;
    public bool isRandom;

    public DailyReward(PlayerReward.Reward reward, string identifier, int amount = 0, bool random=false)
    {
        this.reward = reward;
        this.identifier = identifier;
        this.amount = amount;
        this.isRandom = random;
    }

    /// <summary>
    /// For rewards with no identifier, such as coins and gems; the identifier becomes an empty
    /// string rather than null.
    /// </summary>
    public DailyReward(PlayerReward.Reward reward, int amount = 0, bool random=false)
    {
        this.reward = reward;
        this.identifier = string.Empty;
        this.amount = amount;
        this.isRandom = random;
    }
}
