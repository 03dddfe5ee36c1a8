/*
 * Lays out the shop panel's content area for one of five configurations. SetConfiguration stores
 * the cell count, padding, expand flag and aspect ratio and then calls SetLayout, and OnEnable
 * reapplies those stored values when the object is enabled again. SetLayout shows or hides the
 * sub-category and preview areas, moves the main space, and gives the grid layout and the
 * CellResizer matching column and row counts. It ends by starting a coroutine on the PanelManager
 * that resizes the cells and briefly hides the category container.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InventoryShopPanelConfigurator : MonoBehaviour
{
    /// <summary>
    /// Columns when the preview area is hidden; the layouts that show the preview use one column
    /// fewer.
    /// </summary>
    private static int horizontalCellCountNoPreview = 5;
    private static int horizontalCellCountPreview = 4;
    /// <summary>
    /// Row count the resizer uses for every configuration except CustomCards.
    /// </summary>
    private static int verticalCellCount = 3;

    private static int horizontalCellCountCards = 4;
    /// <summary>
    /// Nothing here assigns this field, so it keeps the default 0, and CustomCards passes that 0 to
    /// the resizer as its row count.
    /// </summary>
    private static int verticalCellCountCards;

    private PanelConfigurations currentConfig;

    public enum PanelConfigurations
    {
        AllShowing, //header, categories, previews and content
        NoSubCategory, // header, category previews and content
        NoSubCategoryNoPreview, //header and content only
        SubCategoriesNoPreview, //header, subcategories and content
        CustomCards // header and custom container prefab that has its own layout
    }

    [SerializeField] private GameObject subCategoryParent;
    [SerializeField] private GameObject previewParent;
    [SerializeField] private GridLayoutGroup contentGridLayout;
    [SerializeField] private CellResizer contentGridCellResizer;

    /// <summary>
    /// Height of the category container minus the height of the main space, measured again at the
    /// start of each SetLayout.
    /// </summary>
    private float heightOffset;

    [SerializeField] private RectTransform categoryContainer;
    [SerializeField] private RectTransform mainSpaceContainer;

    private Coroutine delayCoroutine;

    private int cellCount;
    private int padding;
    private bool expandCellsToFill;
    private float forceAspectRatio;

    /// <summary>
    /// Values left out keep their defaults: no expansion, no padding and aspect ratio 0.
    /// </summary>
    public void SetConfiguration(PanelConfigurations panelConfig, int cellCount, bool expandCellsToFill = false, int padding = 0, float forceAspectRatio = 0)
    {
        this.expandCellsToFill = expandCellsToFill;
        this.cellCount = cellCount;
        this.padding = padding;
        this.forceAspectRatio = forceAspectRatio;
        currentConfig = panelConfig;
        SetLayout();
    }

    private void AnchorToCentre()
    {
        // Both edges move up by the same amount, so the rect keeps its height and shifts upward.
        // For example, a 600-high category container and a 500-high main space give offsets of 50.
        mainSpaceContainer.offsetMin = new Vector2(mainSpaceContainer.offsetMin.x, heightOffset / 2.0f);
        mainSpaceContainer.offsetMax = new Vector2(mainSpaceContainer.offsetMax.x, heightOffset / 2.0f);
    }

    private void AnchorToBottom()
    {
        // Zeroing both vertical offsets puts the rect back on its anchors.
        mainSpaceContainer.offsetMin = new Vector2(mainSpaceContainer.offsetMin.x, 0.0f);
        mainSpaceContainer.offsetMax = new Vector2(mainSpaceContainer.offsetMax.x, 0.0f);
    }

    private void OnEnable()
    {
        // If SetConfiguration has not been called yet, currentConfig is still the enum's first
        // value, AllShowing, and cellCount is 0.
        SetLayout();
    }

    private void SetLayout()
    {
        // Both anchoring methods move the top and bottom edges by equal amounts, so earlier calls
        // leave the main space's height, and therefore this difference, unchanged.
        heightOffset = categoryContainer.rect.height - mainSpaceContainer.rect.height;
        
        // Each layout that shows the preview area uses the 4-column count, and each layout that
        // hides it uses the 5-column count.
        switch (currentConfig)
        {
            case PanelConfigurations.AllShowing:

                subCategoryParent.SetActive(true);
                previewParent.SetActive(true);
                AnchorToBottom();

                contentGridLayout.constraintCount = horizontalCellCountPreview;

                contentGridCellResizer.VerticalCellCount = verticalCellCount;
                contentGridCellResizer.HorizontalCellCount = horizontalCellCountPreview;
            break;
            case PanelConfigurations.NoSubCategory:

                subCategoryParent.SetActive(false);
                previewParent.SetActive(true);
                AnchorToCentre();

                contentGridLayout.constraintCount = horizontalCellCountPreview;

                contentGridCellResizer.VerticalCellCount = verticalCellCount;
                contentGridCellResizer.HorizontalCellCount = horizontalCellCountPreview;
            break;
            case PanelConfigurations.NoSubCategoryNoPreview:

                subCategoryParent.SetActive(false);
                previewParent.SetActive(false);
                AnchorToCentre();

                contentGridLayout.constraintCount = horizontalCellCountNoPreview;

                contentGridCellResizer.VerticalCellCount = verticalCellCount;
                contentGridCellResizer.HorizontalCellCount = horizontalCellCountNoPreview;
            break;
           case PanelConfigurations.SubCategoriesNoPreview:

                subCategoryParent.SetActive(true);
                previewParent.SetActive(false);
                AnchorToBottom ();

                contentGridLayout.constraintCount = horizontalCellCountNoPreview;

                contentGridCellResizer.VerticalCellCount = verticalCellCount;
                contentGridCellResizer.HorizontalCellCount = horizontalCellCountNoPreview;
            break;
            case PanelConfigurations.CustomCards:
                subCategoryParent.SetActive(false);
                previewParent.SetActive(false);
                AnchorToCentre();
                
                contentGridLayout.constraintCount = horizontalCellCountCards;
                
                contentGridCellResizer.VerticalCellCount = verticalCellCountCards;
                contentGridCellResizer.HorizontalCellCount = horizontalCellCountCards;
            break;
        }

        // have to make sure we set padding before calling expand
        if (currentConfig == PanelConfigurations.CustomCards)
        {
            // CustomCards pads all four sides and spaces cells by the same amount; the other
            // layouts pad only left and right and leave no spacing between cells.
            contentGridLayout.padding = new RectOffset(padding,padding,padding,padding);
            contentGridLayout.spacing = new Vector2(padding, padding);
        }
        else
        {
            contentGridLayout.padding = new RectOffset(padding, padding, 0, 0);
            contentGridLayout.spacing = new Vector2(0, 0);
        }

        // Example: 4 columns and cellCount 2 give 2 columns for both the grid and the resizer, and
        // since 2 <= 2 the resizer is also set to a single row.
        if (expandCellsToFill)
        {
            // figure out how much space we have for a each cell - constrain to not go higher than the number
            // of total cells
            int widthConstraint = Mathf.Min(contentGridLayout.constraintCount, cellCount);

            contentGridLayout.constraintCount = widthConstraint;
            contentGridCellResizer.HorizontalCellCount = Mathf.Min(contentGridCellResizer.HorizontalCellCount, cellCount);

            if (cellCount <= contentGridLayout.constraintCount)
            {
                contentGridCellResizer.VerticalCellCount = 1;
            }
        }

        // The coroutine runs on the PanelManager instance, not on this component, so a pending one
        // has to be stopped through that same instance before a new one is started.
        if (delayCoroutine != null)
        {
            Singleton<PanelManager>.Instance.StopCoroutine(delayCoroutine);
        }
        delayCoroutine = Singleton<PanelManager>.Instance.StartCoroutine(DelayRebuildIE());
    }

    private IEnumerator DelayRebuildIE()
    {
        // StartCoroutine runs the code up to the first yield straight away, so the resize happens
        // during the SetLayout call.
        contentGridCellResizer.SetForcedAspectRatio(forceAspectRatio);
        contentGridCellResizer.Resize();
        
        // The container is hidden for 0.1 seconds of real time, which timeScale does not affect,
        // and then shown again.
        categoryContainer.gameObject.SetActive(false);
        yield return new WaitForSecondsRealtime(0.1f);
        categoryContainer.gameObject.SetActive(true);
    }
}
