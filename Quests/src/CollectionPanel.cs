/*
 * Shows the player's cat collection as one tab per rarity, with a scroll list of cells and a
 * preview area for the selected cat. OnShow computes the placement cost and builds the tabs.
 * Selecting a tab fills the list for that rarity, and selecting a cell stores the cat in cka and
 * selectionIndex and sets the preview labels. OnAction then uses that stored cat to start a
 * purchase, open the map, or open the room selector, where coins are spent and the cat is placed.
 * OnHide destroys the generated cells and tabs and releases the preview sprite, and the FTU
 * methods lock parts of the panel during the tutorial.
 */
#pragma warning disable 0414, 0109

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using TMPro;
using TorvaRa;
using static TorvaRa.MKAnalytics;

public class CollectionPanel : Panel
{
	#region Variables
	#region Header

	[Header ( "Scroll-view" ), SerializeField]
	private CollectionCell collectionCellPrefab;

	[SerializeField]
	private Transform collectionScrollParent;

	[SerializeField]
	private CollectionTabButton collectionTabPrefab;

	[SerializeField]
	private Transform collectionTabParent;

	[SerializeField]
	private TextMeshProUGUI catName;

	[SerializeField]
	private Image catImage;

	[SerializeField]
	private TextMeshProUGUI purchase;
	/// <summary>
	/// Set by the cell selection delegate for the current cat; OnAction reads purchasable and
	/// BackToCollectionFromExplore reads explorable.
	/// </summary>
	private bool purchasable;
	private bool explorable;

	private bool Purchasable
	{
		get { return purchasable; }
	}

	private bool Explorable
	{
		get { return explorable; }
	}

	[SerializeField]
	private KittyButton action;

	[SerializeField]
	private TextMeshProUGUI placedAmount;

	[SerializeField]
	private KittyButton closeButton;

	[SerializeField]
	private Image multiplierImage;

	[SerializeField]
	private TextMeshProUGUI multiplier;

	[SerializeField]
	private RewardsBadge rewardsBadge;

	[SerializeField]
	private Image mapImage;

	[SerializeField]
	private TextMeshProUGUI homeCount;

	[SerializeField]
	private TextMeshProUGUI collectionCount;

	[SerializeField]
	private TextMeshProUGUI findableCount;
	#endregion
	#endregion

	#region local
	/// <summary>
	/// One cell per listed cat, in display order, so an index here matches the idx passed to each
	/// cell's Configure.
	/// </summary>
	private List<CollectionCell> collectionCells;

	private List<CollectionTabButton> collectionTabButtons;

	private CollectionTabButton selectedTabButton;

	private CustomKittyAttributes cka;

	/// <summary>
	/// Static, so the last selected position outlives a single opening of the panel; FillItems
	/// reselects it only while it is within the current cell count.
	/// </summary>
	private static int selectionIndex;

	/// <summary>
	/// Refreshed in OnShow; new placements cost the full amount, while re-placing an owned cat that
	/// is not in any room costs half.
	/// </summary>
	private int placeCatCost;
    #endregion

	public void Configure ( ) {
		// Points at the last owned Common cat; with no such cats this is -1, which FillItems
		// treats as no selection.
		selectionIndex = GetCatsWithRarity ( ).Count -1;
		clearItems = false;
		Show ( );
	}
	public void ConfigureItems ( ) {
		// Passed through FillTabs as clearSelection, so the first cell is selected instead of the
		// remembered index.
		clearItems = true;
		Show ( );
	}

	private CustomKittyAttributes focusOnOpen;
	public void Configure ( CustomKittyAttributes focusOnCat ) {
		// Read in OnShow to jump to the cat's tab and cell; reset in OnHide so it applies to one
		// opening only.
		focusOnOpen = focusOnCat; 
		clearItems = false;
		Show ( );
	}

	public delegate void CollectionPanelOpenedDelegate ( );
	private CollectionPanelOpenedDelegate openedDelegate;

	private string PurchaseText ( int amount ) {
		return string.Format ( "<sprite name=\"Coin\">{0}", amount.ToString ( "n0" ) );
	}

	/// <summary>
	/// For Common, counts placed cats among owned ones, e.g. 3 owned with 2 placed gives "2/3"; for
	/// other rarities, compares owned cats of the rarity against every cat of that rarity in
	/// KittyManager.
	/// </summary>
	private string PlacedCount ( KittyController.Rarity rarity = KittyController.Rarity.Common ) {
		if ( rarity != KittyController.Rarity.Common ) {
			return string.Format ( "{0}/{1}", GetCatsWithRarity ( rarity ).Count, KittyManager.Instance.GetKittiesWithRarity ( rarity ).Count );
		}
		List<CustomKittyAttributes> ckas = GetCatsWithRarity ( rarity ); 
		
		int count = 0;
		foreach ( var item in ckas ) {
			if ( item.placed ) {
				count += 1;
			}
		}
		return string.Format ( "{0}/{1}", count, ckas.Count );
	}

	private void ClearItems ( ) {
		foreach ( Transform child in collectionScrollParent ) {
			Destroy ( child.gameObject );
		}

		// Unity's Destroy takes effect after the current frame, so the old objects still exist
		// briefly while the list is already empty.
		if ( collectionCells != null && collectionCells.Count > 0 ) {
			collectionCells.Clear ( );
		}
	}

	private void GetCounts ( KittyController.Rarity rarity ) {
		homeCount.text = string.Format ( "{0}", PlayerKitties.Instance.GetHomeCount ( rarity ) );
		collectionCount.text = string.Format ( "{0}", PlayerKitties.Instance.GetCollectionCount ( rarity ) );
		findableCount.text = string.Format ( "{0}", PlayerKitties.Instance.GetFindableCount ( rarity ) );
	}


	/// <summary>
	/// Also refreshes the three count labels. For non-Common rarities, Union keeps the owned
	/// entries first and appends catalogue entries the comparer does not match to an owned one, so
	/// undiscovered cats appear after owned ones; Common lists owned cats only.
	/// </summary>
	private List<CustomKittyAttributes> GetCatCollection(  KittyController.Rarity rarity ) {
		GetCounts ( rarity);
		List<CustomKittyAttributes> ownedCatsOfRarity = GetCatsWithRarity ( rarity );
		if ( rarity != KittyController.Rarity.Common ) {

			ownedCatsOfRarity = ownedCatsOfRarity.Union ( KittyManager.Instance.GetAttributesFromRarity ( rarity ), new CustomKittyAttributesComparer () ).ToList ( );
		}
		return ownedCatsOfRarity;
	}


	public void BackToCollectionFromExplore ( ) {
		// Only acts when the last selection was explorable, OnAction opened the map, and this
		// panel is active again; it restores the preview and clears the explore state.
		if ( explorable && explore && Singleton<PanelManager>.Instance.GetActivePanel ( ) == this ) {
            ShowPreviewUI ( );
            explore = false;
        }
    }

	private void FillItemsWithRarity ( KittyController.Rarity rarity ) {
		if ( collectionCells == null ) {
			collectionCells = new List<CollectionCell> ( );
		}

		ClearItems ( );

		var ownedCatsOfRarity = GetCatCollection ( rarity );

		CollectionCell newCell = null;
		int idx = 0;
		
		// Limited-edition cats are ordered by the day that GetDailyRewardCatIndex reports. Cats
		// that are not daily rewards get -1 and therefore sort ahead of the rest.
		if ( rarity == KittyController.Rarity.LimitedEdition ) {
			ownedCatsOfRarity.Sort (( CustomKittyAttributes x, CustomKittyAttributes y ) => {
				
				var indexX = GetDailyRewardCatIndex ( x.catId );
				var indexY = GetDailyRewardCatIndex ( y.catId );
				
				int result = 0;
				if ( indexX < indexY ) {
					result = -1;
				} else if ( indexY < indexX ) {
					result = 1;
				}
				return result;
			} );
		}
		foreach ( var item in ownedCatsOfRarity ) {
			newCell = Instantiate ( collectionCellPrefab, collectionScrollParent );
			if ( newCell != null ) {
				// idx is post-incremented, so each cell receives its list position, which later
				// comes back as idx2.
				newCell.Configure ( item, idx++ );
				newCell.SetSelectionDelegate ( ( cka, idx2 ) => {
					// Both flags are reset on every selection, so they reflect only the cat being
					// selected now.
					purchasable = false;
					explorable = false;
					this.cka = cka;
					rewardsBadge.gameObject.SetActive(false);
					catName.text = cka.Name;
					var catSprite = cka.GetCatSprite ( );
					if ( catSprite != null ) {
						// Frees the previous preview sprite first: a sprite loaded through
						// SpriteLookup is released, and an unpacked sprite has its texture
						// destroyed.
						if ( catImage.sprite != null ) {
							if ( unfoundCat ) {
								SpriteLookup.ReleaseResourceSprite ( catImage.sprite );
							} else if ( !catImage.sprite.packed ) {
								Destroy ( catImage.sprite.texture );
							}
							catImage.sprite = null;
						}
						unfoundCat = false;
                        catImage.sprite = catSprite;
					}
					else if(cka.rarity != KittyController.Rarity.Common) {
						if ( catImage.sprite != null ) {
							if ( unfoundCat ) {
								SpriteLookup.ReleaseResourceSprite ( catImage.sprite );
							} else if ( !catImage.sprite.packed ) {
								Destroy ( catImage.sprite.texture );
							}
							catImage.sprite = null;
						}
						unfoundCat = true;
						catImage.sprite = SpriteLookup.GetResourceSprite ( "Kitties/" + cka.catId );
					}
					// The label checks below run in order, and each later match overwrites
					// purchase.text. An owned cat that is in no room and not placed shows half the
					// placement cost; otherwise it shows View.
					if ( PlayerKitties.Instance.IsOwned ( cka ) ) {
						var room = HouseController.Instance.FindCatInRooms ( cka.catId );
						purchase.text = room == null && cka.placed == false ? PurchaseText ( placeCatCost / 2 ) : Translation.Get ( "Panels/Common/Term/View" );
						if ( !action.Interactable ) {
							action.Interactable = true;
						}
					} else {
						purchase.text = PurchaseText ( placeCatCost );

						action.Interactable = true;
					}

					// A contained but unplaced Special cat shows Add, because AddToHouse charges
					// nothing for Special cats.
					if ( cka.rarity == KittyController.Rarity.Special && !cka.placed && PlayerKitties.Instance.ContainsKitty ( cka ) ) {
						purchase.text = Translation.Get( "Panels/Common/Term/Add");
					}
					if ( PlayerKitties.Instance.IsExploring ( cka ) ) {
						purchase.text = Translation.Get("Panels/Common/Term/Find");
					}
					bool contains = PlayerKitties.Instance.ContainsKitty ( cka );
					
					//cat hasn't been discovered yet
					if ( !contains ) {
						// An undiscovered cat can be acted on only if it is neither Hero nor
						// LimitedEdition. Hero shows View, and every other rarity shows Explore
						// and becomes explorable.
						action.Interactable = !contains && (cka.rarity != KittyController.Rarity.Hero &&  cka.rarity != KittyController.Rarity.LimitedEdition);
						if ( cka.rarity == KittyController.Rarity.Hero ) {
							purchase.text = Translation.Get("Panels/Common/Term/View");
						} else {
							purchase.text = Translation.Get("Panels/Common/Term/Explore");
							explorable = true;
						}
					}

					var kittyItem = KittyManager.Instance.GetKittyItem(cka.catId);
					// A purchasable shop item overrides the explore label and re-enables the
					// button even for Hero or LimitedEdition cats.
					if (!contains &&  kittyItem != null && kittyItem.Purchasable ) {
						action.Interactable = true;
						purchase.text = Translation.Get("Panels/Common/Term/Purchase");
						purchasable = true;
					}


					// An undiscovered limited-edition cat found in the daily rewards shows its day
					// instead, e.g. "Day 21"; with -1 the earlier label stays.
					if (!contains && cka.rarity == KittyController.Rarity.LimitedEdition) {
						var id = GetDailyRewardCatIndex(cka.catId);
						if (id >= 0) {
							
							purchase.text = string.Format("{0} {1}", Translation.Get("Time/Day"), id);
						}
					}
					// The badge depends only on the item being purchasable, not on whether the
					// player already has the cat.
					if (kittyItem != null && kittyItem.Purchasable){
						rewardsBadge.gameObject.SetActive(true);
						rewardsBadge.SetMultiplier( 2);			
					}
					// Stored so that the next FillItems, including one on a later opening,
					// reselects this position.
					selectionIndex = idx2;
					UpdateProfileUI ( cka );
				} );
				collectionCells.Add ( newCell );
			}
		}
	}

	/// <summary>
	/// Reads the seventh entry (index 6) of the reward lists for days 0, 7, 14, 21, 28 and 35, and
	/// returns 7, 14, 21, 28, 35 or 42 for the first list that matches. For example, a match in the
	/// list for day 14 returns 21, and no match returns -1. Each list is indexed at 6 without a
	/// length check.
	/// </summary>
	public int GetDailyRewardCatIndex(string identifier) {
		int day = 7;
		var rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay ( 0 );
		if(identifier == rewards[day-1].identifier) return day;
		rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay( day );
		if(identifier == rewards[day-1].identifier) return day*2;
		rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay(day * 2);
		if(identifier == rewards[day-1].identifier) return day*3;
		rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay(day * 3);
		if(identifier == rewards[day-1].identifier) return day*4;
		rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay(day * 4);
		if(identifier == rewards[day-1].identifier) return day*5;
		rewards = PlayerDataManager.Instance.DailyRewards.GetRewardsForDay(day * 5);
		if(identifier == rewards[day-1].identifier) return day*6;	
		return -1;
	}

	private void ShowPreviewUI ( bool show = true ) {
		catName.gameObject.SetActive ( show );
		catImage.gameObject.SetActive ( show );
		action.gameObject.SetActive ( show );
	}

	private void ShowMultiplierUI ( KittyItem kittyItem ) {
		// A multiplier of 25 shows "+25%"; zero or less hides both elements and sets the text to
		// "0%".
		bool visible = kittyItem.Multiplier > 0;

		multiplierImage.gameObject.SetActive ( visible );
		multiplier.gameObject.SetActive ( visible );
		multiplier.text = visible ? string.Format ( "+{0}%", kittyItem.Multiplier ) : "0%";
	}

	/// <summary>
	/// The multiplier and map are hidden first, so nothing from the previous cat remains. The
	/// multiplier returns only for owned non-Common cats with a KittyItem, and the map only for
	/// unowned cats other than Common and Hero.
	/// </summary>
	private void UpdateProfileUI ( CustomKittyAttributes kitty ) {
		bool kittyOwned = PlayerKitties.Instance.ContainsKitty ( kitty );
		ShowPreviewUI ( true );
		multiplierImage.gameObject.SetActive ( false );
		multiplier.gameObject.SetActive ( false );
		mapImage.gameObject.SetActive ( false );
		if ( kittyOwned && kitty.rarity != KittyController.Rarity.Common ) {
			var kittyItem = KittyManager.Instance.GetKittyItem ( kitty.catId );
			if ( kittyItem != null ) {
				ShowMultiplierUI ( kittyItem );
			}
		}
		if ( !kittyOwned ) {
			mapImage.gameObject.SetActive (  kitty.rarity != KittyController.Rarity.Common && kitty.rarity != KittyController.Rarity.Hero);

		}
	}

	/// <summary>
	/// Returns the first location whose LocationKitties include this cat's KittyItem, compared with
	/// ==; it returns null for a null cat, a missing item, or no match.
	/// </summary>
	private LocationItem FindLocationForRareCat ( CustomKittyAttributes attributes ) {
		if ( attributes == null ) {
			return null;
		}
		var kittyItem = KittyManager.Instance.GetKittyItem ( attributes.catId );
		if ( kittyItem == null ) {
			return null;
		}
		foreach ( var item in LocationManager.Instance.Locations ) {
			foreach ( var catReward in item.LocationKitties ) {
				if ( catReward.KittyItem == kittyItem ) {
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// For non-Common rarities, keeps owned cats only when KittyManager also lists that catId for
	/// the rarity; the catalogue list is fetched again for each owned cat. Common returns every
	/// owned Common cat.
	/// </summary>
	private List<CustomKittyAttributes> GetCatsWithRarity ( KittyController.Rarity rarity = KittyController.Rarity.Common ) {
		if ( rarity != KittyController.Rarity.Common ) {
			List<CustomKittyAttributes> attributesLocal = new List<CustomKittyAttributes> ( );
			foreach ( var kitty in PlayerKitties.Instance.CatCollection ) {
				if ( kitty.rarity != rarity ) {
					continue;
				}
				
				var permanentAttributes = KittyManager.Instance.GetAttributesFromRarity( rarity ).FirstOrDefault( x => x.catId == kitty.catId );
				if ( permanentAttributes != null) {
					attributesLocal.Add(kitty);
				};
			}
			return attributesLocal;
		}
		return PlayerKitties.Instance.CatCollection.Where ( x => x.rarity == rarity ).ToList ( );
	}

	/// <summary>
	/// The remembered index is applied first; when clearSelection is set, the first cell is
	/// selected afterwards and wins. The scroll view is then reset to the top, where 1 is the top
	/// in normalized position.
	/// </summary>
	private void FillItems ( KittyController.Rarity rarity = KittyController.Rarity.Common, bool clearSelection = false ) {
		FillItemsWithRarity ( rarity );
		ShowPreviewUI ( collectionCells.Count > 0 );
		if ( selectionIndex >= 0 && selectionIndex <= collectionCells.Count - 1 ) {
			collectionCells[selectionIndex].OnSelection ( );
		}
		if ( clearSelection && collectionCells.Count > 0 ) {
			collectionCells[0].OnSelection ( );
		}
		placedAmount.text = PlacedCount ( rarity );


		// Expects the ScrollRect on the grandparent of the content transform.
		var scrollRect = collectionScrollParent.parent.parent.GetComponent<ScrollRect> ( );
		scrollRect.verticalNormalizedPosition = 1;
	}

	private void ClearTabs ( ) {
		foreach ( Transform child in collectionTabParent ) {
			Destroy ( child.gameObject );
		}

		if ( collectionTabButtons != null && collectionTabButtons.Count > 0 ) {
			collectionTabButtons.Clear ( );
		}
	}

	/// <summary>
	/// Adds one tab for each Rarity enum value without removing existing ones, so the tabs must
	/// already have been cleared by OnHide. The first tab is then selected with clearItems as its
	/// clearSelection.
	/// </summary>
	private void FillTabs ( ) {
		if ( collectionTabButtons == null ) {
			collectionTabButtons = new List<CollectionTabButton> ( );
		}

		CollectionTabButton newTabButton = null;
		var rarities = Enum.GetValues ( typeof ( KittyController.Rarity ) );
		foreach ( KittyController.Rarity rarity in rarities ) {
			newTabButton = Instantiate ( collectionTabPrefab, collectionTabParent );
			if ( newTabButton != null ) {
				newTabButton.ConfigureTab ( rarity );
				collectionTabButtons.Add ( newTabButton );
			}
		}
		if ( collectionTabButtons.Count > 0 ) {
			TabButtonSelected ( collectionTabButtons[0], clearItems );
		}
	}

	/// <summary>
	/// Opens the name panel for the selected cat and copies the confirmed name into the preview.
	/// </summary>
	public void OnInfoSelected ( ) {
		var namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>();
		if ( namePanel != null ) {
			namePanel.Configure ( cka );
			namePanel.SetConfirmDelegate ( ( name ) => {
				catName.text = name;
			} );
		}
	}

	/// <summary>
	/// Does nothing if the room selector panel is not found; otherwise the placement work happens
	/// in confirmDelegate once a room is chosen.
	/// </summary>
	private void SelectRoom ( CustomKittyAttributes kitty, RoomSelectorPanel.OnConfirmDelegate confirmDelegate ) {
		var roomSelectionPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel> ( );
		if ( roomSelectionPanel != null ) {
			roomSelectionPanel.Configure ( false, false );
			roomSelectionPanel.ConfigureWithCollection ( kitty );
			roomSelectionPanel.SetConfirmDelegate ( confirmDelegate );
		}
	}

	/// <summary>
	/// Places a newly added cat at full cost, or free for Special cats. Coins are spent before the
	/// room's capacity is checked, so a full room shows a message and refunds the coins when that
	/// message's delegate runs. Common cats also get the name panel and are spawned through
	/// HouseController, with the camera moved to them; other rarities go through their KittyItem
	/// rig.
	/// </summary>
	private void AddToHouse ( ) {	
		MasterCamera.Instance.ReturnToPan ( false );
		SelectRoom ( cka, ( room ) => {
			var spentCoins = cka.rarity == KittyController.Rarity.Special ? true : PlayerCurrency.Instance.SpendCoins ( placeCatCost, PlayerCurrency.SpendTypes.PlaceCat );
			if ( spentCoins ) {
				if ( room.HasAvailableRoom ) {
					cka.owned = true;
					cka.placed = true;
					PlayerKitties.Instance.SaveCats ( );

					Singleton<KittyQuestManager>.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);
					
					if ( cka.rarity == KittyController.Rarity.Common ) {
						var namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>();
						if ( namePanel != null ) {
							namePanel.Configure ( cka );
						}
					}
					if ( cka.rarity != KittyController.Rarity.Common ) {
						var kittyItem = KittyManager.Instance.GetKittyItem ( cka.catId );
						if ( kittyItem != null ) {
							kittyItem.AddKittyRig ( room );
						}
					} else {
						var catObj = HouseController.Instance.AddKitty ( cka, room );
						if ( catObj != null ) {
							MasterCamera.Instance.StartCoroutine ( SetCamNode ( catObj ) );
						}
					}
					StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddCollectionCatToHouse);
					Hide ( );
				} else {
					// Only non-Special placements took coins, so only those are refunded.
					var refundCoins = cka.rarity != KittyController.Rarity.Special;
					var cannotPlaceMessagePanel = MessagePanel.ShowMessage( MessagePanel.MessageType.CatLimitReached);
					cannotPlaceMessagePanel.SetMessageDelegate(()=>{
						if ( refundCoins ) PlayerCurrency.Instance.AddCoins(placeCatCost, PlayerCurrency.CurrencyTypes.Soft, "PlaceCatCancelledRefund");
					});
				}
			}
		} );
	}

	/// <summary>
	/// Handles a cat the player owns. If it is already in a room, the camera jumps to it; otherwise
	/// it follows the AddToHouse flow at half cost and also reports the cat's age, e.g. DaysPlayed
	/// 10 with creation age 4 gives cat_age_days 6.
	/// </summary>
	private void CheckPlacement ( ) {
		var catObject = HouseController.Instance.FindCatInRooms ( cka.catId );
		if ( catObject != null ) {
			MasterCamera.Instance.EnterKittyCam ( catObject.GetComponentInChildren<KittyController> ( ) );
			Hide ( );
		} else {
			MasterCamera.Instance.ReturnToPan ( false );
			SelectRoom ( cka, ( room ) => {
				var spentCoins = cka.rarity == KittyController.Rarity.Special ? true : PlayerCurrency.Instance.SpendCoins ( placeCatCost / 2, PlayerCurrency.SpendTypes.PlaceCat );

				if ( spentCoins ) {
					if ( room.HasAvailableRoom ) {
						cka.placed = true;
						PlayerKitties.Instance.SaveCats ( );

						Singleton<KittyQuestManager>.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);
						if ( cka.rarity != KittyController.Rarity.Common ) {
							var kittyItem = KittyManager.Instance.GetKittyItem ( cka.catId );
							if ( kittyItem != null ) {
								kittyItem.AddKittyRig ( room );
							}
						} else {
							if ( cka.rarity == KittyController.Rarity.Common ) {
								var namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>();
								if ( namePanel != null ) {
									namePanel.Configure ( cka );
								}
							}
							var catObj = HouseController.Instance.AddKitty ( cka, room );
							if ( catObj != null ) {
								MasterCamera.Instance.StartCoroutine ( SetCamNode ( catObj ) );
							}
						}
						
						MKLog.Log ( "Added existing cat to house" );
							int age = SessionManager.DaysPlayed - cka.playerAgeOnCreation;
					int sessionCountAdded = SessionManager.SessionCount - cka.playerSessionCountOnCreation;

						Dictionary<string, object> eventOptions = new Dictionary<string, object>();
						eventOptions.Add("cat_age_days", age);
						eventOptions.Add("cat_age_sessions", sessionCountAdded); 
						MKAnalytics.ReportKittyEvent("added_cat_to_room", eventOptions);

						Hide ( );
					} else {
					var refundCoins = cka.rarity != KittyController.Rarity.Special;
					var cannotPlaceMessagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.CatLimitReached);
						cannotPlaceMessagePanel.SetMessageDelegate(()=>{
							if ( refundCoins ) PlayerCurrency.Instance.AddCoins(placeCatCost / 2, PlayerCurrency.CurrencyTypes.Soft, "PlaceCatCancelledRefund");
						});
					}
				}
			} );
		}
	}

	/// <summary>
	/// Success callback given to MKIAPManager.PurchaseItem; it plays the coin sound, hides this
	/// panel and expires the special deal banner.
	/// </summary>
	private void PlayCoinSound(string item) {
		TorvaRa.MKAudioManager.Play( "buy with coin");
		Hide();
		Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().SpecialDealBanner.OfferExpired();
	}

	/// <summary>
	/// Looks up the item by the cat's name and proceeds only when it is purchasable. Only the names
	/// "Tipple" and "Kola" lead to a purchase; while that cat's offer date is set and the offer has
	/// not yet been shown, the special coins-and-gems pack is bought instead of the single cat.
	/// </summary>
	private void PurchaseKitty(CustomKittyAttributes kitty) {
		var kittyItem = KittyManager.Instance.GetKittyItemWithName(kitty.GeneratedOrUserDefinedName);

		if (kittyItem == null) {
			return;
		}

		if (!kittyItem.Purchasable) {
			return;
		}
		if (kitty.GeneratedOrUserDefinedName.Equals("Tipple")) {
			if (DataController.Instance.SpecialCatTippleOfferTargetDate > DateTime.MinValue && !DataController.Instance.HasShownSpecialCatTippleOffer) {
				MKIAPManager.PurchaseItem(PurchaseManager.Instance.coinsGemsSpecialPack2.friendlyID, PlayCoinSound, null, string.Empty, false);
			} else {
				MKIAPManager.PurchaseItem(PurchaseManager.Instance.catTipple.friendlyID, PlayCoinSound, null, string.Empty, false);
			}
		}
		if (kitty.GeneratedOrUserDefinedName.Equals("Kola")) {
			if (DataController.Instance.SpecialCatKolaOfferTargetDate > DateTime.MinValue && !DataController.Instance.HasShownSpecialCatKolaOffer) {
				MKIAPManager.PurchaseItem(PurchaseManager.Instance.coinsGemsSpecialPack3.friendlyID, PlayCoinSound, null, string.Empty, false);
			} else {
				MKIAPManager.PurchaseItem(PurchaseManager.Instance.catKola.friendlyID, PlayCoinSound, null, string.Empty, false);
			}
		}
	}

	/// <summary>
	/// Acts on the cat from the last cell selection, so a cell must have been selected first. The
	/// checks run in order: purchase an undiscovered purchasable cat, show the map for a cat being
	/// explored, show the map for other undiscovered cats, add a contained but unowned cat, or
	/// finish with CheckPlacement for an owned cat.
	/// </summary>
	public void OnAction ( ) {
		if ( tutorialHand != null ) {
			PawManager.Instance.CleanupHand ( tutorialHand, true );
			tutorialHand = null;
		}

		bool contains = PlayerKitties.Instance.ContainsKitty ( cka );
		if ( !contains && Purchasable ) {
			PurchaseKitty ( cka );
			return;
		}

		if ( PlayerKitties.Instance.IsExploring ( cka ) ) {
			var mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel> ( );
			if ( mapPanel != null ) {
				mapPanel.Configure ( cka.locationObject );
			}
			return;
		}

		if ( !contains ) {
			if ( cka.rarity != KittyController.Rarity.Hero && cka.rarity != KittyController.Rarity.LimitedEdition ) {
				var mapPanel = Singleton<PanelManager>.Instance.GetPanel<MapPanel> ( );
				if ( mapPanel != null ) {
					mapPanel.Configure ( FindLocationForRareCat ( cka ) );
					// Lets BackToCollectionFromExplore restore the preview and stops OnHide from
					// freeing the preview sprite while the map is open.
					explore = true;
				} else {
					explore = false;
				}
			}
			return;
		}

		bool owned = PlayerKitties.Instance.IsOwned ( cka );
		if ( !owned ) {
			if ( cka.rarity == KittyController.Rarity.Special && !cka.placed && PlayerKitties.Instance.ContainsKitty ( cka ) ) {
				AddToHouse ( );
				return;
			}
			// Affordability is checked here so the room selector is not opened when the player is
			// short; the actual spending happens in AddToHouse's confirm delegate.
			if ( !PlayerCurrency.Instance.CanSpendCoins ( placeCatCost ) ) {
				Utils.Currency.OnCannotAfford ( ShopItemCost.CostTypes.Coin, placeCatCost );
			} else {
				AddToHouse ( );
			}
		} else {
			CheckPlacement ( );
		}
	}

	/// <summary>
	/// Waits until the end of the frame before entering kitty cam on the new cat. It is started on
	/// MasterCamera rather than on this panel, which is hidden right after.
	/// </summary>
	public IEnumerator SetCamNode ( GameObject newKitty ) {
		if ( newKitty == null ) {
			yield break;
		}
		yield return new WaitForEndOfFrame ( );
		MasterCamera.Instance.EnterKittyCam ( newKitty.GetComponentInChildren<KittyController> ( ) );
	}

	/// <summary>
	/// Tabs marked coming soon are ignored; otherwise every tab is deselected before the chosen one
	/// is selected and its cats are listed.
	/// </summary>
	public void TabButtonSelected ( CollectionTabButton button, bool clearSelection = false ) {
		if ( button.IsComingSoon ) {
			return;
		}
		foreach ( var tabButton in collectionTabButtons ) {
			tabButton.Deselect ( );
		}
		selectedTabButton = button;
		button.Select ( );
		FillItems ( button.Rarity, clearSelection );
	}

	protected override void OnShow ( ) {
		base.OnShow ( );
		// Computed before FillTabs, because filling the first tab can select a cell whose label
		// uses this cost.
		placeCatCost = Utils.Currency.AddCatToHouseCost ( );

		FillTabs ( );

		var scrollRect = collectionScrollParent.parent.parent.GetComponent<ScrollRect> ( );
		scrollRect.verticalNormalizedPosition = 1;

		// The delegate runs once on this opening and is then dropped.
		if ( openedDelegate != null ) {
			openedDelegate ( );
			openedDelegate = null;
		}
		// During the first FTU stage every tab is disabled and focusOnOpen is ignored.
		if ( shouldLockTabs ) {
			foreach ( var tabButton in collectionTabButtons ) {
				tabButton.Interactable = false;
			}
		} else if ( focusOnOpen != null ) {
			var collection = collectionTabButtons;
			for ( int i = 0; i < collection.Count; i++ ) {
				if ( collection[i].Rarity == focusOnOpen.rarity ) {
					TabButtonSelected ( collection[i]);
					for ( int j = 0; j < collectionCells.Count; j++ ) {
						// Compared by reference, so only the same attributes instance that the
						// list holds is found.
						if ( collectionCells[j].Attributes == focusOnOpen ) {
							collectionCells[j].OnSelection ( );
							break;
						}
					}
				}
			}
		}
	}
	protected override void OnHide() {
		ClearItems ( );
		ClearTabs ( );

		// While exploring, the preview sprite is kept so it is still there on return from the map;
		// otherwise it is freed the same way as in the selection delegate.
		if ( catImage.sprite != null && !explore ) {
			if ( unfoundCat ) {
				SpriteLookup.ReleaseResourceSprite ( catImage.sprite );
			} else if ( !catImage.sprite.packed ) {
				Destroy ( catImage.sprite.texture );
			}
			catImage.sprite = null;
		}
		focusOnOpen = null;
		base.OnHide();
	}

	public override void OnBackPressed ( ) {
		CloseButtonPressed ( );
	}

	/// <summary>
	/// One-shot flag: the next close skips reopening MyStuffPanel, and the flag then resets.
	/// </summary>
	bool ignoreRestoreOnClose;
	public void CloseButtonPressed ( ) {
		HideThenDo ( ( ) => {
			RestoreMyStuffPanel ( );
		} );
	}

	private void RestoreMyStuffPanel ( ) {
		if ( !ignoreRestoreOnClose ) {
			Singleton<PanelManager>.Instance.ShowPanel ( typeof( MyStuffPanel ) );
		}
		ignoreRestoreOnClose = false;
	}

	public void IgnoreRestoreOnClose ( ) {
		ignoreRestoreOnClose = true;
	}

	/// <summary>
	/// True when the preview sprite came from SpriteLookup and must be released there rather than
	/// destroyed.
	/// </summary>
	private bool unfoundCat;
	public bool explore;
	public bool clearItems;

	#region FTU


	bool shouldLockTabs;
	bool shouldLockAction;
	/// <summary>
	/// Locks the tabs and disables the action and close buttons. The delegate is run once by the
	/// next OnShow.
	/// </summary>
	public void ConfigureForFTUStageOne ( CollectionPanelOpenedDelegate openedDelegate = null ) {
		shouldLockTabs = true;
		shouldLockAction = true;

		this.openedDelegate = openedDelegate;
		
		action.Interactable = false;
		closeButton.Interactable = false;
	}
	
	#region TutorialHand
	TutorialHand tutorialHand;
	#endregion
	/// <summary>
	/// Enables the pulsing action button with a looping tap hand, and locks closing of the room
	/// selector and name panels. OnAction removes the hand when it is tapped.
	/// </summary>
	public void ConfigureForFTUStageTwo ( ) {
		closeButton.Interactable = false;

		action.Interactable = true;
		action.Pulsing = true;

		tutorialHand = PawManager.Instance.PlayTapHandOnUI ( ( RectTransform ) action.transform, 0.3f, 1f );
		tutorialHand.LoopDelay = 1.5f;

		var roomSelectionPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel> ( );
		roomSelectionPanel.LockClose ( true );

		var namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>( );
		namePanel.LockClose ( true );
	}

	public void ConfigureForFullHouse( CollectionPanelOpenedDelegate openedDelegate = null ) {
		this.openedDelegate = openedDelegate;
	}

	/// <summary>
	/// Unlocks this panel's close button and the two other panels, and drops any delegate that
	/// OnShow has not run yet.
	/// </summary>
	public void ReturnToNormal ( ) {
		shouldLockTabs = false;
		shouldLockAction = false;

		closeButton.Interactable = true;
		action.Pulsing = false;

		if ( openedDelegate != null ) {
			openedDelegate = null;
		}

		var roomSelectionPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel> ( );
		roomSelectionPanel.LockClose ( false );

		var namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>( );
		namePanel.LockClose ( false );
	}
	#endregion
}
