/*
 * Holds one treat tier's duration in hours and its whole-number multipliers.
 */
using UnityEngine;

[System.Serializable]
public class TreatTier
{
    [Tooltip("Duration in hours")]
    public int duration;

    public int xpMultiplier;

    public int coinMultiplier;

    public int explorationLuckMultiplier;
}
