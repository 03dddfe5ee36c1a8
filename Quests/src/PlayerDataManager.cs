/*
 * MonoBehaviour that gathers gameplay tuning structs, such as currency, exploration, lures, house,
 * lucky spin, daily rewards, treats and stories, as Inspector-edited fields on one object, and
 * exposes that object through a static Instance. Other code reads settings through
 * PlayerDataManager.Instance, so Instance must be set by Awake before any such read; a read that
 * runs before this Awake sees null.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerDataCurrency))]
[RequireComponent(typeof(PlayerDataKittySpawner))]
[RequireComponent(typeof(PlayerDataPassiveRewards))]
[RequireComponent(typeof(PlayerDataFurniture))]
[RequireComponent(typeof(PlayerDataHouse))]
[RequireComponent(typeof(PlayerDataKitties))]
[RequireComponent(typeof(PlayerDataExploration))]
[RequireComponent(typeof(PlayerDataYardRewards))]
[RequireComponent(typeof(PlayerDataShop))]
[RequireComponent(typeof(PlayerDataHardware))]
[RequireComponent(typeof(PlayerDataQuests))]
[RequireComponent(typeof(PlayerDataTreats))]
[RequireComponent(typeof(PlayerDataLuckySpin))]
[RequireComponent(typeof(PlayerDataDailyRewards))]
[RequireComponent(typeof(PlayerDataChooseCats))]
[RequireComponent(typeof(PlayerDataIAP))]
[RequireComponent(typeof(PlayerDataNameManager))]
[RequireComponent(typeof(PlayerDataAdditionalCats))]
[RequireComponent(typeof(PlayerDataAds))]
[RequireComponent(typeof(PlayerKittyChests))]
[RequireComponent(typeof(PlayerDataMysteryIsland))]
[RequireComponent(typeof(PlayerDataFTU))]
[RequireComponent(typeof(PlayerDataInventory))]
[RequireComponent(typeof(PlayerDataCandy))]
public class PlayerDataManager : MonoBehaviour {

    /// <summary>
    /// Public get with a private set, so only Awake assigns it; it stays null until the first
    /// PlayerDataManager awakes.
    /// </summary>
    public static PlayerDataManager Instance {
        get;
        private set;
    }

    /// <summary>
    /// Struct-typed fields such as House or Exploration are values, so copying one into a local
    /// gives a copy; to change a setting at runtime, assign through the field on Instance instead.
    /// </summary>
    [Header("Currency (coins and gems)")]
    public PlayerDataCurrency Currency;

    [Header("Kitty spawner (timers)")]
    public PlayerDataKittySpawner KittySpawner;

    [Header("Passive rewards (min and max)")]
    public PlayerDataPassiveRewards PassiveRewards;

    [Header("Furniture items (interactions)")]
    public PlayerDataFurniture Furniture;

    [Header("House (costs)")]
    public PlayerDataHouse House;

    [Header("Kitty details")]
    public PlayerDataKitties Kitties;

    [Header("Exploration (amounts and costs)")]
    public PlayerDataExploration Exploration;

    [Header("Lures (cost and limits)")]
    public PlayerDataLures Lures;

    [Header("Map (zoom scale)")]
    public PlayerDataMap Map;

    [Header("Yard rewards")]
    public PlayerDataYardRewards YardRewards;

    [Header("Shop (timers)")]
    public PlayerDataShop Shop;

    [Header("Hardware (costs)")]
    public PlayerDataHardware Hardware;

    [Header("Quests (timers)")]
    public PlayerDataQuests Quests;

    [Header("Treats (costs and amounts)")]
    public PlayerDataTreats Treats;

    [Header("Lucky spin (costs)")]
    public PlayerDataLuckySpin LuckySpin;

    [Header("Daily rewards (types and amounts)")]
    public PlayerDataDailyRewards DailyRewards;

    [Header("Choose cats")]
    public PlayerDataChooseCats ChooseCats;

    /// <summary>
    /// The field type is PlayerDatStories, whose cooldown can only be set in the Inspector.
    /// </summary>
    [Header("Story Stuff")]
    public PlayerDatStories StoryData;

    [Header("IAP")]
    public PlayerDataIAP IAP;

    [Header("Name manager")]
    public PlayerDataNameManager NameManager;

    [Header("Additional cats for rooms")]
    public PlayerDataAdditionalCats AdditionalCats;

    [Header("Ads")]
    public PlayerDataAds Ads;

    [Header("Kitty chests")]
    public PlayerKittyChests KittyChests;

    [Header("Mystery island")]
    public PlayerDataMysteryIsland MysteryIsland;

    [Header("FTU story moments")]
    public PlayerDataFTU FTU;

    [Header("Inventory")]
    public PlayerDataInventory Inventory;

    [Header("Candy details")]
    public PlayerDataCandy Candy;

    /// <summary>
    /// The first instance to awake claims Instance; any later instance returns early and leaves the
    /// existing reference and itself in place.
    /// </summary>
    private void Awake() {

        if (Instance != null) {
            return;
        }

        Instance = this;
    }
}
