using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Used to display rewards that the user could win with the gift box. the user will be awarded the reward.
/// 
/// Has a grid that will load prefabs for every reward this gift can provide
/// 
/// UI shows titles and descriptions.
/// </summary>
public class GiftBoxRewardsPanel : Panel
{
    #region Public

    public delegate void CompletionDelegate();
    #endregion

    #region Inspector

    [SerializeField]
    private TextMeshProUGUI titleBack = null;
    [SerializeField]
    private TextMeshProUGUI titleFront = null;
    [SerializeField]
    private TextMeshProUGUI description = null;
    [SerializeField]
    private ScrollRect itemScrollRect = null;
    [SerializeField]
    private Transform contentTarget = null;
    [SerializeField]
    private ExplorationCell rewardCellPrefab = null;
    #endregion

    #region Private

    /// <summary>
    /// What we are awarding the user
    /// </summary>
    private GiftBoxProgressBar.Gift gift;

    /// <summary>
    /// What prefabs are spawned
    /// </summary>
    private List<ExplorationCell> cells = null;

    /// <summary>
    /// What the user is receiving
    /// </summary>
    private List<IReward<PlayerReward>> rewards = null;

    /// <summary>
    /// Serves as a reference for WorldToScreenPoint transformation for particle bursts
    /// </summary>
    private Camera uiCamera = null;
    #endregion

    #region Public

    /// <summary>
    /// The method in which the user gets rewarded
    /// </summary>
    public CompletionDelegate completionDelegate = null;

    #endregion

    #region Panel Overrides

    /// <summary>
    /// Titles and description are set on every show because Configure stores the gift before
    /// calling Show, so each opening can carry a different gift size.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();

        // An unlisted gift value leaves both titles with whatever text they held before.
        switch (gift)
        {
            case GiftBoxProgressBar.Gift.Small:
                string text = Translation.Get("Panels/GiftBoxRewardsPanel/SmallGift");
                // The back and front labels always get the same string, so the layered title stays
                // aligned.
                titleBack.text = titleFront.text = text;
                break;
            case GiftBoxProgressBar.Gift.Medium:
                text = Translation.Get("Panels/GiftBoxRewardsPanel/MediumGift");
                titleBack.text = titleFront.text = text;
                break;
            case GiftBoxProgressBar.Gift.Large:
                text = Translation.Get("Panels/GiftBoxRewardsPanel/LargeGift");
                titleBack.text = titleFront.text = text;
                break;
        }

        description.text = Translation.Get("Panels/GiftBoxRewardsPanel/Description");

        // Clear and create cells for all the rewards
        FillItems();

        // Used for particle burst transformations for screen space awards
        if (uiCamera == null)
        {
            // The search includes inactive parents, so it still finds the canvas while the
            // hierarchy is being activated.
            Canvas canvas = transform.GetComponentInParent<Canvas>(true);
            // Falls back to the main camera when the canvas has no world camera, such as an
            // overlay canvas.
            uiCamera = canvas.worldCamera ?? Camera.main;
        }
    }

    /// <summary>
    /// When the panel is hidden
    /// </summary>
    protected override void OnHide()
    {
        // Cells are destroyed before the object itself goes, and the delegate is dropped so a
        // later Hide cannot fire the old completion.
        ClearItems();
        // Reset the delegate
        completionDelegate = null;
        // Hide
        base.OnHide();

        // Free memory
        Destroy(gameObject);
    }
    #endregion

    #region Open/Close

    /// <summary>
    /// Left empty on purpose so the back button cannot dismiss the panel before OnDone grants the
    /// rewards.
    /// </summary>
    public override void OnBackPressed()
    {
        // Must claim all rewards to close
    }

    /// <summary>
    /// Uses the information given from the gift box to configure itself and opens
    /// </summary>
    /// <param name="gift"></param>
    /// <param name="rewards">the rewards the user will receive upon opening the gift</param>
    /// <param name="completionDelegate">how the user is rewarded</param>
    public void Configure(GiftBoxProgressBar.Gift gift, List<IReward<PlayerReward>> rewards, CompletionDelegate completionDelegate = null)
    {
        // These must be set before Show, because OnShow reads gift and FillItems reads rewards.
        this.gift = gift;
        this.rewards = rewards;
        this.completionDelegate = completionDelegate;

        Show();
    }
    #endregion

    #region Helper

    /// <summary>
    /// Removes all instances of cell prefabs
    /// </summary>
    private void ClearItems()
    {
        // Destroy is deferred to the end of the frame, so the children are still present while
        // this loop runs.
        foreach(Transform child in contentTarget)
        {
            Destroy(child.gameObject);
        }

        // Throws if FillItems never ran, because cells is created lazily there.
        cells.Clear();
    }

    /// <summary>
    /// Sets the rewards amounts for the cells and awards the amount for the specified type
    /// </summary>
    private void FillItems()
    {
        // The list is created once and kept across shows.
        if (cells == null)
        {
            cells = new List<ExplorationCell>();
        }

        ExplorationCell cell;

        // Load the cells into the panel, filling it with information about the rewards
        foreach(IReward<PlayerReward> reward in rewards)
        {
            // Instantiated cells are never added to cells; ClearItems finds them through
            // contentTarget instead.
            cell = GameObject.Instantiate<ExplorationCell>(rewardCellPrefab, contentTarget);

            if(cell == null)
            {
                continue;
            }

            // Each cell only displays its reward; nothing is granted until OnDone.
            cell.Configure(reward);
        }
    }
    #endregion

    #region User Interactions

    /// <summary>
    /// Confirms that the user received the rewards, applying their rewards and close
    /// </summary>
    public void OnDone()
    {
        // Add the rewards to the user
        foreach (IReward<PlayerReward> reward in rewards)
        {
            // Bursts close to the button since we can't possible have particles in the same place for every cell
            reward.ApplyWithParticles(uiCamera.WorldToScreenPoint(transform.position));
        }

        // Execute the completion, which will notify the owner (likely the gift box progress bar) that the user has claimed completion
        if (completionDelegate != null)
        {
            // Runs after every reward has been applied, so the owner sees the grant as finished.
            completionDelegate();
        }

        // Hide leads to OnHide, which destroys this panel, so it cannot be reused after OnDone.
        Hide();
    }
    #endregion
}
