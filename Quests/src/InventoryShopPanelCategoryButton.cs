/*
 * A category tab that shows one of two child objects depending on whether it is selected.
 */
using UnityEngine;

public class InventoryShopPanelCategoryButton : KittyButton
{
    [SerializeField] private GameObject selectedGO;
    [SerializeField] private GameObject deselectedGO;

    public void Select(bool selected)
    {
        selectedGO.SetActive(selected);
        deselectedGO.SetActive(!selected);
    }
}
