/*
 * Inspector-configured story cooldown in minutes; SerializeField lets Unity store the private
 * value while other code can only read it.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDatStories {

    [SerializeField, Tooltip("Cooldown time in minutes after a story chain is complete before the next chain can be triggered.")]
    private float storyCooldownMinutes;
    public float StoryCooldownMinutes {
        get {
            return storyCooldownMinutes;
        }
    }
}
