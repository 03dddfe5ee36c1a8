using System;

/// <summary>
/// A moment that first shows its object (the prefab named after its MomentId) in the object popup,
/// then plays its dialogue once the popup is closed.
/// </summary>
public class StoryMomentObject : StoryMoment
{
    public override void Play(Action onComplete)
    {
        PanelManager.Instance.GetPanel<ObjectPopupPanel>().ShowObjectPopup(this, () => base.Play(onComplete));
    }
}
