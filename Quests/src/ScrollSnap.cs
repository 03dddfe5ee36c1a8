using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Snaps a horizontal GridLayoutGroup carousel to the nearest cell once scrolling slows, and
/// enlarges the centred item.
/// </summary>
public class ScrollSnap : MonoBehaviour
{
    private GridLayoutGroup grid;
    private RectTransform rect;
    private ScrollRect scrollRect;
    private Vector2 targetPos;
    private bool done;
    private float t;

    void Start()
    {
        grid = GetComponent<GridLayoutGroup>();
        rect = GetComponent<RectTransform>();
        // Expects the ScrollRect two levels up, typically Viewport then ScrollRect; another
        // hierarchy throws on first Update.
        scrollRect = transform.parent.parent.GetComponent<ScrollRect>();

        // Width is childCount + 2 cells plus the gaps between children, leaving one extra cell of
        // slack at each end. Example: 5 children, 100 cell, 10 spacing gives 700 + 40 = 740.
        rect.sizeDelta = new Vector2((((transform.childCount + 2) * grid.cellSize.x) + ((transform.childCount - 1) * grid.spacing.x)), rect.sizeDelta.y);

    }

    void Update()
    {

        // find alpha value (between 0 and 1)
        t = Time.deltaTime * 15;
        // Clamped so a long frame never overshoots the target.
        if (t > 1)
        {
            t = 1;
        }

        // This if statement here allow us to know if the scroll area are actually scrolling, 800 is a chosen speed threshold
        if (Mathf.Abs(scrollRect.velocity.x) > 800)
        {
            TouchUp();
        }

        // Here wee need to know if the scroll area are scrolling or not
        if (!done)
        {
            if (Mathf.Abs(scrollRect.velocity.x) < 800)
            {
                rect.localPosition = Vector2.Lerp(rect.localPosition, targetPos, t);
                // Below 0.001 the lerp is finished, so the position is set exactly and snapping
                // stops until the next TouchUp.
                if (Vector3.Distance(rect.localPosition, targetPos) < 0.001f)
                {
                    rect.localPosition = targetPos;
                    done = true;
                }
            }
        }

        // Scale the centered item up and all other items down
        Vector2 pos = new Vector2
        (
            (Mathf.Round(rect.localPosition.x / (grid.cellSize.x + grid.spacing.x))) * (grid.cellSize.x + grid.spacing.x) * -1,
            0
        );

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            // Exact float comparison: an item is only enlarged when its local x equals the rounded
            // cell position.
            if (child.localPosition.x == pos.x)
            {
                child.localScale = Vector3.Lerp(child.localScale, new Vector3(1.5f, 1.5f, 1), t);
            }
            else
            {
                child.localScale = Vector3.Lerp(child.localScale, new Vector3(1f, 1f, 1), t);
            }
        }

    }

    // Call this function on Pointer down
    void TouchDown()
    {
        done = true;
    }

    void TouchUp()
    {
        // here wee find the closest position, and we check that the position is not too high
        float posX = Mathf.Round(rect.localPosition.x / (grid.cellSize.x + grid.spacing.x)) * (grid.cellSize.x + grid.spacing.x);
        // Clamps to half the content overflow so the snap never scrolls past either end; the sign
        // keeps the direction.
        posX = Mathf.Sign(posX) * Mathf.Min(Mathf.Abs(posX), ((rect.rect.width - scrollRect.GetComponent<RectTransform>().rect.width) / 2));
        targetPos = new Vector2(posX, 0);
        done = false;
    }

}
