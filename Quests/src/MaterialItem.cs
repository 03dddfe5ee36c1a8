using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "New Material Item.asset", menuName = "KittyKeeper/MaterialItems/MaterialItem")]
public class MaterialItem : ScriptableObject
{
    [System.Serializable]
    public enum MaterialCategories
    {
        Normal,
        Special,
    }

    [SerializeField]
    MaterialCategories category;
    public MaterialCategories Category { get { return category; } }

    /// <summary>
    /// materialKey builds the translation terms, while id is what exploration and merging use, so
    /// changing either breaks a different lookup.
    /// </summary>
    [SerializeField, Tooltip("This is a Unique ID and should not be changed")]
    string materialKey;

    /// <summary>
    /// FormerlySerializedAs keeps assets saved with the old materialName field loading into id.
    /// </summary>
    [SerializeField, FormerlySerializedAs("materialName"), Tooltip("This is a Unique ID and should not be changed")]
    string id;

    /// <summary>
    /// Unique Material Key
    /// Stored outside of Prefabs since this could change
    /// </summary>
    public string MaterialKey { get { return materialKey; } }

    /// <summary>
    /// Unique Material ID
    /// For exploration and merging <-> eg. Hammer, Plank...
    /// </summary>
    public string ID { get { return id; } }

    /// <summary>
    /// Term is the root for both the display name and the quest string keys, for example
    /// "Hardware/" + materialKey + "/Name".
    /// </summary>
    private string Term { get { return string.Format("Hardware/{0}", materialKey); } }
    public string NameTerm { get { return string.Format("{0}/Name", Term); } }

    /// <summary>
    /// Item's display name. 
    /// Must be translated.
    /// </summary>
    /// <returns></returns>
    public string Name { get { return Translation.Get(NameTerm); } }

    [SerializeField]
    string materialDescription;

    public string MaterialDescription { get { return materialDescription; } }

    [SerializeField]
    string imageName;

    public string ImageName { get { return imageName; } }

    public Sprite Sprite { get { return SpriteLookup.GetResourceSprite("Hardware/" + imageName); } }

    [SerializeField, Tooltip("Name for the item used in quest strings, eg: 'Hammer' and 'Hammers'")]
    QuestStrings.StringItem questStringName;

    [SerializeField, Tooltip("Name for the item used in quest strings, eg: 'Hammer' and 'Hammers'")]
    PluralStringTerm questRequirements;

    private PluralStringTerm QuestRequirements { get { return questRequirements; } }


    /// <summary>
    /// Name for the item used in quest strings, eg: 'Hammer' and 'Hammers'
    /// </summary>
    /// <returns></returns>
    public string QuestRequirementForCount(int count)
    {
        // Passes the count so the plural form can be chosen; the fallback key sits under the same
        // Term root.
        return QuestRequirements.GetString(count, string.Format("{0}/QuestStringName", this.Term));
    }
}
