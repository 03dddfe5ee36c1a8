/*
 * Coordinates one room of the house. On Awake it caches the required RoomFurniture, RoomKitties
 * and RoomUnlock siblings, hands each this manager, and, outside friend houses, spawns a
 * RenovateInfo badge. Start then binds a per-room persisted extra-cat count into RoomKitties.
 * CheckRenovatedStatus sorts the room into Ready, Locked, Renovating or Unlocked from
 * HouseController state, and sets the overlay, badge, debris, keepsake suitcase and hero cat to
 * match. Update toggles the info panel and resizes the cat-count popup each frame. Position
 * queries treat transform.position as the room corner with the largest x and z, with RoomSize
 * extending toward negative x and z.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[RequireComponent(typeof(RoomFurniture))]
[RequireComponent(typeof(RoomKitties))]
[RequireComponent(typeof(RoomUnlock))]
public class RoomManager : MonoBehaviour
{
    /// <summary>
    /// Margin taken off RoomSize for random positions, split as half on each side; see
    /// GetRandomLocation.
    /// </summary>
    private const float RANDOM_POS_SHRINKAGE = 4f;
    /// <summary>
    /// Cat-count popup scale when it sits far from the screen centre; MAX_SCALE is used when it
    /// sits near the centre.
    /// </summary>
    private const float MIN_SCALE = 0.012f;
    private const float MAX_SCALE = 0.015f;

    [Header("Room Details")]
    [SerializeField] private string roomNumber;
    [SerializeField] private string roomName;
    [SerializeField] private Vector2 roomSize;

    /// <summary>
    /// Bit mask holding the single bit for the NavMesh area named after RoomNumber, set in Awake.
    /// </summary>
    private int navMeshMask = 0;

    [SerializeField] private CameraNode roomCameraNode;
    [SerializeField] private CameraNode roomFurniturePlacementNode;

    private RoomFurniture roomFurniture;

    [Header("Kitties")]
    private RoomKitties roomKitties;

    [Header("Unlocks")]
    private RoomUnlock roomUnlock;

    [SerializeField] private RoomSelectionOverlay roomSelectionOverlay;
    [SerializeField] private GameObject renovateInfoPrefab;

    [SerializeField] private KeepsakeItem keepsake;
    private Suitcase keepsakeSuitcase;
    private RenovateInfo renovateInfo;

    [SerializeField] private RoomCountPopup roomCountPopupPrefab;
    private RoomCountPopup roomCountGO;
    
    [SerializeField] private RevealPopup revealPopupPrefab;
    [SerializeField] private GameObject grid;
    
    [SerializeField] public RoomInfoPanel RoomInfoPanel;

    private RevealPopup revealPopup;

    public string RoomNumber { get { return roomNumber; } }
    public string Name { get { return Translation.Get( "Rooms/{0}/Name", RoomNumber ); } }

    public Vector2 RoomSize { get { return roomSize; } }
    public int NavMeshMask { get { return navMeshMask; } }
    
    public CameraNode RoomCameraNode { get { return roomCameraNode; } }
    public CameraNode RoomFurniturePlacementNode { get { return roomFurniturePlacementNode; } }
    
    public RoomFurniture RoomFurniture { get { return roomFurniture; } }
    public RoomKitties RoomKitties { get { return roomKitties; } }
    public RoomUnlock RoomUnlock { get { return roomUnlock; } }
    
    public RoomSelectionOverlay RoomSelectionOverlay { get { return roomSelectionOverlay; } }
    public KeepsakeItem Keepsake { get { return keepsake; } }
    public Suitcase KeepsakeSuitcase { get { return keepsakeSuitcase; } }

    public RenovateInfo RenovateInfo { get { return renovateInfo; } }
    public GameObject Grid { get { return grid; } }

    public RevealPopup RevealPopup { get { return revealPopup; } }

    /// <summary>
    /// Both tests read the RoomNumber text and are independent: "FY02" is outside and "R04" is
    /// inside, while a number could match both or neither.
    /// </summary>
    public bool IsOutsideRoom { get { return RoomNumber.StartsWith("FY"); } }
    public bool IsInsideRoom { get { return RoomNumber.Contains("R"); } }

    /// <summary>
    /// Renovated means HouseController's renovated collection holds this manager itself, not its
    /// number.
    /// </summary>
    public bool IsRenovated { get { return HouseController.Instance.RoomsRenovated.Contains(this); } }
    /// <summary>
    /// Full when cats in the room plus those exploring or on visiting quests from it reach base
    /// plus extra capacity; e.g. 3 inside, 1 exploring and 1 visiting makes 5, which is full
    /// against 4 + 1.
    /// </summary>
    public bool IsFullRoom { get { return GetTotalKittiesFromRoom() >= roomKitties.TotalNumberOfCats + roomKitties.AdditionalNumberOfCats; } }
    /// <summary>
    /// An unrenovated room never reports space, even when empty.
    /// </summary>
    public bool HasAvailableRoom { get { return IsRenovated ? !IsFullRoom : false; } }

    [SerializeField] private Transform groundMesh;

    [SerializeField] private Collider[] dragRangeColliders;
    [SerializeField] private Transform keepsakeAnchor;
    public Transform KeepsakeAnchor { get { return keepsakeAnchor; } }

    #region Additional Number Of Cats
    private ObservablePrefInt additionalNumberOfCats;
    public ObservablePrefInt AdditionalNumberOfCats { get { return additionalNumberOfCats; } set { additionalNumberOfCats = value; } }
    private const string additionalNumberOfCatsKey = "RoomManager_AdditionalNumberOfCats_";
    [Serializable]
    public struct CatLevelUnlock {
        public int numberOfCats;
        public int levelRequired;
    }
    /// <summary>
    /// Only the first entry is read, by CanUnlockRoomWithCatLevels.
    /// </summary>
    public List<CatLevelUnlock> catLevelUnlock;
    #endregion

    private void Awake()
    {
        // GetAreaFromName gives an area index, and the shift turns it into a mask; index 3 becomes
        // mask 8 for NavMesh queries.
        navMeshMask = 1 << NavMesh.GetAreaFromName( RoomNumber );

        // RequireComponent guarantees these siblings exist, and each is given this manager before
        // anything else reads it.
        roomFurniture = GetComponent<RoomFurniture>();
        roomKitties = GetComponent<RoomKitties>();
        roomUnlock = GetComponent<RoomUnlock>();
        
        roomFurniture.SetUpRoom( this );
        roomKitties.SetRoom( this );
        roomUnlock.SetRoom( this );

        // The placement grid starts hidden; callers turn it on through ShowGrid.
        ShowGrid( false );

        if( roomSelectionOverlay != null ) { roomSelectionOverlay.Room = this; }

        // No renovation badge is made in a friend's house, so later methods return early when
        // renovateInfo is null.
        if( renovateInfoPrefab != null && FriendHouseController.Instance == null ) {
            // Placed at the room centre (position minus half RoomSize, as GetBounds uses), just
            // above the selection overlay, and parented to the room.
            GameObject renovateInfoGO = Instantiate( renovateInfoPrefab, new Vector3( transform.position.x - RoomSize.x / 2f, PopupHeight(), transform.position.z - RoomSize.y / 2f ), renovateInfoPrefab.transform.rotation, transform );
            renovateInfo = renovateInfoGO.GetComponent<RenovateInfo>();
        }
    }

    private void Start() {
        // Persisted under the key prefix plus RoomNumber, e.g. ..._R01, defaulting to 0, so each
        // room keeps its own extra capacity; RoomKitties shares the same object.
        additionalNumberOfCats = new ObservablePrefInt( string.Format( "{0}{1}", additionalNumberOfCatsKey, RoomNumber ), 0 );
        roomKitties.AdditionalNumberOfCats = additionalNumberOfCats;
    }

    private void Update( ) {
        // Without a camera or an info panel there is nothing to update this frame.
        if( MasterCamera.Instance == null || RoomInfoPanel == null ) { return; }

        // What is current state of rooom?
        if( MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Pan && 
            IsRenovated && 
            PassiveRewardsManager.Instance.PassiveRewardsCollection.Count == 0 && 
            RoomSelectionManager.Instance.IsSelectingRoom == false &&
            StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU() ) {
            // Shown only when all five conditions hold: pan view, a renovated room, no pending
            // passive rewards, no room selection in progress, and story state allowing free play.
            // Any other case hides it.
            RoomInfoPanel.gameObject.SetActive( true );
        } else {
            RoomInfoPanel.gameObject.SetActive( false );
        }

        // The rest resizes the cat-count popup, which exists only after ShowRoomCountPopup has
        // run.
        if( roomCountGO == null ) { return; }
        
        Vector3 screenPos = Camera.main.WorldToScreenPoint( roomCountGO.transform.position );
        // Offset of the popup from the screen centre, in pixels.
        Vector3 centeredPos = screenPos - new Vector3(Screen.width, Screen.height, 0) * 0.5f;

        // On a 1920x1080 screen the threshold is 270 px: popups farther from the centre shrink to
        // MIN_SCALE and nearer ones grow to MAX_SCALE. A 0.5 s DOTween scale tween toward that
        // size is started every frame.
        Vector3 vector3 = Vector3.one * ( centeredPos.magnitude > Screen.height * 0.25f ? MIN_SCALE : MAX_SCALE );
        roomCountGO.transform.DOScale( vector3, 0.5f );
    }

    #region Public Methods
    /// <summary>
    /// Counts cats tied to this room wherever they are: those present, those ExplorationManager
    /// lists as exploring from it, and visiting-quest cats whose roomNumber matches.
    /// </summary>
    public int GetTotalKittiesFromRoom() {
        var explorers = ExplorationManager.Instance.GetExploringCatsFromRoom( RoomNumber );
        int visitingCats = 0;
        foreach( var cat in PlayerKitties.Instance.KittiesOnVisitingQuests ) {
            if( cat.roomNumber == RoomNumber ) {
                visitingCats++;
            }
        }
        return RoomKitties.KittiesInRoom.Count + explorers.Count + visitingCats;
    }

    /// <summary>
    /// False for an empty list. Otherwise true when at least numberOfCats cats are at or above
    /// levelRequired; an entry of {3, 5} needs 3 cats at level 5 or higher.
    /// </summary>
    public bool CanUnlockRoomWithCatLevels() {
        if( this.catLevelUnlock.Count == 0 ) {
            return false;
        }
        var count = CatLevelManager.Instance.CatsAtOrAboveLevel( catLevelUnlock[0].levelRequired ).Count;
        return count >= catLevelUnlock[0].numberOfCats;
    }

    public void ShowRoomCountPopup(bool show = true) {
        if( roomCountPopupPrefab == null ) { return; }

        // Created once and reused; it is reconfigured on every call, including calls that hide it.
        if( roomCountGO == null ) {
            // Same centre as the renovation badge, at RoomCountPopupHeight.
            roomCountGO = Instantiate( roomCountPopupPrefab, new Vector3( transform.position.x - roomSize.x / 2f, RoomCountPopupHeight(), transform.position.z - roomSize.y / 2f ), roomCountPopupPrefab.transform.rotation, transform );
        }

        roomCountGO.Configure( this );
        roomCountGO.gameObject.SetActive( show );
    }
    
    public void AllowAdditionalCats() {
        // Only configures the panel with this room; showing it is left to the caller.
        var panel = PanelManager.Instance.GetPanel<AdditionalCatsPanel>();
        if (panel!=null)
            panel.Configure(this, null);
    }
        

    public float GroundHeight(bool addZFlightOffset = true) {
        if (addZFlightOffset)
            return groundMesh.position.y + 0.01f; // this is to account for when cats fly into the room. Gives it a default z height
        else
            return groundMesh.position.y;
    }
    
    /// <summary>
    /// Both heights read the overlay's position, so the overlay must be assigned for either to
    /// work.
    /// </summary>
    private float PopupHeight() { return roomSelectionOverlay.transform.position.y + 0.1f; }
    /// <summary>
    /// Outside rooms lift the count popup 3 units above the overlay, inside rooms 0.1.
    /// </summary>
    private float RoomCountPopupHeight() { return IsOutsideRoom ? roomSelectionOverlay.transform.position.y + 3f : roomSelectionOverlay.transform.position.y + 0.1f; }
    
    public void ShowRevealPopup( bool show = true ) {
        // this are some things related to the Master Bedroom/Reveal Kitty Ftu
        if( show && revealPopupPrefab != null ) {
            // The reveal panel opens only after every tutorial group is done; the camera reset
            // below runs either way.
            if( StoryMomentManager.Instance.AllTutorialGroupsCompleted() ) {
                var revealPanel = PanelManager.Instance.GetPanel<RevealPanel>();
                revealPanel.ShowForRoom( RoomNumber );
            }

            // in case they are not in a room we have to go into their passive reveal pos
            var unlockedRoomManager = PlayerLevel.Instance.GetUnlockedRoomManager();
            // When the camera is in a non-pan view, it returns to pan and parks the passive camera
            // at the unlocked room's camera node.
            if( MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Pan && unlockedRoomManager != null ) {
                MasterCamera.Instance.ReturnToPan( false );
                MasterCamera.Instance.SetPassiveCamPosition( unlockedRoomManager.RoomCameraNode.cameraPosition.position );
            }
        }
        // The popup object follows show either way, and the info panel's canvas is hidden while
        // the popup is up; Entered re-enables the canvas.
        revealPopupPrefab.gameObject.SetActive( show );
        RoomInfoPanel.gameObject.GetComponent<Canvas>().enabled = !show;
    }

    public void UpdateBadgeVisibility() {
        if (renovateInfo == null) {
            return;
        }
        
        // Only Unlocked rooms use this badge image, and it is visible only while no passive
        // rewards are waiting.
        if (renovateInfo.CurrentStatus == RenovateInfo.RenovateStatus.Unlocked) {
            renovateInfo.UnlockedImage.SetActive(PassiveRewardsManager.Instance.PassiveRewardsCollection.Count == 0);
        }
    }
    
    public void UpdateRenovationVisibilty( bool active ) {
        if( renovateInfo == null ) { return; } // fix side effects for friend houses
        
        // The overlay and the debris follow the flag together.
        roomSelectionOverlay.gameObject.SetActive( active );
        
        if( active ) {
            roomUnlock.ShowDebris();
        } else {
            roomUnlock.RemoveDebris();
        }
        
        // The construction timer follows the flag only while renovating. For Unlocked rooms,
        // showing re-applies the reward rule in UpdateBadgeVisibility, and hiding turns the badge
        // off when no rewards are waiting.
        if (this.RenovateInfo.CurrentStatus == RenovateInfo.RenovateStatus.Renovating)
            renovateInfo.ConstructionTimer.SetActive( active );
        if (active && this.RenovateInfo.CurrentStatus == RenovateInfo.RenovateStatus.Unlocked)
            UpdateBadgeVisibility();
        else if (!active && PassiveRewardsManager.Instance.PassiveRewardsCollection.Count == 0 && this.RenovateInfo.CurrentStatus == RenovateInfo.RenovateStatus.Unlocked)
            renovateInfo.UnlockedImage.SetActive(false);
    }

    public void AddKeepsakeSuitcase( bool isOpen = false, KeepsakeItem keepsake = null ) {
        // Any existing suitcase is destroyed first, so a room holds at most one.
        if( keepsakeSuitcase != null ) {
            Destroy( keepsakeSuitcase.gameObject );
            keepsakeSuitcase = null;
        }

        Suitcase instanceSuitcase = isOpen ? KeepsakesManager.Instance.OpenSuitcasePrefab : KeepsakesManager.Instance.ClosedSuitcasePrefab;
        keepsakeSuitcase = Instantiate( instanceSuitcase, transform );
        keepsakeSuitcase.Configure( this, keepsake );
        // Placed at the keepsake anchor, or at the room camera node's position when no anchor is
        // set.
        keepsakeSuitcase.transform.position = ( keepsakeAnchor != null ? keepsakeAnchor : roomCameraNode.cameraPosition ).position;
        // The living room always uses its anchor, so that anchor must be assigned there.
        if (RoomNumber == HouseController.Instance.LivingRoomR01Identifier) {
            keepsakeSuitcase.transform.position = keepsakeAnchor.position;
        }

        // Only an open suitcase advances the tutorial's KeepsakeFound step.
        if( isOpen ) { KittyQuestManager.Instance.TriggerFTUProgresS( FtuTriggerQuestFactory.FTUQuestTrigger.KeepsakeFound ); }
    }

    /// <summary>
    /// For three specific rooms, adopts the hero cat tied to that room unless the player already
    /// has it; every other room does nothing.
    /// </summary>
    void AddHeroCat(string roomNumber) {
        if (roomNumber == HouseController.Instance.MasterBedroomR02Identifier) {
            if( !PlayerKitties.Instance.AdoptedCollection.Contains( KittyManager.Instance.GetKittyItem( PlayerKitties.Instance.BootsIdentifier ).Attributes ) ) {
                PlayerKitties.Instance.AddBoots( true );
            }
        } else if (roomNumber == HouseController.Instance.TerracedGardenFY02Identifier) {
            if( !PlayerKitties.Instance.AdoptedCollection.Contains( KittyManager.Instance.GetKittyItem( PlayerKitties.Instance.CustardIdentifier ).Attributes ) ) {
                PlayerKitties.Instance.AddCustard( true );
            }
        } else if (roomNumber == HouseController.Instance.BallroomR04Identifier) {
            if( !PlayerKitties.Instance.AdoptedCollection.Contains( KittyManager.Instance.GetKittyItem( PlayerKitties.Instance.TacoIdentifier ).Attributes ) ) {
                PlayerKitties.Instance.AddTaco( true );
            }
        }
    }

    private void CheckKeepsakeStatus() {
        if( keepsake == null ) { return; }
        
        // A closed suitcase is placed only while the keepsake's ID is missing from the inventory.
        if( !KeepsakeInventory.Instance.GetItems().Contains( keepsake.ID ) ) {
            AddKeepsakeSuitcase( false, keepsake );
        }
    }

    /// <summary>
    /// Checks run in the order renovated, locked, renovating, unlocked, and the first match sets
    /// the overlay and badge status.
    /// </summary>
    public void CheckRenovatedStatus() {
        if( IsRenovated ) {
            roomSelectionOverlay.Hide();
            renovateInfo.Configure( this, RenovateInfo.RenovateStatus.Ready );
            // A renovated room also clears its debris, offers a keepsake that has not been found
            // yet and grants its hero cat.
            roomUnlock.RemoveDebris();
            CheckKeepsakeStatus();
            AddHeroCat(RoomNumber);
        } else {
            if( HouseController.Instance.IsRoomLocked( RoomNumber ) ) {
                roomSelectionOverlay.Hide();
                // Outside rooms get no locked overlay, only the hidden overlay and a Locked badge.
                if (!IsOutsideRoom)
                    roomSelectionOverlay.ShowLocked();
                renovateInfo.Configure( this, RenovateInfo.RenovateStatus.Locked );
            } else {
                // DateTime.MinValue means no renovation start has been recorded.
                if( HouseController.Instance.GetRenovationStartTime( RoomNumber ) != DateTime.MinValue ) {
                    roomSelectionOverlay.Hide();
                    renovateInfo.Configure( this, RenovateInfo.RenovateStatus.Renovating );
                } else {
                    roomSelectionOverlay.ShowValid();
                    renovateInfo.Configure( this, RenovateInfo.RenovateStatus.Unlocked );
                }
            }
        }
    }

    public void LockedRoomTapped() {
        // Don't show renovate panel if the room/feature select panel is in view
        RoomSelectorPanel rsp = PanelManager.Instance.GetPanel<RoomSelectorPanel>();
        if( rsp.gameObject.activeInHierarchy ) { return; }

        // Don't show panel if on friends' houses
        if( FriendHouseController.Instance != null ) { return; }

        // Don't let apply again if already renovated
        if( HouseController.Instance.IsRoomRenovated( RoomNumber ) ) { return; }

        // If user has hard-unlocked (level) the room, only show panel
        if( !HouseController.Instance.IsRoomLocked(RoomNumber) ) {
            // Once the room is hard-unlocked, only the Unlocked status opens RenovatePanel; taps
            // on Renovating or Ready rooms are ignored.
            if( renovateInfo == null ) { return; }
            if(renovateInfo.CurrentStatus == RenovateInfo.RenovateStatus.Unlocked) {
                RenovatePanel panel = PanelManager.Instance.GetPanel<RenovatePanel>();
                panel.Configure( this );
                PanelManager.Instance.ShowPanel( typeof( RenovatePanel ), false );
            }
        } else {
            // A level-locked room only shows its locked state on the badge.
            if( renovateInfo != null ) {
                renovateInfo.ShowLocked();
            }
        }
    }
    #endregion

    #region Utility
    
    /// <summary>
    /// Each prop with a sleeping trigger sends a randomly chosen cat from the room to sleep on it,
    /// so one cat can be picked for several props. A null prop or a missing cat list ends the whole
    /// pass.
    /// </summary>
    public void SetSleepingKitties() {
        if (roomFurniture == null || roomFurniture.LoadedItems == null)
            return;

        foreach (var prop in roomFurniture.LoadedItems) {
            if (prop == null)
                return;

            if (roomKitties == null || roomKitties.KittiesInRoom == null)
                return;

            // Check for sleeping instructions from item
            if (!string.IsNullOrEmpty(prop.SleepingTrigger) && roomKitties.KittiesInRoom.Count > 0) {
                // Get random cat from list
                int catIndex = UnityEngine.Random.Range(0, roomKitties.KittiesInRoom.Count);
                KittyController kitty = roomKitties.KittiesInRoom[catIndex];
                kitty.SleepOnProp(prop);
            }
        }
    }
    
    /// <summary>
    /// Candidates are available props, minus any whose ItemId equals ignoreItemId.
    /// </summary>
    public FurnitureItem GetRandomUnusedProp( string ignoreItemId = null ) {
        // If itemId is specified, then find a prop but ignore the given itemId (useful for finding a secondary prop)
        if( roomFurniture.LoadedItems == null || roomFurniture.LoadedItems.Count == 0 ) {
            return null;
        }
        List<FurnitureItem> unusedProps;
        if( ignoreItemId != null ) {
            unusedProps = roomFurniture.LoadedItems.Where( x => x.IsAvailable && x.Data.ItemId != ignoreItemId ).ToList();
        } else {
            unusedProps = roomFurniture.LoadedItems.Where( x => x.IsAvailable ).ToList();
        }
        
        // Integer Random.Range excludes the upper bound. With no candidates it returns 0, and the
        // count check below returns null.
        int randomIndex = UnityEngine.Random.Range( 0, unusedProps.Count );
        if( unusedProps.Count > 0 ) { return unusedProps[randomIndex]; } else { return null; } // Random Prop with no cats on it
    }

    /// <summary>
    /// With RoomSize (10, 8), point x falls in 0..6 and z in 0..4. Subtracting the (2, 0, 2)
    /// half-margin puts the result 2..8 and 2..6 units below transform.position on x and z, keeping
    /// 2 units off each wall at the position's y.
    /// </summary>
    public Vector3 GetRandomLocation() {
        Vector3 size = new Vector3( RoomSize.x - RANDOM_POS_SHRINKAGE, 1f, RoomSize.y - RANDOM_POS_SHRINKAGE );
        Vector3 point = new Vector3( UnityEngine.Random.Range( 0f, size.x ), 0f, UnityEngine.Random.Range( 0f, size.z ) );
        Vector3 translation = new Vector3(RANDOM_POS_SHRINKAGE, 0f, RANDOM_POS_SHRINKAGE ) * 0.5f;
        return transform.position - translation - point;
    }

    // Getting walls, doors, and windows bounds for mouthpad positioning
    public Bounds GetBounds( bool subtractWallWidth = false ) {
        if( !subtractWallWidth ) {
            // Centred half a room below position on x and z and 3 units tall; RoomSize (10, 8)
            // gives size (10, 3, 8), or (9.4, 3, 7.4) with the wall width removed.
            return new Bounds( transform.position - new Vector3( RoomSize.x / 2, 0, RoomSize.y / 2 ), new Vector3( RoomSize.x, 3, RoomSize.y ) );
        } else {
            float subtractBounds = 0.6f;
            return new Bounds( transform.position - new Vector3( RoomSize.x / 2, 0, RoomSize.y / 2 ), new Vector3( RoomSize.x - subtractBounds, 3, RoomSize.y - subtractBounds ) );
        }
    }

    public List<FurnitureItem> GetLoadedFurniture() { return roomFurniture.LoadedItems; }
    public FurnitureItem GetFurnitureWithId( string furnitureId ) {
        if( string.IsNullOrEmpty( furnitureId ) ) { return null; }
        // Returns the first prop whose ItemId matches exactly; a null or empty ID returns null.
        return GetLoadedFurniture().FirstOrDefault( x => x.Data.ItemId.Equals( furnitureId ) );
    }

    public void ShowGrid( bool show ) {
        if( grid != null ) { grid.SetActive( show ); }
    }

    public void Entered() {
        // Only show reveal popup if we haven't shown the reveal panel yet (will know by whether or not the reveal popup is null)
        if( revealPopupPrefab != null ) {
            // Clicks the popup and undoes the canvas hiding done by ShowRevealPopup.
            revealPopupPrefab.OnClicked();

            RoomInfoPanel.gameObject.GetComponent<Canvas>().enabled = true;
        }
    }

    #endregion

    #region Drag Methods
    /// <summary>
    /// Returns the nearest point on any drag-range collider, so a position already inside one comes
    /// back unchanged. Squared distances give the same ordering without square roots, and on a tie
    /// the earlier collider wins.
    /// </summary>
    public Vector3 GetClosestDragPos( Vector3 position ) {
        int i = 0;
        float closestDist = 0;
        Vector3 closestPoint = Vector3.zero;

        if( dragRangeColliders == null || dragRangeColliders.Length == 0 ) {
            // With no colliders assigned, the grid's collider becomes the permanent fallback.
            dragRangeColliders = new Collider[]{ grid.GetComponent<Collider>() };
        }
        
        closestPoint = dragRangeColliders[i].ClosestPoint( position );
        closestDist = ( position - closestPoint ).sqrMagnitude;
        for( i = 1; i < dragRangeColliders.Length; i++ ) {
            Vector3 thisPoint = dragRangeColliders[i].ClosestPoint( position );
            float thisDist = ( position - thisPoint ).sqrMagnitude;
            // Has a smaller distance from position. Use this point instead.
            if ( thisDist < closestDist ) {
                closestDist = thisDist;
                closestPoint = thisPoint;
            }
        }
        return closestPoint;
    }
    #endregion

    /// <summary>
    /// False when the RoomKitties component is absent.
    /// </summary>
    public bool IsCatInRoom(string catID) {
        if (roomKitties != null) {
            return roomKitties.ContainsCat(catID);
        }
        return false;
    }

    #region Gizmo
    private void OnDrawGizmos() {
        // Keepsake Suitcase marker
        Gizmos.color = Color.cyan;
        // Marks where AddKeepsakeSuitcase places the suitcase by default.
        Gizmos.DrawSphere( ( keepsakeAnchor != null ? keepsakeAnchor : roomCameraNode.cameraPosition ).position, 0.35f );
        Gizmos.color = Color.white;
    }
    private void OnDrawGizmosSelected() {
        // Random Location Visualisation
        Gizmos.color = Color.cyan;
        Vector3 size = new Vector3( RoomSize.x - RANDOM_POS_SHRINKAGE, 1f, RoomSize.y - RANDOM_POS_SHRINKAGE );
        // Same area as GetRandomLocation: with RoomSize (10, 8) the centre is position minus (5,
        // 0.5, 4) and the size is (6, 1, 4).
        Gizmos.DrawWireCube( transform.position - size * 0.5f - new Vector3(RANDOM_POS_SHRINKAGE, 0f, RANDOM_POS_SHRINKAGE ) * 0.5f, size );
        Gizmos.color = Color.white;
    }
    #endregion
}
