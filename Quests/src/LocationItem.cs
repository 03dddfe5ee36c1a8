/*
 * Describes an exploration location: its translated name, map icon, characters, places and visit
 * time range, plus the cat, furniture, hat and clothing rewards found there. OnEnable points each
 * furniture and hat reward's item back at this location. Visit time scales with player level below
 * level 10 and uses a fixed range from level 10 up. CalculateChance compares a sent lure combo
 * with the location's combo for each lure type and averages the completion of the types the
 * location requires. It returns 0 when the total lures fall below the minimum.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Location Item.asset", menuName = "KittyKeeper/LocationItems/Location")]
public class LocationItem : ScriptableObject {

    [SerializeField, FormerlySerializedAs("locationName")]
    string id;

    public string Id
    {
        get
        {
            return id;
        }
    }

    public string NameTerm
    {
        get
        {
            return string.Format("Locations/{0}/Name", name);
        }
    }

    public string NameText
    {
        get
        {
            return Translation.Get(NameTerm);
        }
    }

    [SerializeField]
    string mapIcon;

    public string MapIcon { get { return mapIcon; } }

    [SerializeField]
    bool hasVisited;

    public bool HasVisited { get { return hasVisited; } }


    [SerializeField]
    List<CharacterItem> characters;
    public List<CharacterItem> Characters { get { return characters; } }

    [SerializeField]
    List<string> places;

    public List<string> Places { get { return places; } }

    [SerializeField]
    int chanceMultiplier;

    public int ChanceMultiplier { get { return chanceMultiplier; } }

    void OnEnable()
    {
        // Runs when the asset is enabled, so reward items learn their location without it being
        // set on each one by hand. Rewards with no item are skipped.
        foreach (var reward in locationFurniture)
        {
            if (reward.ShopItem != null)
                reward.ShopItem.Location = this;
        }

        foreach (var hat in locationHats)
        {
            if (hat.HatItem != null)
                hat.HatItem.Location = this;
        }
    }

    public Sprite GetZoomedImage()
    {
        return SpriteLookup.GetResourceSprite("MapLocations/" + name);
    }

    public Sprite Icon
    {
        get
        {
            return SpriteLookup.GetResourceSprite("MapIcons/" + mapIcon);
        }
    }

    [Header("Exploration")]
    [SerializeField]
    int minVisitTime = 30;

    public int MinVisitTime { get { return minVisitTime; } }

    [SerializeField]
    int maxVisitTime = 60;

    public int MaxVisitTime { get { return maxVisitTime; } }

    public virtual int GetRandomVisitTime()
    {
        int min = minVisitTime;
        int max = maxVisitTime;

        // Keep going before increasing lures per round, with a lower max.
        // (when we are low level, get rewards quicker to keep player excited)
        if((int)PlayerLevel.Instance.Level < 10)
        {
            min *= PlayerLevel.Instance.Level.Value;
            max *= PlayerLevel.Instance.Level.Value;
        }
        else
        {
            min = 600;
            max = 5 * 60 * 60;
        }


        // Integer Range excludes max, so the result lies between min and max - 1.
        return UnityEngine.Random.Range(min, max);
    }

    [Header("Rare cat recipes")]
    [SerializeField]
    LureCombo locationLureCombo;

    public LureCombo LocationLureCombo { get { return locationLureCombo; } }

    /// <summary>
    /// (Deprecated) Locked by 'unfound' sprite in collection.
    /// </summary>
    [SerializeField]
    List<CatReward> locationKitties;
    /// <summary>
    /// all cats, unlocked or not
    /// </summary>
    public List<CatReward> LocationKitties
    {
        get { return locationKitties; }
    }
    /// <summary>
    /// locked cats only
    /// </summary>
    public List<CatReward> LocationKittiesUnfound
    {
        get
        {
            // The list is rebuilt on every read. A cat counts as found when any cat in the
            // player's collection shares its catId.
            List<CatReward> locationKitties = new List<CatReward>();

            foreach (var kitty in this.locationKitties)
            {
                IEnumerable<CustomKittyAttributes> colEnum = PlayerKitties.Instance.CatCollection.Where(x => x.catId == kitty.KittyItem.Attributes.catId);

                if (colEnum.Count() == 0)
                {
                    locationKitties.Add(kitty);
                }
            }

            return locationKitties;
        }
    }

    [SerializeField]
    List<FurnitureReward> locationFurniture;

    /// <summary>
    /// The locations furniture.
    /// </summary>
    public List<FurnitureReward> LocationFurniture
    {
        get { return locationFurniture; }
    }

    public List<FurnitureReward> LocationFurnitureUnfound
    {
        get
        {
            var unfoundRewards = new List<FurnitureReward>();
            // Builds a new list on each read, keeping only rewards whose item ItemManager reports
            // as not owned.
            foreach (var reward in locationFurniture)
            {
                if (!ItemManager.Instance.GetItemOwned(reward.ShopItem)) {
                    unfoundRewards.Add(reward);
                }
            }

            return unfoundRewards;
        }
    }

    [SerializeField]
    List<HatReward> locationHats;

    /// <summary>
    /// The locations Hats.
    /// </summary>
    public List<HatReward> LocationHats
    {
        get { return locationHats; }
    }

    [SerializeField]
    List<ShopClothesItem> locationClothing;

    /// <summary>
    /// The locations Clothing.
    /// </summary>
    public List<ShopClothesItem> LocationClothing
    {
        get { return locationClothing; }
    }

    /// <summary>
    /// Exploration quest chance bonuses when lure combo matches up to this value.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    float maximumChanceBonusPercentage;

    public float MaximumChanceBonusPercentage
    {
        get { return maximumChanceBonusPercentage; }
    }

    [System.Serializable]
    public struct LureCombo
    {
        public int salmon;
        public int tuna;
        public int mackerel;

        public LureCombo(int salmon, int tuna, int mackerel)
        {
            this.salmon = salmon;
            this.tuna = tuna;
            this.mackerel = mackerel;
        }

        /// <summary>
        /// Sum of all three counts, compared against the reward thresholds in CalculateChance.
        /// </summary>
        public int TotalLures
        {
            get
            {
                return salmon + tuna + mackerel;
            }
        }
    }

    /// <summary>
    /// Scores one lure type from 0 to 1, and adds 1 to divisionAmount only when the location
    /// requires that type (locationCombo non-zero). Meeting or exceeding the required count scores
    /// 1. Sending fewer scores 1 - diff/locationCombo: required 4 and sent 3 gives 0.75.
    /// </summary>
    float GetCompletionPercentage(int locationCombo, int combo, ref float divisionAmount)
    {
        float completion = 0;
        int diff = Mathf.Abs(locationCombo - combo);
        if (locationCombo != 0)
        {
            if (locationCombo - combo < 0)
            {
                completion = 1f; // user has exceeded lure count
            }
            else
            {
                completion = Mathf.Clamp01(1f - ((float)diff / (float)locationCombo));
            }

            divisionAmount += 1f;
        }
        return completion;
    }

    /// <summary>
    /// Gets the chance to unlock furniture
    /// </summary>
    /// <param name="combo"></param>
    /// <param name="isCandy"></param>
    /// <returns></returns>
    public float CalculateChance(LureCombo combo, bool isCandy = false)
    {
        // We do not offer any furniture unless lure units reach a threshold.
        if(isCandy)
        {
            // Candy rewards use their own minimum total lure count. Below either threshold the
            // chance is 0.
            if(combo.TotalLures < PlayerDataManager.Instance.Lures.MinimumLureCountForCandyReward)
            {
                return 0;
            }
        }
        else if (combo.TotalLures < PlayerDataManager.Instance.Lures.MinimumLureCountForSpecialReward)
        {
            return 0;
        }

        // Note the completion is based on this value, locationCombo
        float divisionAmount = 0; // how many lure types have been used for the reward chance
        
        //Mackerel
        float mackerelCompletion = GetCompletionPercentage(locationLureCombo.mackerel, combo.mackerel, ref divisionAmount);
        //Tuna
        float tunaCompletion = GetCompletionPercentage(locationLureCombo.tuna, combo.tuna, ref divisionAmount);
        //Salmon
        float salmonCompletion = GetCompletionPercentage(locationLureCombo.salmon, combo.salmon, ref divisionAmount);

        // Averages over the required types only. A location wanting 4 mackerel, 0 tuna and 2
        // salmon, sent 3, 5 and 2, gives (0.75 + 0 + 1) / 2 = 0.875.
        return (mackerelCompletion + tunaCompletion + salmonCompletion) / divisionAmount;
    }
}
