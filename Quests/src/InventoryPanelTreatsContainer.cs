/*
 * Builds the inventory's treats category, with one cell per TreatsManager treat that the player
 * has a record of. Tapping a cell gives the treat when the player holds at least one. With none
 * held, it opens the treat shop. When the category is selected, the ad button is shown and, in
 * room view during a give-all session, a count of kitties in the room is shown as well.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New Treats Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/TreatsContainer")]
public class InventoryPanelTreatsContainer : InventoryShopPanelCategoryContainer
{
    public InventoryPanelTreatsContainer()
    {

    }
    /// <summary>
    /// Renders as "in room / total", for example "3 / 6".
    /// </summary>
    private string CountFormat { get { return "{0} / {1}"; } }

    public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		cells = new List<InventoryShopPanelCell>();

	    for (int i = 0; i < TreatsManager.Instance.Treats.Count; i++)
	    {
		    GameObject cell = Instantiate(this.cellPrefab, cellParent);
		    InventoryShopPanelCell shopCell = cell.GetComponent<InventoryShopPanelCell>();

	        // A treat the player has no record of gets no cell, and its instantiated GameObject
	        // is destroyed.
	        Treat t = PlayerTreats.Instance.GetTreat(TreatsManager.Instance.Treats[i].TreatId);
		    if (t == null)
		    {
			    Destroy(cell);
			    continue;
		    }

		    TreatItem ti = TreatsManager.Instance.Treats[i];
			if (ti == null)
		    {
				continue;
		    }

		    // A cell is added to the list only when it has an InventoryShopPanelCell component. A
		    // GameObject without one still stays under cellParent.
		    if (shopCell != null)
		    {
				if(!StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU()) //Desactivamos la capacidad de dar chucherias durante la historia
				{
					// Only the treats at positions 1 and 2 are locked here. Other cells keep
					// whatever Interactable value the prefab has.
					if (i == 1 || i == 2)
						shopCell.Interactable = false;
				}
				else
				{
					shopCell.Interactable = true;
				}

				(shopCell as InventoryTreatsCell).Configure(TreatsManager.Instance.Treats[i], () =>
			    {
				    if (t != null)
				    {
					    if (t.amount > 0)
					    {
						    // In give-all mode the flag is cleared before GiveTreatsAll runs, so
						    // one tap consumes the mode and the next tap gives a single treat.
						    if (TreatsManager.Instance.GivingAllTreats)
						    {
							    TreatsManager.Instance.GivingAllTreats = false;
							    TreatsManager.Instance.GiveTreatsAll(t, ti);
						    }
						    else
						    {
							    TreatsManager.Instance.GiveTreat(ti);
						    }

						    // The inventory closes after giving, but not when the shop is opened
						    // instead.
						    Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>().Hide();
					    }
					    else
					    {
						    Singleton<PanelManager>.Instance.ShowPanel(typeof (ShopTreatsPanel));
					    }
				    }
				    else
				    {
					    Singleton<PanelManager>.Instance.ShowPanel(typeof (ShopTreatsPanel));
				    }
			    });

                cells.Add(shopCell);
            }
        }

		return cells;
    }

	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform cellParent)
	{
        return null;
	}

    public override void CategorySelected()
    {
        InventoryPanel inventoryPanel = Singleton<PanelManager>.Instance.GetPanel<InventoryPanel>();
        inventoryPanel.UpdateWatchButton();
        inventoryPanel.WatchAdButton.gameObject.SetActive(true);
        inventoryPanel.ShowMorePhotosButton.gameObject.SetActive(false);
        RoomManager room = HouseController.Instance.CurrentRoom;
        
        // The kitty count is shown only when the text exists, the camera is in a room, a give-all
        // session is active and there is a current room. The total adds the room's additional
        // cats. For example, 3 kitties present out of 5 total plus 1 additional displays "3 / 6".
        if (inventoryPanel.KittieCountText != null &&
            MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Room &&
            TreatsManager.Instance.GivingAllTreats && room != null)
        {
              inventoryPanel.KittieCount.gameObject.SetActive(true);
              inventoryPanel.KittieCountText.text = string.Format(CountFormat,
                room.RoomKitties.KittiesInRoom.Count, room.RoomKitties.TotalNumberOfCats + room.AdditionalNumberOfCats);
            
        }
    }

	public override void MainButtonPressed()
	{
		
	}

	public override void SecondaryButtonPressed()
	{
		
	}

	public override void SubCategorySelected(int tabIndex)
	{
	}

	public override string GetMainButtonTitle()
	{
		return string.Empty;
	}

	public override string GetSecondaryButtonTitle()
	{
		return string.Empty;
	}

    public override void SubCategoryFillComplete() { }
}
