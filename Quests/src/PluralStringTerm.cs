/*
 * Turns the chosen plural form into a translation term key. The text is wrapped in an optional
 * format, suffixed with /Singular or /Plural and filled with any parameters. It is kept only if
 * Translation has that key; otherwise the unsuffixed, unfilled term is used. GetString then
 * translates the result.
 */
using UnityEngine;
using TorvaRa;
using System;

[Serializable]
public class PluralStringTerm : PluralString
{
    public string GetTerm(int count, string termFormat = "", params object[] parameters)
    {
        PluralTypes returnType = GetReturnType(count);
        // Count 1 with no singular returns Plural and so plural text; Unknown with a count above 1
        // also takes the plural text, and any other case takes the singular.
        string term = returnType == PluralTypes.Plural || (returnType != PluralTypes.One && count > 1) ? plural.text : one.text;

        if (string.IsNullOrEmpty(termFormat))
        {
            termFormat = "{0}";
        }

        string oldTerm = string.Format(termFormat, term);
        // For Unknown the postfix is null, and concatenating null adds nothing, so newTerm equals
        // oldTerm.
        string newTerm = oldTerm + GetTermPostfix(GetReturnType(count));

        if (parameters == null || parameters.Length == 0)
        {
            return FixForLoadFromJson(newTerm, oldTerm);
        }

        // The fallback oldTerm leaves the parameters out.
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

    public override string GetString(int count)
    {
        return GetString(count, string.Empty);
    }

    public string GetString(int count, string termFormat = "", params object[] parameters)
    {
        return Translation.Get(GetTerm(count, termFormat, parameters));
    }

    public bool HasBothStrings
    {
        get
        {
            return IsReturnTypeAvailable(PluralTypes.One) && IsReturnTypeAvailable(PluralTypes.Plural);
        }
    }

    private string GetTermPostfix(PluralTypes type)
    {
        switch (type)
        {
            case PluralTypes.One:
                return "/Singular";
            case PluralTypes.Plural:
                return "/" + type.ToString();
            default:
                return null;
        }
    }
}
