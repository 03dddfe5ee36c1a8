using System;

// One row of CatLevelManager's table: the cat level, its XP and coin bonus as a fraction (0.2
// adds 20%) and what reaching it unlocks.
[Serializable]
public struct CatLevel
{
    public int level;
    public float xpAndCoinBonus;
    public UnlockLevel unlockLevels;
}
