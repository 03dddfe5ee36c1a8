using TorvaRa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Custom kitty button class used to show paginated items from a given category
/// </summary>
public class StoreButton : KittyButton
{
    [SerializeField] private Image itemImage;
    [SerializeField] private TMPro.TextMeshProUGUI priceText;
    [SerializeField] private TMPro.TextMeshProUGUI lockedText;
    [SerializeField] private Image mapIcon;
    [SerializeField] private Image xpImage;
    [SerializeField] private TMPro.TextMeshProUGUI xpMultiplier;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite deselectedSprite;
    [SerializeField] private Image availableImage;
    [SerializeField] private Image glowImage;
    [SerializeField] private TMPro.TextMeshProUGUI newItem;
    private Image buttonImage;
    private ShopItem item;
    private bool isUnlocked;
    private bool isPlaced;
    private bool available;

    private const string IconPrefix = "ShopBadges/Icon_";

    /// <summary>
    /// Holds the stock badge shown over the item thumbnail
    /// </summary>
    public Image AvailableImage => availableImage;

    public Image GlowImage => glowImage;

    public TMPro.TextMeshProUGUI NewItem => newItem;

    public ShopItem Item => item;

    // Is the shop item even available
    public bool IsAvailable
    {
        get { return available; }
        set
        {
            available = value;
            CalculateSoldStatus();
        }
    }

    // Internal methods

    /// <summary>
    /// MonoBehaviour's Awake method
    /// </summary>
    protected override void Awake()
    {
        buttonImage = GetComponentInChildren<Image>();
    }

    /// <summary>
    /// MonoBehaviour's Start method
    /// </summary>
    protected override void Start()
    {
        if (item != null)
        {
            itemImage.sprite = item.SpriteThumbnail;
        }

        CalculateSoldStatus(); 
    }

    // Public methods

    /// <summary>
    /// Configures the button with the item passed in
    /// </summary>
    /// <param name="item">THe item to be used to configure the button</param>
    public void ConfigureButton(ShopItem item)
    {
        this.item = item;
        buttonImage.sprite = deselectedSprite;
        newItem.gameObject.SetActive(item.IsNew);
        priceText.gameObject.SetActive(!item.ItemLocked && item.Location == null);
        priceText.text = item.ItemCost.CostString;

        // An owned copy that is not yet placed, or an unplaced daily-reward item, is shown as free
        // instead of its cost.
        if ((ItemManager.Instance.GetItemPlacedCount(item) < ItemManager.Instance.GetItemOwnedCount(item)) || (item.dailyRewardUnlocked && ItemManager.Instance.GetItemPlacedCount(item) < 1))
        {
            priceText.text = Translation.Get("Panels/Common/Status/Free");
        }
        else if (item.dailyRewardUnlocked && ItemManager.Instance.GetItemPlacedCount(item) == 1 && PlayerLevel.Instance.Level < item.MinimumLevel)
        {
            priceText.gameObject.SetActive(false);
        }
        else if (item.dailyRewardUnlocked && !priceText.gameObject.activeInHierarchy)
        {
            priceText.gameObject.SetActive(true);
        }

        // Disable the map icon as we don't have this feature any more
        mapIcon.gameObject.SetActive(false);

        var showMultiplier = item.XpMultiplier > 0;

        xpImage.gameObject.SetActive(showMultiplier);
        xpMultiplier.gameObject.SetActive(showMultiplier);
        // The badge reads as a percentage bonus, so a multiplier of 15 shows "+15%"; the "0%" text
        // is never visible because the label is hidden then.
        xpMultiplier.text = showMultiplier ? $"+{item.XpMultiplier}%" : "0%";

        var furnitureItem = item as ShopFurnitureItem;
        // Story-findable furniture never shows the level lock, and shows a price only while an
        // owned copy is still unplaced.
        var findableThroughStory = furnitureItem != null && furnitureItem.StoryQuestFindable;

        if (item.ItemLocked && !findableThroughStory)
        {
            lockedText.text = $"{Translation.Get("Panels/Common/Term/Level")} {item.MinimumLevel}";
            // Locked items are dimmed to 30% opacity rather than hidden.
            itemImage.color = new Color(1f, 1f, 1f, 0.3f);
        }
        else
        {
            lockedText.gameObject.SetActive(false);
            if(findableThroughStory)
            {
                priceText.gameObject.SetActive(ItemManager.Instance.GetItemPlacedCount(item) < ItemManager.Instance.GetItemOwnedCount(item));
            }
        }

        // Zero-cost items show an empty lock label only while unowned, which overrides the
        // visibility set above.
        if (item.ItemCost.CostAmount == 0)
        {
            lockedText.text = string.Empty;
            lockedText.gameObject.SetActive(!ItemManager.Instance.GetItemOwned(item));
        }

        // Run last so the stock badge reflects the new item, not the one configured before.
        CalculateSoldStatus(); 
    }

    /// <summary>
    /// Called when the button is clicked and utilises the default sound
    /// </summary>
    protected override void PlayClick()
    {
        MKAudioManager.Play("select furniture", Utils.SoundLibraries.Sounds, false);

        if (animator != null)
        {
            animator.SetTrigger("Clicked");
        }
    }

    /// <summary>
    /// Provides method trigger from KittyButtonEvent component
    /// </summary>
    public void ButtonPressed()
    {
    }

    /// <summary>
    /// Chooses the stock badge from owned, placed and availability state; assumes item is set, so
    /// it must not run before ConfigureButton.
    /// </summary>
    private void CalculateSoldStatus()
    {
        // Check whether the item is in stock
        isUnlocked = ItemManager.Instance.GetItemOwned(item);
        isPlaced = ItemManager.Instance.GetItemPlaced(item);
        var isLocated = item.Location != null;

        // Handle out of stock items
        if (isUnlocked && isPlaced && !this.IsAvailable)
        {
            MKLog.Log("ITEM IS OUT OF STOCK: " + item.ItemName);
            availableImage.gameObject.SetActive(true);
            availableImage.sprite = this.OutOfStockSprite();

            // If the item is sold out, show that badge instead
            if (item.GetCount() == item.Quantity || isLocated)
            {
                availableImage.sprite = this.SoldOutSprite();
            }
        }
        else
        {
            if(isLocated && isUnlocked && isPlaced)
            {
                availableImage.sprite = this.SoldOutSprite(); 
            }

            // A located item keeps its badge visible once a sprite has been assigned.
            if (!isLocated || AvailableImage.sprite == null)
                availableImage.gameObject.SetActive(false);
        }

        // Runs after the stock checks so a daily-reward item above the player's level ends up with
        // the out of stock sprite.
        if (item.MinimumLevel > PlayerLevel.Instance.Level.Value) // Handle locked items
        {
            if (item.dailyRewardUnlocked)
            {
                availableImage.sprite = OutOfStockSprite();
            }
        }
    }

    /// <summary>
    /// Sets the current store button image to that of the selected sprite
    /// </summary>
    public void Select()
    {
        buttonImage.sprite = selectedSprite;
        Interactable = false;
        // Selection changes only the frame sprite, so the badge is recomputed to keep it in step.
        CalculateSoldStatus();
    }

    /// <summary>
    /// Sets the current store button image to the deselected image
    /// </summary>
    public void Deselect(bool stayDisabled = false)
    {
        buttonImage.sprite = deselectedSprite;

        if (!stayDisabled)
        {
            Interactable = true;
        }

        CalculateSoldStatus();
    }

    /// <summary>
    /// Releases the resources loaded for this button
    /// </summary>
    void OnDestroy()
    {
        // Thumbnails come from the sprite lookup, so they are handed back when the button goes
        // away.
        if (itemImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
            itemImage.sprite = null;
        }
    }

    // Private methods

    /// <summary>
    /// Displays the sold out sprite overlayed on top of the item thumbnail
    /// </summary>
    void HasSoldOut()
    {
        availableImage.sprite = SoldOutSprite();
        availableImage.preserveAspect = true;
        availableImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Displays the out of stock sprite overlayed on top of the item thumbnail
    /// </summary>
    void HasRunOutOfStock()
    {
        availableImage.sprite = OutOfStockSprite();
        availableImage.preserveAspect = true;
        availableImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Generates the out of stock sprite to be displayed in the UI
    /// </summary>
    /// <returns> The sprite file for the out of stock button </returns>
    Sprite OutOfStockSprite()
    {
        return SpriteLookup.GetResourceSprite("ShopBadges/Icon_OutOfStock");
    }

    /// <summary>
    /// Generates the sold out sprite to be displayed in the UI
    /// </summary>
    /// <returns> The sprite file for the sold out button </returns>
    Sprite SoldOutSprite()
    {
        return SpriteLookup.GetResourceSprite("ShopBadges/Icon_SoldOut");
    }
}
