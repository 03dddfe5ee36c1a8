/*
 * Shows a reward multiplier and spins its light rays.
 */
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardsBadge : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI multiplierText;

	[SerializeField]
	private Image lightRays;

    public void SetMultiplier(int multiplier)
    {
        multiplierText.text = string.Format("{0}", multiplier);
    }

    void Update()
    {
        if (null != lightRays)
        {
            // Unscaled time keeps the rays turning clockwise at 50 degrees a second even when the
            // time scale is zero.
            lightRays.transform.Rotate(0f, 0f, -50f * Time.unscaledDeltaTime);
        }
    }
}
