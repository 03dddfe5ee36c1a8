/*
 * Defines a hat as a shop item that loads its images by imageName and builds its translation key
 * under a Hats category. The base class calls SetCategory on Awake, which files every hat under
 * the Hat category.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Hat Item.asset", menuName = "KittyKeeper/HatItems/Hat")]
public class ShopHatItem : ShopItem
{
    [SerializeField] private string imageName;

    [SerializeField] private int duration;

    [SerializeField] private bool explorationReward;

    [SerializeField] private bool questReward;

    public string ImageName => imageName;

    public int Duration => duration;

    public bool ExplorationReward => explorationReward;

    public bool QuestReward => questReward;

    /// <summary>
    /// Converts the multiplier to a percentage, so 0.25 shows as 25.
    /// </summary>
    public float XpPercent => XpMultiplier*100;

    public override Sprite Sprite
    {
        get { return SpriteLookup.GetResourceSprite("HatItemImages/" + imageName); }
    }

    public override Sprite SpriteThumbnail
    {
        get { return SpriteLookup.GetResourceSprite("HatItemImages/Thumbs/" + imageName); }
    }

    /// <summary>
    /// Fills the base pattern, giving ShopItems/Hats/ followed by the item ID and /Name.
    /// </summary>
    public override string NameTerm { get => String.Format(base.NameTerm, "Hats", UniqueTranslationKey); }

    string UniqueTranslationKey { get => ItemId; }

    protected override void SetCategory()
    {
        itemCategory = ItemManager.ItemCategories.Hat;
    }

    public static bool IsHatOwned(ShopHatItem shopHatItem)
    {
        return HatManager.Instance.GetHatOwned(shopHatItem);
    }
}
