using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// Every kitty card in the game, the copies the player holds, and the card art. A card of a
/// trait category can be given to a cat with that trait.
/// </summary>
public class KittyCardManager : Singleton<KittyCardManager>
{
    /// <summary>
    /// The categories are named after the cat traits they match (PlayerKitties.CatTraits).
    /// </summary>
    public enum KittyCardCategory
    {
        Unknown,
        Interest,
        Personality,
        FavouriteFood
    }

    public enum KittyCardSort
    {
        None,
        OwnedFoundUndiscovered
    }

    public enum KittyCardType
    {
        Common,
        Rare
    }

    [SerializeField]
    private List<KittyCard> kittyCards = new List<KittyCard>();

    private static readonly KittyCard unknownCard = new KittyCard { name = "Unknown", category = KittyCardCategory.Unknown };

    public KittyCard UnknownCard
    {
        get { return unknownCard; }
    }

    public bool PlayerHasCards
    {
        get { return kittyCards.Any(KittyCard.Owned); }
    }

    public int GetOwnedCardCount(KittyCard card)
    {
        return KittyCard.OwnedCount(card);
    }

    /// <summary>
    /// A null filter keeps every card. OwnedFoundUndiscovered lists owned cards, then found ones,
    /// then the rest, each group in catalogue order.
    /// </summary>
    public List<KittyCard> GetCardList(KittyCardSort sort, Func<KittyCard, bool> filter)
    {
        IEnumerable<KittyCard> cards = filter == null ? kittyCards : kittyCards.Where(filter);

        if (sort == KittyCardSort.OwnedFoundUndiscovered)
        {
            cards = cards.OrderBy(x => KittyCard.Owned(x) ? 0 : KittyCard.HasBeenFound(x) ? 1 : 2);
        }

        return cards.ToList();
    }

    public KittyCard? GetRandomPlayerCard()
    {
        List<KittyCard> owned = GetCardList(KittyCardSort.None, KittyCard.Owned);
        return owned.Count == 0 ? (KittyCard?)null : owned.RandomItem();
    }

    /// <summary>
    /// A card listed twice adds two copies.
    /// </summary>
    public void AddCards(List<KittyCard> cards)
    {
        foreach (KittyCard card in cards)
        {
            MKPlayerPrefs.SetInt(KittyCard.CountKey(card), KittyCard.OwnedCount(card) + 1);
        }

        MKPlayerPrefs.Save();
    }

    /// <summary>
    /// One copy spent, as a card given to a cat is; the card stays found.
    /// </summary>
    public void UseCard(KittyCard card)
    {
        MKPlayerPrefs.SetInt(KittyCard.CountKey(card), KittyCard.OwnedCount(card) - 1);
        MKPlayerPrefs.Save();
    }

    /// <summary>
    /// The cats whose trait of the card's category is the card's trait.
    /// </summary>
    public List<CustomKittyAttributes> FilteredList(KittyCard card, List<CustomKittyAttributes> kitties)
    {
        return kitties.Where(x => string.Equals(GetTrait(x, card.category), card.name, StringComparison.OrdinalIgnoreCase)).ToList();
    }

    private static string GetTrait(CustomKittyAttributes kitty, KittyCardCategory category)
    {
        switch (category)
        {
            case KittyCardCategory.Interest:
                return kitty.interests;
            case KittyCardCategory.Personality:
                return kitty.personalities;
            case KittyCardCategory.FavouriteFood:
                return kitty.favouriteFoods;
            default:
                return null;
        }
    }

    public Sprite GetSpriteForCard(KittyCard card)
    {
        return SpriteLookup.GetResourceSprite("KittyCards/" + card.name);
    }

    public Sprite GetOverlayForCardCategory(KittyCardCategory category, bool small)
    {
        return SpriteLookup.GetResourceSprite(string.Format("KittyCards/Card_{0}{1}", category, small ? "_Small" : string.Empty));
    }

    public Color GetColourForCardType(KittyCard card)
    {
        string hex;

        switch (card.category)
        {
            case KittyCardCategory.Interest:
                hex = "5BC0EBFF";
                break;
            case KittyCardCategory.Personality:
                hex = "F25F5CFF";
                break;
            case KittyCardCategory.FavouriteFood:
                hex = "9BC53DFF";
                break;
            default:
                hex = "7F7F7FFF";
                break;
        }

        return Utils.Colours.NormaliseColour(Utils.Colours.HexToColour(hex));
    }
}
