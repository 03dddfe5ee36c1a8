/*
 * Describes a story character asset with an ID, a display name, a dialogue character value, a
 * location and per-character flavour text entries. The introduction text and both sprites are
 * looked up by the asset's name rather than by its ID. The introduction is translated under
 * Characters/<name>/Introduction, the portrait loads from DialogueCharacters/<name> and the
 * thumbnail from DialogueCharacters/Thumbs/<name>_Thumb.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "New Character Item.asset", menuName = "KittyKeeper/CharacterItems/Character")]
public class CharacterItem : ScriptableObject
{
    [Header("In Game Details")]
    [SerializeField, Tooltip("This is a Unique ID")]
    string fullName;

    /// <summary>
    /// ID reads fullName, not displayName, and the tooltip marks fullName as the unique value.
    /// </summary>
    public string ID { get { return fullName; } }

    [SerializeField]
    string displayName;

    public string Name { get { return displayName; } }

    public string IntroductionTerm
    {
        get
        {
            return string.Format("Characters/{0}/Introduction", name);
        }
    }

    public string Introduction
    {
        get
        {
            return Translation.Get(IntroductionTerm);
        }
    }

    [SerializeField]
    string introduction;

    [SerializeField]
    DialoguePanel.DialogueCharacters dialogueCharacter;
    public DialoguePanel.DialogueCharacters DialogueCharacter { get { return dialogueCharacter; } }

    [SerializeField]
    string location;

    public string Location { get { return location; } }

    /// <summary>
    /// The sprite is looked up again on every read, because this class keeps no cached reference.
    /// </summary>
    public Sprite Sprite { get { return SpriteLookup.GetResourceSprite("DialogueCharacters/" + name); } }

    public Sprite SpriteThumbnail {
        get {
            TorvaRa.MKLog.Log("LOADING THUMBNAIL: DialogueCharacters/Thumbs/" + name, null);
            return SpriteLookup.GetResourceSprite("DialogueCharacters/Thumbs/" + name + "_Thumb");
        }
    }

    [SerializeField]
    List<CustomFlavourText> flavourText;

    public List<CustomFlavourText> FlavourText
    {
        get
        {
            return flavourText;
        }
    }

    [System.Serializable]
    public enum CustomFlavourType
    {
        Exploration,
    }

    /// <summary>
    /// Pairs a flavour type with quest requirement strings. Requirements exposes requirementString,
    /// while questRequirements holds a plural string term.
    /// </summary>
    [System.Serializable]
    public struct CustomFlavourText
    {
        public CustomFlavourType type;

        public QuestStrings.StringItem requirementString;
        public PluralStringTerm questRequirements;

        /// <summary>
        /// Quest Requirements
        /// </summary>
        public QuestStrings.StringItem Requirements
        {
            get
            {
                return requirementString;
            }
        }
    }
}
