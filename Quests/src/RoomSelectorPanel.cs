/*
 * Drives a room-picking step in which a caller sets the panel up through one of the Configure
 * methods and registers callbacks with SetConfirmDelegate or SetCollectionDelegate. The panel then
 * shows itself. While shown, it hides the HUD drawer, button panels and quest UI, registers itself
 * with RoomSelectionManager, and enables room renderers for the current mode. SelectedRoom is
 * written through its public setter, since this class only ever clears it. OnConfirm routes that
 * room to the confirm callback by mode (furniture placement, treat, or normal), OnCancel and
 * OnCollection run their own callbacks, and OnHide restores HUD pieces depending on mode and
 * whether the session was cancelled.
 */
using DG.Tweening;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class RoomSelectorPanel : Panel {

    [SerializeField]
    private KittyButton closeButton;

    [SerializeField]
    private KittyButton collectionButton;

    [SerializeField]
    private KittyButton shopButton;

    /// <summary>
    /// When true, OnHide may bring the quest UI back; it defaults to true, and callers can turn it
    /// off through RestoreQuestCellsOnClose.
    /// </summary>
    private bool restoreQuestCellsOnClose = true;

    /// <summary>
    /// Set by Configure and ConfigureWithShop, and cleared by ConfigureForTreats and
    /// ConfigureWithCollection. It picks the OnConfirm branch, tells RoomSelectionManager which
    /// renderers to enable, and decides what OnHide restores.
    /// </summary>
    private bool selectingForFurniturePlacement;

    public OnConfirmDelegate confirmDelegate;
    public OnCancelDelegate cancelDelegate;
    public OnCollectionDelegate collectionDelegate;

    public RoomManager SelectedRoom {
        get { return selectedRoom; }
        set { selectedRoom = value; }
    }

    public bool IsSelecting {
        get { return isSelecting; }
    }

    public bool ConfirmButtonInput {
        get {
            return confirmButtonInput;
        }
    }

    public KittyButton CloseButton {
        get { return closeButton; }
    }

    public CustomKittyAttributes SelectedKitty {
        get { return kitty; }
    }

    public bool RestoreQuestCellsOnClose {
        get { return this.restoreQuestCellsOnClose; }
        set { this.restoreQuestCellsOnClose = value; }
    }

    private RoomManager selectedRoom;
    private bool isSelecting = false;
    /// <summary>
    /// Becomes true only when OnCancel or OnCollection actually ran a callback; OnHide sets it back
    /// to false.
    /// </summary>
    private bool confirmButtonInput = false;

    private CustomKittyAttributes kitty;
    private ShopItem item;
    /// <summary>
    /// Limits the normal-mode branch of OnConfirm to one callback or full-room handling; OnHide
    /// clears it.
    /// </summary>
    private bool messageOnce;
    private bool selectingForTreat;
    /// <summary>
    /// Set by OnCancel and OnCollection, and cleared only by a furniture-placement confirm that had
    /// a callback. OnHide reads it for placement sessions, and showing the panel does not reset it.
    /// </summary>
    private bool cancelled;

    /// <summary>
    /// No-op handler handed to the cat-limit message panel.
    /// </summary>
    private static MessagePanel.OnMessageDelegate DoNothing = () => { };

    public void SetConfirmDelegate(OnConfirmDelegate confirmDelegate, OnCancelDelegate cancelDelegate = null) {
        this.confirmDelegate = confirmDelegate;
        this.cancelDelegate = cancelDelegate;
    }

    public void SetCollectionDelegate(OnCollectionDelegate collectionDelegate) {
        this.collectionDelegate = collectionDelegate;
    }

    /// <summary>
    /// The only Configure method that touches the close lock. With dailyRewardFTU false, close
    /// starts disabled, and OnShow re-enables it only once every tutorial group is completed; with
    /// dailyRewardFTU true, close starts enabled.
    /// </summary>
    public void Configure(bool placingItem = false, bool dailyRewardFTU = false) {
        selectedRoom = null;
        selectingForFurniturePlacement = placingItem;

        LockClose(!dailyRewardFTU);

        this.Show();
    }

    public void ConfigureForTreats() {
        selectedRoom = null;
        selectingForFurniturePlacement = false;
        // selectingForTreat stays true until OnHide clears it.
        selectingForTreat = true;

        this.Show();
    }

    public void ConfigureWithCollection(CustomKittyAttributes kitty) {
        this.kitty = kitty;
        selectedRoom = null;

        collectionButton.gameObject.SetActive(true);
        // The collection shortcut is shown but usable only after all tutorial groups are
        // completed; OnHide hides it again.
        collectionButton.Interactable = (StoryMomentManager.Instance.AllTutorialGroupsCompleted());
        selectingForFurniturePlacement = false;
        SetupCameraPosition();

        this.Show();
    }

    public void ConfigureWithShop(ShopItem item) {
        this.item = item;
        selectedRoom = null;

        shopButton.gameObject.SetActive(true);
        shopButton.Interactable = (StoryMomentManager.Instance.AllTutorialGroupsCompleted());
        // Shop selection takes the furniture-placement paths in both OnConfirm and renderer
        // enabling.
        selectingForFurniturePlacement = true;
        SetupCameraPosition();

        this.Show();
    }

    public void SetKittyAttributes(CustomKittyAttributes kitty) {
        this.kitty = kitty;
    }

    /// <summary>
    /// Points the passive camera at the forced single room when RoomSelectionManager names one and
    /// HouseController finds it. An empty ID or an unknown room falls back to a fixed position.
    /// </summary>
    private void SetupCameraPosition() {
        RoomManager room = null;
        if (!string.IsNullOrEmpty(RoomSelectionManager.Instance.ForceSingleRoomID))
        {
            room = HouseController.Instance.GetRoom(RoomSelectionManager.Instance.ForceSingleRoomID);
        }
        if (room != null)
        {
            MasterCamera.Instance.SetPassiveCamPosition(room.RoomCameraNode.cameraPosition.position);
        }
        else {
            MasterCamera.Instance.SetPassiveCamPosition(new Vector3(2, 0, -8));
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        PanelManager.Instance.GetPanel<HUDPanel>().SlidingDrawer.gameObject.SetActive(false);
        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            closeButton.Interactable = true;
        }
        PanelManager.Instance.GetPanel<HUDPanel>().ToggleButtonPanels(false);
        PanelManager.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(false, false);
        RoomSelectionManager.Instance.SetPanel(this);
        // Renderer mode follows the flags set by the Configure methods, so those flags must be set
        // before Show.
        RoomSelectionManager.Instance.EnableRenderersForRenovated(selectingForFurniturePlacement, true, selectingForTreat);
        // IsSelecting turns true only after the scene is prepared, and OnHide turns it false first
        // thing.
        isSelecting = true;
    }

    protected override void OnHide()
    {
        isSelecting = false;
        RoomSelectionManager.Instance.DisableRenderers(true);
        collectionButton.gameObject.SetActive(false);
        shopButton.gameObject.SetActive(false);
        messageOnce = false;
        PanelManager.Instance.GetPanel<HUDPanel>().ToggleButtonPanels(true);

        if (RestoreQuestCellsOnClose)
        {
            // Quest UI returns after any non-placement session, and after a placement session only
            // if it was cancelled, so a confirmed placement leaves it hidden.
            if (!selectingForFurniturePlacement || (selectingForFurniturePlacement && cancelled))
            {
                PanelManager.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(true, true);
            }
        }

        selectingForTreat = false;
        confirmButtonInput = false;
        // Same rule for the sliding drawer, but not gated by RestoreQuestCellsOnClose.
        if (!selectingForFurniturePlacement || (selectingForFurniturePlacement && cancelled))
        {
            PanelManager.Instance.GetPanel<HUDPanel>().SlidingDrawer.gameObject.SetActive(true);
        }
        base.OnHide();
    }

    /// <summary>
    /// The cancel callback runs at most once because it is cleared right after the call. cancelled
    /// is set even without a callback, so a placement session still gets its HUD back.
    /// </summary>
    public void OnCancel() {
        if (cancelDelegate != null) {
            cancelDelegate();
            cancelDelegate = null;
            confirmButtonInput = true;
        }

        cancelled = true;
        Hide();
    }

    public void OnCollection()
    {
        if (collectionDelegate != null)
        {
            collectionDelegate();
            collectionDelegate = null;
            confirmButtonInput = true;
        }


        // Collection leaves furniture edit mode and counts as a cancel for OnHide.
        ItemPlacement.Instance.ResetFurnitureEditMode();

        cancelled = true;
        Hide();
    }

    /// <summary>
    /// With no room chosen, confirming only hides the panel, leaving confirmDelegate and cancelled
    /// untouched.
    /// </summary>
    public void OnConfirm() {
        if (selectedRoom == null)
        {
            Hide();
            return;
        }

        MKAudioManager.Play("select room", SoundLibraries.Sounds);
        if (selectingForFurniturePlacement)
        {
            if (confirmDelegate != null)
            {
                confirmDelegate(this.selectedRoom);
                cancelled = false;
            }
        }
        else if (selectingForTreat)
        {
            if (confirmDelegate != null)
            {
                confirmDelegate(this.selectedRoom);
                messageOnce = true;
            }
        }
        else {
            // Normal mode: a non-full room goes to the callback, and a full room goes to
            // HandleFullRoom. If messageOnce is already true, neither happens.
            if (confirmDelegate != null && !selectedRoom.IsFullRoom && !messageOnce)
            {
                confirmDelegate(this.selectedRoom);
                messageOnce = true;
            }
            else if (selectedRoom.IsFullRoom && !messageOnce)
            {
                HandleFullRoom();
            }

            MasterCamera.Instance.CatAndFurnitureVisibility(CameraNode.CameraNodeTypes.Pan);
        }
        // Cleared in every branch with a selected room, so a second confirm without a new
        // SetConfirmDelegate only hides the panel.
        confirmDelegate = null;

        Hide();
    }


    /// <summary>
    /// The cat-limit message appears only when the room's extra cats have reached the house's
    /// per-room allowance, for example 2 of 2. Either way the session ends through OnCancel.
    /// </summary>
    private void HandleFullRoom()
    {
        if (this.selectedRoom.AdditionalNumberOfCats >= PlayerDataManager.Instance.House.AdditionalCatsAllowedPerRoom) {
            MessagePanel messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
            messagePanel.SetMessageDelegate(DoNothing);
        }
        OnCancel();
        messageOnce = true;
    }

    public void LockClose(bool lockClose = true) {
        closeButton.Interactable = !lockClose;
    }

    /// <summary>
    /// Back press cancels only while close is interactable, so a locked close also blocks back.
    /// </summary>
    public override void OnBackPressed()
    {
        if (closeButton.Interactable) {
            OnCancel();
        }
    }

    public delegate void OnConfirmDelegate(RoomManager room);
    public delegate void OnCancelDelegate();
    public delegate void OnCollectionDelegate();

}
