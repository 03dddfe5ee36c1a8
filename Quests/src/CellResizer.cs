using UnityEngine;
using UnityEngine.UI;

using System.Collections;

[ExecuteInEditMode]
public class CellResizer : MonoBehaviour
{
    [SerializeField]
    private RectTransform contentRect;
    [SerializeField]
    private GridLayoutGroup gridLayoutGroup;

    [SerializeField]
    private int verticalCellCount;
    [SerializeField]
    private int horizontalCellCount;

    [SerializeField]
    private bool nextFrameResize;

    //There are no info conditions that define the aspect ratio, so we need the option to set it in code
    [SerializeField]
    private float forcedAspectRatio;

    public int VerticalCellCount {
        get {
            return verticalCellCount;
        }
        set {
            verticalCellCount = value;
        }
    }
    public int HorizontalCellCount {
        get {
            return horizontalCellCount;
        }
        set {
            horizontalCellCount = value;
        }
    }

    void Update()
    {
    }

    void OnEnable()
    {
        Resize();

        // A second pass one frame later picks up the rect size once layout has settled.
        if(nextFrameResize)
        {
            StartCoroutine(DelayedResize());
        }
    }

    private IEnumerator DelayedResize()
    {
        yield return null;
        Resize();
    }

    /// <summary>
    /// Example: a width of 300, padding 10 and 10, spacing 20 and 3 columns give (300 - 20 - 40) /
    /// 3 = 80. A count of zero divides by zero.
    /// </summary>
    public void Resize()
    {
        //calculate the required spacing
        int paddingY = (verticalCellCount - 1) * (int)gridLayoutGroup.spacing.y;
        int paddingX = (horizontalCellCount - 1) * (int)gridLayoutGroup.spacing.x;
    
        //calculate our useable space
        float cellWidthX = (contentRect.rect.width
            - gridLayoutGroup.padding.left
            - gridLayoutGroup.padding.right
            - paddingX) / horizontalCellCount;
        float cellWidthY = (contentRect.rect.height
            - gridLayoutGroup.padding.top
            - gridLayoutGroup.padding.bottom
            - paddingY) / verticalCellCount;

        //Set the aspect ratio without any other parameters
        if(forcedAspectRatio > 0)
        {
            // A positive ratio overrides the height computed from the rows: a width of 80 and a
            // ratio of 1.5 give a height of 120.
            cellWidthY = cellWidthX * forcedAspectRatio;
        }

        //assign it to the cellsize
        gridLayoutGroup.cellSize = new Vector2(cellWidthX, cellWidthY);
    }

    public void SetForcedAspectRatio(float ratio)
    {
        forcedAspectRatio = ratio;
    }
}
