/*
 * Defines a story chain asset: an ordered series of quest stages, each with a speaker and
 * dialogue. The chain is gated by player level, an owned location, owned special kitties, and
 * whether the first stage's quest can be generated. Stage quests are started under the fixed quest
 * key 1L. RewardForCompletion uses that same key to find the quest cell that reward claims are
 * positioned from. ChainContainsFindable reports whether a furniture item can be obtained through
 * any stage or through the final reward.
 */
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;

[CreateAssetMenu(menuName = "KittyKeeper/StoryChain/New Story Chain", fileName = "New Story Chain.asset")]
public class StoryChain : ScriptableObject
{
    [System.Serializable]
    public struct StoryRewards
    {
        public DialoguePanel.DialogueCharacters rewardStringCharacter;
        public string rewardString;
        public string rewardDialogueTerm;

        public ScrapbookItem scrapbook;
        public ShopFurnitureItem furniture;
        public ShopHatItem hat;
        public Reward generalRewards;


        public string RewardDialogueText { get { return Translation.Get(rewardDialogueTerm); } }
        /// <summary>
        /// True unless both rewardString and rewardDialogueTerm are empty. RewardForCompletion uses
        /// it to decide whether to show the reward dialogue.
        /// </summary>
        public bool HasRewardDialogue { get { return !(string.IsNullOrEmpty(rewardString) && string.IsNullOrEmpty(rewardDialogueTerm)); } }
        public string RewardDialogueTerm { get { return rewardDialogueTerm; } }
    }

    [System.Serializable]
    public struct ChainLink
    {
        public KittyQuestFactory quest;
        public DialoguePanel.DialogueCharacters character;
        public DialogueComponent[] dialogue;
    }

    [SerializeField]
    private string id;
    [SerializeField]
    private string displayName;
    [SerializeField]
    private int minLevel;
    [SerializeField]
    private LocationItem requiredLocation;
    [SerializeField]
    private KittyItem[] requiredSpecials;

    [SerializeField]
    private ChainLink[] storyLinks;

    [SerializeField]
    private StoryRewards reward;

    [SerializeField]
    [Tooltip("If specified, this furniture item will be used as the image on the overview page, overriding any other image selection.")]
    private ShopFurnitureItem overrideFurnitureDisplay;

    [SerializeField]
    private bool canTriggerNaturally = true;

    public string ID { get { return id; } }
    /// <summary>
    /// Passes the asset's name, not its id, with a key pattern that has a {0} slot. Renaming the
    /// asset therefore changes the translation that is looked up.
    /// </summary>
    public string DisplayName { get { return Translation.Get("StoryChains/{0}/DisplayName", name); } }
    public int MinLevel { get { return minLevel; } }
    public ChainLink[] StoryLinks { get { return storyLinks; } }
    public bool CanTriggerNaturally { get { return canTriggerNaturally; } }

    public StoryRewards Reward { get { return reward; } }
    public ShopFurnitureItem OverrideFurnitureDisplay { get { return overrideFurnitureDisplay; } }
    public int ChainLength { get { return storyLinks.Length; } }

    /// <summary>
    /// Valid stage indices run from 0 to ChainLength - 1. A three-link chain accepts 0, 1 and 2 and
    /// rejects 3 and -1.
    /// </summary>
    public bool HasStage(int stage)
    {
        return stage >= 0 && stage < storyLinks.Length;
    }

    /// <summary>
    /// Stops at the first failed check, in this order: player level, ownership of the required
    /// location, ownership of every required special kitty, and whether the first link's quest can
    /// be generated. A null requiredLocation skips the location check, and an empty
    /// requiredSpecials array passes.
    /// </summary>
    public bool CanRunStoryChain()
    {
        if (PlayerLevel.Instance.Level < minLevel)
        {
            return false;
        }

        if (requiredLocation != null && !LocationInventory.Instance.ContainsItem(requiredLocation.Id))
        {
            return false;
        }

        for (int i = 0; i < requiredSpecials.Length; ++i)
        {
            if (PlayerKitties.Instance.GetKitty(requiredSpecials[i].Attributes.catId) == null)
            {
                return false;
            }
        }

        if (!storyLinks[0].quest.CanGenerateQuest(-1))
        {
            return false;
        }

        return true;
    }

    public bool StartStoryStage(int stage)
    {
        if (!HasStage(stage))
        {
            return false;
        }

        var factory = storyLinks[stage].quest;

        // Any quest already held under key 1L is cancelled with CancelWithoutSkipping before the
        // new stage's quest is started under that same key.
        var pendingStoryChainQuest = KittyQuestManager.Instance.Quests.GetQuest(1L);
        if (pendingStoryChainQuest != null)
        {
            TorvaRa.MKLog.Log("Cancelling without skip to push through pending story chain quest.", "yellow");
            KittyQuestManager.Instance.CancelWithoutSkipping(1L);
        }

        var questID = KittyQuestManager.Instance.Quests.StartQuest(this.storyLinks[stage].quest.GenerateQuest(), 1L);
        if (questID == -1)
        {
            TorvaRa.MKLog.Log("Story chain quest failed to start.", "red");
        }
        else
        {
            TorvaRa.MKLog.Log("Story chain quest started.", "green");
        }
        return questID != -1;
    }

    public void TriggerDialogue(int stage, DialoguePanel.DialogueCompleteDelegate onComplete)
    {
        // Dialogue is shown only for a valid stage whose first dialogue entry has text. Otherwise
        // nothing is shown and onComplete is never called, so callers cannot rely on the callback
        // to continue.
        if (HasStage(stage) && storyLinks[stage].dialogue != null && storyLinks[stage].dialogue.Length > 0 && storyLinks[stage].dialogue[0].HasText)
        {
            var panel = PanelManager.Instance.GetPanel<DialoguePanel>();
            panel.ShowDialogue(this.storyLinks[stage].character, storyLinks[stage].dialogue, onComplete);
        }
    }

    public void RewardForCompletion(bool silent = false)
    {
        // The silent path grants every reward without sound, panels, dialogue or analytics, and
        // claims general rewards at Vector3.zero with the last argument false. The normal path
        // passes true and a screen position.
        if (silent)
        {
            if (this.reward.scrapbook != null)
            {
                ScrapbookInventory.Instance.AddItem(this.reward.scrapbook.ID);
            }
            if (this.reward.furniture != null)
            {
                ItemManager.Instance.SetItemOwned(this.reward.furniture, 1, false);
            }
            if (this.reward.hat != null)
            {
                HatManager.Instance.SetHatUnlocked(this.reward.hat);
                HatManager.Instance.IncreaseHatOwned(this.reward.hat);
            }
            for (int i = 0; i < reward.generalRewards.Rewards.Count; ++i)
            {
                this.reward.generalRewards.Claim(i, Vector3.zero, false);
            }
        }
        else
        {
            TorvaRa.MKAudioManager.Play("StoryComplete", Utils.SoundLibraries.Sounds);

            UnlockSpecialPanel unlockSpecialPanel = null;
            // The furniture and hat branches share unlockSpecialPanel. When both are set, the hat
            // panel is the one the dialogue callback later shows.
            if (this.reward.furniture != null)
            {
                unlockSpecialPanel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
                unlockSpecialPanel.ConfigureShopItem(this.reward.furniture, StoryMomentManager.Instance.AllTutorialGroupsCompleted(), false, true, false);
            }
            if (this.reward.hat != null)
            {
                unlockSpecialPanel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
                unlockSpecialPanel.ConfigureHatItem(reward.hat, false);
            }

            // A scrapbook reward takes precedence over reward dialogue. Only the dialogue branch's
            // completion callback calls Show on the unlock panel.
            if (reward.scrapbook != null)
            {
                ScrapbookInventory.Instance.AddItem(reward.scrapbook.ID);
                var collectableInfoPanel = PanelManager.Instance.GetPanel<CollectableInfoPanel>();
                if (collectableInfoPanel != null)
                {
                    collectableInfoPanel.Configure(reward.scrapbook);
                }
            }
            else if (reward.HasRewardDialogue)
            {
                DialoguePanel dialoguePanel = PanelManager.Instance.GetPanel<DialoguePanel>();
                dialoguePanel.ShowDialogue(this.reward.rewardStringCharacter, new DialogueComponent()
                {
                    text = reward.RewardDialogueText, term = reward.RewardDialogueTerm, expression = DialoguePanel.Expressions.Neutral
                }, () =>
                {
                    if (unlockSpecialPanel != null)
                    {
                        unlockSpecialPanel.Show();
                    }
                });
            }

            // Claims start from the screen centre by default, for example (540, 960, 0) on a
            // 1080x1920 screen. They move to the on-screen position of the quest cell for key 1L
            // when that cell exists.
            Vector3 defaultVector = new Vector3(Screen.width, Screen.height, 0f) * 0.5f;
            QuestPopupCell questCell = PanelManager.Instance.GetPanel<QuestPopupPanel>().GetQuestCell(1L);
            if (questCell != null)
            {
                Canvas canvas = questCell.transform.GetComponentInParent<Canvas>(true);
                // Uses the canvas's world camera, or Camera.main when that is null. z is cleared
                // afterwards so the point stays a flat screen position, like the default.
                Camera cam = canvas.worldCamera ?? Camera.main;
                defaultVector = cam.WorldToScreenPoint(questCell.transform.position);
                defaultVector.z = 0f;
            }
            for (int i = 0; i < reward.generalRewards.Rewards.Count; ++i)
            {
                this.reward.generalRewards.Claim(i, defaultVector, true);
            }

            Dictionary<string, object> kittyEventdata = new Dictionary<string, object> { { "story_name", this.ID } };
            TorvaRa.MKAnalytics.ReportKittyEvent("story_complete", kittyEventdata);
        }
    }

    /// <summary>
    /// Checks each link for a matching acquire-furniture condition (only on
    /// AcquireFurnitureQuestFactory links) or a matching furniture reward in its quest. After the
    /// links, it checks the chain's final furniture reward. The first hit returns true.
    /// </summary>
    public bool ChainContainsFindable(ShopFurnitureItem findable)
    {
        foreach (var link in this.storyLinks)
        {
            if (link.quest is AcquireFurnitureQuestFactory && (link.quest as AcquireFurnitureQuestFactory).HasFurnitureCondition(findable.ItemId))
            {
                return true;
            }
            else if (link.quest.ContainsFurnitureReward(findable))
            {
                return true;
            }
        }
        if (reward.furniture != null && reward.furniture == findable)
        {
            return true;
        }

        return false;
    }

    public string GetBulletPointString(int stage)
    {
        // Reads term 1 of the stage quest's requirements. The stage index is not range-checked
        // here, so pass an index that HasStage accepts.
        return this.storyLinks[stage].quest.QuestRequirements.GetTerm(1);
    }
}
