/*
 * Keeps the scene's location list and the set of locked island names, saved as a JSON string array
 * under one player-prefs key. Start loads that set, and on a first run with no saved key it works
 * out the two island locks from bonus chest purchases. Because each SetIslandLockState call saves,
 * the key exists after that first run. Every lock change saves at once and asks the map to
 * refresh, while IsLocationLocked only checks the in-memory list by location Id.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// Manages the locations and the room views also
/// </summary>
public class LocationManager : MonoBehaviour
{

    public static LocationManager Instance { get; private set; }

    [SerializeField]
    private List<LocationItem> locations;

    [SerializeField]
    private List<string> lockedLocations;

    const string lockedIslandPrefs = "LocationManager_LockedIslandLocations";

    public List<LocationItem> Locations { get { return locations; } }
    public List<string> LockedLocations { get { return lockedLocations; } }

    public List<LocationItem> LocationsWithoutMysteryIslandAreas { get { return locations.Where(x => x as IslandLocationItem == null).ToList(); }}

    public List<LocationItem> IslandLocations {get { return locations.Where(x => x as IslandLocationItem != null).ToList(); }}

    #region BASIC FUNCTIONS

    /// <summary>
    /// Only the first instance becomes Instance; later copies stay in the scene but cannot be
    /// reached through it.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            return;
        }

        Instance = this;
    }

    void Start()
    {
        LoadLockedLocations();
    }

    void LoadLockedLocations()
    {
        // The list is reset before either branch so that SetIslandLockState has a list to add to
        // on a first run.
        lockedLocations = new List<string>();
        if (!MKPlayerPrefs.HasKey(lockedIslandPrefs))
        {
            // An island starts locked when its matching bonus chest slot has not been bought, and
            // unlocked once it has.
            SetIslandLockState("Treasure Trail", !KittyChestsManager.Instance.HasPurchasedBonusChestSlot1);
            SetIslandLockState("Mount Meow", !KittyChestsManager.Instance.HasPurchasedBonusChestSlot2);
        }
        else
        {
            string lockedIslands = MKPlayerPrefs.GetString(lockedIslandPrefs, string.Empty);
            lockedLocations = JsonHelper.FromJson<string>(lockedIslands).ToList();
        }
    }

    public void SaveLockedLocations()
    {
        string json = JsonHelper.ToJson(lockedLocations.ToArray());

        MKPlayerPrefs.SetString(lockedIslandPrefs, json);
        MKPlayerPrefs.Save(true);
    }
    #endregion

    #region GETTERS

    /// <summary>
    /// Get the Locationitem that is tagged with the given name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public LocationItem GetLocationWithName(string name)
    {
        return locations.FirstOrDefault(x => x.Id == name);
    }

    /// <summary>
    /// Get the locationItem with the shopItem in locationfurniture
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public LocationItem GetLocationWithFindable(ShopItem item)
    {
        if (locations != null)
        {
            foreach (var locationItem in locations)
            {
                // Island areas are skipped, so only ordinary locations are searched for the
                // furniture that holds the findable item.
                if (locationItem as IslandLocationItem != null) { continue; }
               
                if (locationItem.LocationFurniture.FirstOrDefault(x => x.ShopItem == item) != null)
                {
                    return locationItem;
                }
            }
        }
        
        return null;
    }

    #endregion

    public void SetIslandLockState(string location, bool lockLocation = true)
    {
        // A name that matches no location, or matches one that is not an island, is ignored and
        // nothing is saved.
        if (GetLocationWithName(location) as IslandLocationItem == null) { return; }

        if (lockLocation)
        {
            lockedLocations.Add(location);
        }
        else
        {
            lockedLocations.Remove(location);
        }

        SaveLockedLocations();
        MapManager.Instance.UpdateMapLocations();
    }

    public bool IsLocationLocked(LocationItem location)
    {
        return lockedLocations.Contains(location.Id);
    }
}
