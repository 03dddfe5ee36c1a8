using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Quests;
using UnityEngine;

/// <summary>
/// Keeps the player's quests in three slots over a QuestSystem saved as JSON: 0 for FTU and quick
/// quests, 1 for character quests (the story chain's while one runs), 2 for the daily quest.
/// Empty slots are refilled from the factories as the player's level and house allow.
/// </summary>
public class KittyQuestManager : Singleton<KittyQuestManager>
{
    private const long QUICK_SLOT = 0L;
    private const long CHARACTER_SLOT = 1L;
    private const long DAILY_SLOT = 2L;
    private const string QUESTS_PREFS_KEY = "KittyQuestManager_Quests";

    [SerializeField, Tooltip("FTU factories run in list order; the others are picked at random for their class's slot.")]
    private List<KittyQuestFactory> questFactories = new List<KittyQuestFactory>();

    private ObservablePrefInt ftuQuestsCompleted;
    private ObservablePrefDateTime nextDailyQuest;
    private bool questsLoaded;
    private float refillTimer;

    public QuestSystem Quests { get; private set; }
    public Blackboard<string> QuestBlackboard { get; private set; }
    public ObservablePrefInt TotalQuestsCompleted { get; private set; }

    private List<KittyQuestFactory> FtuFactories
    {
        get { return questFactories.Where(x => x.QuestClass == KittyQuest.QuestClasses.FTU).ToList(); }
    }

    /// <summary>
    /// True once every FTU quest has been completed.
    /// </summary>
    public bool PostFtuQuestsEnabled
    {
        get { return ftuQuestsCompleted.Value >= FtuFactories.Count; }
    }

    public static long GetQuestSlotID(KittyQuest.QuestClasses questClass)
    {
        switch (questClass)
        {
            case KittyQuest.QuestClasses.Character:
                return CHARACTER_SLOT;
            case KittyQuest.QuestClasses.Daily:
                return DAILY_SLOT;
            default:
                return QUICK_SLOT;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Quests = new QuestSystem(new JsonQuestStorage(QUESTS_PREFS_KEY), 3, false);
        QuestBlackboard = new Blackboard<string>();
        TotalQuestsCompleted = new ObservablePrefInt("KittyQuestManager_TotalQuestsCompleted", 0);
        ftuQuestsCompleted = new ObservablePrefInt("KittyQuestManager_FtuQuestsCompleted", 0);
        nextDailyQuest = new ObservablePrefDateTime("KittyQuestManager_NextDailyQuest", DateTime.MinValue);

        Quests.onQuestStarted += OnQuestStarted;
        Quests.onQuestEnded += OnQuestEnded;
    }

    IEnumerator Start()
    {
        // Loaded quests rebuild their text from the cats, furniture and hardware, so they wait for
        // the house to finish loading.
        yield return new WaitUntil(() => !HouseController.Instance.StateMachine.IsState(typeof(LoadingState)));
        Quests.LoadQuestData();
        questsLoaded = true;
    }

    void Update()
    {
        // Empty slots are checked about once a second.
        refillTimer += Time.deltaTime;
        if (!questsLoaded || refillTimer < 1f)
            return;
        refillTimer = 0f;

        FillSlot(QUICK_SLOT);
        if (PostFtuQuestsEnabled)
        {
            FillSlot(CHARACTER_SLOT);
            FillSlot(DAILY_SLOT);
        }
    }

    void FillSlot(long slot)
    {
        if (Quests.GetQuest(slot) != null || DateTime.Now < NextQuestTime(slot))
            return;

        // The story chain starts its own stages in the character slot.
        if (slot == CHARACTER_SLOT && Singleton<StoryChainController>.Instance != null && Singleton<StoryChainController>.Instance.StoryChainActive)
            return;

        KittyQuestFactory factory = PickFactory(slot);
        KittyQuest quest = factory != null ? factory.GenerateQuest() : null;
        if (quest != null)
            Quests.StartQuest(quest, slot);
    }

    KittyQuestFactory PickFactory(long slot)
    {
        // Until the FTU is done, its quests run one after another.
        if (!PostFtuQuestsEnabled)
            return FtuFactories[ftuQuestsCompleted.Value];

        int level = PlayerLevel.Instance.Level.Value;
        List<KittyQuestFactory> candidates = questFactories.Where(x => x.QuestClass != KittyQuest.QuestClasses.FTU
            && GetQuestSlotID(x.QuestClass) == slot && x.CanGenerateQuest(level)).ToList();
        return candidates.Count > 0 ? candidates.RandomItem() : null;
    }

    DateTime NextQuestTime(long slot)
    {
        return slot == DAILY_SLOT ? nextDailyQuest.Value : DateTime.MinValue;
    }

    public string TimeUntilNextQuest(int slot)
    {
        return Utils.Date.TimeFormat(NextQuestTime(slot) - DateTime.Now);
    }

    void OnQuestStarted(long id, IQuest quest)
    {
        // The cat this quest is about, for later quests whose cat condition names the last one.
        KittyQuest kittyQuest = (KittyQuest)quest;
        string cat = !string.IsNullOrEmpty(kittyQuest.AssignedCat) ? kittyQuest.AssignedCat
            : kittyQuest.QuestGiver.type == KittyQuest.QuestGiverItem.QuestGiverType.Cat ? kittyQuest.QuestGiver.identifier : null;
        if (!string.IsNullOrEmpty(cat))
            QuestBlackboard.WriteToBlackboard(KittyQuest.BLACKBOARD_LAST_CAT_KEY, cat);

        Quests.SaveQuestData();
    }

    void OnQuestEnded(long id, IQuest quest, bool wasComplete)
    {
        if (wasComplete && ((KittyQuest)quest).QuestClass == KittyQuest.QuestClasses.FTU)
            ftuQuestsCompleted.Value++;

        // The next daily quest comes at midnight.
        if (id == DAILY_SLOT)
            nextDailyQuest.Value = DateTime.Today.AddDays(1);

        Quests.SaveQuestData();
    }

    public void OnQuestDataChanged(bool requiresSave)
    {
        if (requiresSave)
            Quests.SaveQuestData();

        QuestPopupPanel panel = Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>();
        if (panel != null && panel.isActiveAndEnabled)
            panel.RefreshProgress();
    }

    /// <summary>
    /// Ends a complete quest and grants its rewards, flying out from screenPos.
    /// </summary>
    public void ClaimQuest(long slot, Vector3 screenPos)
    {
        KittyQuest quest = Quests.GetQuest(slot) as KittyQuest;
        if (quest == null || !quest.IsComplete)
            return;

        quest.ProcessPreClaim(completeClaim =>
        {
            if (!completeClaim)
                return;

            KittyQuest.particleStormOrigin = screenPos;
            TotalQuestsCompleted.Value++;
            Quests.CompleteQuest(slot);
            quest.ProcessClaimMessage(delegate { });
        });
    }

    /// <summary>
    /// Pays the quest's skip cost in gems and drops it, so a new quest can take the slot.
    /// </summary>
    public void SkipQuest(long slot)
    {
        KittyQuest quest = Quests.GetQuest(slot) as KittyQuest;
        if (quest == null || !PlayerCurrency.Instance.SpendGems(quest.Tier.SkipCost.amount, "QuestSkip", quest.QuestTitle))
            return;

        quest.SendSkipAnalytics();
        Quests.RemoveQuest(slot, false);
    }

    public void CancelWithoutSkipping(long slot)
    {
        Quests.RemoveQuest(slot, false);
    }

    public void TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger trigger)
    {
        FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(trigger);
    }

    public List<T> GetAllActiveQuestsOfType<T>() where T : class
    {
        List<T> quests = new List<T>();
        foreach (KeyValuePair<long, IQuest> pair in Quests)
        {
            T quest = pair.Value as T;
            if (quest != null)
                quests.Add(quest);
        }
        return quests;
    }

    public T GetFirstActiveQuestOfType<T>() where T : class
    {
        return GetAllActiveQuestsOfType<T>().FirstOrDefault();
    }
}
