/*
 * Shows one item unlocked at a level-up. On tap, it checks the item's runtime type to decide which
 * panel to open so the player can see it, then hides the level-up panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatLevelUpCell : MonoBehaviour
{
	[SerializeField] private Image item;

	private ScriptableObject unlockItem;

	public void ConfigureCell(ScriptableObject unlockItem, Sprite sprite)
	{
		this.unlockItem = unlockItem;
		item.sprite = sprite;
	}
	
	public void OnItemSelect()
	{
		// Findable furniture opens the map on the location that holds it, or the plain map if no
		// location is returned. Other furniture opens the store with that item selected.
		if(unlockItem is ShopFurnitureItem)
		{
			ShopFurnitureItem shopItem = unlockItem as ShopFurnitureItem;
			if(shopItem.IsFindable)
			{
				LocationItem location = ItemManager.Instance.FindLocationForItem(shopItem);
				if(location != null)
				{
					PanelManager.Instance.GetPanel<MapPanel>().Configure(location);
				}
				else
				{
					PanelManager.Instance.GetPanel<MapPanel>().Show();
				}
			}
			else
			{
				PanelManager.Instance.GetPanel<StorePanel>().ShowWithSelectedItem(shopItem);
			}
		}
		// The type checks are separate ifs rather than else branches. The level-up panel is hidden
		// whether or not any of them matched.
		if(unlockItem is LocationItem)
		{
			PanelManager.Instance.GetPanel<MapPanel>().Configure(unlockItem as LocationItem);
		}
		if(unlockItem is KeepsakeItem)
		{
			PanelManager.Instance.GetPanel<InventoryPanel>().ShowWithCategory(Constants.InventoryCategory.Keepsakes);
		}
		
        PanelManager.Instance.GetPanel<CatLevelUpPanel>().Hide();
	}
}
