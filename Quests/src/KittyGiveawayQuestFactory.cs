using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Kitty giveaway quest factory. Generates quests that ask the player to send a cat to visit a character for a while.
/// </summary>
public class KittyGiveawayQuestFactory : KittyQuestFactory
{
	public override KittyQuest GenerateQuest()
	{
		if (!this.CanGenerateQuest())
			return null;

		KittyGiveawayQuest quest = new KittyGiveawayQuest();
		CommonConfigure(quest);

		quest.Configure(this.QuestRequirements, this.conditions);
		return quest;
	}

	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is KittyGiveawayQuest;
	}

	/// <summary>
	/// Only common cats can be sent, so the player needs one.
	/// </summary>
	public override bool CanGenerateQuest(int playerLevel = -1)
	{
		if (!base.CanGenerateQuest(playerLevel))
			return false;

		return PlayerKitties.Instance.GetCollectionWithRarity(KittyController.Rarity.Common).Count > 0;
	}

	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.PersonalityTrait };
	}

	/// <summary>
	/// A Quest that completes when the player sends a cat to visit the quest giver. The cat comes
	/// back after the giveaway duration (HouseController.CheckCatsFromGiveawayQuests).
	/// </summary>
	[Serializable]
	public class KittyGiveawayQuest : KittyQuest, KittyQuest.IPersonalityConditioned
	{
		[SerializeField, JsonProperty]
		private string personalityTrait;

		[SerializeField, JsonProperty]
		private bool givenAway;

		[JsonIgnore]
		public string PersonalityTrait { get { return this.personalityTrait; } }

		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : this.givenAway ? 1.0f : 0.0f; } }

		[JsonIgnore]
		public override string QuestName { get { return ClassQuestName(this.GetType().Name); } }

		[JsonIgnore]
		public override string QuestHelperInfo { get { return ClassQuestHelperInfo(this.GetType().Name); } }

		public void Configure(PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			this.NumberRequired = 1;

			// The cat visits a character, so other givers are replaced.
			if (this.QuestGiver.type != QuestGiverItem.QuestGiverType.Character)
			{
				this.QuestGiver = GetRandomQuestGiver(false, true);
			}

			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i].Type == KittyQuestCondition.ConditionType.PersonalityTrait)
				{
					this.personalityTrait = this.ProcessCondition(conditions[i], false).Value;
				}
			}

			GenerateRequirementTerm(questRequirements);
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			if (!string.IsNullOrEmpty(this.personalityTrait))
			{
				this.ReplaceRequirementStringTag("{personality}", KittyManager.Instance.TranslateTrait(this.personalityTrait));
			}
		}

		/// <summary>
		/// Common cats at home can be sent, with the quest's personality if it names one.
		/// </summary>
		public bool IsCatValid(CustomKittyAttributes kitty)
		{
			return kitty.rarity == KittyController.Rarity.Common && !kitty.exploring
				&& (string.IsNullOrEmpty(this.personalityTrait) || kitty.personalities == this.personalityTrait);
		}

		public void GiveawayKitty(CustomKittyAttributes kitty)
		{
			// The cat leaves the collection, keeping its room, and is stamped so it returns later.
			kitty.giveawayStart = DateTime.Now;
			PlayerKitties.Instance.RemoveCatFromCollection(kitty, false);
			PlayerKitties.Instance.KittiesOnVisitingQuests.Add(kitty);
			PlayerKitties.Instance.SaveVisitingQuestCats();

			this.givenAway = true;
			this.DataChanged(true);
		}

		public override string[] GetConditionalStrings()
		{
			return null;
		}
	}
}
