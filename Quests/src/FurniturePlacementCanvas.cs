/*
 * Drives the on-screen controls that follow a piece of furniture while it is being placed: rotate,
 * swap room, move to storage and finalise. Awake attaches the canvas to the UI camera and hides
 * the controls. Each Update, once followObject is set, moves the button group over that object,
 * clamped to the screen, and shows it. The button handlers pass their work to the ItemPlacement
 * singleton and return the camera to the room when no placement guides remain. Update also watches
 * which PanelManager panel is active and lowers the canvas sorting order while the settings,
 * currency shop or store panel is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FurniturePlacementCanvas : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;

    [Header("Buttons")]
    [SerializeField]
    private KittyButton finaliseButton;
    [SerializeField]
    private KittyButton rotateButton;
    [SerializeField]
    private KittyButton swapRoomButton;
    [SerializeField]
    private KittyButton returnButton;

    [HideInInspector]
    public Transform followObject;
    [Header("Placement")]
    [SerializeField]
    private Vector3 offset;
    [SerializeField]
    private RectTransform buttonParent;
    [SerializeField]
    private RectTransform canvasRect;
    private Camera mainCamera;

    [SerializeField]
    private ItemPlacementGuide itemPlacementGuide;

    [SerializeField]
    private Transform costContainer;

    [Header("Text")]
    [SerializeField]
    private TextMeshProUGUI swapRoomText;
    [SerializeField]
    private TextMeshProUGUI returnText;
    [SerializeField]
    private TextMeshProUGUI rotateText;
    [SerializeField]
    private TextMeshProUGUI furnitureCost;

    private bool settingsPanelActive;
    private bool shopCurrencyPanelActive;
    private bool shopPanelActive;

    private bool FTULockdown;

    private void Awake()
    {
        mainCamera = MasterCamera.Instance.MainCam;
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        // The UI camera is found by the GameObject name UICamera.
        canvas.worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();

        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            canvas.sortingOrder = 2; //behind dialogue
            // The plane distance is a fraction of the UI camera's clip range: 10% of the way from
            // near to far here, and 80% during the tutorial.
            canvas.planeDistance = Mathf.Lerp(canvas.worldCamera.nearClipPlane, canvas.worldCamera.farClipPlane, 0.1f);
        }
        else
        {
            canvas.sortingOrder = 1; //infront of dialogue
            canvas.planeDistance = Mathf.Lerp(canvas.worldCamera.nearClipPlane, canvas.worldCamera.farClipPlane, 0.8f);
        }

        // Kept hidden until Update has positioned it over followObject, so it never appears at a
        // stale position for a frame.
        canvasRect.gameObject.SetActive(false);
    }

    private FurnitureItem GetFurnitureItem()
    {
        return itemPlacementGuide.GetComponentInParent<FurnitureItem>();
    }

    private void OnEnable()
    {
        // The helper labels disappear after the duration in real time, so a paused or slowed
        // timeScale does not delay them.
        StartCoroutine(ShowHelperText(PlayerDataManager.Instance.Furniture.DescriptionDuration));

        FurnitureItem furnitureItem = GetFurnitureItem();
        if (furnitureItem != null)
        {
            // The n0 format shows 12500 as 12,500, using the current culture's group separator and
            // no decimals.
            furnitureCost.text = string.Format("<sprite name=\"Coin\">{0}", furnitureItem.Data.ItemCost.CostAmount.ToString("n0")); ;
        }
    }

    private IEnumerator ShowHelperText(float time)
    {
        yield return new WaitForSecondsRealtime(time);

        swapRoomText.gameObject.SetActive(false);
        returnText.gameObject.SetActive(false);
        rotateText.gameObject.SetActive(false);
    }

    public void ChangeCanvasSortingOrder()
    {
        // If any of the three panels is active the canvas goes to order 1; otherwise it goes back
        // to 2.
        if (settingsPanelActive || shopCurrencyPanelActive || shopPanelActive)
        {
            canvas.sortingOrder = 1;
        }
        else
        {
            canvas.sortingOrder = 2;
        }
    }

    public void ShowCostContainer(bool show = true)
    {
        costContainer.gameObject.SetActive(show);
    }

    public void ShowMoveToStorage(bool show = true)
    {
        returnButton.gameObject.SetActive(show);
    }

    #region Public methods
    public void RotatePressed()
    {
        itemPlacementGuide.Rotate();
    }

    public void DisableSwapRoom(bool FTU = false)
    {
        // Sets the lockdown that EnableSwapRoom checks, so a later call with FTU true leaves the
        // button disabled.
        FTULockdown = true;
        swapRoomButton.Interactable = false;
    }

    public void SwapRoomPressed()
    {
        if (itemPlacementGuide == null) return;
        ItemPlacement.Instance.SwapFurnituresRoom(itemPlacementGuide);
    }

    public void ReturnToInventoryPressed()
    {
        if (itemPlacementGuide == null) return;
        ItemPlacement.Instance.RemoveItem(itemPlacementGuide);

        // With no placement guides left, placement is finalised and the camera goes back to the
        // room. Otherwise the remaining guides stay in placement, using a different set of
        // FinaliseItems flags.
        if (ItemPlacement.Instance.PlacementGuides.Count == 0)
        {
            ItemPlacement.Instance.FinaliseItems(true, false, false, false, true);
            MasterCamera.Instance.ReturnToRoom(false);
        }
        else
        {
            ItemPlacement.Instance.FinaliseItems(false, false, true, false, true);
        }
    }

    public void CancelFurniturePressed()
    {
        ItemPlacement.Instance.CancelPurchase();
    }

    private bool IsFreeItem(ShopFurnitureItem item)
    {
        // True when fewer copies are placed than owned, meaning one can be placed without buying
        // it.
        return ItemManager.Instance.GetItemPlacedCount(item) < ItemManager.Instance.GetItemOwnedCount(item);
    }

    private void ProcessFurnitureItem(ShopFurnitureItem item)
    {
        // A single-quantity item, or any item while the tutorial is unfinished, ends placement.
        // Otherwise another copy is placed right after finalising.
        if (item.Quantity == 1 || !StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            ItemPlacement.Instance.FinaliseItems(true, false, false, false, true);
            MasterCamera.Instance.ReturnToRoom(false);
        }
        else
        {
            ItemPlacement.Instance.FinaliseItems(true, false, false, false, true);
            ItemPlacement.Instance.PlaceFurnitureItem(item);
        }
    }

    public void ConfirmFurniturePressed()
    {
    }

    public void EnableFinalise()
    {
        if (finaliseButton != null)
        {
            finaliseButton.Interactable = true;
        }
    }

    public void EnableSwapRoom(bool FTU = false)
    {
        // If we are pulling up a new furniture item during FTU
        // and are still in the first room, keep the swap room
        // button disabled
        if(FTULockdown && FTU)
        {
            return;
        }
        FTULockdown = false;

        swapRoomButton.Interactable = true;
    }

    public void DisableFinalise()
    {
        if (finaliseButton != null)
        {
            finaliseButton.Interactable = false;
        }
    }

    public void DisableSwapRoomAndRemoveItem(bool force = true)
    {
        // Passing true disables both buttons; passing false re-enables them.
        swapRoomButton.Interactable = !force;
        returnButton.Interactable = !force;
    }
    #endregion

    void Update()
    {
        if (followObject == null)
        {
            return;
        }

        //Calculate proportional position clamped to screen
        buttonParent.anchoredPosition = GetScreenCoordsFromObject(followObject, true) + offset;

        // Each flag is set on the first frame its panel becomes active, and the sorting order is
        // recomputed only on such a change. At most one of these branches runs per frame.
        if (Singleton<PanelManager>.Instance.GetActivePanel() == Singleton<PanelManager>.Instance.GetPanel<SettingsPanel>()
            && !settingsPanelActive)
        {
            settingsPanelActive = true;
            ChangeCanvasSortingOrder();
        }
        else if (Singleton<PanelManager>.Instance.GetActivePanel() == Singleton<PanelManager>.Instance.GetPanel<ShopCurrencyPanel>()
            && !shopCurrencyPanelActive)
        {
            shopCurrencyPanelActive = true;
            ChangeCanvasSortingOrder();
        }
        else if (Singleton<PanelManager>.Instance.GetActivePanel() == Singleton<PanelManager>.Instance.GetPanel<StorePanel>()
            && !shopPanelActive)
        {
            shopPanelActive = true;
            ChangeCanvasSortingOrder();
        }
        else if (Singleton<PanelManager>.Instance.GetActivePanel() != Singleton<PanelManager>.Instance.GetPanel<SettingsPanel>()
            && settingsPanelActive)
        {
            // Leaving the settings panel clears its flag and recomputes the sorting order.
            settingsPanelActive = false;
            ChangeCanvasSortingOrder();
        }

        if (!canvasRect.gameObject.activeSelf)
        {
            // The first positioned frame reveals the controls that Awake hid.
            canvasRect.gameObject.SetActive(true);
        }
    }

    // returns a screen Vector2 based on a world space Game Object
    public Vector3 GetScreenCoordsFromObject(Transform worldObj, bool clamped)
    {
        // Uses the same mapping as the furniture edit popup: viewport point, optional Clamp01,
        // conversion to canvas-centred units, then a clamp that keeps the button parent plus
        // offset inside the canvas. Here mainCamera is set in Awake.
        GameObject obj = worldObj.gameObject;

        // Convert furniture world space location to screen space
        Vector2 pos = mainCamera.WorldToViewportPoint(obj.transform.position);

        //Clamp the position if needed
        if (clamped)
        {
            pos = new Vector2(Mathf.Clamp01(pos.x), Mathf.Clamp01(pos.y));
        }

        //Convert to anchored position
        Vector2 proportionalPosition = new Vector2(pos.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                                                    pos.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

        //Clamp to edge of screen
        float furnitureSelectionPopupMinX = (-canvasRect.sizeDelta.x / 2f) + ((buttonParent.sizeDelta.x / 2f) + offset.x);
        float furnitureSelectionPopupMaxX = (canvasRect.sizeDelta.x / 2f) - ((buttonParent.sizeDelta.x / 2f) + offset.x);
        proportionalPosition.x = Mathf.Clamp(proportionalPosition.x, furnitureSelectionPopupMinX,
                                            furnitureSelectionPopupMaxX);

        float furnitureSelectionPopupMinY = (-canvasRect.sizeDelta.y / 2f) + ((buttonParent.sizeDelta.y / 2f) + offset.y);
        float furnitureSelectionPopupMaxY = (canvasRect.sizeDelta.y / 2f) - ((buttonParent.sizeDelta.y / 2f) + offset.y);
        proportionalPosition.y = Mathf.Clamp(proportionalPosition.y, furnitureSelectionPopupMinY,
                                            furnitureSelectionPopupMaxY);

        return proportionalPosition;
    }
}
