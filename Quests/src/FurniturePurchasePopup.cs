/*
 * Shows the thumbnail, spare-copy count and coin cost of a shop furniture item while it is being
 * placed, and confirms the purchase or placement. Configure must run first, since the other
 * members read ShopItem. CalculateFurnitureCost then refreshes the labels whenever the owned or
 * placed counts change. A copy that is owned but not yet placed costs nothing and the button reads
 * Place. Otherwise the button reads Buy, and confirming spends coins through PlayerCurrency before
 * handing the item to ItemPlacement.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class FurniturePurchasePopup : MonoBehaviour
{
    public delegate void PlaceSingleItemDelegate();

    [SerializeField]
    private Image itemImage;

    [Header("Text")]
    [SerializeField]
    private TextMeshProUGUI itemAmount;

    [SerializeField]
    private TextMeshProUGUI itemCost;

    [Header("Buttons")]
    [SerializeField]
    private KittyTextButton buyButton;

    private const string freeTerm = "Panels/Common/Status/Free";
    private const string placeTerm = "Panels/Common/Term/Place";
    private const string buyTerm = "Panels/Common/Term/Buy";
    [SerializeField]
    private TextMeshProUGUI inventoryText;

    [SerializeField]
    private List<FurnitureItem> furnitureItems;

    public ShopItem ShopItem { get; private set; }
    public KittyTextButton BuyButton { get { return buyButton; } }
    public PlaceSingleItemDelegate placeSingleItemDelegate;
    public List<FurnitureItem> FurnitureItems { get => furnitureItems; }

    private string ItemAmountFormat { get { return "{0}"; } }
    private string ItemCostFormat { get { return "<sprite name=\"Coin\">{0}"; } }
    private string InventoryFormat { get { return Translation.Get("Panels/MainHudPanel/FurniturePopUpPurchase/InventoryCount/Text"); } }

    public void Configure(ShopItem shopItem)
    {
        ShopItem = shopItem;
        // An existing list is cleared rather than replaced, so references held through
        // FurnitureItems stay valid.
        if (furnitureItems == null)
        {
            furnitureItems = new List<FurnitureItem>();
        }
        else
        {
            furnitureItems.Clear();
        }

        itemImage.sprite = ShopItem.SpriteThumbnail;
        itemImage.preserveAspect = true;

        CalculateFurnitureCost();
    }

    public void CalculateFurnitureCost()
    {
        TorvaRa.MKLog.Log("ITEM OWNED COUNT: " + ItemManager.Instance.GetItemOwnedCount(ShopItem));
        TorvaRa.MKLog.Log("ITEM PLACED COUNT: " + ItemManager.Instance.GetItemPlacedCount(ShopItem));
        // Spare copies are owned minus placed, and only spare copies are free. Owned 3 and placed
        // 1 gives 2 spare and a cost of 0; owned 2 and placed 2 gives 0 spare and the full item
        // cost. The count shown never goes below 0.
        int itemsAvailable = ItemManager.Instance.GetItemOwnedCount(ShopItem) - ItemManager.Instance.GetItemPlacedCount(ShopItem);
        inventoryText.text = string.Format("{0} {1}", InventoryFormat, Mathf.Max(0, itemsAvailable));
        int cost = itemsAvailable > 0 ? 0 : ShopItem.ItemCost.CostAmount;

        // An item whose cost amount is itself 0 also gets the Free and Place labels.
        if (cost == 0)
        {
            itemCost.text = string.Format(ItemCostFormat, Translation.Get(freeTerm)); //Free
            buyButton.SetText(Translation.Get(placeTerm)); //Place
        }
        else
        {
            itemCost.text = string.Format(ItemCostFormat, cost.ToString("n0"));
            buyButton.SetText(Translation.Get(buyTerm)); //Buy
        }

    }

    private bool NeedToPurchaseItem()
    {
        int itemsAvailable = ItemManager.Instance.GetItemOwnedCount(ShopItem) - ItemManager.Instance.GetItemPlacedCount(ShopItem);
        // True only when the owned and placed counts are exactly equal.
        return itemsAvailable == 0;
    }

    public void OnConfirmPurchase()
    {
        ShopFurnitureItem shopFurnitureItem = ShopItem as ShopFurnitureItem;
        if (NeedToPurchaseItem())
        {
            TorvaRa.MKLog.Log("CONFIRMING PURCHASE. SPENDING COINS" + shopFurnitureItem.ItemCost.CostAmount, "yellow");
            // The buy sound plays only when SpendCoins reports success.
            if (PlayerCurrency.Instance.SpendCoins(shopFurnitureItem.ItemCost.CostAmount, PlayerCurrency.SpendTypes.Furniture, ShopItem.ItemNameAsUniqueID, ShopItem.ItemCategory.ToString()))
                TorvaRa.MKAudioManager.Play("buy furniture");
        }

        ItemPlacement.Instance.FinaliseItems(false, false, false, false, false);

        ItemPlacement.Instance.PlaceFurnitureItem(shopFurnitureItem);

        // For items limited to one, the delegate fires once and is cleared, then purchase mode
        // ends. Otherwise the labels are refreshed, because placing used up a spare copy or a
        // newly bought one.
        if (ItemManager.Instance.OneItemAllowed(shopFurnitureItem))
        {
            if (placeSingleItemDelegate != null)
            {
                placeSingleItemDelegate();
            }
            placeSingleItemDelegate = null;
            ItemPlacement.Instance.CancelPurchase();
        }
        else
        {
            CalculateFurnitureCost();
        }
    }

    public void OnRemove()
    {
        ItemPlacement.Instance.RemoveItem(ItemPlacement.Instance.CurrentlySelectedFurniture);
        // Removing the selected item frees a copy, so the cost is recalculated below. With no
        // guides left, the camera returns to the room.
        if (ItemPlacement.Instance.PlacementGuides.Count == 0)
        {
            ItemPlacement.Instance.FinaliseItems(true, false, false, false, true);
            MasterCamera.Instance.ReturnToRoom(false);
        }
        else
        {
            ItemPlacement.Instance.FinaliseItems(false, false, true, true, true);
        }

        CalculateFurnitureCost();
    }

    public void Clear()
    {
        ShopItem = null;
        furnitureItems.Clear();
    }

    public void SetBuyButtonStatus(bool valid)
    {
        if (ShopItem == null)
        {
            buyButton.Interactable = false;
            return;
        }

        if (valid)
        {
            // The button is enabled only for a valid placement that is either free or affordable;
            // every other path falls through to disabled.
            if (!NeedToPurchaseItem() ||  PlayerCurrency.Instance.CanSpendCoins(ShopItem.ItemCost.CostAmount))
            {
                buyButton.Interactable = true;
                return;
            }
        }

        buyButton.Interactable = false;
    }
}
