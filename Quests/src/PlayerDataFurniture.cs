/*
 * Holds one furniture setting, the placement helper text's display time.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataFurniture {

    [Tooltip("Placement helper text duration in seconds")]
    public float DescriptionDuration;
}
