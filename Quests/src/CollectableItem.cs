/*
 * Base asset for collectable entries, where each subclass supplies its own resource folders and
 * its own unlock store. Sprites load from ResourceLocation or ResourceThumbsLocation with the id
 * appended. Display name and text are translated under TranslationTerm, which defaults to
 * Collectables/<id> and can be overridden.
 */
using UnityEngine;
using UnityEngine.Serialization;
using TorvaRa;

public abstract class CollectableItem : ScriptableObject
{
    /// <summary>
    /// FormerlySerializedAs lets data saved under the older keepsake field names keep loading into
    /// these fields.
    /// </summary>
    [SerializeField, FormerlySerializedAs("keepsakeId")]
    protected string id;

    [SerializeField, FormerlySerializedAs("keepsakeName")]
    protected string displayName;

    [SerializeField]
    protected string[] text;

    [SerializeField]
    protected CharacterItem character;

    public string ID { get { return id; } }

    public abstract string ResourceLocation { get; }

    public abstract string ResourceThumbsLocation { get; }

    protected virtual string TranslationTerm
    {
        get
        {
            return string.Format("Collectables/{0}", id);
        }
    }

    public virtual string DisplayName
    {
        get
        {
            return Translation.Get(TranslationTerm + "/DisplayName");
        }
    }

    public abstract bool Unlocked
    {
        get;
        set;
    }

    public string[] Text
    {
        get
        {
            // For example, id abc gives the list term Collectables/abc/Text. The format string has
            // no placeholders, so string.Format returns it unchanged.
            return Translation.GetTranslationList(string.Format(TranslationTerm + "/Text"));
        }
    }

    public CharacterItem Character
    {
        get
        {
            return character;
        }

    }

    public Sprite Sprite
    {
        get
        {
            return SpriteLookup.GetResourceSprite(ResourceLocation + id);
        }

    }

    public Sprite SpriteThumbnail
    {
        get
        {
            return SpriteLookup.GetResourceSprite(ResourceThumbsLocation + id);
        }

    }

}
