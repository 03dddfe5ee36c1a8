/*
 * Defines one shop or inventory category as a ScriptableObject asset. Subclasses build the cell
 * and sub-category button lists, supply the button titles and react to button, tab and category
 * presses. Serialized fields carry the layout settings (panel configuration, expand-to-fit, grid
 * padding, forced aspect ratio), which are read through the properties. The index lookups search
 * the cells list that a subclass's GetCells fills, so they only find cells after GetCells has run.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class InventoryShopPanelCategoryContainer : ScriptableObject
{
	private InventoryShopBasePanel parentPanel;

	protected bool noRefreshCells = false;

	[SerializeField] protected string containerTitle;
	[SerializeField] protected GameObject cellPrefab;

	[SerializeField] private InventoryShopPanelConfigurator.PanelConfigurations configuration;
	[SerializeField] private bool expandCellsToFit;
	[SerializeField] private int gridViewPadding;
    [SerializeField] private float forcedAspectRatio = 0;

	protected List<InventoryShopPanelCell> cells;

	public bool NoRefreshCells { get { return noRefreshCells; } set { noRefreshCells = value; } }
	public virtual string ContainerTitle { get { return containerTitle; } }
	public InventoryShopPanelConfigurator.PanelConfigurations Configuration { get { return configuration; } }
	public bool ExpandCellsToFit { get { return expandCellsToFit; } }
	public int GridViewPadding { get { return gridViewPadding; } }
    public float ForcedAspectRatio { get { return forcedAspectRatio; } }
	
	public abstract List<InventoryShopPanelCell> GetCells(RectTransform cellParent);
	public abstract List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent);

	public virtual int PreferredStartingSubCategory() { return 0; }

	public abstract string GetMainButtonTitle();
	public abstract string GetSecondaryButtonTitle();

	public abstract void MainButtonPressed();
	public abstract void SecondaryButtonPressed();
	public abstract void SubCategorySelected(int tabIndex);
	public abstract void SubCategoryFillComplete();
    public abstract void CategorySelected();

	/// <summary>
	/// Returns the index for a given cell.
	/// </summary>
	/// <param name="cell">The cell we're looking for.</param>
	public int GetIndexForCell(InventoryShopPanelCell cell)
	{
		// Before any GetCells call the list is null, so the result is -1, the same as IndexOf
		// gives for a cell that isn't in the list.
		if (cells == null)
		{
			return -1;
		}
		return cells.IndexOf(cell);
	}

	/// <summary>
	/// Returns the cell at a given index.
	/// </summary>
	/// <param name="index">The index of the cell we're looking for.</param>
	public InventoryShopPanelCell GetCellAtIndex(int index)
	{
		// A null list or an index at or past the end, such as index 3 with 3 cells, gives null
		// instead of throwing.
		if (cells != null && cells.Count > index)
		{
			return cells[index];
		}
		else
		{
			return null;
		}
	}
}
