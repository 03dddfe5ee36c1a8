/*
 * Fills a content parent with one findable cell for each special-event reward, marking the cats
 * and furniture the player owns. The non-generic overload gathers a location's exploration rewards
 * as cats, then furniture, then hats, and appends each set to the same parent. It hides the
 * container when no cell was added. Disabling the object destroys the cells.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventItemsContainer : MonoBehaviour
{
    [SerializeField]
    private Transform contentParent;

    [SerializeField]
    private MapFindableCell findableCellPrefab;

    private void ClearItems()
    {
        // Destroy takes effect at the end of the frame, so the children stay in the transform
        // during this loop and are counted by childCount until then.
        foreach (Transform child in contentParent)
        {
            Destroy(child.gameObject);
        }
    }

    public void ConfigureWithItems<T>(List<T> rewards) where T : IReward<PlayerReward>
    {
        MapFindableCell cell;
        string kittyId;
        bool owned;
        
        foreach (var item in rewards)
        {
            // The cell is created before the reward checks, so a reward skipped below still has a
            // cell under the parent.
            cell = Instantiate(findableCellPrefab, contentParent);
            if (cell == null)
            {
                continue;
            }
            
            if (!(item is SpecialEventReward))
            {
                // A reward that is not a SpecialEventReward ends the whole call, not just this
                // item.
                return;
            }
            
            var spReward = item as SpecialEventReward;
            if (spReward.Type == PlayerReward.Reward.Cat)
            {
                KittyItem kitty = spReward.RewardItem as KittyItem;
                if (kitty == null)
                {
                    continue;
                }
                kittyId = kitty.Attributes.catId;

                // A cat is owned when any collected cat has the same catId. Its thumbnail loads
                // from a path such as Kitties/Thumbs/{catId}-thumb.
                owned = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == kittyId) != null;
                cell.Configure(SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + kittyId + "-thumb"), owned);
            }
            else if (spReward.Type == PlayerReward.Reward.Furniture)
            {
                ShopItem furniture = spReward.RewardItem as ShopItem;
                if (furniture == null)
                {
                    continue;
                }
                
                owned = ItemManager.Instance.GetItemOwned(furniture);
								cell.Configure (furniture.SpriteThumbnail, owned);
            }
            else if (spReward.Type == PlayerReward.Reward.Hat)
            {
                ShopHatItem hat = spReward.RewardItem as ShopHatItem;
                if (hat == null)
                {
                    continue;
                }
                
                // Hats are always shown as not owned.
                cell.Configure(hat.SpriteThumbnail, false);
            }
        }

    }

    public void ConfigureWithItems(SpecialEvent specialEvent, LocationItem location) 
    {
        if (specialEvent == null)
        {
            return;
        }
        
        ConfigureWithItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Cat, SpecialEventManager.RewardGiverType.Exploration, location));
        ConfigureWithItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Furniture, SpecialEventManager.RewardGiverType.Exploration, location));
        ConfigureWithItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Hat, SpecialEventManager.RewardGiverType.Exploration, location));
        
        // The container shows only if at least one of the three calls added a cell.
        gameObject.SetActive( contentParent.childCount > 0 );
    }

    private void OnDisable()
    {
        ClearItems();
    }
}
