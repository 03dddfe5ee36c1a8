/*
 * Builds exploration quests and counts their progress. The factory refuses to build while the
 * player has no location; otherwise it creates a quest, applies the shared setup and then
 * Configure, which picks the required count and stores any location, personality or interest
 * condition before filling the requirement text. Once the quest is started or loaded it listens to
 * ExplorationManager. A matching cat is added to trackedCats when it sets out, and one exploration
 * is counted when a tracked cat comes back and is removed. Ending the quest stops the listening.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Exploration quest factory. Generates quests that ask the player to send cats exploring, to one location or with one personality or interest if the quest names them.
/// </summary>
public class ExplorationQuestFactory : KittyQuestFactory
{
	public override KittyQuest GenerateQuest()
	{
		// Callers get null when the base rules or the location check refuse.
		if (!this.CanGenerateQuest())
			return null;

		ExplorationQuest quest = new ExplorationQuest();
		CommonConfigure(quest);

		quest.Configure(this.QuestRequirements, this.conditions);
		return quest;
	}

	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		// Ownership is decided by the quest's runtime type alone.
		return quest is ExplorationQuest;
	}

	/// <summary>
	/// The player needs a location to explore.
	/// </summary>
	public override bool CanGenerateQuest(int playerLevel = -1)
	{
		if (!base.CanGenerateQuest(playerLevel))
			return false;

		// With no location items owned, no cat could be sent, so no quest is offered.
		return LocationInventory.Instance.GetItems().Count > 0;
	}

	public override KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		// These are the three condition types that Configure reads; any other type passed to it is
		// ignored.
		return new KittyQuest.KittyQuestCondition.ConditionType[] { KittyQuest.KittyQuestCondition.ConditionType.Location, KittyQuest.KittyQuestCondition.ConditionType.PersonalityTrait, KittyQuest.KittyQuestCondition.ConditionType.CatInterests };
	}

	/// <summary>
	/// A Quest that counts the explorations of valid cats: a cat is tracked when it sets out and
	/// counted when it comes back.
	/// </summary>
	[Serializable]
	public class ExplorationQuest : KittyQuest, KittyQuest.IPersonalityConditioned, KittyQuest.ICatInterestConditioned
	{
		[SerializeField, JsonProperty]
		private string locationID;

		[SerializeField, JsonProperty]
		private string personalityTrait;

		[SerializeField, JsonProperty]
		private string catInterest;

		[SerializeField, JsonProperty]
		private List<string> trackedCats = new List<string>();

		[SerializeField, JsonProperty]
		private int explorationsCompleted;

		[JsonIgnore]
		public string LocationID { get { return this.locationID; } }

		[JsonIgnore]
		public string PersonalityTrait { get { return this.personalityTrait; } }

		[JsonIgnore]
		public string CatInterest { get { return this.catInterest; } }

		/// <summary>
		/// For example, 3 explorations against 2 required gives 1.5, which is clamped to 1.
		/// </summary>
		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : Mathf.Clamp01((float)explorationsCompleted / (float)NumberRequired); } }

		[JsonIgnore]
		public override string QuestName { get { return ClassQuestName(this.GetType().Name); } }

		[JsonIgnore]
		public override string QuestHelperInfo { get { return ClassQuestHelperInfo(this.GetType().Name); } }

		public void Configure(PluralStringTerm questRequirements, params KittyQuestCondition[] conditions)
		{
			// Random.Range over ints excludes its maximum, so RequiredMin 2 and RequiredMax 5
			// yield 2 to 4; Max keeps the count at least 1 even if the tier allows 0.
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));

			// A later condition of the same type overwrites an earlier one.
			for (int i = 0; i < conditions.Length; i++)
			{
				switch (conditions[i].Type)
				{
					case KittyQuestCondition.ConditionType.Location:
						// Empty means any location.
						this.locationID = conditions[i].Value;
						break;
					case KittyQuestCondition.ConditionType.PersonalityTrait:
						this.personalityTrait = this.ProcessCondition(conditions[i], false).Value;
						break;
					case KittyQuestCondition.ConditionType.CatInterests:
						this.catInterest = this.ProcessCondition(conditions[i], false).Value;
						break;
				}
			}

			GenerateRequirementTerm(questRequirements);
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);

			// When the ID is empty or names no location, this method leaves {location} unreplaced.
			LocationItem location = string.IsNullOrEmpty(this.locationID) ? null : LocationManager.Instance.GetLocationWithName(this.locationID);
			if (location != null)
			{
				this.ReplaceRequirementStringTag("{location}", location.NameText);
			}
			if (!string.IsNullOrEmpty(this.personalityTrait))
			{
				this.ReplaceRequirementStringTag("{personality}", KittyManager.Instance.TranslateTrait(this.personalityTrait));
			}
			if (!string.IsNullOrEmpty(this.catInterest))
			{
				this.ReplaceRequirementStringTag("{interest}", KittyManager.Instance.TranslateTrait(this.catInterest));
			}
		}

		public bool IsCatValid(CustomKittyAttributes kitty)
		{
			// An empty condition accepts any cat; a set one needs an exact, case-sensitive match.
			return (string.IsNullOrEmpty(this.personalityTrait) || kitty.personalities == this.personalityTrait)
				&& (string.IsNullOrEmpty(this.catInterest) || kitty.interests == this.catInterest);
		}

		/// <summary>
		/// Is this cat out exploring for this quest?
		/// </summary>
		public bool IsCatTracked(string catId)
		{
			return this.trackedCats.Contains(catId);
		}

		public override void OnStartQuest()
		{
			base.OnStartQuest();

			// Subscriptions are not saved with the quest, so both starting and loading must
			// subscribe.
			this.SubscribeToEvents();
		}

		public override void OnQuestLoaded()
		{
			base.OnQuestLoaded();

			this.SubscribeToEvents();
		}

		public override void OnEndQuest(bool wasCompleted)
		{
			// Without unsubscribing, an ended quest would keep counting explorations.
			ExplorationManager.Instance.onCatExplorationStart -= this.OnExplorationStart;
			ExplorationManager.Instance.onCatExplorationEnd -= this.OnExplorationEnd;

			base.OnEndQuest(wasCompleted);
		}

		private void SubscribeToEvents()
		{
			// Removing each handler before adding it leaves exactly one, so a cat is never counted
			// twice.
			ExplorationManager.Instance.onCatExplorationStart -= this.OnExplorationStart;
			ExplorationManager.Instance.onCatExplorationStart += this.OnExplorationStart;
			ExplorationManager.Instance.onCatExplorationEnd -= this.OnExplorationEnd;
			ExplorationManager.Instance.onCatExplorationEnd += this.OnExplorationEnd;
		}

		private void OnExplorationStart(CustomKittyAttributes kitty, LocationItem location)
		{
			// With a location required, a null location never matches.
			bool isLocation = string.IsNullOrEmpty(this.locationID) || (location != null && location.Id == this.locationID);
			if (isLocation && IsCatValid(kitty) && !this.trackedCats.Contains(kitty.catId))
			{
				this.trackedCats.Add(kitty.catId);
				this.DataChanged(true);
			}
		}

		private void OnExplorationEnd(CustomKittyAttributes kitty, LocationItem location)
		{
			// Remove succeeds only for tracked cats, so cats sent before the quest started, or not
			// matching, never count; trackedCats is serialized, so a cat out across a save still
			// counts.
			if (this.trackedCats.Remove(kitty.catId))
			{
				this.explorationsCompleted++;
				this.DataChanged(true);
			}
		}

		public override string[] GetConditionalStrings()
		{
			// Only the location is reported; personality and interest are not.
			return new string[] { this.locationID };
		}
	}
}
