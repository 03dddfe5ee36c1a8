/*
 * Shows one special-event reward in the candy store and reports it, with its candy price, when
 * tapped. Configure takes the reward's item, which may be a KittyItem or a ShopItem, picks its
 * thumbnail, and sets the price label, candy icon and gift box from what the player already owns.
 * OnCellSelected runs the base selection delegate first and then the item delegate with the stored
 * Item and candy amount. SpriteCleanUp passes to the base cleanup only after Configure has marked
 * the sprite as loaded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Brarevel.Translations;

public class CandyStoreItemCell : InventoryShopPanelCell
{
    /// <summary>
    /// TextMeshPro rich-text format: the sprite tag draws the candy icon, and {0} receives the
    /// amount already formatted with "n0".
    /// </summary>
    private const string DefaultPriceFormat = "<sprite name=\"Candy\"> {0}";

    private KittyItem kitty;

    private ShopItem shopItem;

    private int candyAmount;

    /// <summary>
    /// Configure sets this for both item kinds; until then SpriteCleanUp skips the base cleanup.
    /// </summary>
    private bool spriteLoadedFromResources;

    [SerializeField]
    private TextMeshProUGUI priceText;

    [SerializeField]
    private Image candyImage;

    [SerializeField]
    private Transform giftBoxCollection;

    /// <summary>
    /// Called on selection with the reward item and its candy amount as the price.
    /// </summary>
    public CandyStoreItemCell.CellItemSelectionDelegate cellItemSelectionDelegate;

    private string priceFormat = string.Empty;

    public ScriptableObject Item { get; private set; }

    public Transform GiftBoxCollection
    {
        get
        {
            return giftBoxCollection;
        }
        set
        {
            giftBoxCollection = value;
        }
    }

    private bool IsKittyItem
    {
        get
        {
            return this.Item is KittyItem;
        }
    }

    private bool IsShopItem
    {
        get
        {
            return this.Item is ShopItem;
        }
    }

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }


        if (this.cellItemSelectionDelegate != null)
        {
            this.cellItemSelectionDelegate(this.Item, this.candyAmount);
        }

    }

    /// <summary>
    /// Falls back to DefaultPriceFormat when Configure got null or an empty string. For example,
    /// 1500 candy then reads as the candy sprite followed by "1,500"; the digit grouping depends on
    /// culture.
    /// </summary>
    private string PriceFormat
    {
        get
        {
            if (string.IsNullOrEmpty(this.priceFormat))
            {
                return DefaultPriceFormat;
            }
            return this.priceFormat;
        }
    }

    public void Configure(SpecialEventReward reward, CandyStoreItemCell.CellItemSelectionDelegate cellSelected, string priceFormat = "")
    {
        this.Item = reward.RewardItem;
        this.candyAmount = reward.CandyAmount;
        this.cellItemSelectionDelegate = cellSelected;
        this.priceFormat = priceFormat;
        // The price and gift box start hidden so state from an earlier Configure call does not
        // carry over, and each branch below turns on what it needs. An Item of neither kind gets
        // only these resets.
        this.priceText.gameObject.SetActive(false);
        this.giftBoxCollection.gameObject.SetActive(false);
        if (this.IsKittyItem)
        {
            this.kitty = (this.Item as KittyItem);
            this.spriteLoadedFromResources = true;
            if (this.spriteLoadedFromResources)
            {
                this.itemImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", this.kitty.Attributes.catId));
            }
            // The Snowy identifier gets the gift box instead of a price. The candy icon hidden
            // here can be turned back on by the ownership check below.
            if (this.kitty.Attributes.catId == PlayerKitties.Instance.SnowyIdentifier)
            {
                this.priceText.text = string.Empty;
                this.giftBoxCollection.gameObject.SetActive(true);
                this.candyImage.gameObject.SetActive(false);
            }
            else
            {
                this.priceText.gameObject.SetActive(true);
                this.priceText.text = string.Format(this.PriceFormat, this.candyAmount.ToString("n0"));
            }
            // These checks run after the price is written and can only blank it, so an owned or
            // purchasable kitty shows no candy price.
            if (PlayerKitties.Instance.ContainsKittyId(this.kitty.Attributes.catId))
            {
                this.priceText.text = string.Empty;
            }
            if (this.kitty.Purchasable)
            {
                this.priceText.text = string.Empty;
            }
            // For kitties, the final candy icon state depends only on ownership, overriding the
            // Snowy branch.
            this.candyImage.gameObject.SetActive(PlayerKitties.Instance.ContainsKittyId(this.kitty.Attributes.catId));
        }
        if (this.IsShopItem)
        {
            this.shopItem = (this.Item as ShopItem);
            this.spriteLoadedFromResources = true;
            this.itemImage.sprite = this.shopItem.SpriteThumbnail;
            this.priceText.text = this.candyAmount.ToString("n0");
            if (this.shopItem is ShopFurnitureItem && ((ShopFurnitureItem)this.shopItem).IapItem && !ItemManager.Instance.GetItemOwned(this.shopItem))
            {
                this.priceText.text = string.Empty;
            }
            // The candy icon follows ownership: furniture is checked through ItemManager and hats
            // through HatManager. Other shop items keep the icon's current state.
            if (this.shopItem is ShopFurnitureItem)
            {
                this.candyImage.gameObject.SetActive(ItemManager.Instance.GetItemOwned(this.shopItem));
            }
            if (this.shopItem is ShopHatItem)
            {
                this.candyImage.gameObject.SetActive(HatManager.Instance.IsHatUnlocked(this.shopItem as ShopHatItem));
            }
            // The formatted price written here replaces the plain amount set above. The IAP check
            // is therefore repeated afterwards, so unowned IAP furniture still ends without a
            // price.
            this.priceText.gameObject.SetActive(true);
            this.priceText.text = string.Format(this.PriceFormat, this.candyAmount.ToString("n0"));
            if (this.shopItem is ShopFurnitureItem && ((ShopFurnitureItem)this.shopItem).IapItem && !ItemManager.Instance.GetItemOwned(this.shopItem))
            {
                this.priceText.text = string.Empty;
            }
        }
    }

    protected override void SpriteCleanUp()
    {
        if (this.spriteLoadedFromResources)
        {
            base.SpriteCleanUp();
        }
    }

    public delegate void CellItemSelectionDelegate(ScriptableObject item, int price);
}
