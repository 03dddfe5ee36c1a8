/*
 * Shows a scrollable list of the player's cats and lets the caller pick up to a maximum number,
 * then returns the picked cats through a callback. SelectCats stores the title, limits and
 * delegates on the shared panel and shows it. OnShow resets the count, rebuilds the cells through
 * FillItems and starts a repeating sprite check. Cell toggles update the count, the locks, the
 * button text and whether Select can be pressed. The callback gets the chosen array from
 * OnSelectPressed, or null if the panel hides first; it is cleared after the first call so it
 * fires once.
 */
using TorvaRa;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatSelectionPanel : Panel
{
	[SerializeField] private TextMeshProUGUI titleText;
	[SerializeField] private TextMeshProUGUI titleFront;
	[SerializeField] private CatSelectCell cellPrefab;
	[SerializeField] private Transform catListScrollParent;
	[SerializeField] private GameObject noCats;
	[SerializeField] private TextMeshProUGUI count;
	[SerializeField] private KittyButton closeButton;
	[SerializeField] private KittyButton selectButton;
	[SerializeField] private TextMeshProUGUI selectText;

	/// <summary>
	/// Receives the chosen cats, or null when the panel closes without a selection.
	/// </summary>
	public delegate void CatSelectionDelegate(CustomKittyAttributes[] selected);
	public delegate void CellSelectedDelegate(CatSelectCell cell);
	public delegate void PostPopulationConfigureDelegate(List<CatSelectCell> cells);

	/// <summary>
	/// Decides whether a cat gets a cell at all; FillItems calls it for every cat in the
	/// collection.
	/// </summary>
	public delegate bool SelectionValidDelegate(CustomKittyAttributes kitty);


	private List<CatSelectCell> cells;
	private SelectionValidDelegate validationDelegate;
	private CatSelectionDelegate selectionDelegate;
	private PostPopulationConfigureDelegate configureDelegate;
	/// <summary>
	/// Kept in step with cell toggles by OnMutliSelectCellCallback and reset to zero on each show.
	/// </summary>
	private int selectedCount = 0;
	private int maxSelect;
	/// <summary>
	/// When true, Select is enabled only at exactly maxSelect picks and the button shows
	/// "count/max"; otherwise any non-zero count enables it.
	/// </summary>
	private bool requireMax;

	private TutorialHand tutorialHand;

	/// <summary>
	/// The coroutine runs on HouseController's instance, not on this panel, so it keeps running
	/// until stopped explicitly.
	/// </summary>
	private Coroutine onScreenRoutine;

	/// <summary>
	/// Configures the single panel from PanelManager and shows it; does nothing if that panel is
	/// not found. The validation delegate must be non-null, because FillItems calls it without a
	/// check.
	/// </summary>
	public static void SelectCats(string title, int maxSelect, bool requireMax, SelectionValidDelegate validationDelegate, PostPopulationConfigureDelegate configure, CatSelectionDelegate onSelect)
	{
		CatSelectionPanel panel = PanelManager.Instance.GetPanel<CatSelectionPanel>();
		if (panel != null)
		{
			panel.titleText.text = panel.titleFront.text = title;
			panel.validationDelegate = validationDelegate;
			panel.selectionDelegate = onSelect;
			panel.configureDelegate = configure;
			panel.maxSelect = maxSelect;
			panel.requireMax = requireMax;
			panel.Show();
		}
	}

	protected override void OnShow()
	{
		base.OnShow();

		selectButton.Interactable = false;
		selectedCount = 0;

		if (requireMax)
			selectText.text = SelectButtonText(selectedCount, maxSelect);
		else
			selectText.text = SelectButtonText(0);

		FillItems();

		// The ScrollRect is expected on the grandparent of the cell parent; scrolling to 1 puts
		// the list at its top.
		ScrollRect scroll = catListScrollParent.parent.parent.GetComponent<ScrollRect>();
		scroll.verticalNormalizedPosition = 1.0f;

		// With no SirHerbertSherbet the close button is disabled, which also blocks OnBackPressed,
		// and a tap hand points at the first cell. This needs at least one cell.
		if (PlayerKitties.Instance.SirHerbertSherbet == null)
		{
			closeButton.Interactable = false;
			selectButton.Interactable = false;
			selectButton.Interactable = (requireMax && selectedCount == maxSelect) || (!requireMax && selectedCount > 0);

			tutorialHand = PawManager.Instance.PlayTapHandOnUI(cells[0].transform as RectTransform, 0.3f, 1);
			tutorialHand.LoopDelay = 1.5f;
		}
		else
		{
			closeButton.Interactable = true;
		}

		StartCatImageCheck();
	}

	private string SelectButtonText(string count)
	{
		return string.Format("{0} ({1})", Translation.Get("Panels/Common/Term/Select"), count);
	}

	private string SelectButtonText(int count)
	{
		return SelectButtonText(count.ToString());
	}

	private string SelectButtonText(int count, int max)
	{
		string countText = string.Format("{0}/{1}", count, max);
		return SelectButtonText(countText);
	}

	protected override void OnHide()
	{
		// Selection callback still set means Select was never pressed, so the caller is told of
		// the cancel with null.
		ClearItems();
		if (selectionDelegate != null)
		{
			selectionDelegate(null);
			selectionDelegate = null;
		}

		KillHand();

		base.OnHide();
	}

	public override void Hide()
	{
		// The sprite-check coroutine is stopped before the base hide, because nothing else ends
		// its endless loop.
		CleanupCatImageCheck();
		base.Hide();
	}

	public override void OnBackPressed()
	{
		if(closeButton.Interactable)
		{
			Hide();
		}
	}

	private void ClearItems()
	{
		foreach (Transform child in catListScrollParent)
		{
			Destroy(child.gameObject);
		}

		// Callers must have created the list first; FillItems does so before its first call.
		cells.Clear();
	}

	private void StartCatImageCheck()
	{
		// Stops any earlier routine so repeated shows never leave two checks running.
		if (onScreenRoutine != null)
			HouseController.Instance.StopCoroutine(onScreenRoutine);

		onScreenRoutine = HouseController.Instance.StartCoroutine(OnScreenCheckIE());
	}

	private void CleanupCatImageCheck()
	{
		MKLog.Log("STOPPING ON SCREEN CHECK", color: "green");

		if (onScreenRoutine != null)
			HouseController.Instance.StopCoroutine(onScreenRoutine);
	}

	private IEnumerator OnScreenCheckIE()
	{
		MKLog.Log("STARTING ON SCREEN CHECK", color: "green");

		// Both waits use real time, so the checks keep running when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(0.1f); //give animation time to run before starting check

		while (true)
		{
			if (cells != null && cells.Count > 0)
			{
				foreach(CatSelectCell cell in cells)
				{
					cell.CheckSprite();
				}
			}

			yield return new WaitForSecondsRealtime(0.1f);
		}
	}

	private void FillItems()
	{
		if (cells == null)
			cells = new List<CatSelectCell>();

		// Clears old cells first, so a reshow never stacks a second set.
		ClearItems();

		CatSelectCell cell;
		foreach (CustomKittyAttributes cat in PlayerKitties.Instance.CatCollection)
		{
			if (!validationDelegate(cat))
			{
				continue;
			}

			cell = Instantiate(cellPrefab, catListScrollParent);
			if (cell != null)
			{
				cell.Configure(cat, Translation.Get("Panels/Common/Term/Select"), OnMutliSelectCellCallback);
				cells.Add(cell);
			}
		}

		if (configureDelegate != null)
			configureDelegate(cells);

		noCats.SetActive(cells.Count == 0);
		selectButton.gameObject.SetActive(cells.Count > 0);
		// Shows valid cats over all cats, for example "4 / 10" when 4 of 10 pass validation.
		count.text = string.Format("{0} / {1}", cells.Count, PlayerKitties.Instance.CatCollection.Count);
	}

	public void OnSelectPressed()
	{
		if (selectionDelegate != null)
		{
			List<CustomKittyAttributes> selectedCats = new List<CustomKittyAttributes>();
			// Selected cats are collected in list order, which follows the collection order.
			foreach(CatSelectCell cell in cells)
			{
				if (cell.Selected)
					selectedCats.Add(cell.Kitty);
			}

			selectionDelegate(selectedCats.ToArray());
			// Cleared before Hide so OnHide does not also send null.
			selectionDelegate = null;
		}

		Hide();
	}

	private void OnMutliSelectCellCallback(CatSelectCell cell)
	{
		if (cell.Selected)
			selectedCount++;
		else
			selectedCount--;

		foreach(CatSelectCell c in cells)
		{
			// Example with maxSelect 3: at the third pick every unselected cell locks, and
			// deselecting one drops the count to 2 and unlocks them all.
			c.Locked = selectedCount >= maxSelect && !c.Selected; //lock if we've reached max and it's not selected
		}

		if (requireMax)
			selectText.text = SelectButtonText(selectedCount, maxSelect);
		else
			selectText.text = SelectButtonText(selectedCount);

		if((requireMax && selectedCount == maxSelect) || (!requireMax && selectedCount > 0))
		{
			selectButton.Interactable = true;
			// Moves an active tap hand from the list to the Select button once the selection is
			// valid.
			if (tutorialHand != null)
			{
				KillHand();
				tutorialHand = PawManager.Instance.PlayTapHandOnUI(selectButton.transform as RectTransform, 0.3f, 1);
				tutorialHand.LoopDelay = 1.5f;
			}
		}
		else
		{
			selectButton.Interactable = false;
		}
	}

	/// <summary>
	/// Editor test: opens the panel with a limit of 3, no exact-count rule and every cat valid,
	/// then logs the chosen names.
	/// </summary>
	[ContextMenu("Multi-Cat")]
	private void TestDisplay()
	{
		SelectCats("Multi-Cat", 3, false, SelectionValidationTest, null, SelectionCallbackTest);
	}

	

	private void KillHand()
	{
		if (tutorialHand != null)
		{
			PawManager.Instance.CleanupHand(tutorialHand);
			tutorialHand = null;
		}
	}

	private bool SelectionValidationTest(CustomKittyAttributes kitty)
	{
		return true;
	}

	private void SelectionCallbackTest(CustomKittyAttributes[] selected)
	{
		if(selected != null)
		{
			foreach(CustomKittyAttributes c in selected)
			{
				MKLog.Log("Selected: " + c.GeneratedOrUserDefinedName);
			}
		}
	}
}
