/*
 * Defines a special-event reward asset. It wraps a PlayerReward and holds one candidate item for
 * each item kind, plus a candy amount; the reward's type decides which item RewardItem returns.
 * Applying the reward goes through SpecialEventManager. The drop chance is looked up by finding
 * the giver that the current event links to this reward. GetSpriteForReward reads sprites only for
 * furniture and hat rewards and logs for every other type.
 */
using System;
using UnityEngine;
using TorvaRa;
using TorvaRa.SpecialEvents;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Special Event Reward.asset", menuName = "KittyKeeper/SpecialEvents/SpecialEventReward")]
public class SpecialEventReward : ScriptableObject, IReward<PlayerReward>
{
    /// <summary>
    /// This is the source of the reward type, since Type and RewardItem both read reward.type. The
    /// item fields below matter only for the type selected here.
    /// </summary>
    [SerializeField]
    private PlayerReward reward;

    [SerializeField]
    private KittyItem kittyItemReward;

    [SerializeField]
    private ShopHatItem shopHatItemReward;

    [SerializeField]
    private ShopItem furnitureItemReward;

    [SerializeField]
    [Header("Candy amount")]
    private int candyAmount;

    // IReward

    public PlayerReward.Reward Type
    {
        get { return reward.type; }
    }

    // candy

    public int CandyAmount
    {
        get { return candyAmount; }
    }

    // item

    public ScriptableObject RewardItem
    {
        get
        {
            // Only Cat, Furniture and Hat map to an item field. Coins, Gems, Chest and every other
            // value return null, so callers must handle a null item.
            switch (reward.type)
            {
                case PlayerReward.Reward.Cat:
                    return kittyItemReward;
                case PlayerReward.Reward.Furniture:
                    return furnitureItemReward;
                case PlayerReward.Reward.Hat:
                    return shopHatItemReward;
                case PlayerReward.Reward.Coins:
                case PlayerReward.Reward.Gems:
                case PlayerReward.Reward.Chest:
                default:                                  
                    return null;
            }
        }
    }

    // chance

    public float Chance
    {
        // The chance is not stored on this asset. It is looked up again on each read, through the
        // current event's giver for this reward.
        get { return GetChance(this); }
    }

    public PlayerReward GetReward()
    {
        return this.reward;
    }

    // functions

    public void ApplyReward()
    {
        SpecialEventManager.ApplyReward(this);
    }

    public void ApplyWithParticles(Vector3 originScreenPos)
    {
        SpecialEventManager.ApplyWithParticles(this, originScreenPos);
    }

    public static Sprite GetSpriteForReward(SpecialEventReward specialEventReward)
    {
        Sprite sprite = null;

        switch (specialEventReward.Type)
        {
            case PlayerReward.Reward.Furniture:
                sprite = (specialEventReward.RewardItem as ShopItem).Sprite;
                break;

            case PlayerReward.Reward.Hat:
                sprite = (specialEventReward.RewardItem as ShopHatItem).Sprite;
                break;

            case PlayerReward.Reward.Coins:
            case PlayerReward.Reward.Gems:
            case PlayerReward.Reward.Cat:
            case PlayerReward.Reward.Chest:
            default:
                Debug.Log("Sprite getter not implemented for item");
                break;
        }                              

        // This is also reached for every type the switch above does not handle, so those types log
        // twice and return null.
        if (sprite == null)
        {
            Debug.Log("unable to find sprite");
        }

        return sprite;
    }

    /// <summary>
    /// Returns 0 when there is no current event or the event has no giver for this reward, and logs
    /// which lookup failed. A 0 can therefore mean either a real zero chance or a missing link.
    /// </summary>
    public static float GetChance(SpecialEventReward specialEventReward)
    {
        float chance = 0f;

        var specialEvent = SpecialEventManager.Instance.GetCurrentEvent();

        if (specialEvent != null)
        {
            var rewardGiver = specialEvent.GetRewardGiver(specialEventReward);

            if (rewardGiver != null)
            {
                chance = rewardGiver.Chance;           
            }
            else
            {
                Debug.Log("reward giver not found special event reward giver");
            }
        }
        else
        {
            Debug.Log("reward not connected to a current special event");
        }

        return chance;
    }
}
