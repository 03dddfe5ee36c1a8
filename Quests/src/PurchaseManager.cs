/*
 * Turns in-app purchase callbacks from MKIAPManager into game rewards and UI feedback. Awake
 * registers this component as the listener, and Start asks the manager to process pending
 * purchases, so callbacks can arrive right at startup. OnPurchaseStart and OnRestoreStart set
 * expectingPurchase (and willRestore) and show a loading panel. OnPurchaseSuccess matches the item
 * name against the friendlyID of the inspector IAPItem fields to grant coins, gems, cats,
 * furniture or chest slots, and records non-consumables in a preference-backed dictionary. Failure
 * and restore callbacks show dialogues, and the success, failure and restore paths hide the
 * loading panel one frame later, with any dialogue appearing a frame after that.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using TorvaRa;
using UnityEngine.UI;
using DG.Tweening;

public class PurchaseManager : MonoBehaviour, IPurchaseEventsListener {

	public delegate void PurchaseSuccessDelegate(string itemName);
	public static PurchaseSuccessDelegate onPurchaseSuccessful;

	#region IAP ITEMS

	/// <summary>
	/// Each IAPItem below must be assigned in the inspector, because the lookup helpers read
	/// friendlyID from them and compare it with the purchased item's name; an unassigned slot can
	/// throw a NullReferenceException on the first callback that reaches it.
	/// </summary>
	[Header("Consumables"), Header("Coins")]
	public IAPItem pileOfCoinsItem;
	public IAPItem stackOfCoinsItem;
	public IAPItem bagOfCoinsItem;
	public IAPItem basketOfCoinsItem;
	public IAPItem boxOfCoinsItem;
	public IAPItem trunkOfCoinsItem;
	[Header("Gems")]
	public IAPItem pileOfGemsItem;
	public IAPItem stackOfGemsItem;
	public IAPItem bagOfGemsItem;
	public IAPItem basketOfGemsItem;
	public IAPItem boxOfGemsItem;
	public IAPItem trunkOfGemsItem;
	[Header("Non-consumables"), Header("Special packs")]
	public IAPItem coinsGemsSpecialPack1;
	public IAPItem coinsGemsSpecialPack2;
	public IAPItem coinsGemsSpecialPack3;
	public IAPItem halloweenPack;
	public IAPItem christmasPack;
	[Header("Cats")]
	public IAPItem catTipple;
	public IAPItem catKola;
	[Header("Chest Slots")]
	public IAPItem chestSlot1;
	public IAPItem chestSlot2;

	#endregion

	/// <summary>
	/// Passed as the store argument to every currency, kitty and item grant below.
	/// </summary>
	private string iapStoreName = "IAPStore";
	/// <summary>
	/// True from OnRestoreStart until OnPurchasesRestored. While it is set, AddCat and AddFurniture
	/// use the collection and inventory variants instead of the direct grants.
	/// </summary>
	private bool willRestore = false;

	/// <summary>
	/// Per-item purchased flags for non-consumables, persisted under this key prefix and defaulting
	/// to false. OnPurchaseSuccess returns early for any item whose flag is set, and sets the flag
	/// before it grants anything.
	/// </summary>
	private readonly ObservablePrefDictionary<ObservablePrefBool, bool> purchasedNonConsumables = new ObservablePrefDictionary<ObservablePrefBool, bool>("IAP_Non_Consumables_Purchased_", false);
	private const string purchasedItemsPref = "IAP_Non_Consumables_Purchased_";

	/// <summary>
	/// The translation of this term is used as a format string, with the currency description as
	/// {0}.
	/// </summary>
	private const string pendingPurchaseSuccessfulTerm = "IAP/Common/Term/PendingPurchaseSuccessful";

	// Singleton architecture
	public static PurchaseManager Instance { get; private set; }

	#region Mono Events

	/// <summary>
	/// Instance is overwritten by each new component. Registering here, before Start runs, lets the
	/// pending purchases processed in Start reach this listener.
	/// </summary>
	protected void Awake() {
		Instance = this;

		MKIAPManager.RegisterListener(this);
	}

	/// <summary>
	/// At this point expectingPurchase is still false, so purchases reported from here grant
	/// without dialogues and pass ignoreDialogues as true.
	/// </summary>
	protected void Start() {
		MKIAPManager.ReadyAndProcessPendingPurchases();
	}

	protected void OnDestroy() {
		MKIAPManager.UnregisterListener(this);
	}
	#endregion

	#region API
    /// <summary>
    /// Maps a kitty name to the pack that contains it. Both Christmas cats share christmasPack, and
    /// any other name gives null.
    /// </summary>
    public IAPItem GetSpecialPackForKitty(string name) {
        switch (name) {
            case "Tipple":
                return coinsGemsSpecialPack2;
            case "Kola":
                return coinsGemsSpecialPack3;
            case "Nosfurratu":
                return halloweenPack;
            case "Rudolph":
            case "SantaPaws":
                return christmasPack;
            default:
                return null;
        }
    }

	/// <summary>
	/// Coin amounts for special packs come from the shared IAP amounts; for example,
	/// coinsGemsSpecialPack3 grants the basket-of-coins amount. coinsGemsSpecialPack1 and unknown
	/// names give 0.
	/// </summary>
	public int GetCoinsFromSpecialPack(string itemName) {
        if (itemName == coinsGemsSpecialPack2.friendlyID) {
            return PlayerDataManager.Instance.IAP.BagOfCoins;
        }
        if (itemName == coinsGemsSpecialPack3.friendlyID) {
            return PlayerDataManager.Instance.IAP.BasketOfCoins;
        }
        if (itemName == halloweenPack.friendlyID) {
            return PlayerDataManager.Instance.IAP.StackOfCoins;
        }
        if (itemName == christmasPack.friendlyID) {
            return PlayerDataManager.Instance.IAP.StackOfCoins;
        }
        return 0;
    }

    /// <summary>
    /// Same lookup for gems: packs 2 and 3 and the Christmas pack give the stack-of-gems amount,
    /// the Halloween pack gives the pile amount, and anything else gives 0.
    /// </summary>
    public int GetGemsFromSpecialPack(string itemName) {
        if (itemName == coinsGemsSpecialPack2.friendlyID || itemName == coinsGemsSpecialPack3.friendlyID) {
            return PlayerDataManager.Instance.IAP.StackOfGems;
        }
        if (itemName == halloweenPack.friendlyID) {
            return PlayerDataManager.Instance.IAP.PileOfGems;
        }
        if (itemName == christmasPack.friendlyID) {
            return PlayerDataManager.Instance.IAP.StackOfGems;
        }
        return 0;
    }

	// IIAP EVENTS INTERFACE IMPLEMENTATION

	public void OnPurchaseFailure(string itemName, PurchaseFailureReason error) {
		// Logged for every failure. The dialogues below appear only when expectingPurchase is set,
		// while the loading panel is hidden either way.
		Debug.LogError(String.Format("Expecting Purchase: [{0}] : {1}", (expectingPurchase ? "y" : "n"), itemName));

		if ( expectingPurchase ) {

			switch (error) {

				// A user cancellation gets its own message; every other reason is logged and shown
				// as an unknown error.
				case PurchaseFailureReason.UserCancelled:
					StartCoroutine(ShowDialogue("IAP/Common/Term/PurchaseCancelled"));
					break;
				default:
					MKLog.LogError("Purchase failed because " + error);
					StartCoroutine(ShowDialogue("IAP/Common/Term/UnknownError"));
					break;

			}

		}

		StartCoroutine(HidePurchasePanel());
	}

	/// <summary>
	/// These Is* helpers call Equals on itemName, so itemName must not be null. An item belongs to
	/// a group only by an exact friendlyID match.
	/// </summary>
	private bool IsSpecialPackItem(string itemName) {
		return itemName.Equals(coinsGemsSpecialPack1.friendlyID) || itemName.Equals(coinsGemsSpecialPack2.friendlyID) || itemName.Equals(coinsGemsSpecialPack3.friendlyID) || itemName.Equals(halloweenPack.friendlyID) || itemName.Equals(christmasPack.friendlyID);
	}

	private bool IsCatItem(string itemName) {
		return itemName.Equals(catTipple.friendlyID) || itemName.Equals(catKola.friendlyID);
	}

	private bool IsChestSlotItem(string itemName) {
		return itemName.Equals(chestSlot1.friendlyID) || itemName.Equals(chestSlot2.friendlyID);
	}

	private bool IsCoinItem(string itemName) {
		return itemName.Equals(pileOfCoinsItem.friendlyID) || itemName.Equals(stackOfCoinsItem.friendlyID) || itemName.Equals(bagOfCoinsItem.friendlyID) || itemName.Equals(basketOfCoinsItem.friendlyID) || itemName.Equals(boxOfCoinsItem.friendlyID) || itemName.Equals(trunkOfCoinsItem.friendlyID);
	}

	private bool IsGemItem(string itemName) {
		return itemName.Equals(pileOfGemsItem.friendlyID) || itemName.Equals(stackOfGemsItem.friendlyID) || itemName.Equals(bagOfGemsItem.friendlyID) || itemName.Equals(basketOfGemsItem.friendlyID) || itemName.Equals(boxOfGemsItem.friendlyID) || itemName.Equals(trunkOfGemsItem.friendlyID);
	}

	/// <summary>
	/// Returns the configured amount for the matching coin tier, or 0 for a non-coin name.
	/// OnPurchaseSuccess calls it only after IsCoinItem succeeds.
	/// </summary>
	private int GetCoinAmounts(string itemName) {
		if (itemName.Equals(pileOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.PileOfCoins;
		}
		if (itemName.Equals(stackOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.StackOfCoins;
		}
		if (itemName.Equals(bagOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BagOfCoins;
		}
		if (itemName.Equals(basketOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BasketOfCoins;
		}
		if (itemName.Equals(boxOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BoxOfCoins;
		}
		if (itemName.Equals(trunkOfCoinsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.TrunkOfCoins;
		}
		return 0;
	}

	private int GetGemAmounts(string itemName) {
		if (itemName.Equals(pileOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.PileOfGems;
		}
		if (itemName.Equals(stackOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.StackOfGems;
		}
		if (itemName.Equals(bagOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BagOfGems;
		}
		if (itemName.Equals(basketOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BasketOfGems;
		}
		if (itemName.Equals(boxOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.BoxOfGems;
		}
		if (itemName.Equals(trunkOfGemsItem.friendlyID)) {
			return PlayerDataManager.Instance.IAP.TrunkOfGems;
		}
		return 0;
	}

	/// <summary>
	/// Returns String.Empty for a name that matches no coin item.
	/// </summary>
	private string GetCoinDescription(string itemName) {
		if (itemName.Equals(pileOfCoinsItem.friendlyID)) {
			return pileOfCoinsItem.Description;
		}
		if (itemName.Equals(stackOfCoinsItem.friendlyID)) {
			return stackOfCoinsItem.Description;
		}
		if (itemName.Equals(bagOfCoinsItem.friendlyID)) {
			return bagOfCoinsItem.Description;
		}
		if (itemName.Equals(basketOfCoinsItem.friendlyID)) {
			return basketOfCoinsItem.Description;
		}
		if (itemName.Equals(boxOfCoinsItem.friendlyID)) {
			return boxOfCoinsItem.Description;
		}
		if (itemName.Equals(trunkOfCoinsItem.friendlyID)) {
			return trunkOfCoinsItem.Description;
		}
		return String.Empty;
	}

	private string GetGemDescription(string itemName) {
		if (itemName.Equals(pileOfGemsItem.friendlyID)) {
			return pileOfGemsItem.Description;
		}
		if (itemName.Equals(stackOfGemsItem.friendlyID)) {
			return stackOfGemsItem.Description;
		}
		if (itemName.Equals(bagOfGemsItem.friendlyID)) {
			return bagOfGemsItem.Description;
		}
		if (itemName.Equals(basketOfGemsItem.friendlyID)) {
			return basketOfGemsItem.Description;
		}
		if (itemName.Equals(boxOfGemsItem.friendlyID)) {
			return boxOfGemsItem.Description;
		}
		if (itemName.Equals(trunkOfGemsItem.friendlyID)) {
			return trunkOfGemsItem.Description;
		}
		return String.Empty;
	}

    /// <summary>
    /// There are two grant styles. During tutorials, while restoring, or when ignoreDialogues is
    /// set, the ToCollection calls receive ignoreDialogues; otherwise the direct Add calls are
    /// used. Special packs 2 and 3 grant the same cat as the single-cat items.
    /// </summary>
    private void AddCat(string itemName, bool ignoreDialogues = false) {
        if (!StoryMomentManager.Instance.AllTutorialGroupsCompleted() || willRestore || ignoreDialogues) {
            if (itemName.Equals(coinsGemsSpecialPack2.friendlyID) || itemName.Equals(catTipple.friendlyID)) {
                PlayerKitties.Instance.AddTippleToCollection(iapStoreName, itemName, ignoreDialogues);
            }
            else if (itemName.Equals(coinsGemsSpecialPack3.friendlyID) || itemName.Equals(catKola.friendlyID)) {
                PlayerKitties.Instance.AddKolaToCollection(iapStoreName, itemName, ignoreDialogues);
            }
            else if (itemName.Equals(halloweenPack.friendlyID)) {
                PlayerKitties.Instance.AddNosfurratuToCollection(iapStoreName, itemName, ignoreDialogues);
            }
            else if (itemName.Equals(christmasPack.friendlyID)) {
                // The Christmas furniture is granted from this callback after the cats, which is
                // why OnPurchaseSuccess skips AddFurniture for the Christmas pack.
                PlayerKitties.Instance.AddChristmasCats(iapStoreName, itemName, ignoreDialogues, () => {
                    AddFurniture(itemName, ignoreDialogues);
                });
            }
        }
        else {
            if (itemName.Equals(coinsGemsSpecialPack2.friendlyID) || itemName.Equals(catTipple.friendlyID)) {
                PlayerKitties.Instance.AddTipple(iapStoreName, itemName);
            }
            else if (itemName.Equals(coinsGemsSpecialPack3.friendlyID) || itemName.Equals(catKola.friendlyID)) {
                PlayerKitties.Instance.AddKola(iapStoreName, itemName);
            }
            else if (itemName.Equals(halloweenPack.friendlyID)) {
                PlayerKitties.Instance.AddNosfurratu(iapStoreName, itemName, true);
            }
            else if (itemName.Equals(christmasPack.friendlyID)) {
                // In this branch the cats are added with false, and AddFurniture uses its default
                // ignoreDialogues of false.
                PlayerKitties.Instance.AddChristmasCats(iapStoreName, itemName, false, () => {
                    AddFurniture(itemName);
                });
            }
        }
    }

    /// <summary>
    /// Only the Halloween and Christmas packs carry furniture, so other names fall through without
    /// a grant. The branch condition is the same as in AddCat.
    /// </summary>
    private void AddFurniture(string itemName, bool ignoreDialogues = false) {

        if (!StoryMomentManager.Instance.AllTutorialGroupsCompleted() || willRestore || ignoreDialogues) {
            if (itemName.Equals(halloweenPack.friendlyID)) {
                ItemManager.Instance.AddCoffinToInventory(iapStoreName, itemName, ignoreDialogues);
            }
            else if (itemName.Equals(christmasPack.friendlyID)) {
                ItemManager.Instance.AddChristmasFurniture(iapStoreName, itemName, ignoreDialogues);
            }
        }
        else {
            if (itemName.Equals(halloweenPack.friendlyID)) {
                ItemManager.Instance.AddCoffin(iapStoreName, itemName, true);
            }
            else if (itemName.Equals(christmasPack.friendlyID)) {
                ItemManager.Instance.AddChristmasFurniture(iapStoreName, itemName, ignoreDialogues);
            }
        }
    }

    /// <summary>
    /// Coins and gems are consumables; special packs, cats and chest slots are non-consumables. A
    /// name in neither group passes through OnPurchaseSuccess without any grant.
    /// </summary>
    private bool IsConsumableItem(string itemName) {
		return IsCoinItem(itemName) || IsGemItem(itemName);
	}

    private bool IsNonConsumableItem(string itemName) {
		return IsSpecialPackItem(itemName) || IsCatItem(itemName) || IsChestSlotItem(itemName);
    }

    /// <summary>
    /// Routes a successful purchase by item group. The flag check comes first, so a repeated
    /// success for an owned non-consumable does nothing.
    /// </summary>
    public void OnPurchaseSuccess(string itemName) {
		if (purchasedNonConsumables[itemName].Value) {
			// Item already purchased, no need to do anything. Shouldn't really get here, Unity should take care of this if configured properly
			return;
		}

		Debug.LogError(String.Format("Expecting Purchase: [{0}] : {1}", (expectingPurchase ? "y" : "n"), itemName));

		if (IsConsumableItem(itemName)) {

			string termKey = "IAP/Common/Term/PurchaseSuccessful";

			if (IsCoinItem(itemName)) {
				// +amount coins
				PlayerCurrency.Instance.AddCoins(GetCoinAmounts(itemName), PlayerCurrency.CurrencyTypes.Premium, store: iapStoreName, itemId: itemName);
			}

			if (IsGemItem(itemName)) {
				// +amount Gems
				PlayerCurrency.Instance.AddGems(GetGemAmounts(itemName), PlayerCurrency.CurrencyTypes.Premium, store: iapStoreName, itemId: itemName);
			}

			StartCoroutine(HidePurchasePanel());

			// A success dialogue needs expectingPurchase and more than five rendered frames. A
			// purchase reported within the first five frames is granted with no dialogue.
			if ( expectingPurchase && Time.frameCount > 5 ) {
				StartCoroutine(ShowDialogue(termKey));
			}

		} else if (IsNonConsumableItem(itemName)) {

			// Marked as owned before granting, so a second success callback for the same item
			// returns at the top.
			purchasedNonConsumables[itemName].Value = true;

			if (IsChestSlotItem(itemName)) {
				// chestSlot1 opens chest index 3 on Treasure Trail and chestSlot2 opens index 4 on
				// Mount Meow; AddChestSlot rejects any other index.
				if (itemName.Equals(chestSlot1.friendlyID)) {
					AddChestSlot("Treasure Trail", 3);
				}
				if (itemName.Equals(chestSlot2.friendlyID)) {
					AddChestSlot("Mount Meow", 4);
				}
				// Refreshes the map chest cells and saves, after AddChestSlot has changed
				// FoundChests.
				Singleton<PanelManager>.Instance.GetPanel<MapPanel>().UpdateChestCells();
				Singleton<KittyChestsManager>.Instance.SaveKittyChests();

				StartCoroutine(HidePurchasePanel());

				if (expectingPurchase && Time.frameCount > 5) {
					StartCoroutine(ShowDialogue("IAP/Common/Term/PurchaseSuccessful"));
				}
			} else {
				if (IsSpecialPackItem(itemName)) {
					// Handle coin & gem packages
					// "coinsGemsSpecialPack_2" -> Bag O Coins & Stack O Gems
					// "coinsGemsSpecialPack_3" -> Basket O Coins & Stack O Gems

					PlayerCurrency.Instance.AddCoins(GetCoinsFromSpecialPack(itemName), PlayerCurrency.CurrencyTypes.Premium, store: iapStoreName, itemId: itemName);
					PlayerCurrency.Instance.AddGems(GetGemsFromSpecialPack(itemName), PlayerCurrency.CurrencyTypes.Premium, store: iapStoreName, itemId: itemName);
				}

				// Checked before AddCat grants the Christmas cats. The bonus of 3 is added unless
				// the player already owns Santa Paws, Rudolph and the sleigh all together.
				if (itemName == christmasPack.friendlyID && !HasChristmasItems()) {
					Singleton<CandyManager>.Instance.ItemsBoughtCount += 3;
				}

				if (itemName != christmasPack.friendlyID) {
					// ignoreDialogues is !expectingPurchase, so purchases reported without a
					// preceding start callback take the dialogue-free grant path.
					AddFurniture(itemName, !expectingPurchase);
				}

				AddCat(itemName, !expectingPurchase);

				StartCoroutine(HidePurchasePanel());

				if ( expectingPurchase && Time.frameCount > 5 ) {
					StartCoroutine(ShowDialogue("IAP/Common/Term/PurchaseSuccessful"));
				}
			}

		}
	}

    /// <summary>
    /// True only when both Christmas kitties are in the collection and the sleigh is owned.
    /// </summary>
    private bool HasChristmasItems() {
        return PlayerKitties.Instance.ContainsKittyId(PlayerKitties.Instance.SantaPawsIdentifier) && PlayerKitties.Instance.ContainsKittyId(PlayerKitties.Instance.RudolphIdentifier) && ItemManager.Instance.GetItemOwned(ItemManager.Instance.SantaSleigh);
    }

	/// <summary>
	/// Worked example: with LockedChestsCount at 2, buying chestSlot1 sets it to 1 and places a
	/// small chest in the Locate state at index 3. At 0 the count stays 0 because of Mathf.Max. The
	/// island is then unlocked and the locked locations are saved.
	/// </summary>
	private void AddChestSlot(string islandName, int chestIndex) {
		if (string.IsNullOrEmpty(islandName) || ((chestIndex != 3) && (chestIndex != 4))) {
			return;
		}

		Singleton<KittyChestsManager>.Instance.LockedChestsCount.Value = Mathf.Max(Singleton<KittyChestsManager>.Instance.LockedChestsCount - 1, 0);
		Singleton<KittyChestsManager>.Instance.FoundChests[chestIndex] = new KittyChestsManager.KittyChestItem() {
			chestType = KittyChestsManager.KittyChestType.Small,
			foundState = KittyChestsManager.ChestFoundStates.Locate
		};
		LocationManager.Instance.SetIslandLockState(islandName, false);
		LocationManager.Instance.SaveLockedLocations();
	}

	/// <summary>
	/// Waits one end of frame, so the panel hides after the current frame's grants. ShowDialogue
	/// waits two, so a dialogue started in the same frame appears after the panel has closed.
	/// </summary>
	private IEnumerator HidePurchasePanel(){
		yield return new WaitForEndOfFrame();
		Singleton<PanelManager>.Instance.GetPanel<LoadingPurchasePanel>().Hide();
	}

	/// <summary>
	/// Waits two frames like ShowDialogue, then takes the coin or gem description for the item
	/// (empty for other items). It uses the plain success term when the description is empty;
	/// otherwise it uses the pending-purchase text formatted with that description.
	/// </summary>
	private IEnumerator ShowConsumableCurrencyDialogue(string term, string itemName) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		string currencyText = string.Empty;

		if (IsCoinItem(itemName)) {
			// +amount coins
			currencyText = GetCoinDescription(itemName);
		}

		if (IsGemItem(itemName)) {
			// +amount Gems
			currencyText = GetGemDescription(itemName);
		}

		if (string.IsNullOrEmpty(currencyText)) {
			ShowDialogue("IAP/Common/Term/PurchaseSuccessful");
		} else {
			ShowDialogue(String.Format(Translation.Get(pendingPurchaseSuccessfulTerm), currencyText));
		}
		
	}

	/// <summary>
	/// Translates the term and shows it through the dialogue panel, using the Jude character with a
	/// neutral expression.
	/// </summary>
	private IEnumerator ShowDialogue(string term) {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>().ShowDialogue(DialoguePanel.DialogueCharacters.Jude, new DialogueComponent() {
			text = Translation.Get(term),
			term = term,
			expression = DialoguePanel.Expressions.Neutral
		}, null, false);
	}

	#endregion

	#region IIAP Events Interface Implementation

	/// <summary>
	/// Set by OnPurchaseStart and OnRestoreStart. It gates the failure, success and restore
	/// dialogues, and its negation becomes ignoreDialogues for the grants.
	/// </summary>
	private bool expectingPurchase = false;

	public void OnPurchaseStart(string itemName) {

		expectingPurchase = true;
		Singleton<PanelManager>.Instance.ShowPanel(typeof(LoadingPurchasePanel), false);
	}

	public void OnRestoreStart() {
		expectingPurchase = true;
		willRestore = true;
		Singleton<PanelManager>.Instance.ShowPanel(typeof(LoadingPurchasePanel), false);
	}

	/// <summary>
	/// Hides the loading panel and reports the restore result only when expectingPurchase is set.
	/// willRestore is cleared in every case.
	/// </summary>
	public void OnPurchasesRestored(bool success, int restoreCount) {

		if ( expectingPurchase ) {
			StartCoroutine(HidePurchasePanel());
			StartCoroutine(ShowDialogue(success ? "IAP/Common/Term/PurchaseRestoreSuccess" : "IAP/Common/Term/PurchaseRestoreFail"));
		}
		willRestore = false;
	}
	public void OnPurchasesInitialized() {
	}

	#endregion


}
