/*
 * Shows a material's name, its sprite and the count HardwareManager holds for it, and forwards
 * taps to the selection delegate.
 */
using Brarevel.Translations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryHardwareCell : InventoryShopPanelCell, IPointerDownHandler, IEventSystemHandler
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private TextMeshProUGUI countText;

    private const string amount = "{0}";

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(MaterialItem material, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.cellSelectedDelegate = cellSelected;
        this.titleText.text = material.Name;
        this.itemImage.sprite = material.Sprite;
        this.itemImage.preserveAspect = true;
        this.countText.text = string.Format("{0}", HardwareManager.Instance.GetHardwareCount(material));
    }

    /// <summary>
    /// The empty pointer-down handler still makes the EventSystem take this object as the
    /// pointer-down target, so the event does not go on to a parent handler.
    /// </summary>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
    }
}
