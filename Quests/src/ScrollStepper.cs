/*
 * Moves a ScrollRect by whole rows or columns. Each step reads the content's grid or vertical
 * layout to count rows and columns, turns those counts into the normalized distance of one row or
 * column, and adds it to the clamped scroll position. Content with neither layout removes the
 * component.
 */
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollStepper : MonoBehaviour
{
    [SerializeField]
    [Tooltip("TODO: Swap this to be auto-detected.")]
    private int visibleColumnCount;
    
    [SerializeField]
    [Tooltip("TODO: Swap this to be auto-detected.")]
    private int visibleRowCount;

    /// <summary>
    /// Prefers the row count of a CellResizer on the content, never below one, and falls back to
    /// the inspector value.
    /// </summary>
    private int VisibleRowCount
    {
        get
        {
            if (cellResizer == null)
            {
                cellResizer = scrollRect.content.GetComponent<CellResizer>();
            }

            if (cellResizer != null)
            {
                return Mathf.Max(1, cellResizer.VerticalCellCount);
            }

            return visibleRowCount;
        }
    }

    private ScrollRect scrollRect;

    private CellResizer cellResizer;

    private int rows;
    private int columns;
    private float normalizedRowStep;
    private float normalizedColumnStep;

    public float VerticalNormalizedScrollPos
    {
        get
        {
            return scrollRect.verticalNormalizedPosition;
        }

        // Writes are clamped to 0..1. ScrollRect counts 1 as the top, so adding a positive amount
        // moves toward the top.
        set
        {
            MKLog.Log($"NormalizedScroll changed from {scrollRect.verticalNormalizedPosition} to {Mathf.Clamp01(value)}");
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(value);
        }
    }

    public float HorizontalNormalizedScrollPos
    {
        get
        {
            return scrollRect.horizontalNormalizedPosition;
        }

        set
        {
            MKLog.Log($"NormalizedScroll changed from {scrollRect.horizontalNormalizedPosition} to {Mathf.Clamp01(value)}");
            scrollRect.horizontalNormalizedPosition = Mathf.Clamp01(value);
        }
    }

    void Awake()
    {
        this.scrollRect = GetComponent<ScrollRect>();
    }

    private void RefreshLayoutData()
    {
        GridLayoutGroup gridLayout = scrollRect.content.GetComponent<GridLayoutGroup>();
        if (gridLayout != null)
        {
            // Handle GridLayoutGroup.
            ProcessGridLayout(gridLayout);
        }
        else
        {
            VerticalLayoutGroup verticalLayout = scrollRect.content.GetComponent<VerticalLayoutGroup>();
            if (verticalLayout != null)
            {
                // Handle VerticalLayoutGroup.
                ProcessVerticalLayout(verticalLayout);
            }
            else
            {
                Debug.LogWarning("Unsupported Layout group or missing layout group. Removing ScrollStepper.");
                // Returning right after keeps the step values below from being computed.
                Destroy(this);
                return;
            }
        }

        // The scroll range covers only the rows beyond those visible: 10 rows with 4 visible gives
        // a step of 1/6 per row.
        normalizedRowStep = 1f / (rows - VisibleRowCount);
        normalizedColumnStep = 1f / (columns - visibleColumnCount);
    }

    private void ProcessGridLayout(GridLayoutGroup layoutGroup)
    {
        int contentChildCount = scrollRect.content.transform.childCount;
        switch (layoutGroup.constraint)
        {
            case GridLayoutGroup.Constraint.FixedColumnCount:
                columns = layoutGroup.constraintCount;
                rows = Mathf.CeilToInt((float)contentChildCount / (float)columns);
                break;
            case GridLayoutGroup.Constraint.FixedRowCount:
                rows = layoutGroup.constraintCount;
                columns = Mathf.CeilToInt((float)contentChildCount / (float)rows);
                break;
            // A flexible grid sets neither count, so the values from the previous refresh stay in
            // use.
            case GridLayoutGroup.Constraint.Flexible:
            default:
                break;
        }
    }

    private void ProcessVerticalLayout(VerticalLayoutGroup layoutGroup)
    {
        rows = layoutGroup.transform.childCount;
        columns = 1;
    }

    /// <summary>
    /// Recounts the layout on every call so added or removed cells are reflected before the step is
    /// applied.
    /// </summary>
    public void StepVertical(int rows)
    {
        if (scrollRect.vertical)
        {
            RefreshLayoutData();
            VerticalNormalizedScrollPos += rows * normalizedRowStep;
        }
    }

    public void StepHorizontal(int columns)
    {
        if (scrollRect.horizontal)
        {
            RefreshLayoutData();
            HorizontalNormalizedScrollPos += columns * normalizedColumnStep;
        }
    }
}
