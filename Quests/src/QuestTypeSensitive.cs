/*
 * Base for quest cell parts restyled for normal or story quests.
 */
using UnityEngine;

public abstract class QuestTypeSensitive : MonoBehaviour
{
    public enum Type
    {
        Normal,
        Story
    }

    public abstract void SetType(Type type);
}
