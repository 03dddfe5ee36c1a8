/*
 * Shop item for clothing that carries a clothing sub category. Its name term fills the base format
 * with Clothes and a key taken from the item id.
 */
using UnityEngine;

public class ShopClothesItem : ShopItem
{

    [Header("Clothes Details")]
    [SerializeField]
    protected ItemManager.ClothingSubCategories subCategory;

    /// <summary>
    /// The sub category.
    /// </summary>
    public ItemManager.ClothingSubCategories SubCategory
    {
        get
        {
            return subCategory;
        }
    }

    /// <summary>
    /// Set category to be for furniture
    /// </summary>
    protected override void SetCategory()
    {
        itemCategory = ItemManager.ItemCategories.Furniture;
    }

    public override string NameTerm
    {
        get
        {
            return string.Format(base.NameTerm, "Clothes", UniqueTranslationKey);
        }
    }

    private string UniqueTranslationKey
    {
        get
        {
            // Keeps the first five characters of ItemId, so ABCDEFG becomes ABCDE. Ids of five or
            // fewer characters are used whole.
            return ItemId.Length > 5 ? ItemId.Remove(5) : ItemId;
        }
    }
}
