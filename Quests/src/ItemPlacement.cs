using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TorvaRa;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Utils;

public class ItemPlacement : MonoBehaviour
{
    #region Delegates
    public delegate void OnDonePressedDelegate();
    public OnDonePressedDelegate onDonePressed;

    public delegate void ItemPlacementDelegate(FurnitureItem item);
    public event ItemPlacementDelegate onItemPlaced;

    public delegate void OnCompleteDelegate();

    public delegate void EditModeEnteredDelegate();
    public event EditModeEnteredDelegate onEditModeEntered;

    public delegate void FurnitureMovedDelegate();
    public event FurnitureMovedDelegate onFurnitureMoved;
    #endregion

    #region Public Members
    public static ItemPlacement Instance { get; private set; }
    public ItemPlacementGuide CurrentlySelectedFurniture { get { return currentlySelectedFurniture; } }
    public List<ItemPlacementGuide> PlacementGuides { get { return placementGuides; } }
    public EditModes CurrentEditMode { get { return currentEditMode; } }
    #endregion

    #region Serialized Fields
    [SerializeField] private FurnitureItem testPropPrefab;
    [SerializeField] private GameObject placementGuidePrefab;
    [SerializeField] private GameObject editPopupPrefab;
    [SerializeField] private Canvas moveCanvas;
    #endregion

    #region State Members
    private bool lockVisitStatusBeforeEdit;
    private bool lockXPStatusBeforeEditFurniture;
    private ItemPlacementGuide currentlySelectedFurniture;
    public enum EditModes
    {
        None,
        Placing,
        Editing,
        SwappingRooms
    }
    
    private Vector3 dragFingerOffset;
    private List<ItemPlacementGuide> placementGuides;
    
    // Used when the store panel is open and we don't know if they're going to buy the item or not yet
    // Once we buy it we will add it to the "furniture placement" list
    private ItemPlacementGuide newItemBeingPlacedPlacementGuide;
    private EditModes currentEditMode;

    private bool showHandOnDone;
    public bool ShowHandOnDone
    {
        get { return showHandOnDone; }
        set
        {
            showHandOnDone = value;
            TorvaRa.MKLog.Log("SETTING SHOW HAND ON DONE TO: " + value, "green");
        }
    }

    private bool showHandOnBuy;
    public bool ShowHandOnBuy
    {
        get { return showHandOnBuy; }
        set
        {
            showHandOnBuy = value;
            TorvaRa.MKLog.Log("SETTING SHOW HAND ON BUY TO: " + value, "green");
        }
    }

    private bool editIsReady;

    public enum EditHoldStates { Null, Waiting, Holding }
    private bool dragging;
    private bool switchRooms;
    private EditHoldStates editHoldState;
    public EditHoldStates EditHoldState { get { return editHoldState; } }
    private float editHoldTime;
    private const float editHoldTimeRequirement = 0.4f;
    private const float editHoldWaitTime = 0.15f;
    private FurnitureItem editHeldItem;
    private FurnitureEditPopup editPopup;
    private Vector3 editTouchStartPos;
    
    // This callback is to store either a callback from an ExplorationFurniture panel or a RecipeList Panel
    // Depending on where the furniture placement was invoked from
    private OnCompleteDelegate onCompleteCallback;
    public OnCompleteDelegate onFurnitureEditComplete;

    private bool forceBuyNextShow;
    public bool ForceBuyNextShow { get { return forceBuyNextShow; } set { forceBuyNextShow = value; } }
    private bool lockFurnitureRemoval;
    public bool LockFurnitureRemoval { get { return lockFurnitureRemoval; } set { lockFurnitureRemoval = value; } }
    private bool lockFurnitureDone;
    public bool LockFurnitureDone { get { return lockFurnitureDone; } set { lockFurnitureDone = value; } }
    private bool lockFurnitureAdd;
    public bool LockFurnitureAdd { get { return lockFurnitureAdd; } set { lockFurnitureAdd = value; } }
    private bool lockInteractionOnPlacement;
    public bool LockInteractionOnPlacement { get { return lockInteractionOnPlacement; } set { lockInteractionOnPlacement = value; } }
    public bool LockFurnitureEditing { get; set; }

    DateTime lastHandShowTime = DateTime.MinValue;

    //cached HUD/panel buttons used for interactability state
    private KittyButton cancelButton;
    private KittyButton confirmButton;
    private KittyButton buyButton;
    private KittyButton shopButton;

    TutorialHand tutorialHand;

    private bool allowDragBegin = true;

    private string moveFurnitureClipName = "shifting furniture";

    #endregion

    #region Unity Methods
    void Awake()
    {
        Instance = this;
        placementGuides = new List<ItemPlacementGuide>();
    }

    void Start()
    {
        HUDPanel hud = PanelManager.Instance.GetPanel<HUDPanel>();
        cancelButton = hud.FurnitureCancelButtonButton;
        confirmButton = hud.FurnitureConfirmButtonButton;
        buyButton = hud.FurniturePurchasePopup.BuyButton;
        shopButton = hud.FurnitureShopButton;
    }

    void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);

            tutorialHand = null;
        }
    }

    public void DonePressed()
    {
        if (onDonePressed != null)
        {
            onDonePressed();
        }
        onDonePressed = null;
    }

    void Update()
    {
        // The Done and Buy hints share lastHandShowTime, so together they replay at most once
        // every 3 seconds. If both are active, Buy runs second in the same frame and Done's hand
        // never appears. Each replay first kills the previous hand so only one exists.
        if (currentEditMode != EditModes.None && confirmButton.Interactable == true)
        {
            if (showHandOnDone)
            {
                if ((DateTime.Now - lastHandShowTime).TotalSeconds > 3)
                {
                    lastHandShowTime = DateTime.Now;
                    KillHand();
                    tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)confirmButton.transform, 0.3f);
                    tutorialHand.Looping = false;
                }
            }
        }

        if (currentEditMode != EditModes.None && buyButton.Interactable == true)
        {
            if (showHandOnBuy)
            {
                if ((DateTime.Now - lastHandShowTime).TotalSeconds > 3)
                {
                    lastHandShowTime = DateTime.Now;
                    KillHand();
                    tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)buyButton.transform, 0.3f);
                    tutorialHand.Looping = false;
                }
            }
        }

        // Handle Edit Hold logic
        if (editHoldState == EditHoldStates.Waiting && MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Room)
        {
            if(InputHelper.touches.Length == 1)
            {
                editHoldTime += Time.deltaTime;
                if (editHoldTime >= editHoldWaitTime)
                {
                    editHoldState = EditHoldStates.Holding;
                    EditTouchEnteredHoldingState();
                }
            }
        }
        else if (editHoldState == EditHoldStates.Holding && InputHelper.touches.Length == 1)
        {
            editHoldTime += Time.deltaTime;
            // fillTime counts from the popup's appearance, so the fill runs 0 to 1 over the 0.4 s
            // requirement. For example, an editHoldTime of 0.35 gives 0.2 / 0.4 = 0.5.
            float fillTime = editHoldTime - editHoldWaitTime;
            editPopup.SetFill(fillTime / editHoldTimeRequirement);
            if(fillTime >= editHoldTimeRequirement)
            {
                editHoldState = EditHoldStates.Null;
                EditTouchComplete();
            }
        }
        
        // Furniture Editing Logic
        if (currentEditMode != EditModes.None)
        {
            // Check for Delta Drag
            if (InputHelper.touches.Length > 0)
            {
                if (editIsReady)
                {
                    // Currently Dragging Something
                    if(dragging)
                    {
                        // If our drag position is at the edge of the screen then pan the camera in that direction
                        Vector3 dragDir = InputHelper.touches[0].position - new Vector2(Screen.width, Screen.height) * 0.5f;
                        // Pans when the finger is more than a quarter of the screen width, or a
                        // quarter of the height, from the centre. Because the two are ORed, the
                        // smaller screen dimension sets the threshold. The pan speed grows with
                        // distance in pixels, since dragDir isn't normalised.
                        if (dragDir.magnitude > Screen.width * 0.25f || dragDir.magnitude > Screen.height * 0.25f)
                        {
                            // Screen x/y are mapped onto world x/z and then rotated by the camera,
                            // so "right on screen" pans right relative to the current view.
                            Vector3 dragDirR = MasterCamera.Instance.MainCam.transform.rotation * new Vector3(dragDir.x, 0, dragDir.y);
                            MasterCamera.Instance.MoveRoomPlacementCam(dragDirR * Time.deltaTime);
                        }
                        
                        CheckPlacement(InputHelper.touches[0].position);
                    }
                    else
                    {
                        // BT-800-419 - Touching UI doesn't deselect furniture placement
                        // Lockdown Check
                        if (!InputHelper.IsPointerOverUIObject() && allowDragBegin)
                            CheckForDragBegin(InputHelper.touches[0].position);
                    }
                }
            }
            else
            {
                dragging = false;
            }
        }

        // Re-arms drag starts only once every finger is up.
        if(InputHelper.touches.Length == 0)
        {
            allowDragBegin = true;
        }

        if (Input.GetKeyDown("r"))
        {
        }

        if (Input.GetKeyDown("n"))
        {
            Test();
        }
    }
    #endregion

    public void Test()
    {
    }

    #region Placement Control
    // if ignoreSavingNewItem == true no item will ever be saved that wasn't already saved.
    public void FinaliseItems(bool complete = true, bool swapRooms = false, bool returnCurrentItemToInventory = false, bool fromPopup = false, bool ignoreSavingNewItem = true)
    {
        MKLog.Log("FINALISING ITEMS. COMPLETE: " + complete);
        if (complete || swapRooms)
        {
            ShowPlacementGrid(false);
        }

        PanelManager.Instance.GetPanel<HUDPanel>().ShowKittyVisitTimer(true);
        
        // We should only hide the furniture purchase panel if we've completed. Otherwise it makes it seem like we are done
        if (complete)
        {
            PanelManager.Instance.GetPanel<HUDPanel>().ShowFurniturePurchasePopup(false);
        }
        
        if (complete)
        {
            shopButton.gameObject.SetActive(false);
        }

        if (currentEditMode == EditModes.Placing && newItemBeingPlacedPlacementGuide != null && !ignoreSavingNewItem)
        {
            HouseController.Instance.CurrentRoom.RoomFurniture.AddItemToRoom(newItemBeingPlacedPlacementGuide.Item);
            ItemManager.Instance.SetItemPlaced(newItemBeingPlacedPlacementGuide.Item.Data);

            if (onItemPlaced != null && !switchRooms)
            {
                onItemPlaced(newItemBeingPlacedPlacementGuide.Item);
            }

            newItemBeingPlacedPlacementGuide.Item.SetTransparent(false);


            // Walking a kitty to the new item is skipped while placement interaction is locked,
            // unless every tutorial group is complete. Only the first non-visiting kitty that is
            // idle, wandering, or on a cancellable prop walk is sent.
            if (HouseController.Instance.CurrentRoom != null && (!lockInteractionOnPlacement || StoryMomentManager.Instance.AllTutorialGroupsCompleted()))
            {
                // If there is a non-visitor cat in the room, make them walk to the new clicky
                foreach (KittyController kitty in HouseController.Instance.CurrentRoom.RoomKitties.KittiesInRoom)
                {
                    if (kitty.Attributes.isVisiting)
                    {
                        continue;
                    }

                    if (kitty.CurrentAction == KittyController.CurrentActions.None ||
                        kitty.CurrentAction == KittyController.CurrentActions.WalkingToRandom ||
                        (kitty.CurrentAction == KittyController.CurrentActions.WalkingToProp && kitty.CanKittyPropWalkBeCancelled()))
                    {
                        kitty.MoveToSetProp(newItemBeingPlacedPlacementGuide.Item);
                        break;
                    }
                }
            }
        }
        else if (currentEditMode == EditModes.Placing && newItemBeingPlacedPlacementGuide != null && complete)
        {
            // If there is a placing Item Guide, destroy that. If the placingItem is false then the item was a preexisting clicky we were editing so simply remove it from the list
            RemoveItem(newItemBeingPlacedPlacementGuide);
        }

        // Save Any New Items to the room
        HouseController.Instance.CurrentRoom.RoomFurniture.SaveItemsForRoom();

        //Deactivate Selected Item placement guide
        if(returnCurrentItemToInventory)
        {
            DeselectAllGuides();
        }
        else
        {
            CleanUpGuides();
        }

        if (complete)
        {
            StartCoroutine(FinaliseItemIE());
        }

        if (returnCurrentItemToInventory)
        {
            //Pick a Random Placement Guide
            if (placementGuides.Count > 0)
            {
                // This reads currentlySelectedFurniture before replacing it. With fromPopup, it
                // picks among guides of the same ShopItem; if none match, Random.Range(0, 0)
                // returns 0 and indexing the empty list throws.
                ItemPlacementGuide newGuide = fromPopup ? RandomPlacementGuide(currentlySelectedFurniture.Item.Data) : placementGuides.RandomItem();
                currentlySelectedFurniture = newGuide;
                currentlySelectedFurniture.SelectItem();
            }
        }
        else
        {
            PanelManager.Instance.GetPanel<HUDPanel>().ShowButtons();
            LockdownManager.Instance.LockCatVisits = lockVisitStatusBeforeEdit;
            PanelManager.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(true, true);
            currentEditMode = swapRooms ? EditModes.SwappingRooms : EditModes.None;
        }
    }

    /// <summary>
    /// The pick is uniform among the guides whose item id matches. Random.Range with ints excludes
    /// the max, so every match can be chosen.
    /// </summary>
    ItemPlacementGuide RandomPlacementGuide(ShopItem item)
    {
        var guides = new List<ItemPlacementGuide>();
        foreach (var guide in placementGuides)
        {
            if (guide.Item.Data.ItemId == item.ItemId)
                guides.Add(guide);
        }
        return guides[UnityEngine.Random.Range(0, guides.Count)];
    }

    /// <summary>
    /// The 0.5 s wait lets the camera leave furniture mode before gestures are unpaused and
    /// callbacks run. onCompleteCallback is one-shot and cleared after use. onFurnitureEditComplete
    /// persists and is invoked every time.
    /// </summary>
    IEnumerator FinaliseItemIE(bool cancelled = false)
    {
        // Slight Delay on Camera Movement After Finishing. Hacky as fuck
        yield return new WaitForSeconds(0.5f);
        
        // Unlock the camera state
        if(MasterCamera.Instance != null)
            MasterCamera.Instance.PauseGestures = false;
        lockFurnitureAdd = false;
        if (!cancelled) StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.FurniturePlaced);


        // If there is any callback set when completing, call that
        if (onCompleteCallback != null)
        {
            onCompleteCallback.Invoke();
            onCompleteCallback = null;
        }
        if (onFurnitureEditComplete != null)
            onFurnitureEditComplete.Invoke();

        KillHand();
    }

    // Need to remove placement guide from guides list. 
    // Need to remove the reference to the item from the rooms loaded items list
    public void RemoveItem(ItemPlacementGuide itemGuide)
    {
        if (itemGuide == null) { return; }
        FurnitureItem itemToRemove = itemGuide.Item;
        placementGuides.Remove(itemGuide);
        itemGuide.CleanUpSelf();

        if (currentEditMode == EditModes.Placing && itemGuide == newItemBeingPlacedPlacementGuide)
        {
            newItemBeingPlacedPlacementGuide = null;
        }
        else
        {
            ItemManager.Instance.SetItemPlaced(itemToRemove.Data, false);
            HouseController.Instance.CurrentRoom.RoomFurniture.RemoveItemFromRoom(itemToRemove);
        }


        StartCoroutine(DestroyAtEndOfFrame(itemToRemove));
        itemToRemove = null;

        if (PanelManager.Instance.GetPanel<HUDPanel>().FurniturePurchasePopup.gameObject.activeInHierarchy)
            PanelManager.Instance.GetPanel<HUDPanel>().FurniturePurchasePopup.CalculateFurnitureCost();
    }

    /// <summary>
    /// The item is parked 500 units to the left and destroyed after the frame ends, so code still
    /// touching it this frame finds a live object. If it is already destroyed, nothing happens.
    /// </summary>
    IEnumerator DestroyAtEndOfFrame(FurnitureItem itemToDestroy)
    {
        // Move item guide. Don't destroy it until the next frame is complete to avoid transition errors when swapping to a different room
        if (itemToDestroy != null)
        {
            itemToDestroy.transform.position = Vector3.left * 500;
            yield return new WaitForEndOfFrame();
            Destroy(itemToDestroy.gameObject);
        }
        yield break;
    }

    // Called when placing, editing, or shopping for an item and want to remove it from the current placement guide list
    public void CancelPurchase()
    {
        if (currentEditMode == EditModes.Placing)
        {
            // If the item is invalid at this point then turn off the visuals as well so the player doesn't get confused
            if (newItemBeingPlacedPlacementGuide != null && !newItemBeingPlacedPlacementGuide.IsValid)
            {
                newItemBeingPlacedPlacementGuide.gameObject.SetActive(false);
            }

            RemoveItem(newItemBeingPlacedPlacementGuide);
        }

        PanelManager.Instance.GetPanel<HUDPanel>().ShowFurniturePurchasePopup(false);
    }

    /// <summary>
    /// While the exploration furniture panel is open a null callback is ignored, so that panel's
    /// callback can't be cleared. Otherwise any value, null included, replaces it.
    /// </summary>
    public void SetCompletionDelegate(OnCompleteDelegate onComplete)
    {

        if (PanelManager.Instance.IsPanelActive<ExplorationFurniturePanel>() && onComplete != null)
        {
            onCompleteCallback = onComplete;
            
        }
        else if (!PanelManager.Instance.IsPanelActive<ExplorationFurniturePanel>())
        {
            onCompleteCallback = onComplete;
        }
    }

    /// <summary>
    /// This refuses to start while already placing or editing, with no room, or in the cat camera.
    /// Existing furniture gets guides before the new one, so the new guide is last and the
    /// selection reads it from the end of the list. The visit lock is saved before being forced on
    /// and restored by FinaliseItems.
    /// </summary>
    public void PlaceFurnitureItem(ShopFurnitureItem furnitureData)
    {
        // This shouldn't happen but can through a little synchronization issue. We are already placing an item??

        if (HouseController.Instance.CurrentRoom == null)
            return;
        if (currentEditMode == EditModes.Placing || currentEditMode == EditModes.Editing)
            return;

        // If we are in a cat_cam, don't allow any furniture editing
        if (MasterCamera.Instance != null && MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Cat)
            return;
        
        currentEditMode = EditModes.Placing;

        // Hide Stuff that we aren't going to need

        HideNonEditModeUI();

        SetupButtons();

        PanelManager.Instance.GetPanel<HUDPanel>().ShowFurniturePurchasePopup(true, furnitureData);

        // Create Placement Guides for existing furniture in the room before we add the new Placement Guide
        GenerateGuidesForExistingFurniture(lockFurnitureRemoval);

        // *** PORT ITEM PLACEMENT GUIDE CREATION   START ***
        FurnitureItem itemToPlace = RoomFurnitureLoader.Instance.CreateFurnitureItem(furnitureData, HouseController.Instance.CurrentRoom.transform, SnapToGrid(HouseController.Instance.CurrentRoom.GetBounds().center));
        PanelManager.Instance.GetPanel<HUDPanel>().FurniturePurchasePopup.FurnitureItems.Add(itemToPlace);
        
        newItemBeingPlacedPlacementGuide = CreatePlacementGuide(itemToPlace, true, forceBuyNextShow);
        itemToPlace.SetTransparent(true, true);
        placementGuides.Add(newItemBeingPlacedPlacementGuide);
        
        // We should disable swap room if we are trying to place an item. This would cause some issues with the item cost stuff on the item placement panel
        newItemBeingPlacedPlacementGuide.FurniturePlacementCanvas.DisableSwapRoom();

        // Select the item we are currently placing
        currentlySelectedFurniture = placementGuides[placementGuides.Count - 1];
        // *** PORT ITEM PLACEMENT GUIDE CREATION   END ***

        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.FurniturePlacementStarted);
        
        // Lock the Visit Control
        lockVisitStatusBeforeEdit = LockdownManager.Instance.LockCatVisits;
        // This marks the shop item as not owned at count 0 while it is only being previewed.
        ItemManager.Instance.SetItemOwned(furnitureData, 0, false);
        LockdownManager.Instance.LockCatVisits = true;

        FurnitureChanged();
    }

    void HideNonEditModeUI()
    {
        PanelManager.Instance.GetPanel<HUDPanel>().HideButtons(false);
        PanelManager.Instance.GetPanel<HUDPanel>().ShowFurnitureButtons(true);
        
        // We need to hide the quest UI while we are editing to avoid the Accept Button from overlapping the furniture done button
        PanelManager.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(false, true);
    }

    void SetupButtons()
    {
        shopButton.gameObject.SetActive(true);
        shopButton.Interactable = !LockFurnitureRemoval && !LockFurnitureAdd;
        cancelButton.Interactable = !LockFurnitureRemoval;
    }
   
    /// <summary>
    /// The guide is removed unless it is the pending purchase, which CancelPurchase removes.
    /// Positions are reset and edits finalised as a swap before room selection begins. guide.Item
    /// is still used in the callbacks after removal, relying on the delayed destroy. On success the
    /// new room becomes current and placement starts there. On cancel the old room is restored and
    /// the camera re-entered a frame later.
    /// </summary>
    public void SwapFurnituresRoom(ItemPlacementGuide guide)
    {
        if (guide == null)
            return;
        
        // First remove the actual placement guide from our PlacementGuides list
        if (guide != newItemBeingPlacedPlacementGuide)
        {
            RemoveItem(guide);
        }
        
        // Return All Furniture to the correct place
        CancelPurchase();
        ResetFurniturePositions();
        FinaliseItems(false, true);

        if(MasterCamera.Instance != null)
            MasterCamera.Instance.PauseGestures = false;

        RoomManager currentRoom = HouseController.Instance.CurrentRoom;

        // Prepare The Swap item for the new room
        HouseController.Instance.SwapFurnitureRoomSelection(guide.Item, delegate (RoomManager room) {

            if (MasterCamera.Instance != null)
                MasterCamera.Instance.PauseGestures = true;

            HouseController.Instance.CurrentRoom = room;
            currentEditMode = EditModes.None;
            MasterCamera.Instance.StartCoroutine(HouseController.Instance.PlaceFurnitureItem(room, guide.Item.Data));
        }, delegate() {

            if (MasterCamera.Instance != null)
                MasterCamera.Instance.PauseGestures = false;

            currentEditMode = EditModes.None;
            HouseController.Instance.CurrentRoom = currentRoom;
            CancelPurchase();
            StartCoroutine(ReturnToRoom(currentRoom));
        });
    }

    IEnumerator ReturnToRoom(RoomManager room)
    {
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterRoomCam(room);
    }

    // be very very careful with this function, and understand fully what it does before modifying.
    public void ResetFurnitureEditMode()
    {
        currentEditMode = EditModes.None;
    }

    /// <summary>
    /// Does nothing unless no edit is in progress or the cat camera is active. Guides are made for
    /// every existing item. Only the matching guide is preselected; an item without a guide leaves
    /// the selection unchanged.
    /// </summary>
    public void EditAllFurnitureItems(RoomManager room, FurnitureItem initiallySelectedItem = null)
    {
        if (currentEditMode != EditModes.None)
            return;

        // If we are in a cat_cam, don't allow any furniture editing
        if (MasterCamera.Instance != null && MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Cat)
            return;

        currentEditMode = EditModes.Editing;

        HideNonEditModeUI();

        SetupButtons();
        
        // In this mode we don't create any placement guide. 
        // Instead we will create placement guides for all preexisting furniture
        GenerateGuidesForExistingFurniture(lockFurnitureRemoval);
        if (initiallySelectedItem != null)
        {
            foreach (var pg in placementGuides)
            {
                if (pg.Item == initiallySelectedItem)
                {
                    currentlySelectedFurniture = pg;
                    pg.ShowCanvas();
                    pg.ClampBounds(pg.Item.transform);
                    pg.SelectItem();
                    break;
                }
            }
        }

        if(onEditModeEntered != null)
        {
            onEditModeEntered();
        }
    }
    
    void ShowPlacementGrid(bool show)
    {
        // Show The Placement Grid
        if (HouseController.Instance.CurrentRoom == null)
            return;
        HouseController.Instance.CurrentRoom.ShowGrid(show);
    }

    /// <summary>
    /// Every guide creation shows the grid, hides the visit timer, pauses gestures and enters the
    /// furniture camera, so these repeat once per item. Any guide also sets editIsReady.
    /// EnterFurnitureCam is called even when MasterCamera.Instance is null, unlike the line before.
    /// </summary>
    private ItemPlacementGuide CreatePlacementGuide(FurnitureItem item, bool placingItem, bool hideSwapRoomAndRemoveItem = false, bool alwaysHideMoveToStorage = false)
    {
        if (item == null)
            return null;

        ShowPlacementGrid(true);

        GameObject placeGuide = Instantiate(placementGuidePrefab, item.gameObject.transform, false);
        ItemPlacementGuide newGuideComponent = placeGuide.GetComponent<ItemPlacementGuide>();
        newGuideComponent.Configure(item, placingItem, hideSwapRoomAndRemoveItem, alwaysHideMoveToStorage);
        editIsReady = true;

        PanelManager.Instance.GetPanel<HUDPanel>().ShowKittyVisitTimer(false);

        if (MasterCamera.Instance != null)
            MasterCamera.Instance.PauseGestures = true;

        MasterCamera.Instance.EnterFurnitureCam(HouseController.Instance.CurrentRoom);

        // bounds only need to be clamped if it is newly placed
        if (placingItem)
        {
            newGuideComponent.ClampBounds(item.transform);
        }

        // This prevents the item being swapped between rooms from being removed
        if (lockFurnitureRemoval)
        {
            newGuideComponent.FurniturePlacementCanvas.DisableSwapRoomAndRemoveItem(true);
        }

        return newGuideComponent;
    }

    void GenerateGuidesForExistingFurniture(bool lockSwapRoom = false)
    {
        if (HouseController.Instance.CurrentRoom == null)
            return;
        // Existing items are created as non-placing, so their bounds are not clamped and they
        // count as Edit-mode guides in validity checks. Items still on the purchase list hide
        // "move to storage".
        foreach (var pItem in HouseController.Instance.CurrentRoom.RoomFurniture.LoadedItems)
        {
            bool shouldBeValid = false;
            // Items still waiting in the purchase list can't be moved to storage
            bool alwaysHideMoveToStorage = false;
            if (PanelManager.Instance.GetPanel<HUDPanel>().FurniturePurchasePopup.FurnitureItems.Contains(pItem))
            {
                alwaysHideMoveToStorage = true;
            }
            var guide = CreatePlacementGuide(pItem, shouldBeValid, false, alwaysHideMoveToStorage);

            placementGuides.Add(guide);

            if (lockSwapRoom)
                guide.FurniturePlacementCanvas.DisableSwapRoom(lockSwapRoom);
        }
    }

    // Destroy all of the placement guides
    public void CleanUpGuides()
    {
        foreach (var item in placementGuides)
        {
            if (item != null)
                item.CleanUpSelf();
        }
        placementGuides.Clear();
    }

    // Deselect Item Guides and Prevent Editing
    public void DeselectAllGuides()
    {
        foreach (var item in placementGuides)
        {
            if (item == null)
                continue;
            
            item.DeselectItem();
        }
    }

    #endregion
    #region Touch
    
    /// <summary>
    /// A hold can only start outside edit mode, in the room camera, and when editing isn't locked.
    /// </summary>
    public void EditTouchStarted(FurnitureItem item)
    {
        if (LockFurnitureEditing) return;

        if (currentEditMode != EditModes.None)
            return;

        if (MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Room)
            return;
        allowDragBegin = false;
        editHoldTime = 0.0f;
        editHoldState = EditHoldStates.Waiting;
        editHeldItem = item;
    }

    void EditTouchEnteredHoldingState()
    {
        GameObject popupObj = Instantiate(editPopupPrefab);
        editPopup = popupObj.GetComponent<FurnitureEditPopup>();
        editPopup.SetPos(editHeldItem.FurnitureBuffer.bounds.center + new Vector3(0, 1, 0));
    }

    public void EditTouchReleased()
    {
        CleanupEditPopup();
        editIsReady = true;
    }

    public void EditTouchExited()
    {
        CleanupEditPopup();
    }

    public void EditTouchMoved()
    {
        CleanupEditPopup();
    }

    public void EditTouchComplete()
    {
        EditAllFurnitureItems(HouseController.Instance.CurrentRoom, editHeldItem);
        CleanupEditPopup();
    }

    void CleanupEditPopup()
    {
        StartCoroutine(DelayCleanupEditPopup());
    }

    /// <summary>
    /// Clearing waits for the end of the frame, so a release in the same frame as completion
    /// doesn't race the state change. This also resets the hold to Null, which cancels a hold in
    /// progress.
    /// </summary>
    IEnumerator DelayCleanupEditPopup()
    {
        yield return new WaitForEndOfFrame();
        editHoldState = EditHoldStates.Null;
        editHeldItem = null;
        if (editPopup != null)
        {
            Destroy(editPopup.gameObject);
            editPopup = null;
        }
    }

    /// <summary>
    /// Projects the touch onto a horizontal plane at the room's ground height and moves the
    /// selected item there. If the ray is parallel to the plane or points away from it, Raycast
    /// returns false and the item stays put. Kitties are purged, the sound plays and
    /// onFurnitureMoved fires only when the snapped position actually changed, so small finger
    /// jitter inside one cell stays silent.
    /// </summary>
    void CheckPlacement(Vector3 position)
    {
        if (HouseController.Instance.CurrentRoom == null)
            return;
        Ray placementRay = Camera.main.ScreenPointToRay(position);

        Plane placementPlane = new Plane(Vector3.up, Vector3.up * HouseController.Instance.CurrentRoom.GroundHeight());

        float dist = 0.0f;
        if (placementPlane.Raycast(placementRay, out dist))
        {
            Vector3 placementPoint = placementRay.origin + placementRay.direction * dist;

            var original = currentlySelectedFurniture.Item.transform.position;
            currentlySelectedFurniture.Item.transform.position = DragGridPosition(placementPoint);
            currentlySelectedFurniture.ClampBounds(currentlySelectedFurniture.Item.transform);

            if (original != currentlySelectedFurniture.Item.transform.position)
            {
                currentlySelectedFurniture.Item.PurgeInteractingKitties();

                MKAudioManager.Play(moveFurnitureClipName, "Sounds", false);

                if (onFurnitureMoved != null)
                {
                    onFurnitureMoved();
                }
            }
        }
    }

    /// <summary>
    /// Picks which guide a new drag grabs, looking only at the PlacementGuide layer within 60
    /// units. The already-selected guide wins over anything else under the finger, so overlapping
    /// guides don't steal the selection. Otherwise the first hit is used. RaycastAll returns hits
    /// in no guaranteed order, so "first" is arbitrary when several guides overlap.
    /// </summary>
    void CheckForDragBegin(Vector3 position)
    {
        Ray rightGuideRay = Camera.main.ScreenPointToRay(position);

        RaycastHit[] allHits;
        allHits = Physics.RaycastAll(rightGuideRay, 60.0f, LayerMask.GetMask(LayerMasks.PlacementGuide));
        if (allHits.Length == 0)
            return;

        // Try to select the same item (in case they have overlapping selectables)
        if (currentlySelectedFurniture != null)
        {
            foreach (RaycastHit hit in allHits)
            {
                if (hit.transform.GetComponent<ItemPlacementGuide>() == currentlySelectedFurniture)
                {
                    currentlySelectedFurniture = hit.transform.GetComponent<ItemPlacementGuide>();
                    // The offset between where the ray hit and the interaction point is kept for
                    // the whole drag, so the item doesn't jump to centre under the finger.
                    dragFingerOffset = hit.point - hit.transform.GetComponent<ItemPlacementGuide>().InteractionPoint.position;
                    currentlySelectedFurniture.SelectItem();
                    dragging = true;
                    return;
                }
            }
        }
        if (currentlySelectedFurniture != null)
        {
            currentlySelectedFurniture.DeselectItem();
        }
        
        currentlySelectedFurniture = allHits[0].transform.GetComponent<ItemPlacementGuide>();
        dragFingerOffset = allHits[0].point - allHits[0].transform.GetComponent<ItemPlacementGuide>().InteractionPoint.position;
        currentlySelectedFurniture.SelectItem();
        
        dragging = true;

    }

    /// <summary>
    /// Keeps the finger's grab point under the finger while snapping. The drag offset is removed
    /// before snapping, then the horizontal gap between the interaction point and the item root is
    /// taken off. For example, with the interaction point at (0.5, 0, 0.5) from the root and a
    /// snapped point of (3, y, 4), the root lands at (2.5, y, 3.5). Height is left as the snapped
    /// ground height.
    /// </summary>
    Vector3 DragGridPosition(Vector3 position)
    {
        Vector3 positionDiff = currentlySelectedFurniture.InteractionPoint.position - currentlySelectedFurniture.Item.transform.position;
        Vector3 snappedPosition = SnapToGrid(position - dragFingerOffset);
        return snappedPosition - new Vector3(positionDiff.x, 0, positionDiff.z);
    }

    /// <summary>
    /// Snaps to whole world units on X and Z, so the grid cell size is 1. Mathf.RoundToInt rounds
    /// halves to even, so 2.5 becomes 2 and 3.5 becomes 4. Y is always forced to the room's ground
    /// height, whatever the input height is.
    /// </summary>
    Vector3 SnapToGrid(Vector3 position)
    {
        return new Vector3(Mathf.RoundToInt(position.x), HouseController.Instance.CurrentRoom.GroundHeight(false), Mathf.RoundToInt(position.z));
    }
    #endregion

    #region Placement Logic

    /// <summary>
    /// Puts every guided item back to the position and rotation its guide recorded when it was
    /// made.
    /// </summary>
    public void ResetFurniturePositions()
    {
        foreach (var item in placementGuides)
        {
            item.Item.transform.position = item.FurnitureStartPosition;
            item.Item.transform.eulerAngles = item.FurnitureStartRotation;
        }
    }

    // called when furniture is moved or rotated to determine if the editing button should allow the user to click DONE
    // We also check that the last item being added to either the store "waiting" list or Furniture "placing" list is valid as well
    public void FurnitureChanged()
    {
        StartCoroutine(DelayFurnitureChangedCheck());
    }

    /// <summary>
    /// Runs one frame late so guide validity reflects this frame's moves. Guides in Edit mode that
    /// are invalid block Done and room swapping; any other invalid guide only blocks Buy. Buy also
    /// needs every edit guide valid, so one badly placed existing item disables both buttons.
    /// </summary>
    IEnumerator DelayFurnitureChangedCheck()
    {
        yield return new WaitForEndOfFrame();
        bool saveRoomValid = true;
        bool buyValid = true;
        foreach (var item in placementGuides)
        {
            if (!item.IsValid)
            {
                if (item.ItemPlacementMode == ItemPlacementGuide.PlacementMode.Edit)
                    saveRoomValid = false;
                else
                    buyValid = false;
            }
        }
        confirmButton.Interactable = saveRoomValid && !lockFurnitureDone;
        PanelManager.Instance.GetPanel<HUDPanel>().FurniturePurchasePopup.SetBuyButtonStatus(buyValid && saveRoomValid);
        shopButton.Interactable = !LockFurnitureRemoval && saveRoomValid && !LockFurnitureAdd;

        ChangeAllFurniturePlacementCanvasSwapButtons(!saveRoomValid, lockFurnitureRemoval);        
    }

    public bool AllValidPositionsCheck()
    {
        foreach (var item in placementGuides)
        {
            if (!item.IsValid)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An invalid edit-mode guide disables the swap room button on every guide, not just the bad
    /// one.
    /// </summary>
    void ChangeAllFurniturePlacementCanvasSwapButtons(bool disable, bool lockFurnitureRemoval)
    {
        foreach (var item in placementGuides)
        {
            if (disable)
            {
                item.FurniturePlacementCanvas.DisableSwapRoom(false);
            }
            else
            {
                item.FurniturePlacementCanvas.EnableSwapRoom(lockFurnitureRemoval);
            }
        }
    }
    #endregion
}
