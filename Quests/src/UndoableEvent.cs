/*
 * Holds a placed sticker's GameObject for UndoManager to remove.
 */
using UnityEngine;

public class UndoableEvent
{
    public GameObject sticker;
    public UndoableEvent(GameObject sticker)
    {
        this.sticker = sticker;
    }
}
