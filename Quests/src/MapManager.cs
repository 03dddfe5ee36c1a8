/*
 * Drives the map as a whole: its locations, the zoomed location view, the pan and zoom input, and
 * a short-lived "unlocks at level" label. Instance is set in Awake, or looked up lazily through
 * the MapPanel. OnEnable clears leftover zoomed icons and then reconfigures every location. Other
 * methods find a location by list index or by LocationItem Id in order to pulse it, lock it, set
 * its rush flags or point a tutorial hand at it. ZoomToLocation opens the zoomed view and locks
 * map gestures until something clears LockGestures, such as MapViewTouch being re-enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class MapManager : MonoBehaviour
{
    public delegate void ReturnToHouseDelegate();

    private static MapManager instance;

    [SerializeField]
    private MapViewTouch mapTouch                               = null;
    [SerializeField]
    private List<MapLocation> mapLocations                      = null;
    [SerializeField]
    private MapZoomedView zoomedLocation = null;
    [SerializeField]
    private GameObject lockLevel;
    [SerializeField]
    private TextMeshProUGUI lockLevelText;

    /// <summary>
    /// Holds the running label coroutine so ShowLevel and HideLevel can stop it.
    /// </summary>
    [HideInInspector] public Coroutine lockLevelRoutine;

    private TutorialHand tutorialHand;

    public ReturnToHouseDelegate returnToHouseDelegate;

    /// <summary>
    /// Falls back to the MapPanel's MapManager when nothing has been assigned yet.
    /// </summary>
    public static MapManager Instance
    {
        get
        {
            if(instance == null)
            {
                instance = Singleton<PanelManager>.Instance.GetPanel<MapPanel>().MapManager;
            }

            return instance;
        }
        set { instance = value; }
    }
    public MapViewTouch MapTouch { get { return mapTouch; } }
    public MapZoomedView ZoomedLocation { get { return zoomedLocation; } }
    public GameObject LockLevel{ get { return lockLevel; } }
    /// <summary>
    /// MapKittyIcon.Update hides its watch button every frame while this is true.
    /// </summary>
    public bool LockWatchAd { get; set; }

    private CustomKittyAttributes currentExplorerKitty;
    /// <summary>
    /// Stores a new value only when it differs from the current one, and logs each change as an
    /// error. MapLocation.Update pulses locations while this is non-null.
    /// </summary>
    public CustomKittyAttributes CurrentExplorerKitty
    {
        get
        {
            return currentExplorerKitty;
        }
        set
        {
            if (value != currentExplorerKitty)
            { 
                Debug.LogError("Setting currentExplorer: " + value);
                currentExplorerKitty = value;
            }
        }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Leftover zoomed icons are cleared before each location reloads its kitties.
    /// </summary>
    public void OnEnable()
    {
        ClearAllLeftoverKittyIcons();

        foreach(MapLocation location in mapLocations)
        {
            location.ConfigureLocation();
        }
    }

    /// <summary>
    /// Re-evaluates the unlock state only; it neither reloads kitties nor grants inventory items.
    /// </summary>
    public void UpdateMapLocations()
    {
        foreach (MapLocation location in mapLocations)
        {
            location.UnlockDetails();
        }
    }

    private void ClearAllLeftoverKittyIcons()
    {
        foreach(MapLocation location in mapLocations)
        {
            zoomedLocation.ClearIconForLocation(location);
        }
    }

    /// <summary>
    /// Matches by Id rather than by reference and returns null when no location matches.
    /// </summary>
    public MapLocation GetMapLocationFromLocationItem(LocationItem item)
    {
        foreach(MapLocation mapLocation in mapLocations)
        {
            if(mapLocation.LocationItem.Id == item.Id)
            {
                return mapLocation;
            }
        }

        return null;
    }

    /// <summary>
    /// Removes any tutorial hand started by ShowFTUTapAtLocation, since the map underneath is no
    /// longer the focus.
    /// </summary>
    public void ZoomToLocation(MapLocation item, bool pulseRush, bool islandLocation = false)
    {
        zoomedLocation.ConfigureLocation(item, pulseRush, islandLocation);
        zoomedLocation.gameObject.SetActive(true);

        mapTouch.LockGestures = true;

        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand);
            tutorialHand = null;
        }
    }

    public void PulseLocation(LocationItem location, bool pulse= true)
    {
        MapLocation currentLocation = GetMapLocationFromLocationItem(location);

        if(currentLocation != null)
        {
            currentLocation.LocationButton.Pulsing = pulse;
        }
    }

    /// <summary>
    /// The index counts into the inspector-ordered mapLocations list.
    /// </summary>
    public void PulseLocation(int index, bool pulse = true)
    {
        mapLocations[index].LocationButton.Pulsing = pulse;
    }

    /// <summary>
    /// The hand is kept so that ZoomToLocation can clean it up.
    /// </summary>
    public void ShowFTUTapAtLocation(int index)
    {
        tutorialHand = PawManager.Instance.PlayTapHandOnUI(mapLocations[index].LocationButton.transform as RectTransform, 0.3f, 1f);
        tutorialHand.LoopDelay = 1.5f;
    }

    public void ShowFTUTapAtLocation(LocationItem location)
    {
        MapLocation currentLocation = GetMapLocationFromLocationItem(location);
        if (currentLocation != null)
        {
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(currentLocation.LocationButton.transform as RectTransform, 0.3f, 1f);
            tutorialHand.LoopDelay = 1.5f;
        }

        
    }

    /// <summary>
    /// Locks every location, then re-enables only this one's button and zone, and sets its
    /// forceRush flag. Each ZoneImage must carry a KittyButton.
    /// </summary>
    public void ForceRushAtLocation(int index, bool force = true)
    {
        LockLocations(true);

        mapLocations[index].LocationButton.Interactable = true;
        mapLocations[index].ZoneImage.GetComponent<KittyButton>().Interactable = true;
        mapLocations[index].ForceRush(force);
    }

    public void SoftRushAtLocation(LocationItem location)
    {
        MapLocation currentLocation = GetMapLocationFromLocationItem(location);
        if (currentLocation != null)
        {
            currentLocation.SoftRush();
        }
    }

    /// <summary>
    /// Passing false makes every location button and zone interactable again.
    /// </summary>
    public void LockLocations(bool lockLocations = true)
    {
        foreach(MapLocation location in mapLocations)
        {
            location.LocationButton.Interactable = !lockLocations;
            location.ZoneImage.GetComponent<KittyButton>().Interactable = !lockLocations;
        }
    }

    /// <summary>
    /// Re-enables one location without changing the others.
    /// </summary>
    public void UnlockLocation(int index)
    {
        mapLocations[index].LocationButton.Interactable = true;
        mapLocations[index].ZoneImage.GetComponent<KittyButton>().Interactable = true;
    }

    /// <summary>
    /// Any label already shown is stopped and hidden first, so only one label runs at a time.
    /// </summary>
    public void ShowLevel(float seconds, Vector3 position, int? level)
    {
        if (lockLevelRoutine != null)
        {
            StopCoroutine(lockLevelRoutine);
            lockLevelRoutine = null;
            lockLevel.SetActive(false);
        }

        lockLevelRoutine = StartCoroutine(ShowLockLevel(seconds, position, level));
    }

    public void HideLevel()
    {
        if (lockLevelRoutine != null)
        {
            StopCoroutine(lockLevelRoutine);
            lockLevelRoutine = null;
        }

        lockLevel.SetActive(false);
    }

    /// <summary>
    /// Uses real time, so the label hides after the given seconds even while the time scale is 0.
    /// </summary>
    IEnumerator ShowLockLevel(float seconds, Vector3 position, int? level)
    {
        lockLevel.transform.position = position;

        lockLevelText.text = Utils.IconAndText.UnlocksAtLevel(level, true);

        lockLevel.SetActive(true);

        yield return new WaitForSecondsRealtime(seconds);
        
        Instance.LockLevel.SetActive(false);
    }
}
