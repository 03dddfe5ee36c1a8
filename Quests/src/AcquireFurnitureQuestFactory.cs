using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Acquire furniture quest factory. Generates quests that ask the player to buy or find a piece of furniture.
/// </summary>
public class AcquireFurnitureQuestFactory : KittyQuestFactory
{
	public override KittyQuest GenerateQuest()
	{
		if (!this.CanGenerateQuest())
			return null;

		AcquireFurnitureQuest quest = new AcquireFurnitureQuest();
		CommonConfigure(quest);

		quest.Configure(this.QuestRequirements, this.conditions);
		return quest;
	}

	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is AcquireFurnitureQuest;
	}

	/// <summary>
	/// Without a named furniture item, a random purchasable one is asked for, so one must exist.
	/// </summary>
	public override bool CanGenerateQuest(int playerLevel = -1)
	{
		if (!base.CanGenerateQuest(playerLevel))
			return false;

		return this.conditions.Any(x => x.Type == KittyQuest.KittyQuestCondition.ConditionType.Furniture && !string.IsNullOrEmpty(x.Value))
			|| ItemManager.Instance.AllPurchasableItems(true).Count > 0;
	}

	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Furniture };
	}

	public bool HasFurnitureCondition(string itemId)
	{
		return this.conditions.Any(x => x.Type == KittyQuest.KittyQuestCondition.ConditionType.Furniture && x.Value == itemId);
	}

	/// <summary>
	/// A Quest that completes once the player has acquired the requested furniture.
	/// </summary>
	[Serializable]
	public class AcquireFurnitureQuest : KittyQuest
	{
		[SerializeField, JsonProperty]
		private string furnitureID;

		/// <summary>
		/// Copies owned when the quest started; only copies gained after that count.
		/// </summary>
		[SerializeField, JsonProperty]
		private int ownedOnStart;

		[SerializeField, JsonProperty]
		private int acquired;

		[JsonIgnore]
		public string FurnitureID { get { return this.furnitureID; } }

		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : Mathf.Clamp01((float)acquired / (float)NumberRequired); } }

		[JsonIgnore]
		public override string QuestName { get { return ClassQuestName(this.GetType().Name); } }

		[JsonIgnore]
		public override string QuestHelperInfo { get { return ClassQuestHelperInfo(this.GetType().Name); } }

		public void Configure(PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));

			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i].Type == KittyQuestCondition.ConditionType.Furniture)
				{
					this.furnitureID = this.ProcessCondition(conditions[i], false).Value;
				}
			}

			GenerateRequirementTerm(questRequirements);
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			ShopItem furniture = Furniture;
			if (furniture != null)
			{
				this.ReplaceRequirementStringTag("{furniture}", furniture.ItemName);
			}
		}

		private ShopItem Furniture
		{
			get { return ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == this.furnitureID); }
		}

		public override void OnStartQuest()
		{
			base.OnStartQuest();

			ShopItem furniture = Furniture;
			this.ownedOnStart = furniture != null ? ItemManager.Instance.GetItemOwnedCount(furniture) : 0;
			this.SubscribeToEvents();
		}

		public override void OnQuestLoaded()
		{
			base.OnQuestLoaded();

			this.SubscribeToEvents();
		}

		public override void OnEndQuest(bool wasCompleted)
		{
			ItemManager.Instance.onItemOwned -= this.OnItemOwned;
			ItemManager.Instance.onItemOwnedCountChange -= this.OnItemCountChanged;
			ItemPlacement.Instance.onItemPlaced -= this.OnItemPlaced;

			base.OnEndQuest(wasCompleted);
		}

		private void SubscribeToEvents()
		{
			// Found and given items raise the owned event, other count changes the count event.
			ItemManager.Instance.onItemOwned -= this.OnItemOwned;
			ItemManager.Instance.onItemOwned += this.OnItemOwned;
			ItemManager.Instance.onItemOwnedCountChange -= this.OnItemCountChanged;
			ItemManager.Instance.onItemOwnedCountChange += this.OnItemCountChanged;
		}

		private void OnItemOwned(ShopItem item)
		{
			// A store purchase raises this as its preview starts; the bought copy is counted once placed.
			ItemPlacement.Instance.onItemPlaced -= this.OnItemPlaced;
			ItemPlacement.Instance.onItemPlaced += this.OnItemPlaced;
			OnItemCountChanged(item, ItemManager.Instance.GetItemOwnedCount(item));
		}

		private void OnItemPlaced(FurnitureItem item)
		{
			OnItemCountChanged(item.Data, ItemManager.Instance.GetItemOwnedCount(item.Data));
		}

		private void OnItemCountChanged(ShopItem item, int count)
		{
			// Progress only grows, so giving the item away later does not undo it.
			if (item.ItemId == this.furnitureID && count - this.ownedOnStart > this.acquired)
			{
				this.acquired = count - this.ownedOnStart;
				this.DataChanged(true);
			}
		}

		public override string[] GetConditionalStrings()
		{
			return new string[] { this.furnitureID };
		}
	}
}
