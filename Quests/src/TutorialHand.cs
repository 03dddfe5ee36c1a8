using System.Collections;
using UnityEngine;

/// <summary>
/// The tutorial's paw: taps on its parent UI element, again every LoopDelay seconds while Looping.
/// </summary>
public class TutorialHand : MonoBehaviour
{
    private const float ExitDuration = 0.3f;

    [SerializeField]
    private Animator animator;

    public float LoopDelay { get; set; } = 1f;
    public bool Looping { get; set; } = true;

    public void Play(float startDelay)
    {
        StopAllCoroutines();
        StartCoroutine(Tap(startDelay));
    }

    // Real time, so the paw keeps tapping while the game is paused.
    IEnumerator Tap(float startDelay)
    {
        yield return new WaitForSecondsRealtime(startDelay);
        do
        {
            animator.SetTrigger("Tap");
            yield return new WaitForSecondsRealtime(LoopDelay);
        }
        while (Looping);
    }

    public void Exit()
    {
        StopAllCoroutines();
        animator.SetTrigger("Exit");
        Destroy(gameObject, ExitDuration);
    }
}
