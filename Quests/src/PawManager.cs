using UnityEngine;

/// <summary>
/// Puts the tutorial's tapping paw on UI elements and takes it away again.
/// </summary>
public class PawManager : Singleton<PawManager>
{
    [SerializeField]
    private TutorialHand handPrefab;

    /// <summary>
    /// The hand becomes a child of target, so it moves and hides with it; it first taps after
    /// startDelay seconds and then every LoopDelay seconds while Looping.
    /// </summary>
    public TutorialHand PlayTapHandOnUI(RectTransform target, float startDelay = 0f, float scale = 1f)
    {
        TutorialHand hand = Instantiate(handPrefab, target);
        hand.transform.localPosition = Vector3.zero;
        hand.transform.localScale = Vector3.one * scale;
        hand.gameObject.SetActive(true);
        hand.Play(startDelay);
        return hand;
    }

    /// <summary>
    /// Removes the hand at once, or after its exit animation.
    /// </summary>
    public void CleanupHand(TutorialHand hand, bool immediate = false)
    {
        if (hand == null)
        {
            return;
        }

        if (immediate)
        {
            Destroy(hand.gameObject);
        }
        else
        {
            hand.Exit();
        }
    }

    /// <summary>
    /// Gives the object a canvas of its own so it draws at sortingOrder, above its neighbours.
    /// </summary>
    public static void AddOverrideCanvas(GameObject target, int sortingOrder)
    {
        Canvas canvas = target.GetComponent<Canvas>();
        if (canvas == null)
        {
            canvas = target.AddComponent<Canvas>();
        }
        canvas.sortingOrder = sortingOrder;
    }
}
