using System;

/// <summary>
/// Chances of a small and a medium candy drop for one lure count; whatever they leave over is the
/// chance of a large drop.
/// </summary>
[Serializable]
public struct CandyLure
{
    public float smallLureChance;
    public float mediumLureChance;
}
