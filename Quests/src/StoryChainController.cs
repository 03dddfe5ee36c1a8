using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Quests;
using UnityEngine;

/// <summary>
/// Runs one story chain at a time in quest slot 1. Once the FTU quests are done and the cooldown
/// since the last chain has passed, the first chain the player qualifies for starts; each time its
/// stage quest ends the next stage starts, and after the last stage the chain's reward is granted.
/// </summary>
public class StoryChainController : Singleton<StoryChainController>
{
    private const long STORY_SLOT = 1L;

    [SerializeField]
    private List<StoryChain> storyChains = new List<StoryChain>();

    private ObservablePrefString activeChainId;
    private ObservablePrefInt currentStage;
    private ObservablePrefDateTime lastChainCompleted;
    private ObservablePrefDictionary<ObservablePrefBool, bool> completedChains;
    private bool startingStage;

    public StoryChain ActiveChain
    {
        get { return string.IsNullOrEmpty(activeChainId.Value) ? null : storyChains.FirstOrDefault(x => x.ID == activeChainId.Value); }
    }
    public bool StoryChainActive { get { return ActiveChain != null; } }
    public int CurrentStage { get { return currentStage.Value; } }
    public int TotalStages { get { return StoryChainActive ? ActiveChain.ChainLength : 0; } }
    public string ActiveChainDisplayName { get { return StoryChainActive ? ActiveChain.DisplayName : string.Empty; } }

    protected override void Awake()
    {
        base.Awake();
        activeChainId = new ObservablePrefString("StoryChainController_ActiveChain", string.Empty);
        currentStage = new ObservablePrefInt("StoryChainController_CurrentStage", 0);
        lastChainCompleted = new ObservablePrefDateTime("StoryChainController_LastChainCompleted", DateTime.MinValue);
        completedChains = new ObservablePrefDictionary<ObservablePrefBool, bool>("StoryChainController_Completed_", false);
    }

    IEnumerator Start()
    {
        // The quests load once the house has; the extra second lets KittyQuestManager load them
        // before slot 1 is looked at.
        yield return new WaitUntil(() => !HouseController.Instance.StateMachine.IsState(typeof(LoadingState)));
        yield return new WaitForSeconds(1f);
        KittyQuestManager.Instance.Quests.onQuestEnded += OnQuestEnded;

        while (true)
        {
            CheckStoryChain();
            yield return new WaitForSeconds(1f);
        }
    }

    void OnDestroy()
    {
        if (KittyQuestManager.Instance != null && KittyQuestManager.Instance.Quests != null)
        {
            KittyQuestManager.Instance.Quests.onQuestEnded -= OnQuestEnded;
        }
    }

    void CheckStoryChain()
    {
        if (StoryChainActive)
        {
            // A stage whose quest failed to start is tried again.
            if (KittyQuestManager.Instance.Quests.GetQuest(STORY_SLOT) == null)
            {
                StartStage();
            }
            return;
        }

        if (!KittyQuestManager.Instance.PostFtuQuestsEnabled
            || DateTime.Now < lastChainCompleted.Value.AddMinutes(PlayerDataManager.Instance.StoryData.StoryCooldownMinutes))
        {
            return;
        }

        StoryChain chain = storyChains.FirstOrDefault(x => x.CanTriggerNaturally && !completedChains[x.ID].Value && x.CanRunStoryChain());
        if (chain != null)
        {
            activeChainId.Value = chain.ID;
            currentStage.Value = 0;
            StartStage();
        }
    }

    void StartStage()
    {
        // The quest that StartStoryStage cancels to free the slot must not end the stage.
        startingStage = true;
        bool started = ActiveChain.StartStoryStage(CurrentStage);
        startingStage = false;

        if (started)
        {
            ActiveChain.TriggerDialogue(CurrentStage, null);
        }
    }

    /// <summary>
    /// A stage ends when its quest leaves slot 1, claimed or skipped.
    /// </summary>
    void OnQuestEnded(long id, IQuest quest, bool wasComplete)
    {
        if (id != STORY_SLOT || startingStage || !StoryChainActive)
        {
            return;
        }

        StoryChain chain = ActiveChain;
        if (chain.HasStage(CurrentStage + 1))
        {
            currentStage.Value++;
            StartStage();
            return;
        }

        completedChains[chain.ID].Value = true;
        lastChainCompleted.Value = DateTime.Now;
        activeChainId.Value = string.Empty;
        currentStage.Value = 0;
        chain.RewardForCompletion();
    }

    public StoryChain FindChainForFindable(ShopFurnitureItem findable)
    {
        return storyChains.FirstOrDefault(x => x.ChainContainsFindable(findable));
    }
}
