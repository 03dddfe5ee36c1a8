/*
 * Tracks which keepsake, toy, location and scrapbook keys the player owns. Awake constructs the
 * four inventory objects, and LoadItems then reads each one through its static Instance. That
 * loading uses pref keys built from "PlayerInventory_" plus the list name, and the loaded lists
 * are cached here. Start grants the starting keepsakes and locations unless they are already
 * owned. Those additions go to the inventory objects, so the cached lists only show them after
 * UpdateItems or LoadItems runs again.
 */
using UnityEngine;
using System.Collections.Generic;
using TorvaRa;

//tracks player's inventory: Keepsake, Scrapbook, Location and Toy items

public class PlayerInventory : MonoBehaviour
{
	private const string prefsPrefix = "PlayerInventory_"; //+list name
	private const string showMapCharacterDatePrefs = "PlayerInventory_ShowMapCharacterDate";

	public static PlayerInventory Instance { get; private set; }

	[SerializeField]
	List<string> keepsakes;
	public List<string> Keepsakes { get { return keepsakes; } }

	[SerializeField]
	List<string> scraps;
	public List<string> Scraps { get { return scraps; } }

	[SerializeField]
	List<string> toys;
	public List<string> Toys { get { return toys; } }

	[SerializeField]
	List<string> locations;
	public List<string> Locations { get { return locations; } }

	/// <summary>
	/// Defaults to DateTime.MaxValue when no stored date exists.
	/// </summary>
	public ObservablePrefDateTime ShowMapCharacterDate { get; set; }


	#region INITIALIZE

	void Awake()
	{
		// Only the first instance constructs and loads the inventories.
		if ( Instance != null ) return;
		Instance = this;

		ShowMapCharacterDate = new ObservablePrefDateTime( showMapCharacterDatePrefs, System.DateTime.MaxValue );

		new KeepsakeInventory();
		new ToyInventory();
		new LocationInventory();
		new ScrapbookInventory();

		LoadItems();
	}

	void Start()
	{
		AddDefaults();
	}

	#endregion

	#region LOAD METHODS

	public void LoadItems()
	{
		keepsakes = KeepsakeInventory.Instance.LoadItems( prefsPrefix + "Keepsakes" );
		toys = ToyInventory.Instance.LoadItems( prefsPrefix + "Toys" );
		locations = LocationInventory.Instance.LoadItems( prefsPrefix + "Locations" );
		scraps = ScrapbookInventory.Instance.LoadItems( prefsPrefix + "Scraps" );
	}
	

	/// <summary>
	/// Re-reads the lists from the inventory objects without reloading prefs, so it picks up items
	/// added since the last load.
	/// </summary>
	public void UpdateItems()
	{
		keepsakes = KeepsakeInventory.Instance.GetItems();
		toys = ToyInventory.Instance.GetItems();
		locations = LocationInventory.Instance.GetItems();
		scraps = ScrapbookInventory.Instance.GetItems();
	}

	#endregion

	#region ADD METHODS

	/// <summary>
	/// Checking ContainsItem first keeps the defaults idempotent, so granting them on every launch
	/// never adds duplicates.
	/// </summary>
	private void AddKeepsake( string key )
	{
		if ( !KeepsakeInventory.Instance.ContainsItem( key ) )
			KeepsakeInventory.Instance.AddItem( key );
	}

	private void AddLocation( string key )
	{
		if ( !LocationInventory.Instance.ContainsItem( key ) )
			LocationInventory.Instance.AddItem( key );
	}

	private void AddScrapbook( string key )
	{
		if ( !ScrapbookInventory.Instance.ContainsItem( key ) )
			ScrapbookInventory.Instance.AddItem( key );
	}

	/// <summary>
	/// Toys and scraps get no defaults.
	/// </summary>
	private void AddDefaults()
	{
		AddKeepsake( "KU001" );
		AddKeepsake( "KU002" );
		AddKeepsake( "KU003" );

		AddLocation( "Waverly Park" );
		AddLocation( "Mlem Oasis" );
		AddLocation( "Paw Paw Temple" );
		AddLocation( "High Perch" );
	}

	#endregion

}
