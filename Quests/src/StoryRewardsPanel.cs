/*
 * Panel for story rewards that holds a treats grid and a story reference; Collect has no body.
 */
using UnityEngine;
using TMPro;

public class StoryRewardsPanel : Panel
{
    [SerializeField]
    private GridLayout treatsGrid = null;

    private StoryChain story;

    public StoryRewardsPanel()
    {
    }

    public void Collect()
    {
    }
}
