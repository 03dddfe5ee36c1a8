using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// FTU trigger quest factory. When generated, will produce quests that listen for specific ftu trigger to be fired
/// </summary>
[CreateAssetMenu(menuName = "KittyKeeper/Quests/FtuTriggerQuest", fileName = "FtuTriggerQuestFactory.asset")]
public class FtuTriggerQuestFactory : KittyQuestFactory
{
	/// <summary>
	/// Enum describing different FTU events
	/// </summary>
	public enum FTUQuestTrigger
	{
		KeepsakeFound,
		MovedCatIntoHouse,
		HerbertFound,
		GiveCatTreat,
		BuySeat,
		ReachLevelThree,
		GiveBootsTreat
	};

	#region Private Data

	/// <summary>
	/// Trigger to listen to for this quest
	/// </summary>
	[SerializeField]
	[Tooltip("Which trigger should generated quests be listening for.")]
	private FTUQuestTrigger trigger;

	/// <summary>
	/// Dialogue to display when the quest starts
	/// </summary>
	[SerializeField]
	private DialogueComponent[] questIntroductionDialogue;

	/// <summary>
	/// Dialogue to display when the quest ends
	/// </summary>
	[SerializeField]
	private DialogueComponent[] questCompleteDialogue;

	/// <summary>
	/// Determines if quest should drive the FTU at all.
	/// </summary>
	[SerializeField]
	private bool runFTU;

	#endregion

	#region Public Data

	/// <summary>
	/// Dialogue to display when the quest starts
	/// </summary>
	/// <value>The quest introduction dialogue.</value>
	public DialogueComponent[] QuestIntroductionDialogue => questIntroductionDialogue;

	/// <summary>
	/// Dialogue to display when the quest ends
	/// </summary>
	/// <value>The quest complete dialogue.</value>
	public DialogueComponent[] QuestCompleteDialogue => questCompleteDialogue;

	#endregion

	#region Quest Generation
	/// <summary>
	/// Returns custom configurartion parameters for this quest
	/// </summary>
	/// <value>The get custom configuration parameters.</value>
	public override object[] GetCustomConfigurationParameters
	{
		get
		{
			// Order matters: FtuTriggerQuest.CustomConfigurationTerms casts index 0 to the
			// introduction dialogue and index 1 to the completion dialogue, and accepts only an
			// array of exactly two.
			object[] dialogue = new object[] { this.questIntroductionDialogue, this.questCompleteDialogue };
			return dialogue;
		}
	}

	/// <summary>
	/// Generates a quest from this factory. This creates a modifiable instance of the quest.
	/// </summary>
	/// <returns>The quest.</returns>
	public override KittyQuest GenerateQuest()
	{
		if (!CanGenerateQuest())
			return null;

		FtuTriggerQuest quest = new FtuTriggerQuest();
		CommonConfigure(quest);

		// The trigger and runFTU are copied onto the quest here; the quest keeps its own copies,
		// so editing this asset later does not change quests already generated.
		quest.Configure(this.trigger, this.QuestRequirements, this.questIntroductionDialogue, this.questCompleteDialogue, this.runFTU, this.conditions);
		return quest;
	}

	/// <summary>
	/// Is the provided quest from this KittyQuestFactory?
	/// </summary>
	/// <returns><c>true</c>, if quest from factory was ised, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is FtuTriggerQuest;
	}

	/// <summary>
	/// A Quest that listens for a specific trigger. Completes when that trigger is fired.
	/// </summary>
	[Serializable]
	public class FtuTriggerQuest : KittyQuest
	{
		#region static

		/// <summary>
		/// Delegate called when someone notifies the system they have completed an FTU triggered quest
		/// </summary>
		/// <param name="trigger">Trigger.</param>
		public delegate void QuestTriggerDelegate(FTUQuestTrigger trigger);

		/// <summary>
		/// Delgate called when someone notifies the system they have completed an FTU triggered quest
		/// </summary>
		public static event QuestTriggerDelegate onQuestTriggerFired;

		#endregion

		#region Data

		/// <summary>
		/// Trigger to listend to for this quesst
		/// </summary>
		[SerializeField, JsonProperty]
		private FTUQuestTrigger trigger;

		/// <summary>
		/// Have we completed the triggered event?
		/// </summary>
		[SerializeField, JsonProperty]
		private bool complete;

		/// <summary>
		/// Dialogue to display when the quest starts
		/// </summary>
		private DialogueComponent[] questIntroductionDialogue;

		/// <summary>
		/// Dialogue to display when the quest ends
		/// </summary>
		private DialogueComponent[] questCompleteDialogue;

		/// <summary>
		/// Determines if quest should drive the FTU at all.
		/// </summary>
		private bool runFTU;

		#endregion

		#region KittyQuest

		/// <summary>
		/// Progress for this FTU trigger quest
		/// </summary>
		/// <value>The progress.</value>
		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : this.complete ? 1.0f : 0.0f; } }

		/// <summary>
		/// Name of this quest
		/// </summary>
		/// <value>The name of the quest.</value>
		[JsonIgnore]
		public override string QuestName
		{
			get
			{
				// The trigger name is part of the lookup key, e.g. "FtuTriggerQuest/BuySeat", so
				// renaming an enum member changes which name text is found.
				return ClassQuestName(this.GetType().Name + "/" + this.trigger.ToString());
			}
		}

		/// <summary>
		/// Quest helper info
		/// </summary>
		/// <value>The quest helper info.</value>
		[JsonIgnore]
		public override string QuestHelperInfo
		{
			get
			{
				// Helper text uses the same type-plus-trigger key as QuestName.
				return ClassQuestHelperInfo(this.GetType().Name + "/" + this.trigger.ToString());
			}
		}

		public void Configure(FTUQuestTrigger trigger, PluralStringTerm questRequirements, DialogueComponent[] questIntroductionDialogue, DialogueComponent[] questCompleteDialogue, bool runFTU, params KittyQuestCondition[] conditions)
		{
			// NumberRequired is rolled for consistency with other quests, but this quest ignores
			// it: progress is only 0 or 1.
			this.NumberRequired = UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax);
			this.runFTU = runFTU;
			this.trigger = trigger;

			// Called before the dialogues are stored; the requirement term needs neither dialogue
			// nor count.
			GenerateRequirementTerm(questRequirements);
			this.CustomConfigurationTerms(new object[] { questIntroductionDialogue, questCompleteDialogue });
		}


		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			// Always the singular form, because the quest finishes on a single trigger regardless
			// of NumberRequired.
			this.requirementString = pluralStringTerm.GetTerm(1);
		}


		/// <summary>
		/// sets quest specific configure terms
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		protected override bool CustomConfigurationTerms(params object[] parameters)
		{
			// Any other length or a null array leaves both dialogues untouched and reports false.
			if (parameters != null && parameters.Length == 2)
			{
				this.questIntroductionDialogue = (DialogueComponent[])parameters[0];
				this.questCompleteDialogue = (DialogueComponent[])parameters[1];
				return true;
			}

			return false;
		}

		/// <summary>
		/// Raises the start quest event. Allows the subclass to handle beginning the quest
		/// </summary>
		public override void OnStartQuest()
		{
			base.OnStartQuest();

			// this instance "owns" its events from here forward
			this.SubscribeToEvents();

			if (this.questIntroductionDialogue != null && this.questIntroductionDialogue.Length > 0)
			{
				// RunFTU is handed to the panel as a callback, so FTU behaviour starts only after
				// the introduction dialogue is shown; with no intro dialogue it never runs.
				Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>().ShowDialogue(DialoguePanel.DialogueCharacters.Jude, this.questIntroductionDialogue, this.RunFTU, false);
			}
		}

		/// <summary>
		/// Raises the quest loaded event. Allows the subclass to handle loading auxiliary data from a file.
		/// NOTE: OriginalFactory WILL NOT be set when this is called.
		/// </summary>
		public override void OnQuestLoaded()
		{
			base.OnQuestLoaded();

			// this instance "owns" its events from here forward
			this.SubscribeToEvents();
		}

		/// <summary>
		/// Raises the end quest event. Allows the subclass to handle ending the quest
		/// </summary>
		/// <param name="wasCompleted">If set to <c>true</c> was completed.</param>
		public override void OnEndQuest(bool wasCompleted)
		{
			base.OnEndQuest(wasCompleted);

			// Must be removed here because the event is static and would otherwise keep this quest
			// alive and counting after it ends.
			onQuestTriggerFired -= this.OnFtuQuestTrigger;

			if (wasCompleted && this.questCompleteDialogue != null && this.questCompleteDialogue.Length > 0)
			{
				Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>().ShowDialogue(DialoguePanel.DialogueCharacters.Jude, this.questCompleteDialogue);
			}

			// Runs whether or not the quest completed, so FTU highlighting is cleared on
			// abandonment too.
			ClearFTU();
		}
		#endregion

		#region Quest Events

		/// <summary>
		/// Subscribe to event we will trigger on
		/// </summary>
		private void SubscribeToEvents()
		{
			// Removing before adding keeps a single subscription when both OnStartQuest and
			// OnQuestLoaded run, or either runs twice.
			onQuestTriggerFired -= this.OnFtuQuestTrigger;
			onQuestTriggerFired += this.OnFtuQuestTrigger;
		}

		/// <summary>
		/// Some other code has told us they have completed an FTU event
		/// </summary>
		/// <param name="trigger">Trigger.</param>
		private void OnFtuQuestTrigger(FTUQuestTrigger trigger)
		{
			// Every active FTU quest receives every trigger; only a matching one marks completion
			// and saves.
			if (trigger == this.trigger)
			{
				this.complete = true;
				this.DataChanged(true);
			}

			// Outside the match check, so an already completed quest clears FTU again on any later
			// trigger.
			if (this.complete)
				ClearFTU();
		}

		#endregion

		/// <summary>
		/// Helper method to allow the rest of the system to fire any of these FTU events
		/// </summary>
		/// <param name="trigger">Trigger.</param>
		public static void TriggerFTUQuestProgress(FTUQuestTrigger trigger)
		{
			// Safe with no listeners: a trigger fired while no FTU quest is active is simply lost.
			onQuestTriggerFired?.Invoke(trigger);
		}

		public override string[] GetConditionalStrings()
		{
			return null;
		}

		/// <summary>
		/// Handles pre-determined FTU behavior once this quest has started
		/// </summary>
		private void RunFTU()
		{
			if (!this.runFTU) return;

		}

		/// <summary>
		/// Clears any FTU behaviors set by this quest once the quest has completed.
		/// </summary>
		private void ClearFTU()
		{
			if (!this.runFTU) return;

			// Only the treat trigger has FTU behaviour to undo; other triggers return without
			// effect.
			if (trigger == FTUQuestTrigger.GiveCatTreat)
			{
				Singleton<PanelManager>.Instance.GetPanel<HUDPanel>().HighlightTreat(false);
			}
		}
	}
	#endregion
}
