/*
 * Swaps a TextMeshPro label's font material between normal and story variants when SetType is
 * called.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class QuestTypeText : QuestTypeSensitive
{
    [SerializeField]
    private Material normalQuest;

    [SerializeField]
    private Material storyQuest;

    private new TextMeshProUGUI text;

    /// <summary>
    /// The text component is fetched on first use and kept; unlike the sprite version, this never
    /// hides the object.
    /// </summary>
    public override void SetType(Type type)
    {
        text = text ?? GetComponent<TextMeshProUGUI>();

        switch (type)
        {
            case Type.Normal:
                text.fontMaterial = normalQuest;
                break;
            case Type.Story:
                text.fontMaterial = storyQuest;
                break;
        }
    }
}
