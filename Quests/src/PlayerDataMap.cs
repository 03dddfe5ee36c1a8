/*
 * Map settings: the zoom scale range and the delay before the map character reappears.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataMap {

    public float MinZoomScale;
    public float MaxZoomScale;

    [Tooltip("Delay in seconds before the map character shows again")]
    public int ShowMapCharacterDuration;
}
