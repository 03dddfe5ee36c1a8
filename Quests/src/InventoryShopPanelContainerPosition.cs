/*
 * Moves its own RectTransform between its anchored position and a position raised by half its
 * height difference from the container, the same shift the configurator applies. The difference is
 * measured once in Awake, so later size changes are not picked up.
 */
using UnityEngine;

public class InventoryShopPanelContainerPosition : MonoBehaviour
{
    [SerializeField] private RectTransform container;
    private RectTransform rectTransform;
    private float heightOffset;


    // ********** LIFE CYCLE ********** //

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        heightOffset = container.rect.height - rectTransform.rect.height;
    }


    // ********** PUBLIC ********** //

    public void AnchorToCenter()
    {
        // Half the difference is used here, as in the configurator.
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, heightOffset * 0.5f);
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, heightOffset * 0.5f);
    }

    public void AnchorToBottom()
    {
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, 0.0f);
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, 0.0f);
    }
}
