using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Meet cat quest factory. Generates quests that complete when the player meets new cats, or one named cat.
/// </summary>
public class MeetCatQuestFactory : KittyQuestFactory
{
	public override KittyQuest GenerateQuest()
	{
		if (!this.CanGenerateQuest())
			return null;

		MeetCatQuest quest = new MeetCatQuest();
		CommonConfigure(quest);

		quest.Configure(this.QuestRequirements, this.conditions);
		return quest;
	}

	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is MeetCatQuest;
	}

	/// <summary>
	/// A named cat the player already has cannot be met again.
	/// </summary>
	public override bool CanGenerateQuest(int playerLevel = -1)
	{
		if (!base.CanGenerateQuest(playerLevel))
			return false;

		return !this.conditions.Any(x => x.Type == KittyQuest.KittyQuestCondition.ConditionType.Cat && PlayerKitties.Instance.ContainsKittyId(x.Value));
	}

	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Cat };
	}

	/// <summary>
	/// A Quest that counts the new cats the player meets.
	/// </summary>
	[Serializable]
	public class MeetCatQuest : KittyQuest
	{
		public delegate void CatMetDelegate(CustomKittyAttributes kitty);

		private static event CatMetDelegate onCatMet;

		/// <summary>
		/// Cat to meet; empty means any new cat counts.
		/// </summary>
		[SerializeField, JsonProperty]
		private string catID;

		[SerializeField, JsonProperty]
		private int catsMet;

		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : Mathf.Clamp01((float)catsMet / (float)NumberRequired); } }

		[JsonIgnore]
		public override string QuestName { get { return ClassQuestName(this.GetType().Name); } }

		[JsonIgnore]
		public override string QuestHelperInfo { get { return ClassQuestHelperInfo(this.GetType().Name); } }

		public void Configure(PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));

			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i].Type == KittyQuestCondition.ConditionType.Cat)
				{
					// Used raw: an empty value means any cat, not one the player already has.
					this.catID = conditions[i].Value;
				}
			}

			if (!string.IsNullOrEmpty(this.catID))
			{
				NumberRequired = 1;
			}

			GenerateRequirementTerm(questRequirements);
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			KittyItem kitty = string.IsNullOrEmpty(this.catID) ? null : KittyManager.Instance.GetKittyItem(this.catID);
			if (kitty != null)
			{
				this.ReplaceRequirementStringTag("{cat}", kitty.Attributes.Name);
			}
		}

		/// <summary>
		/// Called wherever the player meets a cat for the first time.
		/// </summary>
		public static void NewCatMet(CustomKittyAttributes kitty)
		{
			onCatMet?.Invoke(kitty);
		}

		public override void OnStartQuest()
		{
			base.OnStartQuest();

			this.SubscribeToEvents();
		}

		public override void OnQuestLoaded()
		{
			base.OnQuestLoaded();

			this.SubscribeToEvents();
		}

		public override void OnEndQuest(bool wasCompleted)
		{
			onCatMet -= this.OnCatMet;

			base.OnEndQuest(wasCompleted);
		}

		private void SubscribeToEvents()
		{
			onCatMet -= this.OnCatMet;
			onCatMet += this.OnCatMet;
		}

		private void OnCatMet(CustomKittyAttributes kitty)
		{
			if (string.IsNullOrEmpty(this.catID) || kitty.catId == this.catID)
			{
				this.catsMet++;
				this.DataChanged(true);
			}
		}

		public override string[] GetConditionalStrings()
		{
			return new string[] { this.catID };
		}
	}
}
