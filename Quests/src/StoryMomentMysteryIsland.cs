using System;
using UnityEngine;

/// <summary>
/// Introduces Mystery Island: after the dialogue the map opens with only the island button
/// unlocked and a hand tapping it; the moment ends, and the map unlocks, when the player opens the
/// island.
/// </summary>
public class StoryMomentMysteryIsland : StoryMoment
{
    // Keeps the drawer's hurry and watch buttons off while the hand points at the island.
    public static bool handIsTapping;

    public override void Play(Action onComplete)
    {
        base.Play(() =>
        {
            MapPanel mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
            mapPanel.Show();
            mapPanel.LockAll(true);

            TutorialHand hand = PawManager.Instance.PlayTapHandOnUI((RectTransform)mapPanel.MysteryIslandButton.transform, 0.3f, 1f);
            hand.LoopDelay = 1.5f;
            handIsTapping = true;

            mapPanel.SetMysteryIslandDelegate(() =>
            {
                PawManager.Instance.CleanupHand(hand, true);
                handIsTapping = false;
                mapPanel.ReturnToNormal();
                onComplete();
            });
        });
    }
}
