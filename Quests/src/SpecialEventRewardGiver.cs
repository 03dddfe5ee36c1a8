/*
 * Describes one source of a special-event reward: a giver type, a drop chance from 0 to 1, the
 * reward it gives and a location. For Exploration givers, RewardGiver exposes the location, and
 * ConfigureReward writes that location onto the reward's furniture or hat item. For None, Purchase
 * and any other type, nothing is exposed and nothing is changed.
 */
using System;
using UnityEngine;
using TorvaRa;
using TorvaRa.SpecialEvents;

[CreateAssetMenu(fileName = "New Special Event Reward Giver.asset", menuName = "KittyKeeper/SpecialEvents/SpecialEventRewardGiver")]
public class SpecialEventRewardGiver : ScriptableObject
{
    [SerializeField]
    private SpecialEventManager.RewardGiverType type;

    /// <summary>
    /// Range limits the inspector slider to 0..1, and SpecialEventReward.GetChance returns this
    /// value unchanged.
    /// </summary>
    [SerializeField]
    [Range(0, 1)]
    protected float chance;

    [SerializeField]
    private SpecialEventReward specialEventReward;

    [SerializeField]
    private LocationItem locationItem;

    public SpecialEventManager.RewardGiverType Type
    {
        get { return type; }
    }

    public float Chance
    {
        get { return chance; }
    }

    public SpecialEventReward SpecialEventReward
    {
        get { return specialEventReward; }
    }

    public ScriptableObject RewardGiver
    {
        get
        {
            switch (type)
            {
                case SpecialEventManager.RewardGiverType.Exploration:
                    return locationItem;                    
                case SpecialEventManager.RewardGiverType.None:
                case SpecialEventManager.RewardGiverType.Purchase:
                default:
                    return null;
            }
        }
    }

    public void ConfigureReward()
    {
        ScriptableObject scriptableObject = null;

        switch (type)
        {
            case SpecialEventManager.RewardGiverType.Exploration:
                scriptableObject = SpecialEventReward.RewardItem;
                break;
            case SpecialEventManager.RewardGiverType.None:
            case SpecialEventManager.RewardGiverType.Purchase:
            default:
                break;
        }

        // Non-Exploration givers stop here without changing anything. So do Exploration givers
        // whose reward has no item, such as Coins or Gems, where RewardItem is null.
        if (scriptableObject == null)
        {
            return;
        }

        switch (SpecialEventReward.Type)
        {
            // The cast matches the field that RewardItem picks for this type, so the location is
            // set on the same asset RewardItem returned.
            case PlayerReward.Reward.Furniture:
                (scriptableObject as ShopItem).Location = this.locationItem;
                break;
            case PlayerReward.Reward.Hat:
                (scriptableObject as ShopHatItem).Location = this.locationItem;                   
                break;
            // Cat rewards have an item but take no location. Every later type has a null
            // RewardItem and has already returned above.
            case PlayerReward.Reward.Cat:
                break;
            case PlayerReward.Reward.Coins:
                break;
            case PlayerReward.Reward.Gems:
                break;
            case PlayerReward.Reward.Room:
                break;
            case PlayerReward.Reward.Keepsake:
                break;
            case PlayerReward.Reward.Toy:
                break;
            case PlayerReward.Reward.Hardware:
                break;
            case PlayerReward.Reward.XP:
                break;
            case PlayerReward.Reward.scrapbook:
                break;
            case PlayerReward.Reward.Treat:
                break;
            case PlayerReward.Reward.Chest:
                break;
            default:
                break;
        }
    }
}
