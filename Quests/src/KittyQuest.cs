/*
 * Defines the abstract base for quests: it stores each quest's class, title, giver, tier, required
 * count and requirement term as JSON-serialized fields, and it rebuilds the rest of its runtime
 * state after loading. OnQuestLoaded runs GenerateQuestData, which finds the matching factory and
 * then lets the subclass regenerate its requirement term and custom settings. It then refreshes
 * tier data from the factory, keeping reward items that were already rolled. Display text comes
 * from translating the stored term, substituting the keyword tags registered through
 * ReplaceRequirementStringTag, and applying one post-translation fix. OnStartQuest records day and
 * session counts, which the analytics methods subtract from, and OnEndQuest claims every reward
 * when the quest was completed.
 */
using Newtonsoft.Json;
using TorvaRa;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Serialized fields carry JsonProperty and their public wrappers carry JsonIgnore, so Newtonsoft
/// writes each value once, under its backing field.
/// </summary>
[Serializable]
public abstract class KittyQuest : TorvaRa.Quests.IQuest
{
    public enum QuestClasses
    {
        FTU, Quick, Character, Daily
    }
    public enum QuestStates
    {
        NotStarted, Active, Complete
    }

    [JsonProperty]
    private string questFactoryID;
    [JsonIgnore]
    public string QuestFactoryID
    {
        get { return questFactoryID; }
    }
    [JsonIgnore]
    public bool HasQuestFactoryID
    {
        get
        {
            return !string.IsNullOrEmpty(questFactoryID);
        }
    }
    [JsonIgnore]
    private KittyQuestFactory originalFactory;
    [JsonIgnore]
    public string GeneratedQuestID
    {
        get
        {
            return ((QuestClass.ToString() + questTitle));
        }
    }
    protected KittyQuestFactory OriginalFactory
    {
        get
        {
            return originalFactory;
        }
    }

    [SerializeField, JsonProperty]
    protected QuestClasses questClass;
    [JsonIgnore]
    public QuestClasses QuestClass
    {
        get
        {
            return questClass;
        }
        set
        {
            questClass = value;
        }
    }

    [SerializeField, JsonProperty]
    protected string questTitle;
    [JsonIgnore]
    public string QuestTitle
    {
        get
        {
            return questTitle;
        }
    }

    /// <summary>
    /// Serves both as the blackboard key and as a marker value in a Cat condition; ProcessCondition
    /// swaps the marker for the cat stored on the blackboard.
    /// </summary>
    public const string BLACKBOARD_LAST_CAT_KEY = "LastQuestCat";
    [SerializeField, JsonProperty]
    protected QuestGiverItem questGiver;
    [JsonIgnore]
    public QuestGiverItem QuestGiver
    {
        get
        {
            return questGiver;
        }
        set
        {
            questGiver = value;
        }
    }

    [SerializeField, JsonProperty]
    protected int numberRequired;
    [JsonIgnore]
    public int NumberRequired
    {
        get { return numberRequired; }
        set { numberRequired = value; }
    }
    /// <summary>
    /// Shared by all quests. OnEndQuest falls back to the screen centre when it is null and sets it
    /// back to null after claiming, so any origin set beforehand applies to a single claim.
    /// </summary>
    public static Vector3? particleStormOrigin = null;

    [SerializeField, JsonProperty, Tooltip("This stores Terms for later translation")]
    protected string requirementString;
    /// <summary>
    /// Has no JsonProperty, so it starts empty after loading and gains entries only as tags are
    /// registered again; the property creates it on first use.
    /// </summary>
    private Dictionary<string, string> requirementStringKeywordReplacements;
    private Dictionary<string, string> RequirementStringKeywordReplacements
    {
        get
        {
            if (requirementStringKeywordReplacements == null)
            {
                requirementStringKeywordReplacements = new Dictionary<string, string>();
            }
            return requirementStringKeywordReplacements;
        }
    }

    [JsonIgnore]
    public string RequirementString
    {
        // Translates the term, substitutes the tags, then applies PostTranslationFixes. For
        // example, a translation of "Donate {count}" with {count} mapped to "5" becomes "Donate
        // 5".
        get { return PostTranslationFixes(DoKeywordReplacement(Translation.Get(requirementString))); }
    }
    [JsonIgnore]
    public DialogueComponent GetDialogueFromRequirementString
    {
        // Builds a dialogue whose text already has its tags replaced and also attaches the same
        // key/value pairs as keywords. With no replacements registered it logs an error but still
        // returns the dialogue.
        get
        {
            DialogueComponent requirementDialogue = new DialogueComponent()
            {
                text = RequirementString,
                term = RequirementTerm            
                };

            if (RequirementStringKeywordReplacements.Count > 0)
            {
                List<Translation.KeyWordReplacement> keywords = new List<Translation.KeyWordReplacement>();
                foreach (KeyValuePair<string, string> keyWordPair in RequirementStringKeywordReplacements)
                {
                    keywords.Add(new Translation.KeyWordReplacement() { key = keyWordPair.Key, value = keyWordPair.Value });
                }
                if(keywords != null && keywords.Count > 0)
                {
                    requirementDialogue.AddKeywords(keywords.ToArray());
                }
             }
             else
             {
                Debug.LogError("No keyword replacements");
             }
            
            return requirementDialogue;
        }
    }

    protected void AddKeywordReplacement(string key, string value)
    {
        // Setting a tag that is already present replaces its earlier value.
        RequirementStringKeywordReplacements[key] = value;
    }

    protected string DoKeywordReplacement(string stringToModify)
    {
       string quickFixedString = stringToModify;
        foreach (KeyValuePair<string, string> keyWordPair in RequirementStringKeywordReplacements)
        {
            if (!string.IsNullOrEmpty(keyWordPair.Value))
            {
                quickFixedString = quickFixedString.Replace(keyWordPair.Key, keyWordPair.Value);
            }
        }
        return quickFixedString;
    }

    string PostTranslationFixes(string stringToFix)
    {
        string quickFixedString = stringToFix;
        bool isQuestActive = questClass == QuestClasses.Character && Singleton<StoryChainController>.Instance != null && Singleton<StoryChainController>.Instance.StoryChainActive;
        if ( isQuestActive && questTitle.Equals("ParkingLotPatchUp_4") && quickFixedString.StartsWith("Donate 100") )
        {
            quickFixedString = quickFixedString.Replace("100", "10");
        }
        return quickFixedString;
    }

    [JsonIgnore]
    public string RequirementTerm
    {
        get { return requirementString; }
    }

    [SerializeField, JsonProperty]
    protected string assignedCat;
    [JsonIgnore]
    public string AssignedCat
    {
        get { return assignedCat; }
    }

    [SerializeField, JsonProperty]
    protected KittyQuestTier tier;
    [JsonIgnore]
    public KittyQuestTier Tier
    {
        get
        {
            return tier;
        }
    }

    /// <summary>
    /// Assigned in CommonConfigure from the value the caller passes in.
    /// </summary>
    public KittyQuestSkippable.Skippable CanSkipOnClaim;
    [SerializeField, JsonProperty]
    protected int questPlayerAgeOnStart;
    [SerializeField, JsonProperty]
    protected int questPlayerSessionCountOnStart;

    [SerializeField, JsonProperty]
    protected bool forceComplete;
    /// <summary>
    /// The setter calls DataChanged even when the value is unchanged, unlike Seen.
    /// </summary>
    [JsonIgnore]
    public bool ForceComplete
    {
        get
        {
            return forceComplete;
        }
        set
        {
            forceComplete = value;
            DataChanged();
        }
    }

    [SerializeField, JsonProperty]
    private bool seen;
    [JsonIgnore]
    public bool Seen
    {
        get
        {
            return seen;
        }
        set
        {
            if (seen != value)
            {
                seen = value;
                DataChanged();
            }
        }
    }

    [SerializeField, JsonProperty]
    protected int levelQuestAcquired = -1;

    [JsonIgnore]
    public long QuestSlotID
    {
        // Derived only from QuestClass, so all quests of the same class report the same slot ID.
        get { return KittyQuestManager.GetQuestSlotID(QuestClass); }
    }

    [JsonIgnore]
    public virtual bool IsComplete
    {
        get
        {
            return Progress >= 1;
        }
    }
    [JsonIgnore]
    public abstract float Progress { get; }

    protected string ClassQuestName(string className)
    {
        // Looks up the class-specific quest-name term, with className as the argument to the term
        // pattern.
        return Translation.Get("QuestFactory/{0}/QuestName", className);
    }
    protected string ClassQuestHelperInfo(string className, params object[] parameters)
    {
        // When parameters are given, the translated text is used as a composite format string;
        // without them the text is returned as is, so any braces in it stay untouched.
        if (parameters != null && parameters.Length > 0)
        {
            return string.Format(Translation.Get("QuestFactory/{0}/QuestHelperInfo", className), parameters);
        }
        else
        {
            return Translation.Get("QuestFactory/{0}/QuestHelperInfo", className);
        }
    }
    [JsonIgnore]
    public abstract string QuestName { get; }
    [JsonIgnore]
    public abstract string QuestHelperInfo { get; }

    [JsonIgnore]
    public bool ShowNotification
    {
        // True while the quest has not been seen, or once it is complete, even if it has already
        // been seen.
        get
        {
            return !Seen || IsComplete == true;
        }
    }

    /// <summary>
    /// GenerateRequirementString calls this and then fails if requirementString is empty, so
    /// implementations are expected to set that field.
    /// </summary>
    protected abstract void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters);
    public abstract string[] GetConditionalStrings();
    protected string GetDonationMessageTerm(string className)
    {
        return Translation.Get("QuestFactory/{0}/Donate/Message", className);
    }
    protected string GetDeficitMessageTerm(string className)
    {
        return Translation.Get("QuestFactory/{0}/Deficit/Message", className);
    }

    /// <summary>
    /// Used when a quest is first created. It clears Seen without raising DataChanged, and it gives
    /// requirementString a non-empty placeholder until the subclass generates the real term.
    /// </summary>
    public void CommonConfigure(QuestClasses questClass, string questTitle, KittyQuestTier tier, KittyQuestSkippable.Skippable canSkipOnClaim, string questFactoryID, int levelQuestAcquired)
    {
        this.questFactoryID = questFactoryID;
        seen = false;
        this.levelQuestAcquired = levelQuestAcquired;
        this.tier = tier;
        this.questClass = questClass;
        this.questTitle = questTitle;
        this.requirementString = "[REQUIREMENT STRING NOT SET]";
        this.CanSkipOnClaim = canSkipOnClaim;
        // KittyQuestTier is a struct, so PrepareRewards is called on the field itself; calling it
        // on a copy would leave this quest's rewards unchanged.
        this.tier.PrepareRewards();
    }

    public virtual void OnStartQuest()
    {
        // A Character quest with no giver is only logged; the start still goes ahead.
        if(QuestClass == QuestClasses.Character)
        {
            if (QuestGiver.type == QuestGiverItem.QuestGiverType.None)
            {
                Debug.LogError("Character quest not assigned a Questgiver! " + this.GetType().Name);
            }
        }
        questPlayerAgeOnStart = MKAnalytics.SessionManager.DaysPlayed;
        questPlayerSessionCountOnStart = MKAnalytics.SessionManager.SessionCount;
    }

    public virtual void OnQuestLoaded()
    {
        GenerateQuestData();
    }

    void GenerateQuestData()
    {
        originalFactory = KittyQuestFactory.FindFactory(this);
        // The && short-circuits: CustomConfiguration runs only if the requirement string
        // succeeded, and tier data reloads only if both steps succeeded.
        if (GenerateRequirementString() && CustomConfiguration())
        {
            if (!LoadTierDataFromFactory())
            {
                Debug.Log("failed to Load Tier Data From Factory. Using Quest Save Data.");
            }
        }
        else
        {
            MKLog.LogError("Quest Generation Unsuccessful, consider replacing quest", "purple");
        }
    }
    protected virtual bool GenerateRequirementString()
    {
        if (originalFactory == null)
            return false;

        GenerateRequirementTerm(originalFactory.QuestRequirements);
        if (string.IsNullOrEmpty(requirementString))
            return false;

        return true;
    }
    protected bool CustomConfiguration()
    {
        if (originalFactory == null)
            return false;

        return CustomConfigurationTerms(originalFactory.GetCustomConfigurationParameters);
    }
    protected virtual bool CustomConfigurationTerms(params object[] parameters)
    {
        return true;
    }
    protected bool LoadTierDataFromFactory()
    {
        if (originalFactory == null)
            return false;

        if (this.levelQuestAcquired <= -1)
            return false;

        KittyQuestTier saveTier = tier;
        tier = originalFactory.GetTier(this.levelQuestAcquired);

        for (int i = 0; i < tier.Reward.Rewards.Count; i++)
        {
            // Each reward is copied into a local, edited, and stored back at index i.
            Reward.QuestReward questReward = tier.Reward.Rewards[i];
            if (i < saveTier.Reward.Rewards.Count)
            {
                if (questReward.type == Reward.CurrencyTypes.Hardware)
                    questReward.itemId = saveTier.Reward.Rewards[i].itemId;
            }
            else
            {
                if (questReward.type == Reward.CurrencyTypes.Hardware)
                    questReward.itemId = Reward.QuestReward.GetRandomHardwareItem();
            }

            tier.Reward.Rewards[i] = questReward;
        }
        return true;
    }

    public virtual void OnEndQuest(bool wasCompleted)
    {
        if (wasCompleted)
        {
            if (particleStormOrigin == null)
                particleStormOrigin = new Vector3(Screen.width, Screen.height, 0) * 0.5f;

            for (int i = 0; i < tier.Reward.Rewards.Count; i++)
            {
                tier.Reward.Claim(i, particleStormOrigin.Value,true);
            }

            particleStormOrigin = null;
            SendCompleteAnalytics();
        }
    }

    [Serializable]
    public struct KittyQuestCondition
    {
        public enum ConditionType
        {
            None, Hardware, Cat, Colour, Character, Furniture, Room, Location, PersonalityTrait, FurnitureCategory, CatInterests
        }

        [SerializeField, JsonProperty]
        private ConditionType type;
        [SerializeField, JsonProperty]
        private string value;

        [JsonIgnore]
        public ConditionType Type { get { return type; } set { type = value; } }
        [JsonIgnore]
        public string Value { get { return value; } set { this.value = value; } }
    }
    
    protected KittyQuestCondition ProcessCondition(KittyQuestCondition condition, bool allowQuestGiverValue = false )
    {       
        switch (condition.Type)
        {
            case KittyQuestCondition.ConditionType.Cat:
                if(condition.Value == BLACKBOARD_LAST_CAT_KEY)
                {
                    condition.Value = Singleton<KittyQuestManager>.Instance.QuestBlackboard.TryReadFromBlackboard(BLACKBOARD_LAST_CAT_KEY, false);
                }
                // An empty cat value falls back to the giver's ID when a cat gave the quest;
                // otherwise a random Common-rarity cat is picked.
                if (string.IsNullOrEmpty(condition.Value))
                {
                    if (QuestGiver.type == QuestGiverItem.QuestGiverType.Cat)
                    {
                        condition.Value = QuestGiver.identifier;
                    }
                    else
                    {
                        condition.Value = PlayerKitties.Instance.GetCollectionWithRarity(KittyController.Rarity.Common).RandomItem().catId;
                    }
                }
                break;
            case KittyQuestCondition.ConditionType.Furniture:
                if (string.IsNullOrEmpty(condition.Value))
                {
                    List<ShopItem> availableFurnitures = new List<ShopItem>();
                    if (!string.IsNullOrEmpty(assignedCat))
                    {
                        CustomKittyAttributes assignedCatAttributes = PlayerKitties.Instance.CatCollectionInHouse.SingleOrDefault(x => x.catId == assignedCat);
                        if (assignedCatAttributes != null)
                        {
                            RoomManager roomManager = HouseController.Instance.GetRoom(assignedCatAttributes.roomNumber);
                            if (roomManager != null)
                            {
                                foreach (FurnitureItem furniture in roomManager.RoomFurniture.LoadedItems)
                                {
                                    // Each loaded furniture item's Data is cast to ShopItem so
                                    // both sources yield the same list type.
                                    availableFurnitures.Add((ShopItem)furniture.Data);
                                }
                            }
                        }
                    }
                    if (availableFurnitures.Count == 0)
                    {
                        availableFurnitures = ItemManager.Instance.AllPurchasableItems();
                    }

                    if (availableFurnitures.Count > 0)
                        condition.Value = availableFurnitures.RandomItem().ItemId;
                }
                break;
            case KittyQuestCondition.ConditionType.PersonalityTrait:
                if (string.IsNullOrEmpty(condition.Value))
                {
                    // Personality traits and interests are picked at random from the CatBioManager
                    // asset loaded from Resources.
                    CatBioManager catBios = Resources.Load<CatBioManager>("CatBioManager");
                    condition.Value = catBios.personalities.RandomItem();
                }
                break;
            case KittyQuestCondition.ConditionType.CatInterests:
                if (string.IsNullOrEmpty(condition.Value))
                {
                    CatBioManager catBios = Resources.Load<CatBioManager>("CatBioManager");
                    condition.Value = catBios.interests.RandomItem();
                }
                break;
        }

        return condition;
    }

    public struct KittyQuestSkippable
    {
        public enum Skippable
        {
            None, SkipOnClaim, DoNotSkipOnClaim
        }

        [SerializeField, JsonProperty]
        private Skippable type;

        [JsonIgnore]
        public Skippable Type
        {
            get
            {
                return type;
            }
        }
    }
    [Serializable]
    public struct KittyQuestTier
    {
        [Serializable]
        public struct Skip
        {
            public Reward.CurrencyTypes type;
            public string itemId;
            public int amount;
        }

        [SerializeField, JsonProperty]
        private int minLevel;
        [SerializeField, JsonProperty]
        private int maxLevel;

        [SerializeField, JsonProperty]
        private int requiredMin;
        [SerializeField, JsonProperty]
        private int requiredMax;

        [SerializeField, JsonProperty]
        private Skip skipCost;

        [SerializeField, JsonProperty]
        private Reward reward;

        [JsonIgnore]
        public int MinLevel { get { return minLevel; } }
        [JsonIgnore]
        public int MaxLevel { get { return maxLevel; } }
        [JsonIgnore]
        public int RequiredMin { get { return requiredMin; } }
        [JsonIgnore]
        public int RequiredMax { get { return requiredMax; } }
        [JsonIgnore]
        public Skip SkipCost { get { return skipCost; } }

        [JsonIgnore]
        public Reward Reward { get { return reward; } }
        
        public void PrepareRewards()
        {
            reward = reward.Clone();
            for (int i = 0; i < reward.Rewards.Count; i++)
            {
               Reward.QuestReward currentReward = reward.Rewards[i];
                switch (currentReward.type)
                {
                    case Reward.CurrencyTypes.Hardware:
                        Reward.QuestReward tempReward = reward.Rewards[i];
                        tempReward.itemId = global::Reward.QuestReward.GetRandomHardwareItem();
                        reward.Rewards[i] = tempReward;
                        break;
                }
            }
        }
    }

    public interface IPersonalityConditioned
    {
        string PersonalityTrait { get; }
        bool IsCatValid(CustomKittyAttributes kitty);
    }
    public interface ICatInterestConditioned
    {
        string CatInterest { get; }
        bool IsCatValid(CustomKittyAttributes kitty);
    }

    public delegate void PreClaimDelegate(bool completeClaim);
    /// <summary>
    /// The base version calls onComplete(true) at once, synchronously; overrides may finish later
    /// or pass false.
    /// </summary>
    public virtual void ProcessPreClaim(PreClaimDelegate onComplete)
    {
        onComplete(true);
    }

    public void ProcessClaimMessage(DialoguePanel.DialogueCompleteDelegate onComplete)
    {
        if (QuestGiver.type == QuestGiverItem.QuestGiverType.Character)
        {
            if (tier.Reward.RewardDialogue.HasText)
            {
                DialoguePanel dialogPanel = Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>();
                CharacterItem character = CharacterManager.GetCharacter(questGiver.identifier);
                if (character != null)
                    dialogPanel.ShowDialogue(character.DialogueCharacter, tier.Reward.RewardDialogue, onComplete);
            }
            else
            {
                onComplete();
            }
        }
        else
        {
            onComplete();
        }
    }

    protected void DataChanged(bool requiresSave = true)
    {
        Singleton<KittyQuestManager>.Instance.OnQuestDataChanged(requiresSave);
    }

    protected void ReplaceRequirementStringTag(string tag, string value, bool updateName = false, string oldName = null)
    {
        if (!String.IsNullOrEmpty(requirementString))
        {
            AddKeywordReplacement(tag, value);

            if(updateName && oldName != null)
            {
                AddKeywordReplacement(oldName, value);
            }
        }
    }

    public void ReplaceCountAndCharacterTags(CustomKittyAttributes attributes = null, bool catNameUpdate = false, string oldName = null)
    {
        ReplaceRequirementStringTag("{count}", NumberRequired.ToString());

        if (questGiver.type == QuestGiverItem.QuestGiverType.Cat)
        {
            CustomKittyAttributes customKittyAttributes = PlayerKitties.Instance.GetKitty(QuestGiver.identifier);
            if (customKittyAttributes == null)
            {
                KittyItem kittyItemInHouse = KittyManager.Instance.Kitties.FirstOrDefault(x => x.Attributes.catId ==  QuestGiver.identifier );
                if( kittyItemInHouse != null)
                {
                    customKittyAttributes = kittyItemInHouse.Attributes;
                }
            }
            if (customKittyAttributes != null)
            {
                ReplaceRequirementStringTag("{character}", customKittyAttributes.Name);
                ReplaceRequirementStringTag("{characterShort}", GetQuestGiverShortName(customKittyAttributes.Name));
            }
            if (catNameUpdate)
            {
                ReplaceRequirementStringTag("{character}", attributes.Name, true, oldName);
                ReplaceRequirementStringTag("{characterShort}", GetQuestGiverShortName(attributes.Name), true, oldName);
                DataChanged();
            }
            
        }
        else if (questGiver.type == QuestGiverItem.QuestGiverType.Character)
        {
            CharacterItem characterItem = CharacterManager.GetCharacter(questGiver.identifier);
            if (characterItem != null)
            {
                ReplaceRequirementStringTag("{character}", characterItem.Name);
                ReplaceRequirementStringTag("{characterShort}", GetQuestGiverShortName(characterItem.Name));
            }
        }
    }
    protected string GetQuestGiverShortName(string displayName)
    {
        switch (QuestGiver.type)
        {
            case QuestGiverItem.QuestGiverType.None:
            default:
                return String.Empty;
            case QuestGiverItem.QuestGiverType.Cat:
                return displayName;
            case QuestGiverItem.QuestGiverType.Character:
                if (displayName.StartsWith("Mayor") == true)
                {
                    return displayName;
                }
                else
                {
                    return displayName.Split(' ')[0];
                }
        }
    }

    [Serializable]
    public struct QuestGiverItem
    {
        public enum QuestGiverType
        {
            None, Character, Cat
        }
        /// <summary>
        /// A static, mutable instance; unlike the fallback in ChooseNonSpecialQuestGiver, its
        /// identifier is an empty string rather than null.
        /// </summary>
        public static QuestGiverItem NONE = new QuestGiverItem() { type = QuestGiverType.None, identifier = String.Empty };
        public QuestGiverType type;
        public string identifier;

        public QuestGiverItem(QuestGiverType type, string identifier)
        {
            this.type = type;
            this.identifier = identifier;
        }
    }

    protected static bool MainRoomsUnlocked()
    {
        return
            HouseController.Instance.GetRenovatedRoom(HouseController.Instance.LivingRoomR01Identifier) &&
            HouseController.Instance.GetRenovatedRoom(HouseController.Instance.MasterBedroomR02Identifier) &&
            HouseController.Instance.GetRenovatedRoom(HouseController.Instance.TerracedGardenFY02Identifier) &&
            HouseController.Instance.GetRenovatedRoom(HouseController.Instance.BallroomR04Identifier);
    }

    protected static QuestGiverItem ChooseNonSpecialQuestGiver(List<QuestGiverItem> questGivers)
    {
        CustomKittyAttributes specialCats = null;
        for (int i = questGivers.Count - 1; i >= 0; i--)
        {
            if (questGivers[i].type == QuestGiverItem.QuestGiverType.Cat)
            {
                specialCats = PlayerKitties.Instance.CatCollection.SingleOrDefault(x => x.catId == questGivers[i].identifier);
                if(specialCats == null || specialCats.rarity == KittyController.Rarity.Hero)
                {
                    questGivers.RemoveAt(i);
                }
            }
        }

        if (questGivers.Count > 0)
            return questGivers.RandomItem();
        else
            return new QuestGiverItem() { type = QuestGiverItem.QuestGiverType.None, identifier = null };
    }

    static public QuestGiverItem GetRandomQuestGiver(bool allowCats = true, bool allowCharacters = true)
    {
        List<QuestGiverItem> giverList = new List<QuestGiverItem>();

        if (allowCharacters)
        {
            foreach (CharacterItem item in GetAvailableQuestCharacters() ?? new List<CharacterItem>())
            {
                giverList.Add(new QuestGiverItem(QuestGiverItem.QuestGiverType.Character, item.ID));
            }
        }
        if (allowCats)
        {
            foreach (CustomKittyAttributes item in PlayerKitties.Instance.CatCollectionInHouse)
            {
                giverList.Add(new QuestGiverItem(QuestGiverItem.QuestGiverType.Cat, item.catId));
            }
        }

        if (!MainRoomsUnlocked() && StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            return ChooseNonSpecialQuestGiver(giverList);
        }
        else
        {
            return giverList.RandomItem();
        }
    }

    static List<CharacterItem> GetAvailableQuestCharacters()
    {
        List<string> locations = LocationInventory.Instance.GetItems();
        if (locations == null)
            return null;

        List<CharacterItem> characters = new List<CharacterItem>();
        foreach (string location in locations)
        {
            CharacterItem character = CharacterManager.GetCharacter((CharacterItem x) => x.Location == location);
            if (character != null)
                characters.Add(character);
        }

        return characters;
    }

    public void SendCompleteAnalytics()
    {
        int ageInDays = TorvaRa.MKAnalytics.SessionManager.DaysPlayed - questPlayerAgeOnStart;
        int ageInSessions = TorvaRa.MKAnalytics.SessionManager.SessionCount - questPlayerSessionCountOnStart;
        var eventParams = new Dictionary<string, object>
        {
            {"quest_age_days",ageInDays},
            {"quest_age_sessions",ageInSessions},
            {"quest_type",QuestClass.ToString()},
            {"quest_name",QuestTitle},
            {"total_quests_completed",Singleton<KittyQuestManager>.Instance.TotalQuestsCompleted.Value}
        };
        TorvaRa.MKAnalytics.ReportKittyEvent("quest_complete", eventParams);
    }
    public void SendSkipAnalytics()
    {
        int ageInDays = TorvaRa.MKAnalytics.SessionManager.DaysPlayed - questPlayerAgeOnStart;
        int ageInSessions = TorvaRa.MKAnalytics.SessionManager.SessionCount - questPlayerSessionCountOnStart;
        var eventParams = new Dictionary<string, object>
        {
            {"quest_type",QuestClass.ToString()},
            {"quest_name",QuestTitle},
            {"player_level", PlayerLevel.Instance.Level.Value},
            {"quest_age_days",ageInDays},
            {"quest_age_sessions",ageInSessions}
        };
        TorvaRa.MKAnalytics.ReportKittyEvent("quest_skipped", eventParams);
    }
}
