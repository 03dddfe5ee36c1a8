/*
 * Supplies the card category of the inventory panel: selecting it hides the panel's ad,
 * more-photos and kitty-count controls, and filling it builds one cell per kitty card, in the card
 * manager's owned/found/undiscovered order. Tapping a card cell opens the cat collection panel in
 * card-assignment mode for that card. The main/secondary buttons and sub-categories are left
 * inert: the button titles are empty, no sub-category buttons are made and the press and tab
 * handlers do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;

[CreateAssetMenu(fileName = "New Cards Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/CardContainer")]
public class InventoryPanelCardsContainer : InventoryShopPanelCategoryContainer
{
    public InventoryPanelCardsContainer()
    {

    }

    public override void CategorySelected()
    {
        // Those three controls belong to other categories; turning them off here keeps them from
        // staying visible when switching to cards.
        InventoryPanel inventory = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
        inventory.WatchAdButton.gameObject.SetActive(false);
        inventory.ShowMorePhotosButton.gameObject.SetActive(false);
        inventory.KittieCount.gameObject.SetActive(false);
    }

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
    {
        // A fresh list replaces any previous one, so each call returns only the cells created in
        // that call.
        this.cells = new List<InventoryShopPanelCell>();

        List<KittyCard> cards = Singleton<KittyCardManager>.Instance.GetCardList(KittyCardManager.KittyCardSort.OwnedFoundUndiscovered, null);
        foreach (KittyCard card in cards)
        {
            var cat = Instantiate<GameObject>(this.cellPrefab, cellParent.transform);
            var cell = cat.GetComponent<InventoryShopPanelCell>();
            this.cells.Add(cell);
            if (cell != null)
            {
                (cell as InventoryCardCell).Configure(card, delegate() 
                {
                    InventoryCatCollectionPanel panel = Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();
                    if (panel != null)
                    {
                        panel.ConfigureWithType(InventoryCatCollectionPanel.CollectionType.AssignCard, card);
                    }
                    
                });
            }
        }
        return this.cells;
    }

    public override string GetMainButtonTitle()
    {
        return string.Empty;
    }

    public override string GetSecondaryButtonTitle()
    {
        return string.Empty;
    }

    /// <summary>
    /// Returning null signals that this category has no sub-category tabs.
    /// </summary>
    public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
    {
        return null;
    }

    public override void MainButtonPressed()
    {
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
}
