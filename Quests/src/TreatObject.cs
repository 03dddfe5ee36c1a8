using System;
using UnityEngine;

// The prefabs of one treat for TreatsManager: key is the TreatId, items the prefab names under
// Resources/Prefabs/Treats (one is picked per treat given), particles the effects when eaten.
[Serializable]
public struct TreatObject
{
    public string key;
    public string[] items;
    public ParticleSystem[] particles;
}
