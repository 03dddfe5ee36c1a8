/*
 * Builds a quest requirement sentence. It formats the term picked for the count with the character
 * and the hardware's requirement text, and passes the count as a third argument only when it is
 * above one.
 */
using UnityEngine;
using TorvaRa;

public static class HardwareQuestStringHelper
{
    public static string GetFormattedString(PluralStringTerm questRequirements, string character, MaterialItem hardware, int requiredCount)
    {
        bool isPlural = requiredCount > 1;
        if (isPlural)
        {
            return string.Format(questRequirements.GetTerm(requiredCount), character, hardware.QuestRequirementForCount(requiredCount), requiredCount);
        }
        else {
            return string.Format(questRequirements.GetTerm(requiredCount), character, hardware.QuestRequirementForCount(requiredCount));
        }
    }
}
