/*
 * Shows a furniture shop item with its price, level lock, XP bonus, new-item label and a stock
 * badge. Configure sets the labels from the item and ItemManager counts, then assigns IsAvailable,
 * whose setter runs CalculateSoldStatus to choose the badge. On a tap the active panel is told
 * first through CellPressed, and the selection delegate runs afterwards.
 */
using Brarevel.Translations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class StoreFurnitureCell : InventoryShopPanelCell
{
    private ShopItem item;

    [SerializeField]
    private TextMeshProUGUI priceText;

    [SerializeField]
    private TextMeshProUGUI lockedText;

    [SerializeField]
    private Image mapIcon;

    [SerializeField]
    private Image xpImage;

    [SerializeField]
    private TextMeshProUGUI xpMultiplier;

    [SerializeField]
    private Image availableImage;

    [SerializeField]
    private Image glowImage;

    [SerializeField]
    private TextMeshProUGUI newItem;

    private bool isUnlocked;

    private bool isPlaced;

    private bool available;

    private const string IconPrefix = "ShopBadges/Icon_";

    public ShopItem Item
    {
        get
        {
            return this.item;
        }
    }

    public Image AvailableImage
    {
        get
        {
            return this.availableImage;
        }
    }

    public Image GlowImage
    {
        get
        {
            return this.glowImage;
        }
    }

    public TextMeshProUGUI NewItem
    {
        get
        {
            return this.newItem;
        }
    }

    /// <summary>
    /// Setting this recomputes the badge through CalculateSoldStatus, which reads the new value.
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            return this.available;
        }
        set
        {
            this.available = value;
            this.CalculateSoldStatus();
        }
    }

    public override void OnCellSelected()
    {
        if (this.item == null)
        {
            return;
        }
        // The panel type must match exactly, so subclasses of InventoryPanel or StorePanel are not
        // notified. Any other panel goes straight to the delegate.
        if (Singleton<PanelManager>.Instance.GetActivePanel() != null && Singleton<PanelManager>.Instance.GetActivePanel().GetType() == typeof(InventoryPanel))
        {
            ((InventoryPanel)Singleton<PanelManager>.Instance.GetActivePanel()).CellPressed(this);
        }
        else if (Singleton<PanelManager>.Instance.GetActivePanel() != null && Singleton<PanelManager>.Instance.GetActivePanel().GetType() == typeof(StorePanel))
        {
            ((StorePanel)Singleton<PanelManager>.Instance.GetActivePanel()).CellPressed(this);
        }
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(ShopItem item, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.item = item;
        this.cellSelectedDelegate = cellSelected;
        this.itemImage.sprite = item.SpriteThumbnail;
        this.itemImage.preserveAspect = true;
        this.newItem.gameObject.SetActive(item.IsNew);
        // The price shows only for unlocked items without a Location. The daily-reward checks
        // below may override this.
        this.priceText.gameObject.SetActive(!item.ItemLocked && item.Location == null);
        this.priceText.text = item.ItemCost.CostString;
        // A daily-reward item placed exactly once while the player is below its minimum level
        // hides the price. Otherwise, a daily-reward item whose price is inactive in the hierarchy
        // has it switched on.
        if (item.dailyRewardUnlocked && ItemManager.Instance.GetItemPlacedCount(item) == 1 && PlayerLevel.Instance.Level < item.MinimumLevel)
        {
            this.priceText.gameObject.SetActive(false);
        }
        else if (item.dailyRewardUnlocked && !this.priceText.gameObject.activeInHierarchy)
        {
            this.priceText.gameObject.SetActive(true);
        }
        this.mapIcon.gameObject.SetActive(false);
        bool hasXpBonus = item.XpMultiplier > 0f;
        this.xpImage.gameObject.SetActive(hasXpBonus);
        this.xpMultiplier.gameObject.SetActive(hasXpBonus);
        // For example, an XpMultiplier of 5 shows "+5%", while zero or less hides both XP views.
        this.xpMultiplier.text = (hasXpBonus ? string.Format("+{0}%", item.XpMultiplier) : "0%");
        ShopFurnitureItem shopFurnitureItem = item as ShopFurnitureItem;
        bool storyFindable = shopFurnitureItem != null && shopFurnitureItem.StoryQuestFindable;
        if (item.ItemLocked && !storyFindable)
        {
            this.lockedText.text = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/Level", new object[0]), item.MinimumLevel);
            this.itemImage.color = new Color(1f, 1f, 1f, 0.3f);
            this.itemImage.color = Color.black;
        }
        else
        {
            this.lockedText.gameObject.SetActive(false);
            if (storyFindable)
            {
                // Story-findable items show a price only while some owned copies are unplaced, so
                // owning 2 with 1 placed shows it.
                this.priceText.gameObject.SetActive(ItemManager.Instance.GetItemPlacedCount(item) < ItemManager.Instance.GetItemOwnedCount(item));
            }
        }
        // Free items get the map icon and an empty locked label that stays active only while
        // unowned. Once owned, they also get the glow.
        if (item.ItemCost.CostAmount == 0)
        {
            this.lockedText.text = string.Empty;
            this.mapIcon.gameObject.SetActive(true);
            this.lockedText.gameObject.SetActive(!ItemManager.Instance.GetItemOwned(item));
        }
        if (ItemManager.Instance.GetItemOwned(item) && item.ItemCost.CostAmount == 0)
        {
            this.glowImage.gameObject.SetActive(true);
        }
        // available starts as count at or above Quantity, so 3 of 3 is true and shows the badge.
        // IsAvailable is then set to the opposite, and CalculateSoldStatus sees false for that
        // item.
        this.available = (item.GetCount() >= item.Quantity);
        this.availableImage.gameObject.SetActive(this.available);
        this.IsAvailable = !this.available;
    }

    private void CalculateSoldStatus()
    {
        this.isUnlocked = ItemManager.Instance.GetItemOwned(this.item);
        this.isPlaced = ItemManager.Instance.GetItemPlaced(this.item);
        bool hasLocation = this.item.Location != null;
        // An owned, placed and unavailable item shows the out-of-stock badge. This switches to
        // sold out when the count equals Quantity exactly or the item has a Location.
        if (this.isUnlocked && this.isPlaced && !this.IsAvailable)
        {
            this.availableImage.gameObject.SetActive(true);
            this.availableImage.sprite = this.OutOfStockSprite();
            if (this.item.GetCount() == this.item.Quantity || hasLocation)
            {
                this.availableImage.sprite = this.SoldOutSprite();
            }
        }
        else
        {
            // Otherwise the badge is hidden unless the item has a Location and the badge already
            // holds a sprite. Owned, placed items with a Location get the sold-out sprite first.
            if (hasLocation && this.isUnlocked && this.isPlaced)
            {
                this.availableImage.sprite = this.SoldOutSprite();
            }
            if (!hasLocation || this.AvailableImage.sprite == null)
            {
                this.availableImage.gameObject.SetActive(false);
            }
        }
        // This runs after both branches. A daily-reward item above the player's level gets the
        // out-of-stock sprite, without changing whether the badge is active.
        if (this.item.MinimumLevel > PlayerLevel.Instance.Level.Value && this.item.dailyRewardUnlocked)
        {
            this.availableImage.sprite = this.OutOfStockSprite();
        }
    }

    private Sprite OutOfStockSprite()
    {
        return SpriteLookup.GetResourceSprite("ShopBadges/Icon_OutOfStock");
    }

    private Sprite SoldOutSprite()
    {
        return SpriteLookup.GetResourceSprite("ShopBadges/Icon_SoldOut");
    }
}
