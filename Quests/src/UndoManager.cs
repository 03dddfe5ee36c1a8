/*
 * Keeps placed stickers as a list of UndoableEvent entries used like a stack. Undo removes the
 * newest entry and destroys its sticker, while DeleteSticker removes the entry for one given
 * sticker. The undo button shows when an event is added and hides once the list is empty. Each
 * removal refreshes EditPhotoPanel's notification count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UndoManager : MonoBehaviour
{
    public List<UndoableEvent> undoableEvents;
    public GameObject undoButton;

    /// <summary>
    /// The list is created here, so AddEvent and Undo need Start to have run.
    /// </summary>
    void Start()
    {
        undoableEvents = new List<UndoableEvent>();
    }

    public void Undo()
    {
        // With nothing to undo, only the button is hidden.
        if (undoableEvents.Count == 0)
        {
            undoButton.SetActive(false);
            return;
        }

        var undoEvent = undoableEvents.Last();

        // An entry whose sticker is already destroyed is still removed, just without the panel and
        // Destroy calls.
        if (undoEvent.sticker != null)
        {
            PanelManager.Instance.GetPanel<EditPhotoPanel>().RemoveUsedSticker(undoEvent.sticker.GetComponent<StickerDraggableItem>());
            Destroy(undoEvent.sticker);
        }

        undoableEvents.Remove(undoEvent);

        if(undoableEvents.Count == 0)
            undoButton.SetActive(false);

        PanelManager.Instance.GetPanel<EditPhotoPanel>().UpdateNotificationCount();
    }

    public void AddEvent(UndoableEvent undoableEvent)
    {
        undoableEvents.Add(undoableEvent);
        if (!undoButton.activeSelf)
            undoButton.SetActive(true);
    }

    /// <summary>
    /// Matches stickers by reference, not by tag, and returns straight after removing, so changing
    /// the list inside the loop is safe.
    /// </summary>
    public void DeleteSticker(StickerDraggableItem sticker)
    {
        foreach (var undoableEvent in undoableEvents)
        {
            if (undoableEvent.sticker == null)
                continue;

            var undoableSticker = undoableEvent.sticker.GetComponent<StickerDraggableItem>();
            if (undoableSticker == null)
                continue;

            if (undoableSticker == sticker)
            {
                PanelManager.Instance.GetPanel<EditPhotoPanel>().RemoveUsedSticker(sticker);
                Destroy(sticker.gameObject);
                undoableEvents.Remove(undoableEvent);
                HideStickerBin();

                if (undoableEvents.Count == 0)
                {
                    undoButton.SetActive(false);
                }

                PanelManager.Instance.GetPanel<EditPhotoPanel>().UpdateNotificationCount();
                return;
            }
        }
    }

    public void ShowStickerBin()
    {
        PanelManager.Instance.GetPanel<EditPhotoPanel>().TrashArea.gameObject.SetActive(true);
    }

    public void HideStickerBin()
    {
        // Hides after 0.15 s of real time, unaffected by Time.timeScale.
        StartCoroutine(HideTrashAreaRoutine(0.15f));
    }

    IEnumerator HideTrashAreaRoutine(float seconds)
    {
        yield return new WaitForSecondsRealtime(seconds);
        PanelManager.Instance.GetPanel<EditPhotoPanel>().TrashArea.gameObject.SetActive(false);
    }
}
