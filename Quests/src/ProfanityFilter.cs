using System.Linq;

// Checks a name the player typed. Check is true when the text is clean: no word of it contains
// a listed word, whatever the case and whatever marks are put between its letters ("S.h-it").
public static class ProfanityFilter
{
    private static readonly string[] words = { "fuck", "shit", "cunt", "bitch", "bastard", "wank", "twat", "slut", "whore" };

    public static bool Check(string text)
    {
        return !(text ?? string.Empty).ToLowerInvariant().Split(' ')
            .Select(x => new string(x.Where(char.IsLetter).ToArray()))
            .Any(x => words.Any(x.Contains));
    }
}
