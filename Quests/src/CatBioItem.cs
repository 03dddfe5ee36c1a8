/*
 * Defines a cat bio entry asset (interest, personality or favourite food) tagged with a rarity.
 * Its translation term is built from rarity, type and the asset name. Comparison checks a search
 * string against the asset name and any alternative terms first, and only then orders by
 * translated text.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Cat Bio Item.asset", menuName = "KittyKeeper/CatBio/CatBioItem")]
public class CatBioItem : ScriptableObject
{
    [SerializeField]
    CatBioType type;
    public CatBioType Type { get { return type; } }

    [SerializeField]
    KittyController.Rarity rarity;

    public KittyController.Rarity Rarity { get { return rarity; } }


    [SerializeField]
    string[] alternativeSearchTerms;

    public enum CatBioType
    {
        Interest,
        Personality,
        FavouriteFood
    }

    public CatBioItem(KittyController.Rarity rarity, CatBioType type)
    {
        this.rarity = rarity;
        this.type = type;
    }

    internal static T CreateInstance<T>(KittyController.Rarity rarity, CatBioType type) where T : CatBioItem
    {
        CatBioItem item = CreateInstance<CatBioItem>();

        item.type = type;
        item.rarity = rarity;

        return item as T;
    }

    /// <summary>
    /// Enum values are written by name, so rarity value R, type Interest and an asset named Fishing
    /// give Cats/Bio/R/Interest/Fishing.
    /// </summary>
    public string Term { get { return string.Format("Cats/Bio/{0}/{1}/{2}", rarity, type.ToString(), name); } }

    public string Text { get { return Translation.Get(Term); } }

 

    /// <summary>
    /// Returns 0 on an exact, case-sensitive match of the asset name or any alternative term.
    /// Otherwise it orders by translated Text: -1 when Text sorts at or before value, else 1.
    /// </summary>
    public static int Comparison(CatBioItem item, string value)
    {
        if (string.Compare(item.name, value) == 0)
            return 0;
        foreach(string alt in item.alternativeSearchTerms)
        {
            if (string.Compare(alt, value) == 0)
                return 0;
        }
        if (string.Compare(item.Text, value) <= 0)
            return -1;
        else if (string.Compare(item.Text, value) >= 0)
            return 1;

        return 0;
    }
}
