/*
 * Represents one place on the map: its button, its name and a kitty icon for the cats exploring
 * there. ConfigureLocation loads those cats, adds the location to the inventory once the player's
 * level reaches its unlock level, and calls UnlockDetails to set isUnlocked. LateUpdate uses
 * isUnlocked to dim the icon and tint the zone. Update pulses the button while an explorer kitty
 * is being placed and the location has room. Taps go to MapManager.ZoomToLocation, passing the
 * forceRush and softRush flags that MapManager sets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapLocation : MonoBehaviour 
{
    [SerializeField]
    private LocationItem locationItem       = null;
    [SerializeField]
    private KittyButton locationButton      = null;
    [SerializeField]
    private TextMeshProUGUI locationName               = null;
    [SerializeField]
    private MapZoomedAnchors mapZoomedAnchors = null;
    [SerializeField]
    private MapKittyIcon kittyIcon          = null;
    [SerializeField]
    private Image locationbuttonSprite      = null;
    [SerializeField]
    private Sprite mapIcon                  = null;

    // Private
    private List<CustomKittyAttributes> kittiesAtLocation;
    /// <summary>
    /// Set in UnlockDetails and read every frame by LateUpdate for the locked or unlocked look.
    /// </summary>
    private bool isUnlocked;
    [SerializeField]
    private Image icon;
    [SerializeField] private Image zoneImage;
    /// <summary>
    /// Set through MapManager; if either flag is true, the zoomed view opens with the rush pulsing.
    /// </summary>
    private bool forceRush;
    private bool softRush;

    public LocationItem LocationItem { get { return locationItem; } }
    public KittyButton LocationButton { get { return locationButton; } }
    public MapZoomedAnchors MapZoomedAnchors { get { return mapZoomedAnchors; } }
    public MapKittyIcon KittyIcon { get { return kittyIcon; } }
    public Sprite MapIcon { get { return mapIcon; } }
    public List<CustomKittyAttributes> KittiesAtLocation { get { return kittiesAtLocation; } }
    /// <summary>
    /// False when no level data names this location; otherwise true once the player level reaches
    /// the unlock level (always 5 for islands).
    /// </summary>
    private bool LocationUnlocked 
    { 
        get 
        {
            if(GetUnlockedLevel() == null)
            {
                return false;
            }

            return (GetUnlockedLevel() <= PlayerLevel.Instance.Level);
        } 
    }
    public Image ZoneImage { get { return zoneImage; } }

    /// <summary>
    /// Queries the cats now exploring here; an empty result hides the kitty icon.
    /// </summary>
    public void SetLocationKitties()
    {
        kittiesAtLocation = ExplorationManager.Instance.GetExploringCatsForLocation(locationItem);
        kittyIcon.SetIcon(kittiesAtLocation);
    }

    public void ConfigureLocation()
    {
        SetLocationKitties();

        locationName.text = locationItem.NameText;

        // Adds the location to the inventory once the player's level reaches its unlock level, so
        // the check in UnlockDetails then finds it.
        if(GetUnlockedLevel() != null && PlayerLevel.Instance.Level.Value >= GetUnlockedLevel())
        {
            LocationInventory.Instance.AddItem(locationItem.Id);
        }

        UnlockDetails();
    }

    public void UnlockDetails()
    {
        isUnlocked = LocationInventory.Instance.GetItems().Contains(locationItem.Id);

        // Island locations ignore the inventory, and LocationManager's lock state decides instead.
        if(locationItem as IslandLocationItem != null)
        {
            isUnlocked = !LocationManager.Instance.IsLocationLocked(locationItem);
        }

        locationbuttonSprite.enabled = isUnlocked;

        // Only switches pulsing on, for an unlocked location not yet visited; Update turns it off
        // again whenever no explorer kitty is set.
        if (HouseController.Instance.GetLocationVisited(locationItem.Id) == false && isUnlocked == true)
        {
            locationButton.Pulsing = true;
        }
    }

	/// <summary>
	/// Needs kittiesAtLocation filled by SetLocationKitties before an explorer kitty is set. For
	/// example, with a limit of 3 and 2 cats already here, an unlocked location pulses.
	/// </summary>
	private void Update()
	{
        if(MapManager.Instance.CurrentExplorerKitty != null)
        {
            if(LocationUnlocked && kittiesAtLocation.Count < PlayerDataManager.Instance.Exploration.MaxLimitOfCatsPerLocation && LocationButton != null)
            {
				locationButton.Pulsing = true;
            }
        }
        else
        {
			if (locationButton != null)
			{
				locationButton.Pulsing = false;
			}
        }
	}

	/// <summary>
	/// Locked locations get half-alpha icons and a fixed RGB tint on the zone image; unlocked ones
	/// use full alpha and white.
	/// </summary>
	private void LateUpdate()
	{
        if(icon != null)
        {
            var col = icon.color;
            col.a = isUnlocked ? 1f : 0.5f;
            icon.color = col;
        }

        if (zoneImage != null)
        {
            Color col = zoneImage.color;
            col.r = isUnlocked ? 1f : 0.443f;
            col.g = isUnlocked? 1f : 0.427f;
            col.b = isUnlocked ? 1f : 0.647f;
            zoneImage.color = col;
        }
	}

    /// <summary>
    /// While tutorials are unfinished, tapping a location whose unlock level is above the player's
    /// shows the unlock-level label for 2.5 seconds instead of zooming. After the tutorials, a tap
    /// always zooms.
    /// </summary>
    public void IconTapped()
    {
        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted() == false)
        {
            if(GetUnlockedLevel() != null && GetUnlockedLevel() > PlayerLevel.Instance.Level)
            {
                MapManager.Instance.ShowLevel(2.5f, LocationButton.transform.position, GetUnlockedLevel());
                return;
            }
        }

        MapManager.Instance.ZoomToLocation(MapManager.Instance.GetMapLocationFromLocationItem(locationItem), forceRush || softRush);
    }

    /// <summary>
    /// Locked islands ignore the tap. If FoundIndex is at or past the count of default chest
    /// states, or the current chest is still Locked, a dialogue is shown instead of the zoom. The
    /// || short-circuits, so FoundChests is not indexed in the first case.
    /// </summary>
    public void IslandTapped()
    {
        if(LocationManager.Instance.IsLocationLocked(locationItem))
        {
            return;
        }

        if (KittyChestsManager.Instance.FoundIndex >= KittyChestsManager.Instance.DefaultChestFoundStates.Count ||
            KittyChestsManager.Instance.FoundChests[KittyChestsManager.Instance.FoundIndex].foundState == KittyChestsManager.ChestFoundStates.Locked)
        {
            DialoguePanel jude = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
            DialogueComponent lastWord = new DialogueComponent
            {
                expression = DialoguePanel.Expressions.Neutral,
                text = Translation.Get("Panels/MapPanel/MapLocation/RefreshOrBuyChests/Text")
            };
            jude.ShowDialogue(DialoguePanel.DialogueCharacters.Jude, lastWord, null);
            return;
        }

        MapManager.Instance.ZoomToLocation(MapManager.Instance.GetMapLocationFromLocationItem(locationItem), forceRush || softRush, true);
    }

    /// <summary>
    /// Islands always report 5. Other locations take the level of the first level entry whose
    /// exploreLocation has this Id. Casting to a nullable lets FirstOrDefault return null rather
    /// than a default struct, so a missing entry gives null.
    /// </summary>
    public int? GetUnlockedLevel()
    {
        if (locationItem as IslandLocationItem != null)
        {
            return 5;
        }

        PlayerLevel.LevelData? levelData = PlayerLevel.Instance.AllLevelData.Where(x => x.exploreLocation != null && x.exploreLocation.Id == locationItem.Id).Select(x => (PlayerLevel.LevelData?)x).FirstOrDefault();
        if (levelData.HasValue)
        {
            return levelData.Value.level;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Stores the flag only; it takes effect on the next IconTapped or IslandTapped.
    /// </summary>
    public void ForceRush(bool pulse = true)
    {
        forceRush = pulse;
    }

    public void SoftRush(bool pulse = true)
    {
        softRush = pulse;
    }
}
