/*
 * Holds the player's coin and gem balances as observables backed by player prefs, so listeners see
 * changes and the values persist. The first instance to wake becomes the singleton and registers
 * two debug-menu cheats. Add methods raise a balance and report the gain to the player session,
 * tagged with the store name. Spend methods refuse when the balance is too low. Otherwise they
 * report a "currency_spent" analytics event and play a purchase sound, and only then subtract.
 */
using UnityEngine;
using System.Collections.Generic;
using TorvaRa;

//tracks player's currency

public class PlayerCurrency : MonoBehaviour
{
	public enum SpendTypes { Renovation, ShedUpgrade, Lures, PlaceCat, Treats, Furniture, Hats }
	public enum CurrencyTypes { Premium, Soft }

	const string coinsPref = "PlayerCurrency_Coins";
	const string gemsPref = "PlayerCurrency_Gems";

	public static PlayerCurrency Instance { get; private set; }

	Observable<int> coins;
	public Observable<int> Coins  { get { return coins; } }

	Observable<int> gems;
	public Observable<int> Gems  { get { return gems; } }

	#region INITIALIZE

	void Awake()
	{
		// A later copy returns here and never creates its balances, so only the first instance
		// holds live currency.
		if ( Instance != null )
			return;
		
		Instance = this;
		
		coins = new ObservablePrefInt( coinsPref, 0 );
		gems = new ObservablePrefInt( gemsPref, 0 );

		DebugMenu.Instance.SetFunction("PlayerCurrency_AddOneMillionCoins", "Add 1 milion coins", ()=>{ AddCoins(1000000, CurrencyTypes.Soft, "Debug", string.Empty); 	});	
		DebugMenu.Instance.SetFunction("PlayerCurrency_AddOneThousandGems", "Add 1 thousand gems", ()=>{ AddGems(1000, CurrencyTypes.Soft, "Debug", string.Empty); 	});	
	}

	#endregion

	#region CURRENCY METHODS

	/// <summary>
	/// Cost types other than Coin and Gem change nothing here.
	/// </summary>
	public void AddCurrency( ShopItemCost itemCost )
	{
		if (itemCost.CostType == ShopItemCost.CostTypes.Coin)
			Coins.Value += itemCost.CostAmount;
		else if (itemCost.CostType == ShopItemCost.CostTypes.Gem)
			Gems.Value += itemCost.CostAmount;
	}
	
	/// <summary>
	/// Any cost type other than Coin or Gem counts as affordable. Example: a Coin cost of 50
	/// against 40 coins returns false.
	/// </summary>
	public bool CanAffordItem( ShopItemCost itemCost )
	{
		if (itemCost.CostType == ShopItemCost.CostTypes.Coin && itemCost.CostAmount > Coins)
			return false;
		else if (itemCost.CostType == ShopItemCost.CostTypes.Gem && itemCost.CostAmount > Gems)
			return false;

		return true;
	}

	public void AddCoins( int coinsToAdd, CurrencyTypes currencyType, string store, string itemId = "" )
	{
		Coins.Value += coinsToAdd;
		// The session tag is the store with "_coins" appended, so "Debug" becomes "Debug_coins".
		PlayerSession.Instance.CurrencyGained(store + "_coins", coinsToAdd);
	}

	public bool SpendCoins( int coinsToSpend, SpendTypes spendType, string itemName = "", string itemCategory = "" )
	{
		// A refusal happens before any analytics, sound or balance change. An equal amount is
		// allowed and leaves 0.
		if ( coinsToSpend > Coins.Value )
			return false;

		Dictionary<string, object> properties = new Dictionary<string, object>(); 
		properties.Add("currency_name", "coins"); 
		properties.Add("amount_spent", coinsToSpend); 
		properties.Add("item_purchase_type", spendType.ToString());
		properties.Add("item_purchased_name", itemName);
		properties.Add("item_purchased_category", itemCategory);
		MKAnalytics.ReportKittyEvent( "currency_spent", properties );

		MKAudioManager.Play( "buy with coin" );
		Coins.Value -= coinsToSpend;

		return true;
	}

	public bool CanSpendCoins( int coinsToSpend )
	{
		return coinsToSpend <= Coins.Value;
	}

	public void AddGems( int gemsToAdd, CurrencyTypes currencyType, string store, string itemId = "" )
	{
		Gems.Value += gemsToAdd;
		PlayerSession.Instance.CurrencyGained(store + "_gems", gemsToAdd);
	}

	public bool SpendGems( int gemsToSpend, string itemName = "", string itemCategory = "" )
	{
		if ( gemsToSpend > Gems.Value )
			return false;

		Dictionary<string, object> properties = new Dictionary<string, object>(); 
		properties.Add("currency_name", "gems"); 
		properties.Add("amount_spent", gemsToSpend); 		
		properties.Add("item_purchased_name", itemName);
		properties.Add("item_purchased_category", itemCategory);
		MKAnalytics.ReportKittyEvent( "currency_spent", properties );

		MKAudioManager.Play( "buy with gem" );
		Gems.Value -= gemsToSpend;
		return true;
	}

	public bool CanSpendGems( int gemsToSpend )
	{
		return gemsToSpend <= Gems.Value;
	}

	#endregion

}
