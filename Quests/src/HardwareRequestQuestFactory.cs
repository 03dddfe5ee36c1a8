using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hardware quest factory. Generates quests that ask player to donate hardware item to an NPC
/// </summary>
[CreateAssetMenu(menuName = "KittyKeeper/Quests/HardwareQuest", fileName = "HardwareQuestFactory.asset")]
public class HardwareRequestQuestFactory : KittyQuestFactory
{
	/// <summary>
	/// Possible Quest string that be used for a Hardware Request. "such as {hardware} so that I can..."
	/// Here we can add more options to this dynamic quest which allows us to add more variety in our quests
	/// </summary>
	[SerializeField]
	private QuestStrings hardwareQuestStrings;

	/// <summary>
	/// Generates a quest from this factory. This creates a modifiable instance of the quest.
	/// </summary>
	/// <returns>The quest.</returns>
	public override KittyQuest GenerateQuest()
	{
		if (!this.CanGenerateQuest())
			return null;

		HardwareRequestQuest quest = new HardwareRequestQuest ();
		CommonConfigure(quest);

		// -1 selects the legacy single requirement when the factory's own strings are both set;
		// otherwise a random hardware string is picked and its index saved.
		int index = QuestRequirements.HasBothStrings ? -1 : this.hardwareQuestStrings.GetRandomQuestRequirementsIndex ();
		quest.Configure(GetQuestRequirements(index), index, this.conditions);
		return quest;
	}

	/// <summary>
	/// Quest requirment strings chosen. Check if we have legacy requirement string first. If 
	/// not, update with hardware quest strings. This way old quest factories will still
	/// suport these Hardware requests
	/// </summary>
	/// <returns>The quest requirements.</returns>
	public PluralStringTerm GetQuestRequirements(int index = -1)
	{
		if (this.QuestRequirements.HasBothStrings)
			return this.QuestRequirements;
		// The index is stored in the quest, so the same text can be rebuilt after loading.
		return this.hardwareQuestStrings.GetQuestString (index);
	}

	/// <summary>
	/// Is the provided quest from this KittyQuestFactory?
	/// </summary>
	/// <returns><c>true</c>, if quest from factory was ised, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is HardwareRequestQuest;
	}
		
	/// <summary>
	/// Determine whether we can generate a quest for the input parameter evaluated match factors.
	/// </summary>
	/// <returns><c>true</c>, if generate quest was caned, <c>false</c> otherwise.</returns>
	/// <param name="evalMatchFactor">Evaluate match factor.</param>
	public override bool CanGenerateQuest(int playerLevel = -1)
	{
		if (!base.CanGenerateQuest(playerLevel))
			return false;

		// only generate this quest after all tutorials
		return StoryMomentManager.Instance.AllTutorialGroupsCompleted();
	}

	/// <summary>
	/// Gets the supported condition types for this factory
	/// </summary>
	/// <returns>The supported condition types.</returns>
	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Hardware };
	}

	/// <summary>
	/// A Quest that requires the player to donate a piece of hardware to an NPC
	/// </summary>
	[Serializable]
	public class HardwareRequestQuest : KittyQuest
	{
		#region Data

		/// <summary>
		/// Hardware type required for quest
		/// </summary>
		[SerializeField, JsonProperty]
		private string hardwareItem;

		/// <summary>
		/// How much hardware has player donated to quest
		/// </summary>
		[SerializeField, JsonProperty]
		private int donated;

		/// <summary>
		/// In the event that we want multiple quest strings for Hardware Request Quests, this 
		/// is the index of which quest string to use for this quest. If -1, default is 
		/// to use the single quest string legacy data. This data is saved in HardwareRequestQuest
		/// object so that when loading, we know which quest string to start with.
		/// </summary>
		[SerializeField, JsonProperty]
		private int hardwareQuestStringIndex = -1;


		#endregion

		/// <summary>
		/// Hardware type required for quest
		/// </summary>
		/// <value>The name of the hardware.</value>
		public string HardwareName => this.hardwareItem;

		#region KittyQuest

		/// <summary>
		/// Progress for this Hardawre Request quest
		/// </summary>
		/// <value>The progress.</value>
		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : Mathf.Clamp01((float)donated / (float)NumberRequired); } }

		/// <summary>
		/// Name of this quest
		/// </summary>
		/// <value>The name of the quest.</value>
		[JsonIgnore]
		public override string QuestName
		{
			get
			{
				return ClassQuestName(this.GetType().Name);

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
				return ClassQuestHelperInfo(this.GetType().Name);
			}
		}

		public void Configure(PluralStringTerm questRequirements, int hardwareQuestStringIndex, params KittyQuestCondition[] conditions)
		{
			// At least 1 so Progress never divides by zero.
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));
			this.hardwareQuestStringIndex = hardwareQuestStringIndex;

			// override quest giver to be a character
			if (this.QuestGiver.type != QuestGiverItem.QuestGiverType.Character)
			{
				this.QuestGiver = GetRandomQuestGiver(false, true);
			}

			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i].Type == KittyQuestCondition.ConditionType.Hardware)
				{
					// Used raw, unlike the other quests which pass conditions through
					// ProcessCondition.
					this.hardwareItem = conditions[i].Value;
				}
			}

			GenerateRequirementTerm(questRequirements);
		}

		/// <summary>
		/// This recreates the original requirement string based on the set 
		/// quest string index and hardware type. Previously this was handled in 
		/// the configure call, but we need call this after a quest is instanced
		/// if loading from file
		/// </summary>
		/// <returns>The requirement string.</returns>
		protected override bool GenerateRequirementString()
		{
			// cant generate requirement string without factory
			if (this.OriginalFactory == null)
				return false;

			// Cast assumes the original factory is a HardwareRequestQuestFactory; any other type
			// throws.
			GenerateRequirementTerm(((HardwareRequestQuestFactory)this.OriginalFactory).GetQuestRequirements(this.hardwareQuestStringIndex));

			if (string.IsNullOrEmpty(this.requirementString))
				return false;

			return true;
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);

			// A random Normal hardware is picked once and saved, so later rebuilds keep the same
			// item.
			if (string.IsNullOrEmpty(this.hardwareItem))
			{
				// hardware item wasn't chosen because quest factory is tutorial quest. assign a random hardware
				this.hardwareItem = HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Normal).RandomItem().ID;
			}

			// Runs after hardwareItem is guaranteed set so the {hardware} tag below always has an
			// item.
			this.ReplaceCountAndCharacterTags(null);

			if (!string.IsNullOrEmpty(this.hardwareItem))
			{
				MaterialItem hardware = HardwareManager.Instance.GetHardwareItemWithName(this.hardwareItem);
				// Hardware text depends on count, e.g. a singular or plural wording for
				// numberRequired.
				this.ReplaceRequirementStringTag("{hardware}", hardware.QuestRequirementForCount(this.numberRequired));
			}
		}

		/// <summary>
		/// Raises the start quest event. Allows the subclass to handle beginning the quest
		/// </summary>
		public override void OnStartQuest()
		{
			base.OnStartQuest();

			// this instance "owns" its events from here forward
			this.SubscribeToEvents();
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
			// Both handlers are removed before base ending so no hardware change refreshes an
			// ended quest.
			HardwareManager.Instance.onHardwareAdded -= this.OnHardwareAdded;
            HardwareManager.Instance.onHardwareRemoved -= this.OnHardwareRemoved;

			base.OnEndQuest(wasCompleted);
		}
        #endregion


		#region Quest Events

        /// <summary>
        /// Check for a corrupted save file in which the ParkingLot Patch Up story quest has incorrect target #s
        /// </summary>
		private void CheckForParkingLotPatchUpStoryQuestIssue ()
        {
            // Only character story quests in an active story chain are patched.
            bool isStoryQuest = this.questClass == QuestClasses.Character && Singleton<StoryChainController>.Instance != null && Singleton<StoryChainController>.Instance.StoryChainActive;
			if (!isStoryQuest)
            {
                return;
            }

			// Quests saved with 100 for this title are lowered to 10 before donating; the new
			// value is saved on the next DataChanged.
			if (this.questTitle.Equals("ParkingLotPatchUp_4") && this.numberRequired == 100)
			{
			    this.numberRequired = 10;
			}
		}


		/// <summary>
		/// Try to fulfil this item request. Only removes items from stock and completes the quest when player has enough.
		/// </summary>
		public void TryDonate()
		{
            // Must run before the deficit check so a patched count is what is compared and spent.
            CheckForParkingLotPatchUpStoryQuestIssue();

			MaterialItem hardware = HardwareManager.Instance.GetHardwareItemWithName(this.hardwareItem);
            string hwq = hardware.QuestRequirementForCount(this.numberRequired);

			// Deficit is needed minus owned, e.g. 10 needed with 7 owned shows a deficit of 3.
			int hardwareDeficit = this.numberRequired - HardwareManager.Instance.GetHardwareCount(hardware);
			if (hardwareDeficit > 0)
			{
				MessagePanel panel = MessagePanel.ShowMessage(MessagePanel.MessageType.TitleAndMessage, Translation.Get("Panels/Common/Term/OhNo!"), string.Format(Translation.Get(GetDeficitMessageTerm(this.GetType().Name)), hardwareDeficit, hwq));
				panel.Show();
			}
			else
			{
                CharacterItem character = CharacterManager.GetCharacter(this.QuestGiver.identifier);
                if (character != null)
                {
                    // Format expects {0} character name, {1} count, {2} hardware text.
                    CharacterMessagePanel panel = CharacterMessagePanel.ShowDonationMessage(character.Sprite, string.Format(Translation.Get(GetDonationMessageTerm(this.GetType().Name)), character.Name, this.numberRequired, hwq), hardware.Sprite, this.numberRequired);
                    panel.SetMessageDelegate(() =>
                    {
                        HardwareManager.Instance.SpendHardware(hardware, NumberRequired);
                        // Set to the full amount in one step, so progress jumps straight to 1.
                        donated = this.NumberRequired;
                        DataChanged(true);
                    });
                }
                else
                {
                    Debug.LogErrorFormat("Unable to locate character: {0}", QuestGiver.identifier);
                }
			}
		}

		/// <summary>
		/// Subscribe to hardware changed events
		/// </summary>
		private void SubscribeToEvents()
		{
			// Remove-then-add keeps one subscription each across start and load.
			HardwareManager.Instance.onHardwareAdded -= this.OnHardwareAdded;
			HardwareManager.Instance.onHardwareAdded += this.OnHardwareAdded;

			HardwareManager.Instance.onHardwareRemoved -= this.OnHardwareRemoved;
			HardwareManager.Instance.onHardwareRemoved += this.OnHardwareRemoved;
		}
            
		/// <summary>
		/// Hardware store count has changed. Pass on data changed flag for UI
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="count">Count.</param>
		private void OnHardwareAdded(MaterialItem item, int count)
		{
			// Only the requested hardware triggers a UI refresh, which does not save.
			if (item.ID == this.hardwareItem)
			{
				this.DataChanged(false);
			}
		}

        /// <summary>
        /// Player has paid for item and it's count is changed. pass on data changed
        /// flag for UI
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="count">Count.</param>
        private void OnHardwareRemoved(MaterialItem item, int count)
        {
            if (item.ID == this.hardwareItem)
            {
                this.DataChanged(false);
            }
        }

		public override string[] GetConditionalStrings()
		{
			return new string[] { this.hardwareItem };
		}
		#endregion
	}
}
