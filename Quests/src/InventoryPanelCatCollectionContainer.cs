/*
 * Backs the cat-collection inventory category: it builds one cell per cat for the chosen rarity
 * tab, shows the picked cat in the panel's preview cell and turns the main button into a view,
 * buy, explore, find, add or daily-reward action. GetSubCategoryButtons and SubCategorySelected
 * share one tab numbering, and SubCategorySelected sets selectedRarity, which GetCells then reads
 * to choose the cats. Each cell's click callback writes selectedKitty, which GetMainButtonTitle
 * and MainButtonPressed then read. A repeating coroutine, hosted on HouseController because this
 * asset cannot run coroutines itself, asks every cell to recheck its sprite.
 */
using System.Collections;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "New Cat Collection Container.asset", menuName = "KittyKeeper/InventoryCategoryContainers/CatCollectionContainer")]
public class InventoryPanelCatCollectionContainer : InventoryShopPanelCategoryContainer
{
	private enum TranslationType
	{
		View,
		Explore,
		Purchase,
		Add,
		Find,
		Daily
	}

	/// <summary>
	/// Raw tab index as passed to SubCategorySelected, before any AssignCard offset; GetCells
	/// treats 0 in AssignCard mode as the all-cats tab.
	/// </summary>
	private int tabIndex;

	private int index;

	private Coroutine onScreenRoutine;

	private KittyController.Rarity selectedRarity;

	/// <summary>
	/// Cat picked by the last cell click; null until a click happens, and cleared again by
	/// OnEnable.
	/// </summary>
	private CustomKittyAttributes selectedKitty;

	private TranslationType translationType;

	private InventoryCatCollectionPanel InventoryCatCollectionPanel => Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>();

	private void OnEnable()
	{
		selectedKitty = null;
	}

	/// <summary>
	/// Uses real-time waits, so the checks keep running even when Time.timeScale is 0; the loop
	/// never ends on its own and runs until the coroutine is stopped.
	/// </summary>
	private IEnumerator OnScreenCheckIE()
	{
		MKLog.Log("STARTING ON SCREEN CHECK", "green");
		yield return new WaitForSecondsRealtime(0.1f);
		while (true)
		{
			if (cells != null && cells.Count > 0)
			{
				// The foreach casts each entry to InventoryCatCollectionCell, so any other cell
				// type in cells would throw here.
				foreach (InventoryCatCollectionCell cell in cells)
				{
					cell.CheckSprite();
				}
			}
			yield return new WaitForSecondsRealtime(0.1f);
		}
	}

	public override void CategorySelected()
	{
		InventoryCatCollectionPanel.PanelPreviewCell.MainButton.Interactable = selectedKitty != null;
		CleanupCatImageCheck();
	}

	/// <summary>
	/// Stops any earlier routine before starting a new one, so that two sprite-check loops never
	/// run at once.
	/// </summary>
	public void StartCatImageCheck()
	{
		if (onScreenRoutine != null)
		{
			HouseController.Instance.StopCoroutine(onScreenRoutine);
		}
		onScreenRoutine = HouseController.Instance.StartCoroutine(OnScreenCheckIE());
	}

	public void CleanupCatImageCheck()
	{
		MKLog.Log("STOPPING ON SCREEN CHECK", "green");
		if (onScreenRoutine != null)
		{
			HouseController.Instance.StopCoroutine(onScreenRoutine);
		}
	}

	/// <summary>
	/// Filters in a fixed order, each step narrowing the list: first the selected rarity, then in
	/// AssignCard mode the whole collection on tab 0, then the card filter, then the single-cat
	/// tutorial list, and last availability at server time. In AssignCard mode with no card
	/// selected, it returns an empty list and leaves cells untouched.
	/// </summary>
	public override List<InventoryShopPanelCell> GetCells(RectTransform cellParent)
	{
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard && !InventoryCatCollectionPanel.SelectedKittyCard.HasValue)
		{
			return new List<InventoryShopPanelCell>();
		}
		cells = new List<InventoryShopPanelCell>();
		List<CustomKittyAttributes> kitties = PlayerKitties.Instance.GetCollectionWithRarity(selectedRarity, true);
		if (tabIndex == 0 && InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			kitties = PlayerKitties.Instance.CatCollection;
		}
		int cellIndex = 0;
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			kitties = Singleton<KittyCardManager>.Instance.FilteredList(InventoryCatCollectionPanel.SelectedKittyCard.Value, kitties);
		}
		if (InventoryCatCollectionPanel.FtuMode && InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			kitties = new List<CustomKittyAttributes> { PlayerKitties.Instance.Jude };
		}
		// A cat passes if it is available at the current server time or the player already owns
		// it.
		System.DateTime now = Utils.Date.GetServerTime();
		kitties = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(kitties, (CustomKittyAttributes x) => CustomKittyAttributes.IsAvailableAt(x, now) || x.owned));
		foreach (CustomKittyAttributes kitty in kitties)
		{
			// While a special event is running, event cats the player does not hold are skipped;
			// continue also skips cellIndex++, so indices stay dense.
			if (kitty.isSpecialEventCat && (bool)SpecialEventManager.Instance.GetCurrentEvent() && !PlayerKitties.Instance.ContainsKittyId(kitty.catId))
			{
				continue;
			}
			GameObject cellObject = Object.Instantiate(cellPrefab, cellParent);
			InventoryShopPanelCell inventoryShopPanelCell = cellObject.GetComponent<InventoryShopPanelCell>();
			cells.Add(inventoryShopPanelCell);
			if (inventoryShopPanelCell != null)
			{
				(inventoryShopPanelCell as InventoryCatCollectionCell).Configure(kitty, cellIndex, delegate(int index)
				{
					// Deselects every cell first, so at most one cell ends up highlighted.
					foreach (InventoryShopPanelCell cell in cells)
					{
						cell.Select(false);
					}
					selectedKitty = kitty;
					// NoRefreshCells suppresses the preview refresh for one click only; it is set
					// back to false at the end of the callback.
					if (!NoRefreshCells)
					{
						bool nonCommon = kitty.rarity != KittyController.Rarity.Common;
						Sprite sprite;
						// Non-common cats use a fixed sprite resource at Kitties/{catId}, while
						// common cats build their sprite from their own attributes.
						if (nonCommon)
						{
							sprite = SpriteLookup.GetResourceSprite($"Kitties/{kitty.catId}");
						}
						else
						{
							CustomKittyAttributes previewKitty = selectedKitty;
							sprite = previewKitty.GetCatSprite();
						}
						InventoryCatCollectionPanel.FillItems(kitty);
						KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);
						bool purchasable = kittyItem != null && kittyItem.Purchasable;
						// A cat counts as found if the player holds it or it can be bought, even
						// if it is not yet owned.
						bool found = PlayerKitties.Instance.ContainsKittyId(kitty.catId) || purchasable;
						InventoryCatCollectionPanel.ConfigurePreviewCell(sprite, kitty.Name, GetMainButtonTitle(), string.Empty, string.Empty, nonCommon, found);
						InventoryCatCollectionPanel.PanelPreviewCell.MainButton.Interactable = selectedKitty != null;
						(InventoryCatCollectionPanel.PanelPreviewCell as InventoryCatCollectionPreviewCell).ConfigurePreviewCellForCatCollection(selectedKitty, InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.Collection);
						cells[index].Select(true);
					}
					if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
					{
						InventoryCatCollectionPanel.MainButton.gameObject.SetActive(false);
					}
					NoRefreshCells = false;
				});
			}
			cellIndex++;
		}
		// The empty message shows only when every cat was filtered out or skipped.
		InventoryCatCollectionPanel.EmptyMessage.gameObject.SetActive(cells.Count == 0);
		if (cells.Count > 0)
		{
			// Asks the first cell to act as selected, so a preview is ready as soon as the list
			// opens.
			cells[0].OnCellSelected();
		}
		return cells;
	}

	/// <summary>
	/// The translation key is the prefix plus the enum name, e.g. Explore gives
	/// "Panels/Common/Term/Explore". Daily ignores the prefix and uses "Time/Day".
	/// </summary>
	private string TranslateTerm(TranslationType type, string term = "Panels/Common/Term/")
	{
		if (type == TranslationType.Daily)
		{
			return $"{Translation.Get("Time/Day")}";
		}
		return $"{Translation.Get(term + System.Enum.GetName(typeof(TranslationType), type))}";
	}

	private string PurchaseText(int cost)
	{
		// The "n0" format adds group separators for the current culture and no decimals, e.g. 1500
		// becomes "1,500".
		return $"<sprite name=\"Coin\">{cost.ToString("n0")}";
	}

	/// <summary>
	/// The checks run in order, and the first match gives the title. Owned cats resolve to View, a
	/// half-price placement cost, Add or Find. Cats not yet owned resolve to Purchase, a
	/// daily-reward day, View, Explore or the full house cost.
	/// </summary>
	public override string GetMainButtonTitle()
	{
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			return string.Empty;
		}
		if (selectedKitty == null)
		{
			return TranslateTerm(TranslationType.View);
		}
		if (IsKittyInCollection)
		{
			GameObject catInRoom = HouseController.Instance.FindCatInRooms(selectedKitty.catId);
			if (catInRoom == null && selectedKitty.rarity != KittyController.Rarity.Special)
			{
				// Integer division rounds down, e.g. a cost of 1001 shows as 500.
				return selectedKitty.placed ? TranslateTerm(TranslationType.View) : PurchaseText(Utils.Currency.AddCatToHouseCost() / 2);
			}
			if (catInRoom == null && selectedKitty.rarity == KittyController.Rarity.Special && selectedKitty.placed)
			{
				return TranslateTerm(TranslationType.View);
			}
			if (selectedKitty.rarity == KittyController.Rarity.Special && !selectedKitty.placed)
			{
				return TranslateTerm(TranslationType.Add);
			}
			if (PlayerKitties.Instance.IsExploring(selectedKitty))
			{
				return TranslateTerm(TranslationType.Find);
			}
		}
		else
		{
			if (GetKittyItem != null && GetKittyItem.Purchasable)
			{
				return TranslateTerm(TranslationType.Purchase);
			}
			if (selectedKitty.rarity == KittyController.Rarity.LimitedEdition)
			{
				// A result of 0 or more is shown after the translated day word, e.g. "Day 3". A
				// negative result falls through to the checks below.
				int day = InventoryCatCollectionPanel.GetDailyRewardCatIndex(selectedKitty.catId, 1);
				if (day >= 0)
				{
					return $"{TranslateTerm(TranslationType.Daily)} {day}";
				}
			}
			if (selectedKitty.rarity == KittyController.Rarity.Hero)
			{
				return TranslateTerm(TranslationType.View);
			}
			// Only non-common cats reach Explore or View here.
			if (selectedKitty.rarity != KittyController.Rarity.Common && selectedKitty.isSpecialEventCat)
			{
				return TranslateTerm(TranslationType.View);
			}
			if (selectedKitty.rarity != KittyController.Rarity.Common)
			{
				return TranslateTerm(TranslationType.Explore);
			}
			return PurchaseText(Utils.Currency.AddCatToHouseCost());
		}
		return TranslateTerm(TranslationType.View);
	}

	public override string GetSecondaryButtonTitle()
	{
		return string.Empty;
	}

	/// <summary>
	/// In AssignCard mode an extra "AllCats" button goes first, so every rarity tab is shifted by
	/// one; SubCategorySelected undoes that shift. A button is still added to the list when its
	/// prefab has no button component, which keeps the positions lined up with the tab indices.
	/// </summary>
	public override List<InventoryShopPanelSubCategoryButton> GetSubCategoryButtons(RectTransform buttonParent)
	{
		List<InventoryShopPanelSubCategoryButton> buttons = new List<InventoryShopPanelSubCategoryButton>();
		GameObject subCategoryButtonPrefab = InventoryCatCollectionPanel.SubCategoryButtonPrefab;
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			GameObject allCatsButtonObject = Object.Instantiate(subCategoryButtonPrefab, buttonParent);
			InventoryShopPanelSubCategoryButton allCatsButton = allCatsButtonObject.GetComponent<InventoryShopPanelSubCategoryButton>();
			buttons.Add(allCatsButton);
			if (allCatsButton != null)
			{
				allCatsButton.Configure("AllCats", "RarityBadges/Icon_");
			}
		}
		foreach (KittyController.Rarity rarity in System.Enum.GetValues(typeof(KittyController.Rarity)))
		{
			GameObject rarityButtonObject = Object.Instantiate(subCategoryButtonPrefab, buttonParent);
			InventoryShopPanelSubCategoryButton rarityButton = rarityButtonObject.GetComponent<InventoryShopPanelSubCategoryButton>();
			buttons.Add(rarityButton);
			if (rarityButton != null)
			{
				rarityButton.Configure(rarity.ToString(), "RarityBadges/Badge_");
			}
		}
		// During the tutorial in AssignCard mode all tabs are locked, to match the single-cat list
		// that GetCells shows.
		if (InventoryCatCollectionPanel.FtuMode && InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			foreach (InventoryShopPanelSubCategoryButton button in buttons)
			{
				button.Interactable = false;
			}
		}
		return buttons;
	}

	private bool IsKittyInCollection => PlayerKitties.Instance.ContainsKitty(selectedKitty);

	private KittyItem GetKittyItem => KittyManager.Instance.GetKittyItem(selectedKitty.catId);

	/// <summary>
	/// Branch order matters: buying is checked first, then a cat that is out exploring opens the
	/// map at its location. Cats the player does not hold go to the map, while owned ones are
	/// placed in the house. Otherwise the cat is added to the house, or the cannot-afford flow runs
	/// when coins are short.
	/// </summary>
	public override void MainButtonPressed()
	{
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard || selectedKitty == null)
		{
			return;
		}
		// Compares against the rarity enum's zero value, so a cat whose rarity has that value
		// never takes the purchase branch.
		if (selectedKitty.rarity != 0 && !IsKittyInCollection && GetKittyItem != null && GetKittyItem.Purchasable)
		{
			InventoryCatCollectionPanel.PurchaseKitty(selectedKitty);
			return;
		}
		if (PlayerKitties.Instance.IsExploring(selectedKitty))
		{
			Singleton<PanelManager>.Instance.GetPanel<MapPanel>().Configure(selectedKitty.locationObject);
			return;
		}
		if (!IsKittyInCollection)
		{
			if (selectedKitty.rarity != KittyController.Rarity.Hero && selectedKitty.rarity != KittyController.Rarity.LimitedEdition)
			{
				if ((bool)SpecialEventManager.Instance.GetCurrentEvent() && selectedKitty.isSpecialEventCat)
				{
					Singleton<PanelManager>.Instance.GetPanel<CandyStorePanel>();
				}
				else
				{
					MapPanel panel = Singleton<PanelManager>.Instance.GetPanel<MapPanel>();
					if (panel != null)
					{
						panel.Configure(InventoryCatCollectionPanel.FindLocationForRareCat(selectedKitty));
					}
				}
			}
		}
		else if (PlayerKitties.Instance.IsOwned(selectedKitty))
		{
			InventoryCatCollectionPanel.CheckPlacement();
		}
		else if (selectedKitty.rarity == KittyController.Rarity.Special && !selectedKitty.placed && IsKittyInCollection)
		{
			InventoryCatCollectionPanel.AddToHouse();
		}
		else if (!PlayerCurrency.Instance.CanSpendCoins(Utils.Currency.AddCatToHouseCost()))
		{
			Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Coin, 0);
		}
		else
		{
			InventoryCatCollectionPanel.AddToHouse();
		}
	}

	public override void SecondaryButtonPressed()
	{
	}

	/// <summary>
	/// The field keeps the raw tab value, while only the local copy is shifted. Example in
	/// AssignCard mode: tab 3 selects the third rarity, at index 2. Tab 0 (all cats) returns early
	/// and leaves selectedRarity as it was.
	/// </summary>
	public override void SubCategorySelected(int tabIndex)
	{
		this.tabIndex = tabIndex;
		if (InventoryCatCollectionPanel.Type == InventoryCatCollectionPanel.CollectionType.AssignCard)
		{
			if (tabIndex == 0)
			{
				return;
			}
			tabIndex--;
		}
		InventoryCatCollectionPanel.PanelPreviewCell.MainButton.Interactable = selectedKitty != null;
		selectedRarity = ((KittyController.Rarity[])System.Enum.GetValues(typeof(KittyController.Rarity)))[tabIndex];
		InventoryCatCollectionPanel.GetCounts(selectedRarity);
	}

	public override void SubCategoryFillComplete()
	{
	}
}
