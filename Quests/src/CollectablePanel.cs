/*
 * Shows a grid of cells for every collectable a CollectableManager defines, fills in the collected
 * ones and opens an info panel when an unlocked one is tapped. Show stores the manager and title
 * before the base show, since OnShow calls FillItems, which reads the manager. ForceSelection
 * disables closing and marks the fourth cell to be pulsed with a tap hand on the next fill.
 * Tapping an unlocked cell removes the hand, re-enables close and configures CollectableInfoPanel
 * with the item.
 */
using TorvaRa;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectablePanel : Panel
{
	[SerializeField] private CollectableCell cellPrefab;
	[SerializeField] private Transform scrollParent;
	[SerializeField] private KittyButton closeButton;
	[SerializeField] private TextMeshProUGUI count;
	[SerializeField] private TextMeshProUGUI titleBack;
	[SerializeField] private TextMeshProUGUI titleFront;

	private List<CollectableCell> cells;
	private CollectableManager collectableManager;

	private bool pulseItemFour = false;

	TutorialHand tutorialHand;

	public void Show(CollectableManager manager, string title)
	{
		titleBack.text = titleFront.text = title;
		collectableManager = manager;
		Show();
	}

	protected override void OnShow()
	{
		base.OnShow();
		FillItems();

		ScrollRect scroll = scrollParent.parent.parent.GetComponent<ScrollRect>();
		scroll.verticalNormalizedPosition = 1.0f;
	}

	protected override void OnHide()
	{
		ClearItems();

		closeButton.Interactable = true;

		KillHand();

		base.OnHide();
	}

	public void ClearItems()
	{
		foreach (Transform child in scrollParent)
		{
			Destroy(child.gameObject);
		}

		cells.Clear();
	}

	/// <summary>
	/// Fills the items.
	/// </summary>
	public void FillItems()
	{
		if (cells == null)
			cells = new List<CollectableCell>();

		CollectableItem collectableItem;
		CollectableCell cell;
		// There is one cell for each defined item, but only the first ids.Count cells are
		// configured, in the order of the collected IDs; the rest stay as the prefab left them.
		List<string> ids = collectableManager.GetCollectedIDs();

		for (int i = 0; i < collectableManager.Items.Count; i++)
		{
			cell = Instantiate(cellPrefab, scrollParent);
			cells.Add(cell);
		}

		for (int i = 0; i < ids.Count; i++)
		{
			collectableItem = collectableManager.GetCollectableWithID(ids[i]);

			// Taps on cells that are not unlocked do nothing, which keeps close disabled during a
			// forced selection.
			cells[i].Configure(collectableItem, delegate (CollectableItem item) {
				
				if (item.Unlocked)
				{
					KillHand();
					closeButton.Interactable = true;

					CollectableInfoPanel infoPanel = PanelManager.Instance.GetPanel<CollectableInfoPanel>();
					if (infoPanel != null)
					{
						infoPanel.Configure(item);
					}
				}
			});
		}

		count.text = FormatCount();

		ScrollRect scroll = scrollParent.parent.parent.GetComponent<ScrollRect>();
		scroll.verticalNormalizedPosition = 1.0f;

		// Set by ForceSelection, so the fourth cell (index 3) pulses and gets a tap hand when
		// there are at least four cells.
		if(pulseItemFour)
		{
			if(cells != null && cells.Count >= 4)
			{
				cells[3].PulseButton(true);

				tutorialHand = PawManager.Instance.PlayTapHandOnUI(cells[3].transform as RectTransform, 0.3f, 1);
				tutorialHand.LoopDelay = 1.5f;
			}
		}
	}

	private void KillHand()
	{
		if (tutorialHand != null)
		{
			PawManager.Instance.CleanupHand(tutorialHand);
			tutorialHand = null;
		}
	}

	private string FormatCount()
	{
		// Shows the inventory item count over the number of defined items, for example "3/12".
		return string.Format("{0}/{1}", collectableManager.Inventory.GetItems().Count, collectableManager.Items.Count);
	}

	/// <summary>
	/// Must be called before the panel is shown, because the pulse and hand are applied in
	/// FillItems.
	/// </summary>
	public void ForceSelection()
	{
		closeButton.Interactable = false;

		pulseItemFour = true;
	}

	public void ReturnToNormal()
	{
		closeButton.Interactable = true;

		if (cells != null && cells.Count >= 4)
		{
			cells[3].PulseButton(false);
		}

		pulseItemFour = false;
	}

	public override void OnBackPressed()
	{
		// Back is ignored while closing is disabled by a forced selection.
		if (closeButton.Interactable)
		{
			Hide();
		}
	}
}
