using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A custom kitty button class which identifies store items in certain store tab categories
/// </summary>
public class StoreTabButton : KittyButton
{
    // Private variables
    ItemManager.ItemCategories category;
    ItemManager.ClothingSubCategories clothingSubCategory;
    ItemManager.FurnitureSubCategories furnitureSubCategory;
    [SerializeField] private Image tabIcon;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite deselectedSprite;
    [SerializeField] private Image comingSoon;
    [SerializeField] private Image newBadge;
    [SerializeField] private Image content;
    private bool isComingSoon;
    private string spriteFileName = string.Empty;

    private Image buttonImage;

    // Public variables
    public OnPressedDelegate pressedDelegate;
    public StickerDelegate stickerDelegate;
    public OnFriendsPressedDelegate friendsPressedDelegate;

    // Public getters

    /// <summary>
    /// The category the shop button belongs to
    /// </summary>
    public ItemManager.ItemCategories Category => category;

    /// <summary>
    /// The clothing subcategory of the shop button
    /// </summary>
    public ItemManager.ClothingSubCategories ClothingSubCategory => clothingSubCategory;

    /// <summary>
    /// The furniture sub category of the shop button
    /// </summary>
    public ItemManager.FurnitureSubCategories FurnitureSubCategory => furnitureSubCategory;

    /// <summary>
    /// The icon for this tab
    /// </summary>
    public Image TabIcon => tabIcon;

    /// <summary>
    /// The new badge for this tab
    /// </summary>
    public Image NewBadge => newBadge;

    /// <summary>
    /// The tab index
    /// </summary>
    public int Index { get; set; }

    // Internal methods

    /// <summary>
    /// MonoBehaviour's Awake method
    /// </summary>
    protected override void Awake()
    {
        buttonImage = GetComponentInChildren<Image>(); 
        // Tabs start unselected and interactable until the store picks one.
        Deselect();
    }

    /// <summary>
    /// MonoBehaviour's Start method
    /// </summary>
    protected override void Start()
    {
        // The icon is loaded here, after ConfigureTab has set the path, so configure must happen
        // before Start.
        if (!string.IsNullOrEmpty(spriteFileName))
        {
            tabIcon.sprite = SpriteLookup.GetResourceSprite(spriteFileName);
        }
    }

    // Public methods

    /// <summary>
    /// Selects the current store tab and sets its image to refelct this
    /// </summary>
    public void Select()
    {
        if (buttonImage != null)
        {
            buttonImage.sprite = selectedSprite;
        }

        Interactable = false;
    }

    /// <summary>
    /// Deselects the current store tab and sets its image to refelct this
    /// </summary>
    public void Deselect()
    {
        if (buttonImage != null)
        {
            buttonImage.sprite = deselectedSprite;
        }

        Interactable = true;
    }

    /// <summary>
    /// Sets a coming soon UI component on the tab 
    /// </summary>
    public void SetComingSoon(bool isComingSoon)
    {
        this.isComingSoon = isComingSoon;
        this.comingSoon.gameObject.SetActive(isComingSoon);

        // Force this to be interactable = false;
        Interactable = !isComingSoon;
    }

    /// <summary>
    /// Configures the current store tab based on the clothing category passed in
    /// </summary>
    /// <param name="category">The item category to set the tab with</param>
    public void ConfigureTab(ItemManager.ItemCategories category, ItemManager.ClothingSubCategories clothingSubCategory)
    {
        this.category = category;
        this.clothingSubCategory = clothingSubCategory;
        content.GetComponent<Image>().material = Utils.Colours.LoadMaterial(); // We should reset the material to being default

        // The icon path follows the enum name, so renaming a subcategory needs a matching sprite
        // under ShopTabImages.
        spriteFileName = $"ShopTabImages/Icon_{clothingSubCategory.ToString()}";
    }

    /// <summary>
    /// Configures the current store tab based on the furniture category passed in
    /// </summary>
    /// <param name="category">The item category to set the tab with</param>
    public void ConfigureTab(ItemManager.ItemCategories category, ItemManager.FurnitureSubCategories furnitureSubCategory)
    {
        this.category = category;
        this.furnitureSubCategory = furnitureSubCategory;
        content.GetComponent<Image>().material = Utils.Colours.LoadMaterial(furnitureSubCategory);

        spriteFileName = $"ShopTabImages/Icon_{furnitureSubCategory.ToString()}";
    }

    /// <summary>
    /// Configure the tab to select a currency type on tab change
    /// </summary>
    public void ConfigureTab(int index, OnPressedDelegate pressedDelegate)
    {
        this.pressedDelegate = pressedDelegate;
        content.GetComponent<Image>().material = Utils.Colours.LoadMaterial(); // We should reset the material to being default

        // Index 0 is the coin tab; any other index is treated as the gem tab.
        spriteFileName = $"ShopTabImages/Icon_{(index == 0 ? "Coin" : "Gem")}";
    }

    /// <summary>
    /// Called when the tabs are being configured to for stickers
    /// </summary>
    /// <param name="index">the tab element index</param>
    /// <param name="stickerDelegate">the on press delegate</param>
    public void ConfigureTab(int index, StickerDelegate stickerDelegate, string path)
    {
        this.stickerDelegate = stickerDelegate;
        this.Index = index;

        this.spriteFileName = path;
    }

    public void ConfigureFriendTab(int index, string spritePath, OnFriendsPressedDelegate friendsPressedDelegate)
    {
        this.friendsPressedDelegate = friendsPressedDelegate;
        Index = index;

        spriteFileName = spritePath;
    }

    /// <summary>
    /// Handles the pressed status for the current tab
    /// </summary>
    public void TabPressed()
    {
        // Delegates are checked in a fixed order and only the first one set is invoked: sticker,
        // then friends, then currency.
        if (isComingSoon)
            return;

        if (stickerDelegate != null)
        {
            stickerDelegate(this);
            return;
        }

        if (friendsPressedDelegate != null)
        {
            friendsPressedDelegate(this.Index);
            return;
        }

        // We want this to be overiden and used for the currency tabs in the store
        if (pressedDelegate != null)
        {
            pressedDelegate();
            return;
        }
    }
    /// <summary>
    /// Is Called when the button is destroyed
    /// </summary>
    void OnDestroy()
    {
        if (tabIcon.sprite != null)
        {
            // Releases the icon taken from the sprite lookup in Start.
            SpriteLookup.ReleaseResourceSprite(tabIcon.sprite);
            tabIcon.sprite = null;
        }
    }

    /// <summary>
    /// A management delegate to send messages from the tabs to that of the store
    /// </summary>
    public delegate void OnFriendsPressedDelegate(int index);
    public delegate void OnPressedDelegate();
    public delegate void StickerDelegate(StoreTabButton tab);
}
