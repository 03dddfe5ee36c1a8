using UnityEngine;
using Utils;

/// <summary>
/// The house camera. It sits at one CameraNode at a time: the overview of the house (Pan), a
/// room, a room's furniture placement view or a kitty's close-up, which it follows. A change of
/// node glides over transitionTime unless it is made at once. Inside the house only the current
/// room's cats and furniture show; the overview shows them all. Gestures: in the overview a drag
/// pans and a tap enters a renovated room (or tells why a locked one can't be entered); a pinch
/// out leaves a kitty for its room and a room for the overview.
/// </summary>
public class MasterCamera : Singleton<MasterCamera>
{
    private const float PinchOutToLeave = -0.3f;

    [SerializeField] private Camera mainCam;
    [SerializeField] private Camera uiCam;
    [SerializeField] private Camera worldSpaceUICam;
    [SerializeField] private CameraNode panNode;
    [SerializeField] private float transitionTime = 0.5f;
    // World units per pixel dragged in the overview, and per pixel a second that a dragged piece
    // of furniture is from the screen's middle.
    [SerializeField] private float panSpeed = 0.02f;
    [SerializeField] private float placementPanSpeed = 0.01f;
    // Where the overview may look.
    [SerializeField] private Bounds panArea = new Bounds(Vector3.zero, new Vector3(40f, 0f, 40f));

    private CameraNode cameraNode;
    private KittyController currentKitty;
    private Vector3 placementOffset;
    private Vector3 fromPosition;
    private Quaternion fromRotation;
    private float transitionElapsed;
    private float pinchScale;
    private bool gesturesLocked;
    private bool tapLocked;
    private TKPanRecognizer panRecognizer;
    private TKPinchRecognizer pinchRecognizer;
    private TKTapRecognizer tapRecognizer;

    public Camera MainCam { get { return mainCam; } }
    public Camera UiCam { get { return uiCam; } }
    public Camera WorldSpaceUICam { get { return worldSpaceUICam; } }
    public CameraNode CameraNode { get { return cameraNode; } }
    public CameraNode.CameraNodeTypes CurrentCamType { get; private set; }
    public KittyController CurrentKittyCamKitty { get { return CurrentCamType == CameraNode.CameraNodeTypes.Kitty ? currentKitty : null; } }

    // Paused while furniture is placed; locked while a visiting kitty waits for the player.
    public bool PauseGestures { get; set; }
    public bool LockCamera { get; set; }
    // Keeps a pinch from leaving the room for the overview.
    public bool LockPlayerInRoom { get; set; }

    private void Start()
    {
        ReturnToPan(false);

        panRecognizer = new TKPanRecognizer();
        panRecognizer.gestureRecognizedEvent += OnPan;
        pinchRecognizer = new TKPinchRecognizer();
        pinchRecognizer.gestureRecognizedEvent += r => pinchScale += r.deltaScale;
        pinchRecognizer.gestureCompleteEvent += OnPinchComplete;
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += OnTap;
        TouchKit.addGestureRecognizer(panRecognizer);
        TouchKit.addGestureRecognizer(pinchRecognizer);
        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    private void OnDestroy()
    {
        TouchKit.removeGestureRecognizer(panRecognizer);
        TouchKit.removeGestureRecognizer(pinchRecognizer);
        TouchKit.removeGestureRecognizer(tapRecognizer);
    }

    // Glides from where the last change of node began to the node, which may move meanwhile.
    private void LateUpdate()
    {
        if (cameraNode == null)
        {
            return;
        }

        transitionElapsed += Time.unscaledDeltaTime;
        float t = transitionTime > 0f ? Mathf.Clamp01(transitionElapsed / transitionTime) : 1f;
        Vector3 target = cameraNode.cameraPosition.position + (CurrentCamType == CameraNode.CameraNodeTypes.Placement ? placementOffset : Vector3.zero);
        mainCam.transform.position = Vector3.Lerp(fromPosition, target, t);
        mainCam.transform.rotation = Quaternion.Lerp(fromRotation, cameraNode.cameraPosition.rotation, t);
    }

    #region Views
    public void EnterPanCam()
    {
        ReturnToPan();
    }

    public void ReturnToPan(bool animate = true)
    {
        SetRoom(null);
        MoveTo(panNode, CameraNode.CameraNodeTypes.Pan, animate);
    }

    public void EnterRoomCam(RoomManager room, bool animate = true)
    {
        if (room == null)
        {
            return;
        }

        SetRoom(room);
        MoveTo(room.RoomCameraNode, CameraNode.CameraNodeTypes.Room, animate);
        room.Entered();
    }

    // Back from a kitty or from placing furniture to the room's view; the overview when there is no room.
    public void ReturnToRoom(bool instant = false)
    {
        RoomManager room = HouseController.Instance != null ? HouseController.Instance.CurrentRoom : null;
        if (room == null && currentKitty != null)
        {
            room = currentKitty.Room;
        }

        if (room != null)
        {
            EnterRoomCam(room, !instant);
        }
        else
        {
            ReturnToPan(!instant);
        }
    }

    public void EnterKittyCam(KittyController kitty, bool animate = true)
    {
        CameraNode node = kitty != null ? kitty.GetComponentInChildren<CameraNode>() : null;
        if (node == null)
        {
            return;
        }

        if (kitty.Room != null)
        {
            SetRoom(kitty.Room);
        }
        MoveTo(node, CameraNode.CameraNodeTypes.Kitty, animate);
        currentKitty = kitty;
        PlayerKitties.Instance.SelectedKitty = kitty.Attributes;
    }

    // Above the room for placing furniture; a view already open stays where the player moved it.
    public void EnterFurnitureCam(RoomManager room)
    {
        if (room == null)
        {
            return;
        }

        CameraNode node = room.RoomFurniturePlacementNode != null ? room.RoomFurniturePlacementNode : room.RoomCameraNode;
        if (CurrentCamType == CameraNode.CameraNodeTypes.Placement && cameraNode == node)
        {
            return;
        }

        SetRoom(room);
        MoveTo(node, CameraNode.CameraNodeTypes.Placement, true);
    }

    // Moves the placement view across the room, never past its walls.
    public void MoveRoomPlacementCam(Vector3 delta)
    {
        RoomManager room = HouseController.Instance.CurrentRoom;
        if (CurrentCamType != CameraNode.CameraNodeTypes.Placement || room == null)
        {
            return;
        }

        placementOffset += new Vector3(delta.x, 0f, delta.z) * placementPanSpeed;
        placementOffset.x = Mathf.Clamp(placementOffset.x, -room.RoomSize.x * 0.5f, room.RoomSize.x * 0.5f);
        placementOffset.z = Mathf.Clamp(placementOffset.z, -room.RoomSize.y * 0.5f, room.RoomSize.y * 0.5f);
    }

    // Where the overview looks, e.g. at a room that has something to show.
    public void SetPassiveCamPosition(Vector3 position)
    {
        Vector3 focus = panArea.ClosestPoint(new Vector3(position.x, panArea.center.y, position.z));
        panNode.transform.position = new Vector3(focus.x, panNode.transform.position.y, focus.z);
    }

    public void CatAndFurnitureVisibility(CameraNode.CameraNodeTypes type)
    {
        HouseController house = HouseController.Instance;
        if (house == null)
        {
            return;
        }

        if (type != CameraNode.CameraNodeTypes.Pan && house.CurrentRoom != null)
        {
            house.HideCatsOutsideRoom(house.CurrentRoom);
            house.HideFurnitureOutsideRoom(house.CurrentRoom);
            return;
        }

        // Hiding first forgets the room last shown, so entering it again hides the others.
        house.HideAllFurniture(true);
        foreach (RoomManager room in house.AllRooms())
        {
            foreach (FurnitureItem item in room.RoomFurniture.LoadedItems)
            {
                if (item != null)
                {
                    item.SetRenderersActive(true);
                }
            }
            foreach (KittyController kitty in room.RoomKitties.KittiesInRoom)
            {
                kitty.ShowCat();
            }
        }
    }

    private void MoveTo(CameraNode node, CameraNode.CameraNodeTypes type, bool animate)
    {
        fromPosition = mainCam.transform.position;
        fromRotation = mainCam.transform.rotation;
        transitionElapsed = animate ? 0f : transitionTime;
        cameraNode = node;
        currentKitty = null;
        placementOffset = Vector3.zero;
        CurrentCamType = type;
        CatAndFurnitureVisibility(type);
    }

    private void SetRoom(RoomManager room)
    {
        if (HouseController.Instance != null)
        {
            HouseController.Instance.CurrentRoom = room;
        }
    }
    #endregion

    #region Gestures
    // Taps stay locked until gestures are unlocked.
    public void LockTap()
    {
        tapLocked = true;
    }

    public void LockGestures(bool locked)
    {
        gesturesLocked = locked;
        tapLocked = locked;
    }

    private bool GesturesAllowed
    {
        get { return !gesturesLocked && !PauseGestures && !LockCamera; }
    }

    private void OnPan(TKPanRecognizer recognizer)
    {
        if (!GesturesAllowed || CurrentCamType != CameraNode.CameraNodeTypes.Pan)
        {
            return;
        }

        // The view follows the finger: dragging right shows what lies to the left.
        Vector3 drag = mainCam.transform.rotation * new Vector3(recognizer.deltaTranslation.x, 0f, recognizer.deltaTranslation.y);
        SetPassiveCamPosition(panNode.transform.position - new Vector3(drag.x, 0f, drag.z) * panSpeed);
    }

    private void OnPinchComplete(TKPinchRecognizer recognizer)
    {
        bool pinchedOut = pinchScale <= PinchOutToLeave;
        pinchScale = 0f;
        if (!pinchedOut || !GesturesAllowed)
        {
            return;
        }

        if (CurrentCamType == CameraNode.CameraNodeTypes.Kitty)
        {
            ReturnToRoom();
        }
        else if (CurrentCamType == CameraNode.CameraNodeTypes.Room && !LockPlayerInRoom)
        {
            ReturnToPan();
        }
    }

    private void OnTap(TKTapRecognizer recognizer)
    {
        if (!GesturesAllowed || tapLocked || CurrentCamType != CameraNode.CameraNodeTypes.Pan || RoomSelectionManager.Instance.IsSelectingRoom || InputHelper.IsPointerOverUIObject())
        {
            return;
        }

        RaycastHit hit;
        Ray ray = mainCam.ScreenPointToRay(recognizer.touchLocation());
        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask(LayerMasks.Floor, LayerMasks.RoomSelection)))
        {
            return;
        }

        RoomSelectionOverlay overlay = hit.transform.GetComponent<RoomSelectionOverlay>();
        RoomManager room = overlay != null ? overlay.Room : hit.transform.GetComponentInParent<RoomManager>();
        if (room == null)
        {
            return;
        }

        if (room.IsRenovated)
        {
            EnterRoomCam(room);
        }
        else
        {
            room.LockedRoomTapped();
        }
    }
    #endregion
}
