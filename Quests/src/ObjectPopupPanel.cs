/*
 * Shows a story-moment object through the moment camera and runs a completion callback when the
 * dialogue closes; the prefab is loaded from Resources under StoryMomentObjects by the moment's
 * id.
 */
using UnityEngine;

public class ObjectPopupPanel : Panel
{
    private ObjectPopupCompleteDelegate objectPopupComplete;

    public delegate void ObjectPopupCompleteDelegate();

    public void ShowObjectPopup(StoryMomentObject objectMoment, ObjectPopupCompleteDelegate objectPopupComplete = null)
    {
        StoryMomentManager.Instance.ObjectMomentCamera.ShowObject(GetPrefabForObjectPopup(objectMoment));
        // Replaces any earlier callback; a null argument means nothing runs on close.
        this.objectPopupComplete = objectPopupComplete;
        Show();
    }

    private GameObject GetPrefabForObjectPopup(StoryMomentObject objectMoment)
    {
        return Resources.Load<GameObject>("StoryMomentObjects/" + objectMoment.MomentId);
    }

    /// <summary>
    /// The callback runs after Hide and HideObject, so it may open another panel, or another
    /// object, on top.
    /// </summary>
    public void CloseDialogue()
    {
        Hide();
        StoryMomentManager.Instance.ObjectMomentCamera.HideObject();
        if (objectPopupComplete != null)
        {
            objectPopupComplete();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    /// <summary>
    /// Back is ignored, so only CloseDialogue dismisses the popup.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
