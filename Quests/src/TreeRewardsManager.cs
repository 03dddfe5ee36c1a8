/*
 * Places rewards on yard trees and decides when they may be offered again. GenerateYardRewards
 * collects trees under externalTreesParent by name prefix, then rolls once per possible reward.
 * Each success pulses an unused tree and registers a collect callback. That callback stamps the
 * collection time, which CanPresentTreeRewards compares against the cooldown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class TreeRewardsManager : MonoBehaviour
{
    // public properties
    public static TreeRewardsManager Instance { get; private set; }
    public YardReward YardRewardPrefab => yardRewardPrefab;

    // inspector
    [SerializeField] private YardReward yardRewardPrefab;
    [SerializeField] private Transform externalTreesParent;


    // -----------------------------------------------------------------------------------------------------------------
    #region MonoBehaviour

    private void Awake()
    {
        // The first instance to wake keeps the static Instance; later ones leave it unchanged.
        if (Instance != null)
        {
            return;
        }

        Instance = this;
    }

    #endregion

    // -----------------------------------------------------------------------------------------------------------------
    #region Private methods

    private bool AcceptedTreeTypes(string name)
    {
        return name.StartsWith("Tree_Fancy") || name.StartsWith("Tree_Forest");
    }

    public void GenerateYardRewards()
    {
        List<Transform> listOfProps = new List<Transform>();

        // find the ones that are usable to put in the rewards
        Transform[] rewardProps = externalTreesParent.GetComponentsInChildren<Transform>();
        foreach (Transform prop in rewardProps)
        {
            if (!AcceptedTreeTypes(prop.name))
            {
                continue;
            }

            listOfProps.Add(prop);
        }

        // to make sure we don't spawn twice at the same place
        List<Vector3> alreadySpawnedPositions = new List<Vector3>();

        for (int i = 0; i < PlayerDataManager.Instance.YardRewards.TotalYardRewards; i++)
        {
            // The roll is 0..99 because the int upper bound is exclusive. With ShowRewardChance
            // 30, rolls 30..99 skip, so about 30 of 100 attempts place a reward.
            if (UnityEngine.Random.Range(0, 100) >= PlayerDataManager.Instance.YardRewards.ShowRewardChance)
            {
                continue;
            }

            Transform selectedProp;
            Vector3 pos;
            // Trees are redrawn until one whose position has not been used in this run comes up,
            // so each placed reward sits on a different spot.
            do
            {
                int randomPoint = UnityEngine.Random.Range(0, listOfProps.Count);
                selectedProp = listOfProps[randomPoint];
                pos = selectedProp.position;
            } while (alreadySpawnedPositions.Contains(pos));

            alreadySpawnedPositions.Add(pos);

            // The scale grows to 1.1 over half a second, then shrinks back, repeating until the
            // collect callback kills the tween and resets the scale to one.
            selectedProp.DOScale(Vector3.one * 1.1f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            selectedProp.GetComponent<TreeReward>().IsAnimating = true;
            selectedProp.GetComponent<TreeReward>().SetYardReward((treeReward) =>
            {
                DataController.Instance.lastTreeTrewardsCollectedDate.Value = DateTime.Now;
                treeReward.transform.DOKill();
                treeReward.transform.localScale = Vector3.one;
            });
        }
    }

    #endregion

    public bool CanPresentTreeRewards()
    {
        if (!StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU())
        {
            return false;
        }
        
        // The cooldown is in hours; e.g. a collection 5 hours ago with a cooldown of 4 gives 5 >=
        // 4, so rewards can be presented again.
        return ((DateTime.Now - DataController.Instance.lastTreeTrewardsCollectedDate.Value).TotalHours >= PlayerDataManager.Instance.YardRewards.YardRewardCooldown);
    }
}
