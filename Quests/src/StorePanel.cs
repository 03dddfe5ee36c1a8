/*
 * Store panel built on the shared inventory shop base, adding treat counts with pulse animations
 * and a way to open straight onto a chosen item. ShowWithSelectedItem stores the item and hooks a
 * one-shot handler on the show delegate; that handler picks the furniture or hat category, selects
 * the item's cell and then unhooks itself. UpdateAmounts refreshes all three treat counters, or
 * one counter plus its animation when a treat is given.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;


public class StorePanel : InventoryShopBasePanel
{
    #region ### VARIABLES ###
    [Header("Treats")]

    [SerializeField]
    Transform treats;

    [SerializeField]
    Transform cookie;

    [SerializeField]
    TextMeshProUGUI cookieAmount;

    [SerializeField]
    Transform cupcake;

    [SerializeField]
    TextMeshProUGUI cupcakeAmount;

    [SerializeField]
    Transform jellyMice;

    [SerializeField]
    TextMeshProUGUI jellyMiceAmount;
    #endregion VARIABLES ###


    #region ### PROPERTIES ###
    public Transform Treats
    {
        get { return treats; }
    }
    #endregion ### PROPERTIES ###

    #region ### CONSTRUCTORS & DESTRUCTORS ###
    public StorePanel()
    {
    }
    #endregion CONSTRUCTORS & DESTRUCTORS ###

    #region ### METHODS ###

    /// <summary>
    /// Positions in the inherited container list: furniture is the first container and hats the
    /// second.
    /// </summary>
    private int furnitureIndex = 0;
    private int hatIndex = 1;

    private ShopItem showWithItemItem;
    public void ShowWithSelectedItem(ShopItem item)
    {
        showWithItemItem = item;
        // Subscribed just before Show so the handler runs once the panel is up, then removes
        // itself.
        onShowDelegate += ShownWithItem;
        Show();
    }

    void ShownWithItem()
    {
        // Exact type checks: a subclass of either item type matches neither branch, and the item
        // is simply cleared.
        if (this.showWithItemItem.GetType() == typeof(ShopFurnitureItem))
        {
            CategorySelected(this.containers[furnitureIndex]);
            // Subcategory values appear to be one-based while the index is zero-based, so a
            // SubCategory of 1 selects index 0.
            ForceSubCategory((int)(this.showWithItemItem as ShopFurnitureItem).SubCategory - 1);
            InventoryShopPanelCell cell = (this.CurrentInventoryCategoryContainer as StorePanelFurnitureContainer).GetCellForItem(showWithItemItem);
            if (cell != null)
            {
                // The cell is made interactable before selecting it so the selection goes through.
                cell.Interactable = true;
                cell.OnCellSelected();
            }
        }
        else if (this.showWithItemItem.GetType() == typeof(ShopHatItem))
        {
            CategorySelected(this.containers[hatIndex]);
            InventoryShopPanelCell cell = (this.CurrentInventoryCategoryContainer as StorePanelHatsContainer).GetCellForItem(showWithItemItem as ShopHatItem);
            if (cell != null)
            {
                cell.Interactable = true;
                cell.OnCellSelected();
            }
        }

        // Clearing and unsubscribing here keeps later ordinary shows from reselecting the item.
        showWithItemItem = null;
        onShowDelegate -= ShownWithItem;
    }

    /// <summary>
    /// Fires the "TreatPulse" trigger on the Animator attached to the given transform.
    /// </summary>
    void SetTrigger(ref Transform transform)
    {
        transform.GetComponent<Animator>().SetTrigger("TreatPulse");
    }

    private string GetTreatAmount(string treatName)
    {
        return string.Format("{0}", PlayerTreats.Instance.GetTreat(treatName).amount);
    }

    /// <summary>
    /// With no treat, all three counts are rewritten without animation. With a treat, only its
    /// counter changes and pulses; names other than the three known ones are ignored.
    /// </summary>
    public void UpdateAmounts(Treat treat = null)
    {
        if (treat == null)
        {
            this.cookieAmount.text = GetTreatAmount("Cookie");
            this.cupcakeAmount.text = GetTreatAmount("Cupcake");
            this.jellyMiceAmount.text = GetTreatAmount("Jelly Mice");
        }
        else
        {
            switch (treat.name)
            {
                case "Cookie":
                    this.cookieAmount.text = GetTreatAmount(treat.name);
                    SetTrigger(ref cookie);
                    break;
                case "Cupcake":
                    this.cupcakeAmount.text = GetTreatAmount(treat.name);
                    SetTrigger(ref cupcake);
                    break;
                case "Jelly Mice":
                    this.jellyMiceAmount.text = GetTreatAmount(treat.name);
                    SetTrigger(ref jellyMice);
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}
