using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Furniture giveaway quest factory. Generates kitty quests that require the player to donate a single piece of furniture to them.
/// </summary>
[CreateAssetMenu(menuName = "KittyKeeper/Quests/FurnitureGiveaway", fileName = "FurnitureGiveawayQuestFactory.asset")]
public class FurnitureGiveawayQuestFactory : KittyQuestFactory
{
	/// <summary>
	/// Generates a quest from this factory. This creates a modifiable instance of the quest.
	/// </summary>
	/// <returns>The quest.</returns>
	public override KittyQuest GenerateQuest()
	{
		// Unlike other factories this does not check CanGenerateQuest first, so callers decide
		// availability.
		FurnitureGiveawayQuest quest = new FurnitureGiveawayQuest();
		CommonConfigure(quest);

		quest.Configure(this.QuestRequirements, this.conditions);
		return quest;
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

		// need at least one piece of furniture to be available
		if (ItemManager.Instance.AllPurchasableItems(true).Count <= 0)
			return false;

		return true;
	}


	/// <summary>
	/// Is the provided quest from this KittyQuestFactory?
	/// </summary>
	/// <returns><c>true</c>, if quest from factory was ised, <c>false</c> otherwise.</returns>
	/// <param name="quest">Quest.</param>
	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is FurnitureGiveawayQuest;
	}

	/// <summary>
	/// Gets the supported condition types for this factory
	/// </summary>
	/// <returns>The supported condition types.</returns>
	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Furniture };
	}

	/// <summary>
	/// A Quest that prompts the player to donate a single piece of furniture to a kitty. 
	/// </summary>
	[Serializable]
	public class FurnitureGiveawayQuest : KittyQuest
	{
		#region Data

		/// <summary>
		/// Furniture to donate
		/// </summary>
		[SerializeField, JsonProperty]
		private string furnitureID;

		/// <summary>
		/// Have we completed this quest - ie. has the player donated the furniture
		/// </summary>
		[SerializeField, JsonProperty]
		private bool donated;

		#endregion

		#region KittyQuest

		/// <summary>
		/// Progress for this factory quest
		/// </summary>
		/// <value>The progress.</value>
		public override float Progress { get { return this.forceComplete ? 1.0f : this.donated ? 1.0f : 0.0f; } }

		/// <summary>
		/// Name of this quest
		/// </summary>
		/// <value>The name of the quest.</value>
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
		public override string QuestHelperInfo
		{
			get
			{
				return ClassQuestHelperInfo(this.GetType().Name);
			}
		}

		public void Configure(PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			this.NumberRequired = UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax);

			// override quest giver to be a character
			if (this.QuestGiver.type != QuestGiverItem.QuestGiverType.Character)
			{
				// The donation prompt addresses a character, so non-character givers are replaced.
				this.QuestGiver = GetRandomQuestGiver(false, true);
			}

			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i].Type == KittyQuestCondition.ConditionType.Furniture)
				{
					// If several furniture conditions exist, the last one wins.
					this.furnitureID = this.ProcessCondition(conditions[i], false).Value;
				}
			}


			GenerateRequirementTerm(questRequirements);
		}


		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			// Pluralised by NumberRequired, since the donation removes that many items.
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			if (!string.IsNullOrEmpty(this.furnitureID))
			{
				// Throws if the ID is not among the shop items, because FirstOrDefault yields null
				// before ItemName is read.
				this.ReplaceRequirementStringTag("{furniture}", ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == this.furnitureID).ItemName);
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
			base.OnEndQuest(wasCompleted);

			ItemManager.Instance.onItemOwnedCountChange -= this.OnItemCountChanged;
		}
		#endregion

		#region Quest Events

		/// <summary>
		/// Subscribe to events we want to listen to for item count changes.
		/// Used to refresh the quest when owned furniture changes
		/// </summary>
		private void SubscribeToEvents()
		{
			ItemManager.Instance.onItemOwnedCountChange -= this.OnItemCountChanged;
			ItemManager.Instance.onItemOwnedCountChange += this.OnItemCountChanged;
		}

		/// <summary>
		/// Item count has changed. Pass on data changed flag for UI
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="count">Count.</param>
		private void OnItemCountChanged(ShopItem item, int count)
		{
			// false marks a UI refresh only; progress itself changes just through TryDonate.
			this.DataChanged(false);
		}

		/// <summary>
		/// Try to fulfil this item request. Only removes item from stock and completes the quest when player has enough of the requested furniture
		/// </summary>
		public void TryDonate()
		{
			var givenItem = ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == this.furnitureID);
			// An unknown or empty furniture ID makes the call a silent no-op.
			if (givenItem == null) return;

			if (ItemManager.Instance.GetItemOwnedCount(givenItem) < this.NumberRequired)
			{
				var messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.TitleAndMessage, Translation.Get("Panels/Common/Term/OhNo!"), Translation.Get(GetDeficitMessageTerm(this.GetType().Name)));
			}
			else
			{
				// The format expects {0} as the count and {1} as the item name.
				var messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.AreYouSure, string.Format(Translation.Get(GetDonationMessageTerm(this.GetType().Name)), this.NumberRequired, givenItem.ItemName));
				messagePanel.SetMessageDelegate(() =>
				{
					// Runs only when the player confirms; the ownership check was made before the
					// prompt, so the count may have changed by then.
					this.donated = true;

					// remove furniture now!
					ItemManager.Instance.RemoveItemOwned(givenItem, this.NumberRequired);

					this.DataChanged(true);
				});
			}
		}
		#endregion

		public override string[] GetConditionalStrings()
		{
			return new string[] { this.furnitureID };
		}
	}
}
