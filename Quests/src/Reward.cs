using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The rewards of a quest tier or a story chain, with the line a character says on handing them over.
/// </summary>
[Serializable]
public class Reward
{
    public enum CurrencyTypes
    {
        None, Coin, Gem, XP, Hardware, Furniture
    }

    [Serializable]
    public struct QuestReward
    {
        public CurrencyTypes type;
        public int amount;
        // Hardware: the material key; furniture: the shop item id.
        public string itemId;

        public static string GetRandomHardwareItem()
        {
            return HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Normal).RandomItem().MaterialKey;
        }
    }

    [SerializeField, JsonProperty]
    private List<QuestReward> rewards = new List<QuestReward>();
    [SerializeField, JsonProperty]
    private DialogueComponent rewardDialogue = new DialogueComponent();

    [JsonIgnore]
    public List<QuestReward> Rewards { get { return rewards; } }
    [JsonIgnore]
    public DialogueComponent RewardDialogue { get { return rewardDialogue; } }

    public Reward Clone()
    {
        // The list is copied so a quest can change its own entries; the dialogue is shared.
        return new Reward() { rewards = new List<QuestReward>(rewards), rewardDialogue = rewardDialogue };
    }

    /// <summary>
    /// Grants one reward; with particles, they fly from origin (a screen point).
    /// </summary>
    public void Claim(int index, Vector3 origin, bool showParticles)
    {
        QuestReward reward = rewards[index];
        int particles = ParticleStorms.GetParticleCoutForRewardSize(reward.amount);
        switch (reward.type)
        {
            case CurrencyTypes.Coin:
                PlayerCurrency.Instance.AddCoins(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_Quest", string.Empty);
                if (showParticles)
                    ParticleStorms.Instance.SpawnCoinStorm(origin, particles);
                break;
            case CurrencyTypes.Gem:
                PlayerCurrency.Instance.AddGems(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_Quest", string.Empty);
                if (showParticles)
                    ParticleStorms.Instance.SpawnGemStorm(origin, particles);
                break;
            case CurrencyTypes.XP:
                PlayerLevel.Instance.AddXP(reward.amount, PlayerLevel.XPSources.QuestReward);
                if (showParticles)
                    ParticleStorms.Instance.SpawnXPStorm(origin, particles);
                break;
            case CurrencyTypes.Hardware:
                MaterialItem hardware = HardwareManager.Instance.GetHardwareItem(reward.itemId);
                HardwareManager.Instance.AddHardware(hardware, reward.amount);
                if (showParticles && hardware != null)
                    ParticleStorms.Instance.SpawnHardwareStorm(origin, particles, hardware);
                break;
            case CurrencyTypes.Furniture:
                ShopItem furniture = ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == reward.itemId);
                if (furniture != null)
                    ItemManager.Instance.SetItemOwned(furniture, Mathf.Max(1, reward.amount), false);
                break;
        }
    }
}
