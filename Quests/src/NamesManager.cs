/*
 * Generates random cat names from word lists filled in the inspector and stored in a
 * ScriptableObject asset. GenerateName merges the gender's prefix and middle lists with the
 * neutral ones. It then either returns a single middle word or passes a random prefix, middle and
 * suffix to ApplyStyle, which picks a random layout. Names longer than the configured character
 * limit are thrown away and generation runs again. FindProfanity runs every list through
 * ProfanityFilter.Check and writes the names for which it returns false to a text file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class NamesManager : ScriptableObject
{
    private enum Styles
    {
        PreMiddlePost,
        PreMiddle,
        MiddlePost,
        Middle,
        Count,
    }

    public List<string> neutralPre;
    public List<string> malePre;
    public List<string> femalePre;

    public List<string> neutralMiddle;
    public List<string> maleMiddle;
    public List<string> femaleMiddle;

    public List<string> post;

    private NamesManager.Styles GetNameStyle()
    {
        // Count is among the values, and ApplyStyle sends it to the default branch, so
        // PreMiddlePost comes up 2 times in 5.
        var values = System.Enum.GetValues(typeof(NamesManager.Styles));

        return (NamesManager.Styles)values.GetValue(Random.Range(0, values.Length));
    }

    private string GetRandomName(List<string> names)
    {
        if (names == null || names.Count == 0)
        {
            return null;
        }

        return names[Random.Range(0, names.Count)];
    }

    private bool HasConnectedSuffix(string suffix)
    {
        // A suffix starting with a comma or hyphen is joined without a space; for example, "Sir",
        // "Whiskers" and "-Paws" become "Sir Whiskers-Paws".
        return suffix.StartsWith(",") || suffix.StartsWith("-");
    }

    public string ApplyStyle(string prefix, string middle, string suffix)
    {
        var style = GetNameStyle();

        switch (style)
        {
            case Styles.PreMiddlePost:
            default:
                return string.Format((HasConnectedSuffix(suffix)) ? "{0} {1}{2}" : "{0} {1} {2}", prefix, middle, suffix);

            case Styles.PreMiddle:
                return string.Format("{0} {1}", prefix, middle);

            case Styles.MiddlePost:
                return string.Format((HasConnectedSuffix(suffix)) ? "{0}{1}" : "{0} {1}", middle, suffix);

            case Styles.Middle:
                return string.Format("{0}", middle);
        }
    }

    public string GenerateName(KittyController.Gender gender)
    {
        var namesPre = new List<string>();
        var namesMiddle = new List<string>();

        switch (gender)
        {
            case KittyController.Gender.Male:
                namesPre = malePre.Concat(neutralPre).ToList();
                namesMiddle = maleMiddle.Concat(neutralMiddle).ToList();
                break;

            case KittyController.Gender.Female:
                namesPre = femalePre.Concat(neutralPre).ToList();
                namesMiddle = femaleMiddle.Concat(neutralMiddle).ToList();
                break;
        }

        string result;

        // Range(0, 100) yields 0 to 99, so a MiddleNameChance of 30 matches 31 values, a 31%
        // chance of a middle-only name.
        if (UnityEngine.Random.Range(0, 100) <= PlayerDataManager.Instance.NameManager.MiddleNameChance)
        {
            result = GetRandomName(namesMiddle);
        }

        else
        {
            result = ApplyStyle(GetRandomName(namesPre), GetRandomName(namesMiddle), GetRandomName(post));
        }

        var valid = result.Length <= PlayerDataManager.Instance.NameManager.CharacterLimit;
        Debug.LogFormat("VALID NAME?: {0} = [{1}, {2}]", valid, result, result.Length);

        if (valid) {
            return result;
        } else {
            // Each retry rolls the middle-only chance, the style and the words again.
            return GenerateName(gender);
        }
    }

    public void FindProfanity()
    {
        var names = new List<string>();
        names.AddRange(FindNamesContainingProfanity(neutralPre));
        names.AddRange(FindNamesContainingProfanity(malePre));
        names.AddRange(FindNamesContainingProfanity(femalePre));

        names.AddRange(FindNamesContainingProfanity(neutralMiddle));
        names.AddRange(FindNamesContainingProfanity(maleMiddle));
        names.AddRange(FindNamesContainingProfanity(femaleMiddle));

        names.AddRange(FindNamesContainingProfanity(post));

        // WriteAllLines replaces any earlier contents of the file at this project-relative path.
        File.WriteAllLines("Assets/_KittyKeeper_Common/DataItems/NamesWithProfanity.txt", names.ToArray());
    }

    private List<string> FindNamesContainingProfanity(List<string> names)
    {
        // Keeps each name for which ProfanityFilter.Check returns false, in list order.
        return names.Where(x => ProfanityFilter.Check(x) == false).ToList();
    }
}
