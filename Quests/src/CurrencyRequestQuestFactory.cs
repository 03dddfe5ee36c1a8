using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Currency request quest factory. Generates quests that ask the player to donate coins or gems to a character.
/// </summary>
public class CurrencyRequestQuestFactory : KittyQuestFactory
{
	[SerializeField, Tooltip("Coin or Gem")]
	private Reward.CurrencyTypes currency = Reward.CurrencyTypes.Coin;

	public override KittyQuest GenerateQuest()
	{
		if (!this.CanGenerateQuest())
			return null;

		CurrencyRequestQuest quest = new CurrencyRequestQuest();
		CommonConfigure(quest);

		quest.Configure(this.currency, this.QuestRequirements);
		return quest;
	}

	public override bool IsQuestFromFactory(KittyQuest quest)
	{
		return quest is CurrencyRequestQuest;
	}

	/// <summary>
	/// A Quest that completes when the player donates the requested amount of coins or gems to the quest giver.
	/// </summary>
	[Serializable]
	public class CurrencyRequestQuest : KittyQuest
	{
		[SerializeField, JsonProperty]
		private Reward.CurrencyTypes currency;

		[SerializeField, JsonProperty]
		private bool donated;

		[JsonIgnore]
		public override float Progress { get { return this.forceComplete ? 1.0f : this.donated ? 1.0f : 0.0f; } }

		[JsonIgnore]
		public override string QuestName { get { return ClassQuestName(this.GetType().Name); } }

		[JsonIgnore]
		public override string QuestHelperInfo { get { return ClassQuestHelperInfo(this.GetType().Name); } }

		public void Configure(Reward.CurrencyTypes currency, PluralStringTerm questRequirements)
		{
			this.currency = currency;
			this.NumberRequired = Mathf.Max(1, UnityEngine.Random.Range(this.tier.RequiredMin, this.tier.RequiredMax));

			// The donation goes to a character, so other givers are replaced.
			if (this.QuestGiver.type != QuestGiverItem.QuestGiverType.Character)
			{
				this.QuestGiver = GetRandomQuestGiver(false, true);
			}

			GenerateRequirementTerm(questRequirements);
		}

		protected override void GenerateRequirementTerm(PluralStringTerm pluralStringTerm, params object[] parameters)
		{
			this.requirementString = pluralStringTerm.GetTerm(NumberRequired);
			this.ReplaceCountAndCharacterTags(null);
		}

		/// <summary>
		/// Short of the amount, the player is told how much is missing; otherwise the giver asks to
		/// confirm, and only then is the amount taken and the quest completed.
		/// </summary>
		public void TryDonate()
		{
			bool gems = this.currency == Reward.CurrencyTypes.Gem;
			Observable<int> balance = gems ? PlayerCurrency.Instance.Gems : PlayerCurrency.Instance.Coins;

			if (balance.Value < this.NumberRequired)
			{
				MessagePanel.ShowMessage(MessagePanel.MessageType.TitleAndMessage, Translation.Get("Panels/Common/Term/OhNo!"), string.Format(Translation.Get(GetDeficitMessageTerm(this.GetType().Name)), this.NumberRequired - balance.Value));
				return;
			}

			CharacterItem character = CharacterManager.GetCharacter(this.QuestGiver.identifier);
			if (character == null)
			{
				Debug.LogErrorFormat("Unable to locate character: {0}", QuestGiver.identifier);
				return;
			}

			// Format expects {0} character name, {1} amount.
			CharacterMessagePanel panel = CharacterMessagePanel.ShowDonationMessage(character.Sprite, string.Format(Translation.Get(GetDonationMessageTerm(this.GetType().Name)), character.Name, this.NumberRequired), Singleton<SpriteLookup>.Instance.GetSprite(gems ? "Gem_Shadow" : "Coin_Shadow"), this.NumberRequired);
			panel.SetMessageDelegate(() =>
			{
				if (gems ? PlayerCurrency.Instance.SpendGems(this.NumberRequired, "QuestDonation", this.QuestTitle) : PlayerCurrency.Instance.SpendCoins(this.NumberRequired, PlayerCurrency.SpendTypes.Renovation, "QuestDonation", this.QuestTitle))
				{
					this.donated = true;
					DataChanged(true);
				}
			});
		}

		public override string[] GetConditionalStrings()
		{
			return null;
		}
	}
}
