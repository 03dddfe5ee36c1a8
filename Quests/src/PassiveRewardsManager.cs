using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// While the player is away, each cat living in the house earns coins by the hour. When the
/// player comes back they are handed out one cat at a time, and the house waits until the
/// collection is empty.
/// </summary>
public class PassiveRewardsManager : Singleton<PassiveRewardsManager>
{
    private const string collectionDateKey = "PassiveRewardsManager_CollectionDate";
    private const float presentInterval = 0.5f;

    private ObservablePrefDateTime collectionDate;
    private readonly List<IReward<PlayerReward>> passiveRewardsCollection = new List<IReward<PlayerReward>>();

    /// <summary>
    /// The rewards still to be handed out.
    /// </summary>
    public List<IReward<PlayerReward>> PassiveRewardsCollection
    {
        get { return passiveRewardsCollection; }
    }

    private int HoursAway
    {
        get { return Mathf.Min((int)(DateTime.Now - collectionDate.Value).TotalHours, PlayerDataManager.Instance.PassiveRewards.MaxHours); }
    }

    private int CatsInHouse
    {
        get { return PlayerKitties.Instance.CatCollection.Count(x => x.IsInHouse); }
    }

    protected override void Awake()
    {
        base.Awake();

        collectionDate = new ObservablePrefDateTime(collectionDateKey, DateTime.MinValue);
    }

    public bool CanPresentPassiveRewards()
    {
        // The first visit only starts the clock.
        if (collectionDate.Value == DateTime.MinValue)
        {
            collectionDate.Value = DateTime.Now;
            return false;
        }

        return passiveRewardsCollection.Count == 0 && HoursAway > 0 && CatsInHouse > 0 && StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU();
    }

    /// <summary>
    /// Rolls each cat's coins for the whole hours since the last collection (up to MaxHours),
    /// restarts the clock and starts handing them out.
    /// </summary>
    public void CheckPassiveRewardsCollectionDate()
    {
        PlayerDataPassiveRewards settings = PlayerDataManager.Instance.PassiveRewards;
        int hours = HoursAway;
        int cats = CatsInHouse;

        collectionDate.Value = DateTime.Now;

        for (int i = 0; i < cats && hours > 0; i++)
        {
            int coins = UnityEngine.Random.Range(settings.MinCoins, settings.MaxCoins + 1) * hours;
            passiveRewardsCollection.Add(new CoinReward(new PlayerReward(PlayerReward.Reward.Coins, coins, "PassiveRewards")));
        }

        if (passiveRewardsCollection.Count > 0)
        {
            StartCoroutine(PresentRewards());
        }
    }

    private IEnumerator PresentRewards()
    {
        while (passiveRewardsCollection.Count > 0)
        {
            yield return new WaitForSeconds(presentInterval);

            IReward<PlayerReward> reward = passiveRewardsCollection[0];
            passiveRewardsCollection.RemoveAt(0);
            reward.ApplyWithParticles(new Vector3(Screen.width >> 1, Screen.height >> 1));
        }
    }
}
