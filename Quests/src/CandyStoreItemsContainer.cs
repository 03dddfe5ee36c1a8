/*
 * The candy store's category in the inventory shop panel. GetCells builds one cell per reward of
 * the current special event: cats and furniture from its purchase rewards, then hats from its
 * exploration rewards. Selecting a cell records the chosen item and its candy price, fills the
 * shared preview cell, and sets the panel's main button text and enabled state. GetMainButtonTitle
 * and MainButtonPressed branch on the same item type and ownership tests, so the label shown
 * matches what a press does. A purchase deducts candy, applies a cat, furniture or hat reward,
 * hides the panel and reports an analytics event.
 */
using System.Collections.Generic;
using TorvaRa;
using TMPro;
using UnityEngine;

[CreateAssetMenu(fileName = "New Candy Store Items Container.asset", menuName = "KittyKeeper/StoreCategoryContainers/CandyStoreItemsContainer")]
public class CandyStoreItemsContainer : InventoryShopPanelCategoryContainer
{
    /// <summary>
    /// Looked up from PanelManager on every read rather than cached, so it always returns whatever
    /// panel instance PanelManager currently holds.
    /// </summary>
    private CandyStorePanel CandyStorePanel
    {
        get
        {
            return Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>();
        }
    }

    private void Awake()
    {
    }

    /// <summary>
    /// The panel's single preview cell, shared by every reward cell; each selection callback
    /// rewrites it for the chosen item.
    /// </summary>
    private StorePreviewCell previewCell;

    private SpecialEvent specialEvent;

    /// <summary>
    /// Set only by a cell's selection callback. While it is null, the main button title is empty
    /// and pressing the button does nothing.
    /// </summary>
    private ScriptableObject selectedRewardItem;
    /// <summary>
    /// The price of the selected reward. It is read for the candy check, the cost label and the
    /// amount deducted on purchase.
    /// </summary>
    private int selectedCandyAmount;

    /// <summary>
    /// Written only by UpdateShopTitle; while it is empty, ContainerTitle builds the title from
    /// specialEvent instead.
    /// </summary>
    private string specialEventShopTitle = string.Empty;

    /// <summary>
    /// The sprite name depends on the current event, so this must be read only after specialEvent
    /// is set.
    /// </summary>
    private string PriceFormatIcon
    {
        get
        {
            return string.Format("<sprite name=\"{0}\">", SpecialEventManager.GetCurrencyName(specialEvent));
        }
    }

    private string PriceFormat
    {
        get
        {
            // For a currency named "Pumpkin" this gives "<sprite name=\"Pumpkin\"> {0}", so a
            // price of 1500 renders as the sprite followed by "1,500" in cultures with a comma
            // group separator.
            return PriceFormatIcon + " {0}";
        }
    }

    /// <summary>
    /// A cached title wins over one built from the event; with neither, the base title is used.
    /// </summary>
    public override string ContainerTitle
    {
        get
        {
            if (!string.IsNullOrEmpty(specialEventShopTitle))
            {
                return specialEventShopTitle;
            }

            if (specialEvent != null)
            {
                // An event named "Halloween" looks up
                // "SpecialEvents/Halloween/CandyStorePanel/Title"; if that term has no
                // translation, Translation.Get returns the term text itself.
                return Translation.Get("SpecialEvents/{0}/CandyStorePanel/Title", specialEvent.name);
            }

            return base.ContainerTitle;
        }
    }
    /// <summary>
    /// Caches the live event so that ContainerTitle and PriceFormat have one to read even before
    /// GetCells runs.
    /// </summary>
    public override void CategorySelected()
    {
        specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
    }

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        // Fetched only on the first fill and reused on later fills.
        if (previewCell == null)
        {
            this.previewCell = (StorePreviewCell)Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>().PanelPreviewCell;
        }
        // A fresh list replaces the previous one on each fill, and GetCellForItem searches
        // whichever list was built last.
        cells = new List<InventoryShopPanelCell>();

        // The event is fetched again here, so cells match the event live at fill time; with no
        // event, the list stays empty.
        specialEvent = SpecialEventManager.Instance.GetCurrentEvent();

        if (specialEvent == null)
        {
            return cells; 
        }

        var catRewards = specialEvent.GetRewardsOfType(PlayerReward.Reward.Cat, SpecialEventManager.RewardGiverType.Purchase);
        var furnitureRewards =
            specialEvent.GetRewardsOfType(PlayerReward.Reward.Furniture, SpecialEventManager.RewardGiverType.Purchase);
        // Hats are taken from exploration rewards while cats and furniture come from purchase
        // rewards.
        var hatRewards = specialEvent.GetRewardsOfType(PlayerReward.Reward.Hat, SpecialEventManager.RewardGiverType.Exploration);
        // The append order fixes the cell order: cats, then furniture, then hats. Because cell 0
        // is auto-selected below, the default selection is the first cat, or the first furniture
        // item when there are no cats.
        var combinedRewards = new List<IReward<PlayerReward>>();
        combinedRewards.AddRange(catRewards);
        combinedRewards.AddRange(furnitureRewards);
        combinedRewards.AddRange(hatRewards);

        foreach (var reward in combinedRewards)
        {
            // A cell is created and added for every reward, even one that is not a
            // SpecialEventReward; such a cell stays unconfigured.
            var cellObj = Instantiate(cellPrefab, cellParent);
            var candyCell = cellObj.GetComponent<InventoryShopPanelCell>();
            this.cells.Add(candyCell);

            var specialEventReward = reward as SpecialEventReward;
            if (specialEventReward == null)
            {
                continue;
            }

            (candyCell as CandyStoreItemCell).Configure(specialEventReward , delegate(ScriptableObject rewardItem, int candyAmount) 
            {
                // Both values are stored first because GetMainButtonTitle, called just below,
                // reads them. The callback also runs for the forced selection of cell 0.
                selectedRewardItem = rewardItem;
                selectedCandyAmount = candyAmount;

                // Only kitties, furniture and hats refill the preview and button text; a reward
                // item of any other type leaves both as the previous selection set them.
                if (rewardItem is KittyItem)
                {
                    previewCell.ConfigureForKittyItem((rewardItem as KittyItem).Attributes);
                    CandyStorePanel.MainButton.SetText(GetMainButtonTitle());
                }

                if (rewardItem is ShopFurnitureItem)
                {
                    previewCell.ConfigureCellForFurnitureItem(rewardItem as ShopFurnitureItem);
                    CandyStorePanel.MainButton.SetText(GetMainButtonTitle());
                }

                if (rewardItem is ShopHatItem)
                {
                    previewCell.ConfigureCellForHatItem(rewardItem as ShopHatItem);
                    CandyStorePanel.MainButton.SetText(GetMainButtonTitle());
                }

                // This is the default enabled state: on only if the balance covers the price. The
                // IAP furniture branch below may override it.
                CandyStorePanel.MainButton.Interactable = Singleton<CandyManager>.Instance.CanSpendCandy(selectedCandyAmount);
                
                var shopFurnitureItem = rewardItem as ShopFurnitureItem;
                if (shopFurnitureItem != null)
                {
                    // Non-IAP furniture stops at the candy check above.
                    if (!shopFurnitureItem.IapItem)
                    {
                        return;
                    }

                    // While the event's special offer is unpurchased, IAP furniture keeps the
                    // button enabled so the offer can be bought with no candy check.
                    if (specialEvent.SpecialOfferIAP != null &&
                        !TorvaRa.MKIAPManager.HasPurchasedItem(specialEvent.SpecialOfferIAP.friendlyID))
                    {
                        CandyStorePanel.MainButton.Interactable = true;
                        return;
                    }

                    // Once the special offer has been bought, IAP furniture falls back to the same
                    // candy check as other items.
                    CandyStorePanel.MainButton.Interactable = Singleton<CandyManager>.Instance.CanSpendCandy(selectedCandyAmount);
                }

            }, PriceFormat);
        }

        // Selecting the first cell fills the preview and button title at once.
        if (cells.Count > 0)
        {
            this.cells[0].OnCellSelected();
        }
        return this.cells;
    }

    /// <summary>
    /// Matches by reference against each cell's Item and returns null when there are no cells or
    /// none match. Every cell is treated as a CandyStoreItemCell.
    /// </summary>
    public InventoryShopPanelCell GetCellForItem(ShopItem item)
    {
        if (cells == null || cells.Count == 0)
        {
            return null;
        }

        foreach (var cell in cells)
        {
            if ((cell as CandyStoreItemCell).Item == item)
            {
                return cell;
            }
        }

        return null;
    }

    /// <summary>
    /// The candy store has no sub-category tabs.
    /// </summary>
    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
    {
        return null;
    }

    /// <summary>
    /// Also hides the mini gift boxes as a side effect; only the Snowy branch turns them back on.
    /// </summary>
    public override string GetMainButtonTitle()
    {
        var panel = Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>();
        panel.miniGiftBoxes.gameObject.SetActive(false);

        // With no selection the gift boxes stay hidden, because they were switched off above.
        if (this.selectedRewardItem == null)
        {
            return string.Empty;
        }

        // Order matters: buyable and not owned gives Purchase; owned gives View; Snowy not owned
        // shows the gift boxes with no text; anything else shows the candy cost.
        if (selectedRewardItem is KittyItem)
        {
            var kitty = selectedRewardItem as KittyItem;
            if (kitty.Purchasable && !PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
            {
                return Translation.Get("Panels/Common/Term/Purchase");
            }
            else if (PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
            {
                return Translation.Get("Panels/Common/Term/View");
            }
            else if (kitty.Attributes.catId == PlayerKitties.Instance.SnowyIdentifier)
            {
                panel.miniGiftBoxes.gameObject.SetActive(true);
                return string.Empty;
            }
            else
            {
                return CandyCostText();
            }
        }

        if (this.selectedRewardItem is ShopFurnitureItem)
        {
            // Unowned IAP furniture is labelled Purchase. Owned IAP furniture and all candy-priced
            // furniture show the candy cost instead.
            var furniture = (selectedRewardItem as ShopItem);
            if (((ShopFurnitureItem) furniture).IapItem && !ItemManager.Instance.GetItemOwned(furniture))
            {
                return Translation.Get("Panels/Common/Term/Purchase");
            }

            return CandyCostText();
        }

        if (this.selectedRewardItem is ShopHatItem)
        {
            // Hats always show the candy cost, whether or not they are already unlocked.
            return CandyCostText();
        }

        return string.Empty;
    }

    /// <summary>
    /// Fills PriceFormat with the selected price formatted with group separators; with no special
    /// event to read, the sprite name comes from whatever GetCurrencyName returns for null.
    /// </summary>
    private string CandyCostText()
    {
        return string.Format(PriceFormat, this.selectedCandyAmount.ToString("n0"));
    }

    /// <summary>
    /// Sends the four fields under the given event key. Callers pass the post-purchase balance as
    /// candyAmount.
    /// </summary>
    private void ReportAnalyticsEvent(string key, string type, string identifier, string name, int candyAmount)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
            { "type", type },
            { "identifier", identifier },
            { "name", name },
            { "candyAmount", candyAmount },
        };

        MKAnalytics.ReportKittyEvent(key, dict);
    }

    /// <summary>
    /// The branches mirror GetMainButtonTitle, so a new case added there needs a matching case
    /// here, or the button label and its action drift apart.
    /// </summary>
    public override void MainButtonPressed()
    {
        if (this.selectedRewardItem == null)
        {
            return;
        }

        if (selectedRewardItem is KittyItem)
        {
            var kitty = selectedRewardItem as KittyItem;
            if (kitty.Purchasable && !PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
            {
                // A purchasable cat is bought through EventCatPanel; no candy is spent on this
                // path.
                var eventPanel = Singleton<PanelManager>.Instance.GetPanel<EventCatPanel>();
                eventPanel.ShowWithKitty(kitty);
                return;
            }
            else if (PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
            {
                // An owned cat that is in a room opens its camera; otherwise the collection opens,
                // filtered UltraRare for Snowy and Special for other cats.
                var obj = HouseController.Instance.FindCatInRooms(kitty.Attributes.catId);
                if (obj != null)
                {
                    MasterCamera.Instance.EnterKittyCam(obj.GetComponent<KittyController>(), false);
                    // CanHideMapPanel is set before Hide on every path that closes the panel here.
                    CandyStorePanel.CanHideMapPanel = true;
                    CandyStorePanel.Hide();
                }
                else
                {
                    if (kitty.Attributes.catId == PlayerKitties.Instance.SnowyIdentifier)
                    {
                        Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>().ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection, null, KittyController.Rarity.UltraRare);
                    }
                    else
                    {
                        Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>().ConfigureWithType(InventoryCatCollectionPanel.CollectionType.Collection, null, KittyController.Rarity.Special);
                    }
                    CandyStorePanel.CanHideMapPanel = true;
                    CandyStorePanel.Hide();
                }
                return;
            }
            else
            {
                // An unowned Snowy can't be bought with candy; a dialogue is shown instead.
                if (kitty.Attributes.catId == PlayerKitties.Instance.SnowyIdentifier)
                {
                    Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>().ShowDialogue(DialoguePanel.DialogueCharacters.Snowy, new DialogueComponent()
                    {
                        expression = DialoguePanel.Expressions.Neutral,
                        text = Translation.Get("Panels/CandyStorePanel/FindYeti")
                    });
                    return;
                }

                // ItemsBoughtCount rises only for first-time ownership; candy is subtracted either
                // way.
                if (!PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
                {
                    Singleton<CandyManager>.Instance.ItemsBoughtCount += 1;
                }

                Singleton<CandyManager>.Instance.CandyAmount.Value -= selectedCandyAmount;

                // Candy is deducted before the reward is applied.
                var catReward = new CatReward(new PlayerReward(PlayerReward.Reward.Cat, 1, "CandyStore"), kitty, Singleton<PanelManager>.Instance.ScalarParent);
                catReward.ApplyReward();

                CandyStorePanel.CanHideMapPanel = true;
                CandyStorePanel.Hide();

                // The reported candyAmount is the balance after deduction, not the price.
                ReportAnalyticsEvent("cat_candy_purchased", "Cat", kitty.Attributes.catId, kitty.Attributes.Name, Singleton<CandyManager>.Instance.CandyAmount.Value);
            }
        }

        // A KittyItem never matches this check, so a cat falls through without effect.
        if (selectedRewardItem is ShopItem)
        {
            var shopItem = (selectedRewardItem as ShopItem);
            
            if (shopItem is ShopFurnitureItem)
            {
                // IAP furniture not yet owned opens the event's special-offer cat panel instead of
                // spending candy.
                if (((ShopFurnitureItem) shopItem).IapItem && !ItemManager.Instance.GetItemOwned(shopItem))
                {
                    var eventPanel = Singleton<PanelManager>.Instance.GetPanel<EventCatPanel>();
                    // This reads the event fresh from SpecialEventManager rather than using the
                    // cached specialEvent field.
                    eventPanel.ShowWithKitty(SpecialEventManager.Instance.GetCurrentEvent().SpecialOfferPackageCat);
                }
                else
                {
                    // Candy is subtracted directly without the CanSpendCandy check; the button
                    // state is what limits spending.
                    if (!ItemManager.Instance.GetItemOwned(shopItem))
                    {
                        Singleton<CandyManager>.Instance.ItemsBoughtCount += 1;
                    }

                    Singleton<CandyManager>.Instance.CandyAmount.Value -= selectedCandyAmount;

                    var furnitureReward = new FurnitureReward(new PlayerReward(PlayerReward.Reward.Furniture, 1, "CandyStore"), shopItem, true);
                    furnitureReward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
                    furnitureReward.ApplyReward();

                    CandyStorePanel.CanHideMapPanel = true;
                    CandyStorePanel.Hide();

                    ReportAnalyticsEvent("furniture_candy_purchased", "Furniture", shopItem.ItemId, shopItem.ItemName, Singleton<CandyManager>.Instance.CandyAmount.Value);
                }
            }

            // This is a separate test, not an else of the furniture test, and like the furniture
            // path it spends candy without calling CanSpendCandy; ItemsBoughtCount rises only for
            // a hat that is still locked.
            if (shopItem is ShopHatItem)
            {
                if (!HatManager.Instance.IsHatUnlocked(shopItem as ShopHatItem))
                {
                    Singleton<CandyManager>.Instance.ItemsBoughtCount += 1;
                }

                Singleton<CandyManager>.Instance.CandyAmount.Value -= selectedCandyAmount;

                var hatReward = new HatReward(new PlayerReward(PlayerReward.Reward.Hat, 1, "CandyStore"), shopItem as ShopHatItem, true);
                hatReward.Parent = Singleton<PanelManager>.Instance.ScalarParent;
                hatReward.ApplyReward();

                CandyStorePanel.CanHideMapPanel = true;
                CandyStorePanel.Hide();

                ReportAnalyticsEvent("hat_candy_purchased", "Hat", shopItem.ItemId, shopItem.ItemName, Singleton<CandyManager>.Instance.CandyAmount.Value);
            }
        }
    }

    private void IncrementGiftBoxProgress()
    {

    }

    /// <summary>
    /// The candy store shows no secondary button text.
    /// </summary>
    public override string GetSecondaryButtonTitle()
    {
        return string.Empty;
    }

    public override void SecondaryButtonPressed()
    {
    }

    public override void SubCategorySelected(int tabIndex)
    {
    }

    public override void SubCategoryFillComplete()
    {

    }

    /// <summary>
    /// A null event clears the cached title, so ContainerTitle goes back to building one from
    /// specialEvent. Otherwise the translated title is cached and wins in ContainerTitle, even if
    /// specialEvent later changes.
    /// </summary>
    private void UpdateShopTitle(SpecialEvent specialEvent)
    {
        if (specialEvent == null)
        {
            this.specialEventShopTitle = string.Empty;
            return;
        }

        this.specialEventShopTitle = Translation.Get("SpecialEvents/{0}/CandyStorePanel/Title", specialEvent.name);
    }
}
