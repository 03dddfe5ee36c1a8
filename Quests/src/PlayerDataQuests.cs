/*
 * Holds one quest setting, how long a giveaway quest lasts.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataQuests {

    [Tooltip("Giveaway quest duration in hours")]
    public int GiveawayQuestDuration;
}
