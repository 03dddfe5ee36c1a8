using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the cat functions
/// </summary>
public class KittyManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake becomes Instance; later instances leave it unchanged and are not
    /// destroyed.
    /// </summary>
    public static KittyManager Instance { get; private set; }

    [SerializeField]
    private List<KittyItem> kitties;

    [SerializeField]
    private List<CatBioItem> catTraits;

    public List<KittyItem> Kitties { get { return kitties; } }

    /// <summary>
    /// Replaces a null or empty serialized list with a new empty one, so trait lookups never see
    /// null.
    /// </summary>
    List<CatBioItem> CatTraits
    {
        get
        {
            if (catTraits == null || catTraits.Count < 1)
            {
                catTraits = new List<CatBioItem>();
            }

            return catTraits;
        }
    }

    /// <summary>
    /// Each accessor searches by display name on every call and returns null when no kitty has that
    /// exact name, spaces included.
    /// </summary>
    public KittyItem Tipple { get { return GetKittyItemWithName("Tipple"); } }
    public KittyItem Kola { get { return GetKittyItemWithName("Kola"); } }
    public KittyItem Nosfurratu { get { return GetKittyItemWithName("Nosfurratu"); } }
    public KittyItem Rudolph { get { return GetKittyItemWithName("Rudolph"); } }
    public KittyItem SantaPaws { get { return GetKittyItemWithName("Santa Paws"); } }
    public KittyItem Snowy { get { return GetKittyItemWithName("Snowy"); } }

    #region BASIC FUNCTIONS

    void Awake()
    {
        if (Instance != null)
        {
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Get the kittyItem via id
    /// </summary>
    /// <param name="catId"></param>
    /// <returns></returns>
    public KittyItem GetKittyItem(string catId)
    {
        // Linear search that returns the first kitty with a matching catId, or null.
        return Kitties.FirstOrDefault(x => x.Attributes.catId == catId);
    }

    /// <summary>
    /// Get the kittyItem via name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public KittyItem GetKittyItemWithName(string name)
    {
        return Kitties.FirstOrDefault(x => x.Attributes.GeneratedOrUserDefinedName == name);
    }

    /// <summary>
    /// Load the kitty and create an object out of it
    /// </summary>
    /// <param name="catId"></param>
    public void LoadKitty(string catId)
    {
        KittyItem kittyItem = GetKittyItem(catId);

        // An unknown id does nothing: no rig is created and the collection is unchanged.
        if (kittyItem == null) { return; }

        // Instantiate the kitty
        kittyItem.AddKittyRig(HouseController.Instance.GetRoom(kittyItem.Attributes.roomNumber));

        // Add Kitty to player's collection
        PlayerKitties.Instance.AddKittyToCollection(kittyItem);
    }

    #endregion

    #region GETTERS

    /// <summary>
    /// Get all kittyItems with the given rarity
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public List<KittyItem> GetKittiesWithRarity(KittyController.Rarity rarity)
    {
        return kitties.Where(x => x.Attributes.rarity == rarity).ToList();
    }

    /// <summary>
    /// Get All kitty Attributes with a given rarity
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public List<CustomKittyAttributes> GetAttributesFromRarity(KittyController.Rarity rarity)
    {
        var attributes = new List<CustomKittyAttributes>();

        // This local shadows the field and is already filtered by rarity.
        var kitties = GetKittiesWithRarity(rarity);

        foreach (var kitty in kitties)
        {
            if (kitty.Attributes.rarity == rarity)
            {
                attributes.Add(kitty.Attributes);
            }
        }

        return attributes;
    }

    /// <summary>
    /// Get the kittyItem's attributes with its name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public CustomKittyAttributes GetKittyAttributes(string name)
    {
        // Precondition: a kitty with this name must exist. FirstOrDefault yields null otherwise,
        // and reading Attributes then throws.
        return kitties.FirstOrDefault(x => x.Attributes.GeneratedOrUserDefinedName == name).Attributes;

    }

    public string TranslateTrait(string trait)
    {
        // Takes the first trait that CatBioItem.Comparison reports as equal (0). If none matches,
        // it logs an error and returns null.
        CatBioItem catBioItem = CatTraits.FirstOrDefault(x => CatBioItem.Comparison(x, trait) == 0);
        if (catBioItem != null)
        {
            return catBioItem.Text;
        }

        Debug.LogError(string.Format("Unable to find CatBioItem with trait: {0}", trait));
        return null;
    }

    #endregion

}
