/*
 * Shows progress through a story chain: a header with title and stage count, one cell per stage
 * marked done or not, a reward image and an action button that reads Claim when every stage is
 * done and Go otherwise. ConfigureAndShow sets everything up, and a plain Show falls back to the
 * controller's active chain. OnHide releases the reward sprite, clears the chain and destroys the
 * cells.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class StoryOverviewPanel : Panel
{
    [SerializeField]
    private ScrollRect scrollRect = null;

    [SerializeField]
    private StoryOverviewCell cellPrefab = null;

    [SerializeField]
    private TextMeshProUGUI questTitle = null;

    [SerializeField]
    private TextMeshProUGUI progress = null;

    [SerializeField]
    private Image rewardImage = null;

    [SerializeField]
    private Sprite nonFurnitureSprite = null;

    [SerializeField]
    private TextMeshProUGUI actionText = null;

    StoryChain chain;

    /// <summary>
    /// True only when every stage in the chain is complete; decides both the button text and
    /// whether pressing it claims.
    /// </summary>
    bool canClaim = false;

    public StoryOverviewPanel()
    {
    }

    public void ConfigureAndShow(StoryChain chain)
    {
        // The chain is assigned before Show, so the show path finds a chain and does not fall back
        // to the active one.
        this.chain = chain;
        Show();

        // Show header
        this.questTitle.text = chain.DisplayName;
        // Stages are zero-based in the controller, so stage 2 of a five-stage chain reads "3 / 5".
        this.progress.text = string.Format("{0} / {1}", StoryChainController.Instance.CurrentStage + 1, chain.ChainLength);

        ClearCells();

        // Progress
        canClaim = true;
        // Earlier stages count as done, later ones as not done, and the current stage is done only
        // when quest 1 is complete. With stage 4 of 5 and quest 1 complete, all five are done and
        // canClaim stays true.
        for (int i = 0; i < chain.ChainLength; ++i)
        {
            bool complete = false;

            // Check what we need to be looking at
            if (i == StoryChainController.Instance.CurrentStage)
            {
                complete = KittyQuestManager.Instance.Quests.GetQuest(1).IsComplete;
            }
            else
            {
                complete = StoryChainController.Instance.CurrentStage > i;
            }

            var cell = GameObject.Instantiate<StoryOverviewCell>(this.cellPrefab, this.scrollRect.content);
            cell.Configure(complete, this.chain.GetBulletPointString(i));

            if (!complete)
            {
                canClaim = false;
            }
        }

        this.actionText.text = Translation.Get("Panels/Common/Term/{0}", this.canClaim ? "Claim" : "Go");

        // Reward
        if (chain.OverrideFurnitureDisplay != null)
        {
            this.rewardImage.sprite = chain.OverrideFurnitureDisplay.Sprite;
        }
        else
        {
            if (chain.Reward.furniture != null)
            {
                this.rewardImage.sprite = chain.Reward.furniture.Sprite;
            }
            else
            {
                this.rewardImage.sprite = this.nonFurnitureSprite;
            }
        }
    }

    void ClearCells()
    {
        foreach (Transform child in this.scrollRect.content)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        // If no chain has been set, show the active one by default
        if (this.chain == null)
        {
            ConfigureAndShow(StoryChainController.Instance.ActiveChain);
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        // The fallback sprite is a serialized asset rather than a looked-up resource, so it is not
        // released.
        if (this.rewardImage.sprite != this.nonFurnitureSprite)
        {
            SpriteLookup.ReleaseResourceSprite(this.rewardImage.sprite);
            this.rewardImage.sprite = null;
        }

        // Clearing the chain lets the next plain Show fall back to the active chain.
        this.chain = null;
        ClearCells();
    }

    /// <summary>
    /// Claims quest 1 from the button's position only when claimable; either way the panel then
    /// closes.
    /// </summary>
    public void OnActionButtonPressed()
    {
        if (canClaim)
        {
            KittyQuestManager.Instance.ClaimQuest(1, this.actionText.transform.position);
        }

        Hide();
    }
}
