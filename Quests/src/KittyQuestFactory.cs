using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of the quest factory assets. A factory holds what its quests share (class, title, giver,
/// requirement text, conditions and the tiers by player level) and generates configured quests.
/// </summary>
public abstract class KittyQuestFactory : ScriptableObject
{
	/// <summary>
	/// Every loaded factory, so a saved quest can find its own again by the asset name.
	/// </summary>
	private static List<KittyQuestFactory> factories = new List<KittyQuestFactory>();

	[SerializeField]
	private KittyQuest.QuestClasses questClass;

	[SerializeField]
	private string questTitle;

	[SerializeField, Tooltip("Left as None, a Character quest gets a random giver.")]
	private KittyQuest.QuestGiverItem questGiver;

	[SerializeField]
	private KittyQuest.KittyQuestSkippable.Skippable canSkipOnClaim;

	[SerializeField]
	private PluralStringTerm questRequirements;

	[SerializeField]
	protected KittyQuest.KittyQuestCondition[] conditions;

	[SerializeField, Tooltip("Required counts, skip cost and rewards by player level.")]
	private KittyQuest.KittyQuestTier[] tiers;

	public KittyQuest.QuestClasses QuestClass { get { return questClass; } }

	public PluralStringTerm QuestRequirements { get { return questRequirements; } }

	/// <summary>
	/// Handed to a loaded quest's CustomConfigurationTerms.
	/// </summary>
	public virtual object[] GetCustomConfigurationParameters { get { return new object[0]; } }

	public abstract KittyQuest GenerateQuest();

	public abstract bool IsQuestFromFactory(KittyQuest quest);

	public virtual KittyQuest.KittyQuestCondition.ConditionType[] GetSupportedConditionTypes()
	{
		return new KittyQuest.KittyQuestCondition.ConditionType[0];
	}

	/// <summary>
	/// A quest can be generated when one tier covers the player's level (-1: the current level).
	/// </summary>
	public virtual bool CanGenerateQuest(int playerLevel = -1)
	{
		if (playerLevel < 0)
			playerLevel = PlayerLevel.Instance.Level.Value;

		return tiers.Any(x => playerLevel >= x.MinLevel && playerLevel <= x.MaxLevel);
	}

	/// <summary>
	/// The first tier covering the level; beyond every tier, the last one.
	/// </summary>
	public KittyQuest.KittyQuestTier GetTier(int playerLevel)
	{
		foreach (KittyQuest.KittyQuestTier tier in tiers)
		{
			if (playerLevel >= tier.MinLevel && playerLevel <= tier.MaxLevel)
				return tier;
		}
		return tiers[tiers.Length - 1];
	}

	public bool ContainsFurnitureReward(ShopFurnitureItem furniture)
	{
		return tiers.Any(x => x.Reward.Rewards.Any(r => r.type == Reward.CurrencyTypes.Furniture && r.itemId == furniture.ItemId));
	}

	/// <summary>
	/// Sets what every quest of this factory shares; the subclass configures the rest after this.
	/// </summary>
	protected void CommonConfigure(KittyQuest quest)
	{
		int level = PlayerLevel.Instance.Level.Value;

		if (questGiver.type != KittyQuest.QuestGiverItem.QuestGiverType.None)
			quest.QuestGiver = questGiver;
		else if (questClass == KittyQuest.QuestClasses.Character)
			quest.QuestGiver = KittyQuest.GetRandomQuestGiver();

		quest.CommonConfigure(questClass, questTitle, GetTier(level), canSkipOnClaim, name, level);
	}

	public static KittyQuestFactory FindFactory(KittyQuest quest)
	{
		return factories.FirstOrDefault(x => x.name == quest.QuestFactoryID);
	}

	private void OnEnable()
	{
		if (!factories.Contains(this))
			factories.Add(this);
	}
}
