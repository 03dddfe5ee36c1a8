using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Furniture interaction quest factory. Generates quests that require the player to observe Kitty interacting with a piece of furniture
/// </summary>
[CreateAssetMenu(menuName = "KittyKeeper/Quests/FurnitureInteraction", fileName = "FurnitureInteractionQuestFactory.asset")]
public class FurnitureInteractionQuestFactory : KittyQuestFactory
{
	/// <summary>
	/// If true, generated quests will only complete if player is in KittyCam for the traget cat when
	/// interaction completes.
	/// </summary>
	[SerializeField]
	[Tooltip("If true, generated quests will only complete if player is in KittyCam for the traget cat when interaction completes.")]
	private bool requireObservation = false;

	/// <summary>
	/// If true, generated quests will only complete if interaction was triggered by player draging cat onto 
	/// furniture.
	/// </summary>
	[SerializeField]
	[Tooltip("If true, generated quests will only complete if interaction was triggered by player draging cat onto furniture.")]
	private bool requirePlayerTrigger = false;

	/// <summary>
	/// If set to true, interactions will only count if they take place in one of the garden areas. If false, any area is valid
	/// </summary>
	[SerializeField]
	[Tooltip("If set to true, interactions will only count if they take place in one of the garden areas. If false, any area is valid")]
	private bool requireOutdoorLocation;

	/// <summary>
	/// If true, then interaction must complete for progress to count 
	/// (NOTE: 
	/// (Scratch Post - if false then event counts when interaction begins) 
	/// (Most other interactions if false counts when FurnitureItem.IsInterested comes in contact with the interaction point))
	/// </summary>
	[SerializeField]
	[Tooltip("If true, interaction must complete to be counted. If false, interaction will count the moment it starts.")]
	private bool requireCompletion = true;


	/// <summary>
	/// Generates a quest from this factory. This creates a modifiable instance of the quest.
	/// </summary>
	/// <returns>The quest.</returns>
	public override KittyQuest GenerateQuest()
	{
		// Returns null when no cat giver or required outdoor room exists; callers must handle
		// that.
		if (!this.CanGenerateQuest())
			return null;

		FurnitureInteractionQuest quest = new FurnitureInteractionQuest();
		CommonConfigure(quest);

		quest.Configure(this.requireObservation, this.requirePlayerTrigger, this.requireCompletion, this.requireOutdoorLocation, this.QuestRequirements, this.conditions);
		return quest;
	}

	/// <summary>
	/// Is the provided quest from this KittyQuestFactory?
	/// </summary>
	/// <returns><c>true</c>, if quest from factory was ised, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is FurnitureInteractionQuest;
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

		// Quests from this factory need a cat giver; with no cat available none can be offered.
		if (KittyQuest.GetRandomQuestGiver(true).type == KittyQuest.QuestGiverItem.QuestGiverType.None)
			return false;

		// no outdoor areas are avaiable, 
		if (this.requireOutdoorLocation)
		{
			foreach (RoomManager room in HouseController.Instance.RoomsRenovated)
			{
				// One renovated outdoor room is enough; rooms are not checked for suitable
				// furniture.
				if (room.IsOutsideRoom)
				{
					// at least one outside room, so quest can be generated
					return true;
				}
			}

			// no outside areas created, dont configure the quest!
			return false;
		}

		return true;
	}


	/// <summary>
	/// Gets the supported condition types for this factory
	/// </summary>
	/// <returns>The supported condition types.</returns>
	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Cat, KittyQuest.KittyQuestCondition.ConditionType.Furniture};
	}

	/// <summary>
	/// A Quest that requires the player to watch a particular Kitty interaction with a piece of furniture.
	/// </summary>
	[Serializable]
	public class FurnitureInteractionQuest : KittyQuest
	{
		#region Data

		/// <summary>
		/// Number of times cat interacted with furniture item
		/// </summary>
		[SerializeField, JsonProperty]
		private int interactionCount;

		/// <summary>
		/// ID of furniture item this cat should interact with
		/// </summary>
		[SerializeField, JsonProperty]
		private string furnitureID;

		/// <summary>
		/// Does quest need us to observe the interaction?
		/// </summary>
		[SerializeField, JsonProperty]
		private bool requireObservation;

		/// <summary>
		/// Does quest need the player to drag cat onto item to trigger interaction?
		/// </summary>
		[SerializeField, JsonProperty]
		private bool requirePlayerTrigger;

		/// <summary>
		/// Does quest need the interaction to complete?
		/// </summary>
		[SerializeField, JsonProperty]
		private bool requireCompletion;

		/// <summary>
		/// Does quest need the interaction to take place outdoors?
		/// </summary>
		[SerializeField, JsonProperty]
		private bool requireOutdoor;

		#endregion

		#region KittyQuest

		/// <summary>
		/// Progress for this factory quest
		/// </summary>
		/// <value>The progress.</value>
		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : Mathf.Clamp01((float)interactionCount / (float)NumberRequired); } }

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

		public void Configure(bool requireObservation, bool requirePlayerTrigger, bool requireCompletion, bool requireOutdoor, PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			// Clamped to at least 1 so Progress never divides by zero; e.g. a tier range of 0 to 0
			// still needs one interaction.
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));
			this.requireObservation = requireObservation;
			this.requirePlayerTrigger = requirePlayerTrigger;
			this.requireCompletion = requireCompletion;
			this.requireOutdoor = requireOutdoor;


			// override quest giver to be a cat
			if (this.QuestGiver.type != QuestGiverItem.QuestGiverType.Cat)
			{
				// Only cats can interact with furniture, so the giver is forced to a cat.
				this.QuestGiver = GetRandomQuestGiver(true);
			}

			// Null conditions leave both cat and furniture open, matching any cat and any
			// furniture.
			if (conditions != null)
			{
				for (int i = 0; i < conditions.Length; i++)
				{
					switch (conditions[i].Type)
					{
						case KittyQuestCondition.ConditionType.Cat:
							this.assignedCat = this.ProcessCondition(conditions[i], false).Value;
							break;
						case KittyQuestCondition.ConditionType.Furniture:
							this.furnitureID = this.ProcessCondition(conditions[i], false).Value;
							break;
					}
				}
			}

			if (!string.IsNullOrEmpty(this.assignedCat))
			{
				// A named cat overrides the rolled count and needs exactly one interaction.
				NumberRequired = 1;
			}

			GenerateRequirementTerm(questRequirements);
		}


		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			if (!string.IsNullOrEmpty(this.assignedCat))
			{
				// Throws if GetKitty returns null for the assigned cat.
				this.ReplaceRequirementStringTag("{cat}", PlayerKitties.Instance.GetKitty(this.assignedCat).Name);
			}

			if (!string.IsNullOrEmpty(this.furnitureID))
			{
				// SingleOrDefault throws if two shop items share this ID, and the ItemName read
				// throws if none matches.
				this.ReplaceRequirementStringTag("{furniture}", ItemManager.Instance.ShopItems.SingleOrDefault(x => x.ItemId == this.furnitureID).ItemName);
			}
		}

		/// <summary>
		/// Raises the start quest event. Allows the subclass to handle beginning the quest
		/// </summary>
		public override void OnStartQuest()
		{
			base.OnStartQuest();

			// this instance "owns" its events from here forward
			SubscribeToEvents();
		}

		/// <summary>
		/// Raises the quest loaded event. Allows the subclass to handle loading auxiliary data from a file.
		/// NOTE: OriginalFactory WILL NOT be set when this is called.
		/// </summary>
		public override void OnQuestLoaded()
		{
			base.OnQuestLoaded();

			// this instance "owns" its events from here forward
			SubscribeToEvents();
		}

		/// <summary>
		/// Raises the end quest event. Allows the subclass to handle ending the quest
		/// </summary>
		/// <param name="wasCompleted">If set to <c>true</c> was completed.</param>
		public override void OnEndQuest(bool wasCompleted)
		{
			// unsubscribe from any events
			if (requireCompletion)
			{
				KittyController.onFurnitureInteractionComplete -= OnFurnitureInteraction;
			}
			else
			{
				KittyController.onFurnitureInteractionStarted -= OnFurnitureInteraction;
			}

			base.OnEndQuest(wasCompleted);
		}
		#endregion

		#region Quest Events

		/// <summary>
		/// Subscribe to the cat interaction events we are interested in
		/// </summary>
		private void SubscribeToEvents()
		{
			// Only one of the two events is used, so a single interaction is never counted twice.
			if (requireCompletion)
			{
				KittyController.onFurnitureInteractionComplete -= OnFurnitureInteraction;
				KittyController.onFurnitureInteractionComplete += OnFurnitureInteraction;
			}
			else
			{
				KittyController.onFurnitureInteractionStarted -= OnFurnitureInteraction;
				KittyController.onFurnitureInteractionStarted += OnFurnitureInteraction;
			}
		}

		/// <summary>
		/// Some cat has either started or completed interactring with a furniture item.
		/// Figure our if it applies to our quest
		/// </summary>
		/// <param name="kitty">Kitty.</param>
		/// <param name="furniture">Furniture.</param>
		private void OnFurnitureInteraction(KittyController kitty, FurnitureItem furniture)
		{
			// Empty cat or furniture ID means any cat or any furniture counts.
			bool isAssignedCat = string.IsNullOrEmpty(this.assignedCat) || kitty.Attributes.catId == this.assignedCat;
			bool isRequestedFurniture = string.IsNullOrEmpty(this.furnitureID) || furniture.Data.ItemId == this.furnitureID;
			bool isWatchingKitty = !this.requireObservation || MasterCamera.Instance.CurrentKittyCamKitty == kitty;
			bool isPlayerDragged = !this.requirePlayerTrigger || kitty.InteractionCausedByPlayerDrop;
			// Every enabled requirement must hold at once, e.g. a required observation fails if
			// KittyCam shows another cat.
			bool isOutdoor = !this.requireOutdoor || kitty.Room.IsOutsideRoom;

			if (isAssignedCat && isRequestedFurniture && isWatchingKitty && isPlayerDragged && isOutdoor)
			{
				// Counting continues past NumberRequired; Progress clamps to 1.
				this.interactionCount++;
				this.DataChanged(true);
			}
		}

		public override string[] GetConditionalStrings()
		{
			List<string> conditionalStrings = new List<string>();

			if (!string.IsNullOrEmpty(this.assignedCat))
			{
				conditionalStrings.Add(this.assignedCat);
			}

			if (!string.IsNullOrEmpty(this.furnitureID))
			{
				conditionalStrings.Add(this.furnitureID);
			}

			return conditionalStrings.ToArray(); ;
		}
		#endregion
	}
}
