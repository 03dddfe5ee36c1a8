using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Shop Furniture Item.asset", menuName = "KittyKeeper/ShopItems/ShopFurnitureItem")]
public class ShopFurnitureItem : ShopItem
{
    [Header("Furniture Details")]

    [SerializeField]
    FurnitureItem furniturePrefab;

    /// <summary>
    /// The furniture prefab.
    /// </summary>
    public FurnitureItem FurniturePrefab
    {
        get { return furniturePrefab; }
    }

    [SerializeField]
    Material furnitureMaterial;

    /// <summary>
    /// Override material on furnitures
    /// </summary>
    public Material FurnitureMaterial
    {
        get { return furnitureMaterial; }
    }

    [SerializeField]
    bool storyQuestFindable;

    /// <summary>
    /// Determines if an item is unlocked through a story quest
    /// or story mode
    /// </summary>
    public bool StoryQuestFindable
    {
        get { return storyQuestFindable; }
    }

    [SerializeField]
    protected ItemManager.FurnitureSubCategories subCategory;

    /// <summary>
    /// The sub category.
    /// </summary>
    public ItemManager.FurnitureSubCategories SubCategory
    {
        get
        {
            return subCategory;
        }
    }

    [SerializeField]
    bool iapItem;

    public bool IapItem { get { return iapItem; } set { iapItem = value; } }

    [SerializeField]
    private bool findable;

    public bool IsFindable
    {
        get
        {
            return findable;
        }
        set
        {
            findable = value;
        }
    }

    public override int Quantity
    {
        get
        {
            // A findable item that is not a special-event item always has a quantity of 1,
            // whatever the base quantity is.
            return IsFindable && !IsSpecialEventItem ? 1 : base.Quantity;
        }
    }

    /// <summary>
    /// Set category to be for furniture
    /// </summary>
    protected override void SetCategory()
    {
        itemCategory = ItemManager.ItemCategories.Furniture;
    }

    /// <summary>
    /// Test if item is owned.
    /// </summary>
    /// <param name="shopItem"></param>
    /// <returns></returns>
    public static bool IsOwned(ShopItem shopItem)
    {
        // Ownership is checked by ItemId string here, while the unfound-furniture list passes the
        // ShopItem itself.
        return ItemManager.Instance.GetItemOwned(shopItem.ItemId); ;
    }

    public override string NameTerm
    {
        get
        {
            // The base term is formatted with "Furniture" and the key, so the base term must hold
            // both placeholders.
            return string.Format(base.NameTerm, "Furniture", UniqueTranslationKey);
        }
    }

    private string UniqueTranslationKey
    {
        get
        {
            // Truncates to five characters, so item ids that share a prefix also share their name
            // translation.
            return ItemId.Length > 5 ? ItemId.Remove(5) : ItemId;
        }
    }
}
