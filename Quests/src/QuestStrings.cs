/*
 * Holds serialized quest requirement terms and singular/plural string pairs. Callers can pick a
 * requirement index at random or fetch a term by index, and an out-of-range index picks a random
 * term. StringItem builds terms the same way as PluralStringTerm but chooses the form from a
 * boolean instead of a count.
 */
using System;
using UnityEngine;
using TorvaRa;

[Serializable]
public class QuestStrings
{
    public PluralStringTerm[] QuestRequirements
    {
        get
        {
            return questRequirements;
        }
    }

    [SerializeField]
    private PluralStringTerm[] questRequirements;    
	
	[SerializeField]
	private StringItem[] stringItems;

    public int GetRandomQuestRequirementsIndex()
    {
        // Returns -1 when there is nothing to pick; otherwise Random.Range with ints excludes the
        // maximum, giving 0 to Length-1.
        if (questRequirements == null || questRequirements.Length == 0)
        {
            return -1;
        }

        return UnityEngine.Random.Range(0, questRequirements.Length);
    }

    public PluralStringTerm GetQuestString(int index = -1)
    {
        // The default index of -1 always takes the random branch.
        if (index >= 0 && index < QuestRequirements.Length)
        {
            return QuestRequirements[index];
        }
        else if (QuestRequirements.Length > 0)
        {
            return QuestRequirements.RandomItem();
        }
        Debug.Log("No valid quest string, returning empty quest string");
        return new PluralStringTerm();
    }

	[Serializable]
	public struct StringItem
	{
		public string singular;
		public string plural;

		public string GetTerm(bool usePlural, string termFormat = "", params object[] parameters)
		{
			string term = usePlural ? plural : singular;

			if (string.IsNullOrEmpty(termFormat))
			{
				termFormat = "{0}";
			}

			string oldTerm = string.Format(termFormat , term);
			// The suffix follows the flag; without a translation for the suffixed key, the plain
			// formatted term is used.
			string newTerm = oldTerm + (usePlural ? "/Plural" : "/Singular");

			if(parameters == null || parameters.Length == 0)
			{
				return FixForLoadFromJson(newTerm, oldTerm);
			}

			return FixForLoadFromJson(string.Format(newTerm, parameters), oldTerm);
		}

		private string FixForLoadFromJson(string newTerm, string oldTerm)
		{
			if (Translation.Has(newTerm))
			{
				return newTerm;
			}
			else
			{
				return oldTerm;
			}
		}

		public string GetString(bool usePlural, string termFormat = "", params object[] parameters)
		{
			return Translation.Get(GetTerm(usePlural, termFormat, parameters));
		}

		public bool HasBothStrings
		{
			get
			{
				return (!string.IsNullOrEmpty(singular) && !string.IsNullOrEmpty(plural)) ;
			}
		}
    }
}
