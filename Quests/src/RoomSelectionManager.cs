/*
 * Drives the room-picking step. EnableRenderersForRenovated marks each renovated room's overlay as
 * valid or invalid and installs a tap recognizer. Taps are raycast against the room-selection
 * layer, and the chosen room is handed to the RoomSelectorPanel given through SetPanel.
 * DisableRenderers hides the overlays and popups again. ForceSingleRoomNextShow limits selection
 * to one room id until DisableRenderers clears it.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class RoomSelectionManager : MonoBehaviour
{

    [Header("Materials")]
    [SerializeField]
    private Material validMaterial;
    [SerializeField]
    private Material invalidMaterial;
    [SerializeField]
    private Material lockedMaterial;

    private TKTapRecognizer tapRecognizer;
    private RoomSelectorPanel panel;

    private bool isSelectingRoom = false;
    [SerializeField]
    private Transform rendererParent;

    /// <summary>
    /// Empty means any room may be chosen. Otherwise only the room with this RoomNumber is shown as
    /// valid and accepted on tap.
    /// </summary>
    private string forceSingleRoomId = string.Empty;

    #region Properties
    public static RoomSelectionManager Instance {
        get;
        private set;
    }

    public Material ValidMaterial {
        get {
            return validMaterial;
        }
    }
    public Material InvalidMaterial {
        get {
            return invalidMaterial;
        }
    }

    public Material LockedMaterial {
        get {
            return lockedMaterial;
        }
    }

    public bool IsSelectingRoom {
        get {
            return isSelectingRoom;
        }
    }

    public string ForceSingleRoomID {
        get { return forceSingleRoomId; }
        set { forceSingleRoomId = value; }
    }
    #endregion

    #region Class Methods

    public void Awake() {
        Instance = this;
    }

    public void SetPanel(RoomSelectorPanel panel) {
        this.panel = panel;
    }

    /// <summary>
    /// A full room is marked invalid only when the placement is neither furniture nor a treat, and
    /// the count popup appears only in that case too. Example: with forced id "2" for such a
    /// placement, a non-full room 2 is valid with its popup, other non-full rooms are invalid with
    /// the popup hidden, and a full room 2 is still invalid.
    /// </summary>
    public void EnableRenderersForRenovated(bool isFurniture, bool hideInvalid, bool isTreat) {
        isSelectingRoom = true;
        foreach (RoomManager room in HouseController.Instance.RoomsRenovated) {
            if (room.IsFullRoom && !isFurniture && !isTreat) {
                room.RoomSelectionOverlay.ShowInvalid();

                if (!isFurniture && !isTreat) {
                    room.ShowRoomCountPopup(true);
                }

            }
            else {
                if (forceSingleRoomId == string.Empty || room.RoomNumber == forceSingleRoomId) {
                    room.RoomSelectionOverlay.ShowValid();
                    if (!isFurniture && !isTreat) {
                        room.ShowRoomCountPopup(true);
                    }
                }
                else {
                    room.RoomSelectionOverlay.ShowInvalid();
                    if (!isFurniture && !isTreat) {
                        room.ShowRoomCountPopup(false);
                    }
                }
            }
        }
        // The tap recognizer is installed only after every overlay has been set.
        ConfigureTap();
    }

    public void DisableRenderers(bool hideInvalid) {
        foreach (RoomManager room in HouseController.Instance.RoomsRenovated) {

            room.RoomSelectionOverlay.Hide();
            room.ShowRoomCountPopup(false);
        }
        isSelectingRoom = false;
        // Clearing the id here means a forced room applies to a single showing.
        forceSingleRoomId = string.Empty;
    }

    /// <summary>
    /// SetPanel must have been called first. Only colliders on the RoomSelection layer are hit, and
    /// the hit object's RoomSelectionOverlay must belong to a renovated room, which must also carry
    /// the forced id when one is set.
    /// </summary>
    private void CheckRoomSelection(Vector3 position) {
        Ray r = Camera.main.ScreenPointToRay(position);
        RaycastHit rayHit;
        if (Physics.Raycast(r, out rayHit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Utils.LayerMasks.RoomSelection))) {
            RoomSelectionOverlay overlay = rayHit.transform.gameObject.GetComponent<RoomSelectionOverlay>();

            if (HouseController.Instance.RoomsRenovated.Contains(overlay.Room)) {
                if (forceSingleRoomId != string.Empty && overlay.Room.RoomNumber != forceSingleRoomId) {
                    return;
                }
                panel.SelectedRoom = overlay.Room;
                panel.OnConfirm();
            }

        }
    }

    /// <summary>
    /// Removes any earlier recognizer first, so repeated calls do not leave several handlers
    /// reacting to the same tap.
    /// </summary>
    private void ConfigureTap() {
        if (tapRecognizer != null) {
            TouchKit.removeGestureRecognizer(tapRecognizer);
        }
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += (r) => {

            // Taps are ignored while the main camera is tweening, and also while the panel's
            // ConfirmButtonInput is set.
            if (DOTween.IsTweening(MasterCamera.Instance.MainCam)) {
                return;
            }

            if (!Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>().ConfirmButtonInput) {
                CheckRoomSelection(tapRecognizer.touchLocation());
            }
        };
        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    private void OnDestroy() {
        if (tapRecognizer != null) {
            TouchKit.removeGestureRecognizer(tapRecognizer);
        }
    }

    public void ForceSingleRoomNextShow(string roomId) {
        forceSingleRoomId = roomId;
    }
    #endregion
}
