using System;
using TorvaRa;

/// <summary>
/// A card for one cat trait (name is the trait's key, as in a cat's bio). Copies are counted in
/// prefs; a card counts as found once its first copy has been won, even after all are used.
/// </summary>
[Serializable]
public struct KittyCard
{
    public string name;
    public KittyCardManager.KittyCardCategory category;

    public string DisplayName
    {
        get { return KittyManager.Instance.TranslateTrait(name); }
    }

    internal static string CountKey(KittyCard card)
    {
        return "KittyCard_Count_" + card.name;
    }

    public static int OwnedCount(KittyCard card)
    {
        return MKPlayerPrefs.GetInt(CountKey(card));
    }

    public static bool Owned(KittyCard card)
    {
        return OwnedCount(card) > 0;
    }

    public static bool HasBeenFound(KittyCard card)
    {
        return MKPlayerPrefs.HasKey(CountKey(card));
    }
}
