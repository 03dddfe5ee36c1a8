/*
 * Shows one or more cats as adoption cells and, when a cell is chosen, adopts that cat and closes.
 * ConfigureWithCats builds a cell for each cat, sets the title and shows the panel. Each cell's
 * callback copies the chosen cat's attributes into PlayerKitties as the selected, owned and placed
 * cat in the default room, saves it and adds it as a hero cat. Close then clears the cells, hides
 * the panel, fires the close delegate once and removes any tap hand.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChooseCatPanel : Panel
{
	public delegate void CloseDelegate();
	public CloseDelegate closeDelegate;

	[SerializeField] private ChooseCatCell chooseCatPrefab;
	[SerializeField] private Transform collection;
	[SerializeField] private TextMeshProUGUI titleBack;
	[SerializeField] private TextMeshProUGUI titleFront;
	[SerializeField] private Image lightRays;

	private List<ChooseCatCell> cells;

	private TutorialHand hand;

	public ChooseCatPanel() { }

	protected override void OnShow()
	{
		base.OnShow();
	}

	protected override void OnHide()
	{
		base.OnHide();
	}

	public void Close()
	{
		ClearCells();
		Hide();

		// The close delegate runs after Hide, then is cleared so it fires once.
		if (closeDelegate != null)
			closeDelegate();

		closeDelegate = null;

		if (hand != null)
		{
			PawManager.Instance.CleanupHand(hand);
			hand = null;
		}
	}

	private void Update()
	{
		// Rotate light rays if they are in the panel
		if (lightRays != null && lightRays.gameObject.activeSelf)
		{
			// Spins the rays at 50 degrees per second clockwise using unscaled time, so they keep
			// turning while the game is paused.
			lightRays.transform.Rotate(0, 0, -50 * Time.unscaledDeltaTime);
		}
	}

	public void ConfigureWithCat(KittyItem kitty, CloseDelegate closeDelegate = null)
	{
		this.closeDelegate = closeDelegate;
		ConfigureWithCats(new KittyItem[] { kitty }, closeDelegate);

		lightRays.gameObject.SetActive(true);
	}

	private void UpdateTitleText(KittyItem[] kitties)
	{
		string title;
		// With one cat the title is the translated Adopt term plus the cat's name; with more it is
		// the generic choose title.
		if (kitties.Length == 1)
		{
			title = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/Adopt"), kitties[0].Attributes.Name);
		}
		else
		{
			title = Translation.Get("Panels/ChooseCatPanel/Title");
		}

		titleFront.text = title;
		titleBack.text = title;
	}

	public void ConfigureWithCats(KittyItem[] kitties, CloseDelegate closeDelegate = null)
	{
		this.closeDelegate = closeDelegate;

		if (cells == null)
			cells = new List<ChooseCatCell>();

		int cellIndex = 0;
		ChooseCatCell cell;

		UpdateTitleText(kitties);
		foreach (KittyItem kitty in kitties)
		{
			cell = Instantiate(chooseCatPrefab, collection);
			if (cell != null)
			{
				// The callback gets the cell's index. With a single cat it adopts
				// ChooseCats.FirstAdoptedKitty instead of the passed cat; with several it reads
				// ChooseCats.Kitties at that index, so the array must follow that list's order.
				cell.Configure(cellIndex, kitty, delegate (int index) {
					// Set the adopted cat
					if (kitties.Length == 1)
					{
						// Builds a new attribute object from the source, so the ownership and room
						// changes below apply to the adopted copy.
						PlayerKitties.Instance.SelectedKitty = new CustomKittyAttributes(PlayerDataManager.Instance.ChooseCats.FirstAdoptedKitty.Attributes);
					}
					else
					{
						PlayerKitties.Instance.SelectedKitty = new CustomKittyAttributes(PlayerDataManager.Instance.ChooseCats.Kitties[index].Attributes);
					}
					PlayerKitties.Instance.SelectedKitty.owned = true;
					PlayerKitties.Instance.SelectedKitty.placed = true;
					PlayerKitties.Instance.SelectedKitty.roomNumber = HouseController.Instance.DefaultRoom.RoomNumber;
					PlayerKitties.Instance.AdoptedCollection.Add(PlayerKitties.Instance.SelectedKitty);
					PlayerKitties.Instance.SaveAdoptedCats();

					PlayerKitties.Instance.AddHeroCat(PlayerKitties.Instance.SelectedKitty.catId, true, PlayerKitties.Instance.SelectedKitty.roomNumber);

					Close();
				});
				cells.Add(cell);
			}

			cellIndex++;
		}

		Show();
	}

	private void ClearCells()
	{
		foreach (Transform child in collection)
		{
			Destroy(child.gameObject);
		}

		// Needs cells to exist, which ConfigureWithCats ensures.
		cells.Clear();
	}

	public void ShowFTUHandOnAdoptButton()
	{
		// Requires at least one cell, so it must follow ConfigureWithCats.
		hand = PawManager.Instance.PlayTapHandOnUI(cells[0].AdoptButton.transform as RectTransform, 0.3f, 1);
		hand.LoopDelay = 1.5f;
	}

	/// <summary>
	/// Left empty so the back button cannot close the panel without an adoption.
	/// </summary>
	public override void OnBackPressed()
	{
	}
}
