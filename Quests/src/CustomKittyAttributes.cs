using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One cat's saved data. PlayerKitties keeps the collection of these as JSON, and each KittyItem
/// holds one as the template of its cat. Dates are JsonDateTime so the serializer can store them.
/// </summary>
[Serializable]
public class CustomKittyAttributes
{
    public string catId;
    [SerializeField] private string generatedOrUserDefinedName;
    public KittyController.Rarity rarity;
    public KittyController.Gender gender;

    public string interests;
    public string personalities;
    public string favouriteFoods;
    public string favouriteToys;

    public int coatIndex;
    public int eyeIndex;

    public bool owned;
    public bool placed;
    public bool exploring;
    public bool isVisiting;
    public bool isNew;
    public bool isSpecialEventCat;
    public bool hatNotAllowed;
    public string roomNumber;
    public string location;
    public JsonDateTime explorationStart;
    public JsonDateTime explorationReturn;
    public JsonDateTime visitingStart;
    public JsonDateTime giveawayStart;

    public int level = 1;
    public int levelXP;

    public string treatId;
    public int treatIndex;
    public JsonDateTime treatStart;
    public string hatId;
    public JsonDateTime hatStart;
    public float luckMultiplier = 1f;
    public float coinMultiplier = 1f;
    public float xpMultiplier = 1f;
    [SerializeField] private float luresChanceModifier = 1f;

    public string lastUsedItemId;
    [SerializeField] private JsonDateTime lastUsed;
    public int playerAgeOnCreation;
    public int playerSessionCountOnCreation;

    public CustomKittyAttributes()
    {
    }

    // A shallow copy of every field, so changing the copy leaves a catalogue template alone.
    public CustomKittyAttributes(CustomKittyAttributes other)
    {
        foreach (FieldInfo field in typeof(CustomKittyAttributes).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            field.SetValue(this, field.GetValue(other));
        }
    }

    public string GeneratedOrUserDefinedName
    {
        get { return generatedOrUserDefinedName; }
        set { generatedOrUserDefinedName = value; }
    }

    // Catalogue cats may have a translated name; generated cats show the name they were given.
    public string Name
    {
        get
        {
            string term = string.Format("Cats/{0}/Name", catId);
            return Translation.Has(term) ? Translation.Get(term) : generatedOrUserDefinedName;
        }
    }

    public string GenderText { get { return Translation.Get("Cats/Gender/{0}", gender); } }
    public string Interests { get { return KittyManager.Instance.TranslateTrait(interests); } }
    public string Personalities { get { return KittyManager.Instance.TranslateTrait(personalities); } }
    public string FavouriteFoods { get { return KittyManager.Instance.TranslateTrait(favouriteFoods); } }

    // A missing date reads as DateTime.MinValue.
    public DateTime lastUsedDate
    {
        get { return lastUsed; }
        set { lastUsed = value; }
    }

    public bool IsInHouse { get { return owned && placed && !exploring; } }
    public bool HasTreat { get { return !IsTreatComplete(); } }
    public bool HasHat { get { return !IsHatComplete(); } }

    public LocationItem locationObject
    {
        get { return string.IsNullOrEmpty(location) ? null : LocationManager.Instance.GetLocationWithName(location); }
    }

    // What the lures of the cat's current trip add to its exploration chances; 1 adds nothing.
    public float LuresChanceModifier
    {
        get { return luresChanceModifier; }
        set { luresChanceModifier = value; }
    }

    public string ImagePath { get { return Path.Combine(Application.persistentDataPath, "Kitties", catId + ".png"); } }

    // Cats without a catalogue entry are always available; the others follow their store dates.
    public static bool IsAvailableAt(CustomKittyAttributes kitty, DateTime dateTime)
    {
        KittyItem item = KittyManager.Instance.GetKittyItem(kitty.catId);
        return item == null || item.AvailableInStoreAt(dateTime);
    }

    public void SetLevel(int newLevel)
    {
        level = newLevel;
        levelXP = 0;
    }

    public bool CanLevelUp()
    {
        return !Singleton<CatLevelManager>.Instance.HasReachedMaxLevel(level);
    }

    public void SetVisiting(bool visiting)
    {
        isVisiting = visiting;
        if (visiting)
        {
            visitingStart = DateTime.Now;
        }
    }

    public void SetExploring(bool isExploring, JsonDateTime returnTime, LocationItem locationItem)
    {
        exploring = isExploring;
        explorationStart = DateTime.Now;
        explorationReturn = returnTime;
        location = locationItem != null ? locationItem.Id : null;
    }

    // The treat's first tier sets the multipliers for as long as the treat lasts.
    public void SetTreat(TreatItem treat, int index)
    {
        TreatTier tier = treat.Tiers[0];
        treatId = treat.TreatId;
        treatIndex = index;
        treatStart = DateTime.Now;
        luckMultiplier = tier.explorationLuckMultiplier;
        coinMultiplier = tier.coinMultiplier;
        xpMultiplier = tier.xpMultiplier;
    }

    public void ClearTreat()
    {
        treatId = string.Empty;
        luckMultiplier = coinMultiplier = xpMultiplier = 1f;
    }

    // True when there is no treat or its duration, in hours, has run out; its bonus ends with it.
    public bool IsTreatComplete()
    {
        TreatItem treat = string.IsNullOrEmpty(treatId) ? null : TreatsManager.Instance.GetTreatWithName(treatId);
        bool complete = treat == null || (DateTime.Now - (DateTime)treatStart).TotalHours >= treat.Duration;
        if (complete)
        {
            luckMultiplier = coinMultiplier = xpMultiplier = 1f;
        }
        return complete;
    }

    public void SetHat(string hat)
    {
        hatId = hat;
        hatStart = DateTime.Now;
    }

    public bool IsHatComplete()
    {
        ShopHatItem hat = string.IsNullOrEmpty(hatId) ? null : HatManager.Instance.GetHatWithId(hatId);
        return hat == null || (DateTime.Now - (DateTime)hatStart).TotalHours >= hat.Duration;
    }

    public string GetRarityString()
    {
        return KittyController.RarityName(rarity);
    }

    public Sprite GetRarityBadge()
    {
        return SpriteLookup.GetResourceSprite(string.Format("RarityBadges/Badge_{0}", rarity));
    }

    // Catalogue cats have art in Resources; generated cats use the picture KittyGenerator saved.
    public Sprite GetCatSprite()
    {
        return rarity == KittyController.Rarity.Common ? LoadSavedImage() : SpriteLookup.GetResourceSprite("Kitties/" + catId);
    }

    public Sprite GetCatThumbSprite()
    {
        return rarity == KittyController.Rarity.Common ? LoadSavedImage() : SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + catId + "-thumb");
    }

    private Sprite LoadSavedImage()
    {
        if (!File.Exists(ImagePath))
        {
            return null;
        }

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(ImagePath));
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
