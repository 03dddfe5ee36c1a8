/*
 * One FTU setting, the level tied to the Mystery Island story moment.
 */
using System;

[Serializable]
public struct PlayerDataFTU {

    public int LevelToShowMysteryIslandStoryMoment;
}
