/*
 * Shows a quest reward's icon on this object's Image, chosen by currency type. Setting QuestReward
 * copies its type and redraws, while setting RewardType alone redraws using the stored reward's
 * item id. Coin, gem and XP use fixed sprites from the lookup. Hardware and furniture look their
 * item up by id and leave the sprite unchanged if nothing matches.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Linq;
using static Reward;

public class QuestRewardCell : MonoBehaviour
{
    private QuestReward reward;
    private CurrencyTypes rewardType;

    [SerializeField] private TextMeshProUGUI amount;

    public QuestReward QuestReward
    {
        get
        {
            return reward;
        }
        set
        {
            reward = value;
            // The type is copied, so a later RewardType change alters only this cell's display,
            // not the reward.
            this.rewardType = reward.type;
            UpdateRewardType();
        }
    }

    public CurrencyTypes RewardType
    {
        get
        {
            return rewardType;
        }
        set
        {
            rewardType = value;
            UpdateRewardType();
        }
    }

    public TextMeshProUGUI Amount
    {
        get
        {
            return amount;
        }
    }

    public void UpdateRewardType()
    {
        switch (rewardType)
        {
            case CurrencyTypes.Coin:
                GetComponent<Image>().sprite = SpriteLookup.Instance.GetSprite("Coin_Shadow");
                break;
            case CurrencyTypes.Gem:
                GetComponent<Image>().sprite = SpriteLookup.Instance.GetSprite("Gem_Shadow");
                break;
            case CurrencyTypes.XP:
                GetComponent<Image>().sprite = SpriteLookup.Instance.GetSprite("Star_Shadow");
                break;
            case CurrencyTypes.Hardware:
                // The hardware and furniture cases read reward.itemId, so a reward must be set
                // before RewardType selects either of them.
                MaterialItem rewardMaterial = HardwareManager.Instance.GetHardwareItem(reward.itemId);
                if (rewardMaterial != null)
                {
                    GetComponent<Image>().sprite = rewardMaterial.Sprite;
                }
                break;
            case CurrencyTypes.Furniture:
                ShopItem rewardFurniture = ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == reward.itemId);
                if (rewardFurniture != null)
                {
                    GetComponent<Image>().sprite = rewardFurniture.SpriteThumbnail;
                }
                break;
        }
        // Applied on every call, including unlisted types that keep the current sprite.
        GetComponent<Image>().preserveAspect = true;
    }

}
