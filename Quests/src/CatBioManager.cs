/*
 * Builds a random cat bio, steering interest and personality toward active quests the player
 * cannot yet complete. GenerateBio asks GetForcedInterest and GetForcedPersonality first and falls
 * back to a uniform random pick from the matching list. Food and toy are always random. A quest
 * forces its trait only while fewer than three owned cats satisfy it, and very small collections
 * get fixed personalities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CatBioManager : ScriptableObject
{
    const int MIN_CONDITION_MEET_COUNT = 3;

    public List<string> genders;

    public List<string> interests;

    public List<string> personalities;

    public List<string> favouriteFoods;

    public List<string> favouriteToys;

    public Bio GenerateBio()
    {
        var interest = GetForcedInterest();
        // When nothing is forced, integer Random.Range excludes its upper bound, so any index can
        // be drawn; each list must be non-empty.
        if (string.IsNullOrEmpty(interest))
            interest = interests[UnityEngine.Random.Range(0, interests.Count)];

        var personality = GetForcedPersonality();
        if (string.IsNullOrEmpty(personality))
            personality = personalities[UnityEngine.Random.Range(0, personalities.Count)];

        return new Bio(interest, personality, favouriteFoods[UnityEngine.Random.Range(0, favouriteFoods.Count)], favouriteToys[UnityEngine.Random.Range(0, favouriteToys.Count)]);
    }


    public string GetForcedInterest()
    {
        // Returns the trait of the first active interest-conditioned quest, in the order the quest
        // manager yields them, that fewer than MIN_CONDITION_MEET_COUNT owned cats satisfy, or
        // null if there is none.
        var quests = Singleton<KittyQuestManager>.Instance.GetAllActiveQuestsOfType<KittyQuest.ICatInterestConditioned>();

        foreach (var quest in quests)
        {
            if (string.IsNullOrEmpty(quest.CatInterest))
                continue;

            int metCatCount = 0;
            foreach (var catProps in PlayerKitties.Instance.CatCollection)
            {
                if (quest.IsCatValid(catProps))
                {
                    metCatCount++;
                    // Three matches are enough to show the quest is already satisfied, so the rest
                    // of the collection is skipped.
                    if (metCatCount >= MIN_CONDITION_MEET_COUNT)
                        break;
                }
            }

            if (metCatCount < MIN_CONDITION_MEET_COUNT)
                return quest.CatInterest;
        }

        return null;
    }

    public string GetForcedPersonality()
    {
        // With no common cats the personality is always Smart, and with exactly one it is
        // Confident, before any quest is consulted.
        if (PlayerKitties.Instance.GetCollectionWithRarity(KittyController.Rarity.Common).Count == 0)
            return "Smart";
        else if (PlayerKitties.Instance.GetCollectionWithRarity(KittyController.Rarity.Common).Count == 1)
            return "Confident";

        var quests = Singleton<KittyQuestManager>.Instance.GetAllActiveQuestsOfType<KittyQuest.IPersonalityConditioned>();

        foreach (var quest in quests)
        {
            if (string.IsNullOrEmpty(quest.PersonalityTrait))
                continue;

            int metCatCount = 0;
            foreach (var catProps in PlayerKitties.Instance.CatCollection)
            {
                if (quest.IsCatValid(catProps))
                {
                    metCatCount++;
                    if (metCatCount >= MIN_CONDITION_MEET_COUNT)
                        break;
                }
            }

            if (metCatCount < MIN_CONDITION_MEET_COUNT)
                return quest.PersonalityTrait;
        }

        return null;
    }
}

[Serializable]
public struct Bio
{
    public string interests;
    public string personalities;
    public string favouriteFoods;
    public string favouriteToys;

    public Bio(string interests, string personalities, string favouriteFoods, string favouriteToys)
    {
        this.interests = interests;
        this.personalities = personalities;
        this.favouriteFoods = favouriteFoods;
        this.favouriteToys = favouriteToys;
    }
}
