/*
 * Tracks the player's candy balance and how many candy items were bought, both kept in
 * MKPlayerPrefs. Until Awake runs, the balance is the inspector value and not the saved one. Awake
 * swaps it for a pref-backed observable and reloads the bought count.
 */
using TorvaRa;
using System.Collections.Generic;
using UnityEngine;

public class CandyManager : Singleton<CandyManager>
{
	[Header("Candy lures")]
	[SerializeField]
	private List<CandyLure> candyLures;

	[Header("Candy amount")]
	[SerializeField]
	private Observable<int> candyAmount;

	public Observable<int> CandyAmount
    {
        get { return candyAmount; }
        set { candyAmount = value; }
    }
	const string prefsKey = "CandyManager_CandyAmount";

	/**
     * Candy items count
     * */
	[SerializeField]
	private int itemsBoughtCount;
	const string itemsBoughtCountPrefsKey = "CandyManager_ItemsBoughtCount";

	public int ItemsBoughtCount
    {
        get { return itemsBoughtCount; }
        set { itemsBoughtCount = value; SaveItemsBoughtCount(); }
    }

	protected override void Awake()
	{
		base.Awake();

		// Replaces any inspector-assigned value with one stored under prefsKey, starting at 0 when
		// nothing is saved.
		candyAmount = new ObservablePrefInt(prefsKey, 0);

		LoadItemsBoughtCount();
	}

	public CandyLure GetChancesForCandyLure(int lureCount)
	{
		return candyLures[lureCount];
	}

	public bool CanSpendCandy(int amount)
	{
		// With 10 candy, spending 10 leaves 0 and returns true; spending 12 leaves -2 and returns
		// false.
		return (CandyAmount - amount) >= 0;
	}

	public int ConvertCandyToCoins(int candyAmount)
	{
		return candyAmount * PlayerDataManager.Instance.Candy.CoinConversionRate;
	}

	public void LoadItemsBoughtCount()
	{
		if (!MKPlayerPrefs.HasKey(itemsBoughtCountPrefsKey))
		{
			// Goes through the property, so loading also writes the value straight back to prefs
			// and saves.
			ItemsBoughtCount = 0;
		}
		else
		{
			ItemsBoughtCount = MKPlayerPrefs.GetInt(itemsBoughtCountPrefsKey);
		}
	}

	public void SaveItemsBoughtCount()
	{
		MKPlayerPrefs.SetInt(itemsBoughtCountPrefsKey, ItemsBoughtCount);
		MKPlayerPrefs.Save();
	}
}
