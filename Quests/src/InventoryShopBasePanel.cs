/*
 * Shared panel base that shows one category container at a time, with fixed category buttons,
 * generated sub-category tabs and a grid of generated cells. Pressing a category selects its
 * button, clears the old tabs and asks the container for a title, button labels and tabs. It then
 * selects the preferred tab or fills cells directly, and finally hands the cell count to the
 * layout configurator. The selected container, tabs and cell lists persist between calls and are
 * torn down in OnHide. Tutorial helpers lock controls and place a single tap hand, removing any
 * earlier hand first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

using TorvaRa;

public class InventoryShopBasePanel : Panel
{
    /// <summary>
    /// Indexed in parallel with categoryButtons, because CategoryButtonPressed uses the same index
    /// into both lists.
    /// </summary>
    [SerializeField]
    protected List<InventoryShopPanelCategoryContainer> containers;
    public InventoryShopPanelCategoryContainer CurrentInventoryCategoryContainer { get { return currentInventoryCategoryContainer; } }
    protected InventoryShopPanelCategoryContainer currentInventoryCategoryContainer;

    [Header("Transforms")]
    [SerializeField]
    protected RectTransform subCategoryButtonParent;
    public RectTransform SubCategoryButtonParent { get { return subCategoryButtonParent; } }
    [SerializeField]
    protected RectTransform cellParent;

    /// <summary>
    /// Rebuilt by FillCells on every category or tab change, and set to null while the panel is
    /// hidden.
    /// </summary>
    protected List<InventoryShopPanelCell> cells;

    [SerializeField]
    protected List<InventoryShopPanelCategoryButton> categoryButtons;
    protected InventoryShopPanelCategoryButton currentCategoryButton;

    protected List<InventoryShopPanelSubCategoryButton> subCategoryButtons;
    protected InventoryShopPanelSubCategoryButton currentSubCategoryButton;

    [Header("Prefabs")]
    [SerializeField]
    protected GameObject subCategoryButtonPrefab;
    public GameObject SubCategoryButtonPrefab { get { return subCategoryButtonPrefab; } }

    [Header("Config Tools")]
    [SerializeField]
    protected CellResizer buttonGridResizer;
    [SerializeField]
    protected InventoryShopPanelConfigurator configurator;
    [SerializeField]
    protected InventoryShopPanelPreviewCell panelPreviewCell;
    public InventoryShopPanelPreviewCell PanelPreviewCell { get { return panelPreviewCell; } }

    [Header("UI Items")]
    [SerializeField]
    protected TextMeshProUGUI titleText;
    [SerializeField]
    protected KittyTextButton mainButton;
    public KittyTextButton MainButton { get { return mainButton; } }
    [SerializeField]
    protected KittyTextButton secondaryButton;
    [SerializeField]
    protected KittyButton closeButton;

    /// <summary>
    /// At most one hand is live, because every helper that places one calls KillHand first.
    /// </summary>
    private TutorialHand tutorialHand;

    public delegate void OnCellSelected(InventoryShopPanelCell cell);
    public OnCellSelected ItemSelectedDelegate;

    public delegate void OnShowDelegate();
    /// <summary>
    /// One-shot callback: OnShow invokes it once and then clears it.
    /// </summary>
    public OnShowDelegate onShowDelegate;

    public delegate void OnSubCategorySelectedDelegate(int tab);
    public OnSubCategorySelectedDelegate SubCategorySelectedDelegate;

    override protected void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Indices at or beyond the container count are ignored and the panel stays hidden. A valid
    /// index is stored before Show, so OnShow opens that category instead of the default first one.
    /// </summary>
    public void ShowWithCategory(int categoryIndex)
    {
        if (containers.Count > categoryIndex) {
            currentInventoryCategoryContainer = containers[categoryIndex];
            Show();
        }
    }

    /// <summary>
    /// -99 marks an argument as unset. A valid categoryIndex switches category immediately, while
    /// the locking itself runs in a coroutine on the PanelManager instance. Example: LockDown(1,
    /// true, 0) selects category 1, then locks every cell except cell 0.
    /// </summary>
    public void LockDown(int categoryIndex = -99, bool lockAllCells = false, int unlockCellIndex = -99, int unlockSubCategoryIndex = -99, bool lockCategoryButtons = false, bool lockSubCategoryButtons = false, bool lockMainButton = false)
    {
        if (categoryIndex != -99 && containers.Count > categoryIndex) {
            CategorySelected(containers[categoryIndex]);
        }
        Singleton<PanelManager>.Instance.StartCoroutine(RunLockDown(lockAllCells, unlockCellIndex, unlockSubCategoryIndex, lockCategoryButtons, lockSubCategoryButtons, lockMainButton));
    }

    IEnumerator<WaitForEndOfFrame> RunLockDown(bool lockAllCells = false, int unlockCellIndex = -99, int unlockSubCategoryIndex = -99, bool lockCategoryButtons = false, bool lockSubCategoryButtons = false, bool lockMainButton = false)
    {
        // Waits for the end of the frame, so the locks apply to the cells and tabs built by the
        // category switch.
        yield return new WaitForEndOfFrame();
        if (lockAllCells && cells != null) {
            for (int i = 0; i < cells.Count; ++i) {
                if (i != unlockCellIndex && lockAllCells) {
                    cells[i].Interactable = false;
                }
            }
        }
        if (lockCategoryButtons && categoryButtons != null) {
            LockAllCategories();
        }
        if (lockSubCategoryButtons && subCategoryButtons != null) {
            LockAllSubCategories();
        }
        // Applied after the lock-all step so that one tab can be re-enabled, e.g. lock all tabs
        // and then unlock index 2.
        if (unlockSubCategoryIndex != -99 && subCategoryButtons != null && subCategoryButtons.Count > unlockSubCategoryIndex) {
            UnlockSubCategory(unlockSubCategoryIndex);
        }
        // Always written, so a call without lockMainButton re-enables the main button.
        mainButton.Interactable = !lockMainButton;
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Falls back to the first container when none was chosen. After a hide the last category
        // is kept, since OnHide does not reset it.
        if (currentInventoryCategoryContainer == null) {
            currentInventoryCategoryContainer = containers[0];
        }
        CategoryButtonPressed(containers.IndexOf(currentInventoryCategoryContainer));

        if (onShowDelegate != null) {
            onShowDelegate();
            onShowDelegate = null;
        }
    }

    /// <summary>
    /// Destroys the generated tabs and cells and drops the callbacks and the tutorial hand, so none
    /// carry into the next showing. It also re-enables category buttons locked by LockDown.
    /// </summary>
    protected override void OnHide()
    {
        ClearSubCategories();
        subCategoryButtons = null;
        ClearCells();
        cells = null;
        ItemSelectedDelegate = null;
        SubCategorySelectedDelegate = null;
        KillHand();
        UnlockAllCategories();
        base.OnHide();
    }

    public void CategorySelected(InventoryShopPanelCategoryContainer categoryContainer)
    {
        // Old tabs are removed first so ConfigureForCategory starts from an empty tab row.
        ClearSubCategories();
        currentInventoryCategoryContainer = categoryContainer;
        ConfigureForCategory();
        categoryContainer.CategorySelected();
    }

    protected void ConfigureForCategory()
    {
        titleText.text = currentInventoryCategoryContainer.ContainerTitle;
        string secondaryText = currentInventoryCategoryContainer.GetSecondaryButtonTitle();
        mainButton.SetText(currentInventoryCategoryContainer.GetMainButtonTitle());
        secondaryButton.SetText(secondaryText);

        // With no secondary label, the button is hidden and the button grid uses one column; with
        // a label, two columns hold both buttons.
        if (string.IsNullOrEmpty(secondaryText)) {
            secondaryButton.gameObject.SetActive(false);
            buttonGridResizer.HorizontalCellCount = 1;
        }
        else {
            secondaryButton.gameObject.SetActive(true);
            buttonGridResizer.HorizontalCellCount = 2;
        }

        subCategoryButtons = currentInventoryCategoryContainer.GetSubCategoryButtons(subCategoryButtonParent);
        // Example: with three tabs and a preferred index of 1, the second tab is selected, and
        // that fills the cells. A preferred index of 3 or more skips the tabs and falls to the
        // branch below.
        if (subCategoryButtons != null && subCategoryButtons.Count > currentInventoryCategoryContainer.PreferredStartingSubCategory()) {
            SubCategoryButtonPressed(subCategoryButtons[currentInventoryCategoryContainer.PreferredStartingSubCategory()]);
        }
        // Cells are rebuilt here when no tab was selected, so categories without tabs still get cells.
        else {
            FillCells();
        }

        // Runs after the cells exist, so the layout is sized to their count.
        configurator.SetConfiguration(currentInventoryCategoryContainer.Configuration, cells.Count, currentInventoryCategoryContainer.ExpandCellsToFit, currentInventoryCategoryContainer.GridViewPadding, currentInventoryCategoryContainer.ForcedAspectRatio);
    }

    protected void FillCells()
    {
        ClearCells();
        cells = currentInventoryCategoryContainer.GetCells(cellParent);
    }

    protected void ClearCells()
    {
        // Destroy is deferred to the end of the frame, so the old cells still sit under cellParent
        // until then.
        foreach (Transform t in cellParent)
        {
            Destroy(t.gameObject);
        }
        // Leaves cells non-null and empty either way, so callers can read Count.
        if (cells != null) {
            cells.Clear();
        }
        else {
            cells = new List<InventoryShopPanelCell>();
        }
    }

    protected void ClearSubCategories()
    {
        foreach (Transform t in subCategoryButtonParent)
        {
            Destroy(t.gameObject);
        }
        if (subCategoryButtons != null) {
            subCategoryButtons.Clear();
        }
        else {
            subCategoryButtons = new List<InventoryShopPanelSubCategoryButton>();
        }
    }

    public void MainButtonPressed()
    {
        if (currentInventoryCategoryContainer != null) {
            currentInventoryCategoryContainer.MainButtonPressed();
        }
    }

    public void SecondaryButtonPressed()
    {
        if (currentInventoryCategoryContainer != null) {
            currentInventoryCategoryContainer.SecondaryButtonPressed();
        }
    }

    public void CategoryButtonPressed(int index)
    {
        foreach(InventoryShopPanelCategoryButton button in categoryButtons) {
            button.Select(false);
        }
        
        categoryButtons[index].Select(true);

        CategorySelected(containers[index]);
    }

    public void SubCategoryButtonPressed(InventoryShopPanelSubCategoryButton button)
    {
        // Does nothing while there are no tabs, e.g. before a category is configured.
        if (subCategoryButtons == null || subCategoryButtons.Count == 0) {
            return;
        }

        // A button that is not in the list yields -1, which is still passed to the container and
        // the delegate.
        int index = subCategoryButtons.IndexOf(button);

        foreach(InventoryShopPanelSubCategoryButton inventoryCategoryButton in subCategoryButtons) {
            inventoryCategoryButton.Select(false);
        }
        button.Select(true);

        // Order matters: the container learns the tab before cells are requested from it,
        // listeners hear of the change after the new cells exist, and SubCategoryFillComplete runs
        // last.
        currentInventoryCategoryContainer.SubCategorySelected(index);
        FillCells();
        if (SubCategorySelectedDelegate != null) {
            SubCategorySelectedDelegate(index);
        }
        currentInventoryCategoryContainer.SubCategoryFillComplete();
    }

    public void ConfigurePreviewCell(Sprite image, string titleText, string mainButtonText, string secondaryButtonText, string infoText, bool isSpriteLoadedFromResources = true, bool found = true)
    {
        panelPreviewCell.ConfigureCell(image, titleText, mainButtonText, secondaryButtonText, infoText, isSpriteLoadedFromResources, found);
    }

    public void Refresh()
    {
        // Does nothing before any category has been chosen.
        if (currentInventoryCategoryContainer != null) {
            FillCells();
        }
    }

    public void LockClose()
    {
        closeButton.Interactable = false;
    }

    public void HighlightClose()
    {
        closeButton.Interactable = true;
        closeButton.Pulsing = true;
    }

    public void SetCloseToNormal()
    {
        closeButton.Interactable = true;
        closeButton.Pulsing = false;
    }

    public void LockMainButton()
    {
        mainButton.Interactable = false;
    }

    public void UnlockMainButton()
    {
        mainButton.Interactable = true;
    }

    public void PulseMainButton()
    {
        mainButton.Pulsing = true;
    }

    public void LockAllSubCategories()
    {
        foreach(InventoryShopPanelSubCategoryButton inventoryCategoryButton in subCategoryButtons) {
            inventoryCategoryButton.Interactable = false;
        }
    }

    public void LockAllCategories()
    {
        foreach(InventoryShopPanelCategoryButton inventoryCategoryButton in categoryButtons) {
            inventoryCategoryButton.Interactable = false;
        }
    }

    private void UnlockAllCategories()
    {
        foreach(InventoryShopPanelCategoryButton inventoryCategoryButton in categoryButtons) {
            inventoryCategoryButton.Interactable = true;
        }
    }

    public void UnlockSubCategory(int unlockSubCategoryIndex)
    {
        subCategoryButtons[unlockSubCategoryIndex].Interactable = true;
    }

    public void ShowFTUHandOnMainButton()
    {
        MKLog.Log("PLAYING HAND ON MAIN BUTTON", "yellow");
        KillHand();
        // Replaces any existing hand with a looping tap on the main button.
        tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)mainButton.transform, 0.3f, 1.0f);
        tutorialHand.LoopDelay = 1.5f;
    }

    public void ShowFTUHandOnSubCategory(int subCategoryIndex)
    {                  
        if (subCategoryButtons == null || subCategoryButtons.Count == 0) {
            return;
        }

        var button = subCategoryButtons[subCategoryIndex];
        if (button == null) {
            return;
        }
        KillHand();
        tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)button.transform, 0.3f, 1.0f);
        PawManager.AddOverrideCanvas(tutorialHand.gameObject, 3);
        tutorialHand.LoopDelay = 1.5f;
    }

    public void ShowFTUHandOnFirstCell()
    {
        // Returns quietly when the grid is empty.
        if (cells.Count == 0) {
            return;
        }
        PlayTapOnCell(cells[0]);
    }

    public void PlayTapOnCell(InventoryShopPanelCell cell)
    {        
        if (cell != null) {
            KillHand();
            tutorialHand = PawManager.Instance.PlayTapHandOnUI((RectTransform)cell.transform, 0.3f, 1.0f);
            tutorialHand.LoopDelay = 1.5f;
        }
    }

    private void KillHand()
    {
        if (tutorialHand != null) {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    /// <summary>
    /// Forwards the tapped cell to whichever listener set ItemSelectedDelegate; OnHide clears that
    /// listener.
    /// </summary>
    public void CellPressed(InventoryShopPanelCell cell)
    {
        if (ItemSelectedDelegate != null) {
            ItemSelectedDelegate(cell);
        }
    }

    public void ForceSubCategory(int index)
    {
        // Runs the tab's own press handler, as if the player had tapped it.
        subCategoryButtons[index].ButtonPressed();
    }
}
