using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The lucky spin wheel. It turns a few full times, slows down and stops with the chosen segment
/// (an index into LuckySpinManager.Rewards) at the pointer.
/// </summary>
public class LuckySpin : MonoBehaviour
{
    private const float SpinDuration = 4f;
    private const int FullTurns = 5;

    private bool spinning;

    /// <summary>
    /// A forcedPosition of -1 (or any index off the wheel) stops on a random segment.
    /// </summary>
    public void SpinWheel(int forcedPosition, Action<int> onSpinComplete)
    {
        if (spinning)
        {
            return;
        }

        int segmentCount = LuckySpinManager.Instance.Rewards.Count;
        int position = forcedPosition >= 0 && forcedPosition < segmentCount ? forcedPosition : UnityEngine.Random.Range(0, segmentCount);

        StartCoroutine(Spin(position, onSpinComplete));
    }

    private IEnumerator Spin(int position, Action<int> onSpinComplete)
    {
        spinning = true;

        float endAngle = FullTurns * 360f + position * LuckySpinManager.Instance.AnglePerItem;

        // Unscaled time, so the wheel still turns while the game is paused behind the panel.
        for (float time = 0f; time < SpinDuration; time += Time.unscaledDeltaTime)
        {
            // Cubic ease out: fast at first, slowing to a stop.
            float left = 1f - time / SpinDuration;
            transform.localRotation = Quaternion.Euler(0f, 0f, endAngle * (1f - left * left * left));
            yield return null;
        }

        transform.localRotation = Quaternion.Euler(0f, 0f, endAngle);
        spinning = false;

        if (onSpinComplete != null)
        {
            onSpinComplete(position);
        }
    }
}
