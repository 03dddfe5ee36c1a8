/*
 * Lists the cats, furniture and hats that the current special event can award, with one cell per
 * reward in three containers, each under a translated title. OnEnable fills the containers from
 * the event that SpecialEventManager reports. OnDisable destroys every cell, so the panel is
 * rebuilt from current ownership data each time it is shown. Cat and furniture titles carry an
 * owned/total tally, while hats get a plain title and always show as not owned. Tapping a cell
 * goes through SelectionDelegate, which either zooms the map to the location that gives the reward
 * or opens the event cat panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public class FindableItemsPanel : MonoBehaviour
{
    [SerializeField]
    private MapFindableCell mapFindableCellPrefab;

    [SerializeField]
    private Transform rareCatsContainer;
    [SerializeField]
    private TextMeshProUGUI rareCatsTitle;

    [SerializeField]
    private Transform furnitureContainer;
    [SerializeField]
    private TextMeshProUGUI furnitureTitle;

    [SerializeField]
    private Transform hatsContainer;
    [SerializeField]
    private TextMeshProUGUI hatsTitle;

    public Transform RareCatsContainer { get { return rareCatsContainer; } }
    public Transform FurnitureContainer { get { return furnitureContainer; } }
    public Transform HatsContainer { get { return hatsContainer; } }

    private void OnEnable()
    {
        // With no current event the containers stay empty, because OnDisable already cleared them.
        SpecialEvent specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
        if (specialEvent != null)
        {
            PopulateFindableItems(specialEvent);
        }
    }

    private void OnDisable()
    {
        ClearItems();
    }

    private void ClearItems()
    {
        // Destroy is deferred to the end of the frame, so the cells stay children of their
        // containers until then.
        foreach (Transform item in rareCatsContainer)
        {
            // Destroy each of our cells
            Destroy(item.gameObject);
        }

        foreach (Transform item in furnitureContainer)
        {
            // Destroy each of our cells
            Destroy(item.gameObject);
        }

        foreach (Transform item in hatsContainer)
        {
            // Destroy each of our cells
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Makes one cell per reward in the given container and configures it by reward type. The
    /// container is not checked against the type, so callers must pair them the way
    /// PopulateFindableItems(SpecialEvent) does.
    /// </summary>
    public void PopulateFindableItems<T>(List<T> rewards, Transform container) where T : IReward<PlayerReward>
    {        
        int currentCollected = 0;
        foreach (T reward in rewards)
        {
            MapFindableCell cell = Instantiate(mapFindableCellPrefab, container);
            if (cell == null) continue;

            // The first reward that is not a SpecialEventReward ends the whole call, and no later
            // rewards get cells.
            if (!(reward is SpecialEventReward)) return;

            SpecialEventReward specialEventReward = reward as SpecialEventReward;
            if (specialEventReward.Type == PlayerReward.Reward.Cat)
            {
                KittyItem kitty = specialEventReward.RewardItem as KittyItem;
                if (kitty == null) continue;

                string catName = kitty.Attributes.catId;
                // Counts as owned when the player's collection holds a cat whose catId matches
                // this reward's catId.
                bool kittyOwned = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == catName) != null ? true : false;
                cell.Configure(SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + catName + "-thumb"), kittyOwned);
                cell.SetSelectionDelegate(() => { SelectionDelegate(specialEventReward); });

                if (kittyOwned) currentCollected++;
                // The title is rewritten for every cat, so after the loop it holds the full tally.
                // For example, with three cat rewards of which one is owned, it ends with "(1/3)"
                // after the translated title.
                rareCatsTitle.text = string.Format("{0} <size=-10>({1}/{2})</size>",
                    Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/RareCats/Title"),
                    currentCollected,
                    rewards.Count);
                continue;
            }

            if (specialEventReward.Type == PlayerReward.Reward.Furniture)
            {
                ShopItem furniture = specialEventReward.RewardItem as ShopItem;
                if (furniture == null) continue;

                bool furnitureOwned = ItemManager.Instance.GetItemOwned(furniture);
                cell.Configure(furniture.SpriteThumbnail, furnitureOwned);
                cell.SetSelectionDelegate(() => { SelectionDelegate(specialEventReward); });

                if (furnitureOwned) currentCollected++;
                furnitureTitle.text = string.Format("{0} <size=-10>({1}/{2})</size>",
                    Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/Furniture/Title"),
                    currentCollected,
                    rewards.Count);
                continue;
            }

            if (specialEventReward.Type == PlayerReward.Reward.Hat)
            {
                ShopHatItem hatItem = specialEventReward.RewardItem as ShopHatItem;
                if (hatItem == null) continue;

                // Hats always pass false, so their cells never show as owned and no count is kept
                // for them.
                cell.Configure(hatItem.SpriteThumbnail, false);
                cell.SetSelectionDelegate(() => { SelectionDelegate(specialEventReward); });


                hatsTitle.text = string.Format("{0}",
                    Translation.Get("Panels/MapPanel/ZoomedView/ChanceToFind/Hats/Title"));
                continue;
            }
        }
    }

    void SelectionDelegate(SpecialEventReward specialEventReward = null)
    {
        // The parameter defaults to null, so a call with no argument does nothing.
        if (specialEventReward == null) return;
        
        SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
        if (currentEvent != null)
        {
            SpecialEventRewardGiver rewardGiver = currentEvent.GetRewardGiver(specialEventReward);
            // The reward giver decides the action: exploration rewards zoom the map to the giver's
            // location, purchase rewards open the event cat panel on one fixed kitty, and any
            // other type does nothing.
            switch (rewardGiver.Type)
            {
                case SpecialEventManager.RewardGiverType.Exploration:
                    LocationItem location = rewardGiver.RewardGiver as LocationItem;
                    MapManager.Instance.ZoomToLocation(MapManager.Instance.GetMapLocationFromLocationItem(location), false, false);
                    break;
                case SpecialEventManager.RewardGiverType.Purchase:
                    Singleton<PanelManager>.Instance.GetPanel<EventCatPanel>()
                        .ShowWithKitty(KittyManager.Instance.Nosfurratu);
                    break;
                default:
                    break;
            }
        }
    }

    public void PopulateFindableItems(SpecialEvent specialEvent)
    {
        if (specialEvent == null) return;

        PopulateFindableItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Cat), RareCatsContainer);
        PopulateFindableItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Furniture), FurnitureContainer);
        PopulateFindableItems(specialEvent.GetRewardsOfType(PlayerReward.Reward.Hat), HatsContainer);
    }

    public void OnExplore()
    {

    }
}
