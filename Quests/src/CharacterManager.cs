/*
 * Holds the scene's character list and answers lookups by dialogue character, ID, predicate or
 * location. The static lookups go through Instance, so an Awake must have run first.
 */
using TorvaRa;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
	[SerializeField]
    private List<CharacterItem> characters;

    public static CharacterManager Instance { get; private set; }
    public List<CharacterItem> Characters => characters;

    void Awake()
    {
        // The first instance to wake stays registered; later ones leave Instance unchanged.
        if (Instance != null)
            return;
       
        Instance = this;
    }

    public CharacterItem GetCharacterItemForDialogueCharacter(DialoguePanel.DialogueCharacters dialogueCharacter)
    {
        foreach (var character in characters)
        {
            if (character.DialogueCharacter == dialogueCharacter)
                return character;
        }

        return null;
    }

    public static CharacterItem GetCharacter(string identifier)
    {
        var characters = Instance.Characters;
        if (characters == null || characters.Count < 1)
            return null;

		// SingleOrDefault throws if two characters share the identifier, unlike the FirstOrDefault
		// lookups below.
		return characters.SingleOrDefault(character => character.ID == identifier);
	}

	public static CharacterItem GetCharacter(System.Func<CharacterItem, bool> validation)
	{
		var characters = Instance.Characters;
		if (characters == null || characters.Count < 1)
			return null;

		return characters.FirstOrDefault(validation);
	}

	public static CharacterItem GetCharacterWithLocationID(string locationID)
    {
		var characters = Instance.Characters;
		if (characters == null || characters.Count < 1)
			return null;

		var character = characters.FirstOrDefault(x => x.Location == locationID);
		// An unknown location logs an error and falls back to a fixed default character ID, and
		// that lookup can still return null.
		if (character == null)
		{
			Debug.LogError($"Unable to locate character with location: {locationID}. Loading default Character");
			character = GetCharacter("Rachel Goodall");
		}

		return character;
	}
}
