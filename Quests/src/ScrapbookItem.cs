/*
 * Scrapbook collectable that loads its sprites from Scrapbook/ and translates under
 * Scrapbook/<id>, taking its display name from /Title. Its unlock state is kept in
 * ScrapbookInventory by id.
 */
using UnityEngine;
using TorvaRa;

[CreateAssetMenu(fileName = "New Scrapbook Item.asset", menuName = "KittyKeeper/Scrapbook Item/scrap")]
public class ScrapbookItem : CollectableItem
{
    public override string ResourceLocation
    {
        get
        {
            return "Scrapbook/";
        }
    }
    public override string ResourceThumbsLocation
    {
        get
        {
            return "Scrapbook/Thumbs/";
        }
    }

    protected override string TranslationTerm
    {
        get
        {
            return string.Format("Scrapbook/{0}", id);
        }
    }

    public override string DisplayName
    {
        get
        {
            return Translation.Get(TranslationTerm + "/Title");
        }
    }

    public override bool Unlocked
    {
        get
        {
            // Reports locked whenever no ScrapbookInventory instance exists. Otherwise,
            // ScrapbookController's DebugUnlockAll flag or the id's presence in the inventory
            // unlocks it.
            return ScrapbookInventory.Instance != null
                && (
                    ScrapbookController.Instance.DebugUnlockAll
                    || ScrapbookInventory.Instance.GetItems().Contains(id)
                );
        }
        set {
            if (value)
                ScrapbookInventory.Instance.AddItem(id);
            else
                ScrapbookInventory.Instance.RemoveItem(id);
        }
    }
}
