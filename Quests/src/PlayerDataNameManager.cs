/*
 * Name settings: a character limit and a percent chance of a middle name.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataNameManager {

    public int CharacterLimit;

    [Range(0, 100)]
    public int MiddleNameChance;
}
