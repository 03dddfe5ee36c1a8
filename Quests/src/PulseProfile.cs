/*
 * Holds editor-set pulse data as an asset: a curve, a period and a scale, each exposed through a
 * read-only property.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "KittyKeeper/Pulse Profile")]
public class PulseProfile : ScriptableObject
{
    [SerializeField] private AnimationCurve pulseCurve;
    [SerializeField] private float pulsePeriod;
    [SerializeField] private float pulseScale;

	public AnimationCurve PulseCurve { get { return this.pulseCurve; } }
	public float PulsePeriod { get { return this.pulsePeriod; } }
	public float PulseScale { get { return this.pulseScale; } }
}
