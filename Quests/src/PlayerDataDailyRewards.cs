/*
 * Serializable daily reward settings: six weekly reward arrays, a TotalDays cutoff and min/max
 * ranges for randomised coins, gems and treats. GetRewardsForDay picks a week array below
 * TotalDays and defers to DailyRewardsManager beyond it.
 */
using System;
using UnityEngine;

[Serializable]
public struct PlayerDataDailyRewards {

    public int TotalDays;

    [Header("Rewards")]
    public DailyReward[] weekOneRewards;
    public DailyReward[] weekTwoRewards;
    public DailyReward[] weekThreeRewards;
    public DailyReward[] weekFourRewards;
    public DailyReward[] weekFiveRewards;
    public DailyReward[] weekSixRewards;

    [Header("Randomised rewards: min and max coin amounts")]
    public int MinCoins;
    public int MaxCoins;

    [Header("Randomised rewards: min and max gem amounts")]
    public int MinGems;
    public int MaxGems;

    [Header("Randomised rewards: min and max treat amounts")]
    public int MinTreats;
    public int MaxTreats;

    public DailyReward[] GetRewardsForDay(int day) {

        // From TotalDays on, multiples of 7 call UpdateDailyRewards(7) and other days
        // LoadDailyRewards(7); e.g. with TotalDays 42, day 49 updates and day 50 loads.
        if (day >= TotalDays) {

            if (day % 7 == 0) {
                return DailyRewardsManager.Instance.UpdateDailyRewards(7);
            }

            return DailyRewardsManager.Instance.LoadDailyRewards(7);
        }

        // Seven-day buckets checked from the top down: day 6 gets week one, day 7 week two, day 20
        // week three.
        int weekMultipler = 7;

        if (day >= weekMultipler * 5) {
            return weekSixRewards;
        }

        if (day >= weekMultipler * 4) {
            return weekFiveRewards;
        }

        if (day >= weekMultipler * 3) {
            return weekFourRewards;
        }

        if (day >= weekMultipler * 2) {
            return weekThreeRewards;
        }

        if (day >= weekMultipler) {
            return weekTwoRewards;
        }

        return weekOneRewards;
    }
}
