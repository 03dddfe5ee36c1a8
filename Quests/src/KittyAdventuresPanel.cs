/*
 * Event leaderboard panel. ShowWithAdventureEvent stores the event before Show, and OnShow fills
 * the title, the countdown and a fixed set of leaderboard cells. Update rewrites the countdown
 * every frame from the manager's end date and the server time, and OnHide destroys the cells.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

using TorvaRa;

public class KittyAdventuresPanel : Panel
{
    [Header("UI")]
    [SerializeField]
    private TextMeshProUGUI eventTitle;
    [SerializeField]
    private TextMeshProUGUI eventEnds;
    [SerializeField]
    private Transform contentParent;
    [SerializeField]
    private LeaderboardCell cellPrefab;

    private KittyAdventureEvent adventureEvent;

    /// <summary>
    /// The event must be set before Show, since OnShow reads it.
    /// </summary>
    public void ShowWithAdventureEvent(KittyAdventureEvent adventureEvent)
    {
        this.adventureEvent = adventureEvent;
        Show();
    }

    protected override void OnShow()
    {
        base.OnShow();
        // Without an event, the title, countdown and cells are left as they were.
        if (adventureEvent != null) {
            eventTitle.text = adventureEvent.eventTitle;
            eventEnds.text = string.Format("Event ends in: {0}", Utils.Date.TimeFormat(Singleton<KittyAdventuresManager>.Instance.EndDate - Utils.Date.GetServerTime()));
            FillItems();
        }
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    /// <summary>
    /// Empty override, so the base back handling is not run while this panel is open.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    void Update()
    {
        // Recomputed every frame, even with no event, so the remaining time ticks down while the
        // panel is open.
        eventEnds.text = string.Format("Event ends in: {0}", Utils.Date.TimeFormat(Singleton<KittyAdventuresManager>.Instance.EndDate - Utils.Date.GetServerTime()));
    }

    private void ClearItems()
    {
        foreach (Transform t in contentParent)
        {
            Destroy(t.gameObject);
        }
    }

    private void FillItems()
    {
        ClearItems();

        // Always builds four cells, each configured without data.
        for (int i = 0; i < 4; ++i) {
            LeaderboardCell cell = Instantiate(cellPrefab, contentParent);
            if (cell == null) {
                continue;
            }
            cell.ConfigureCell();
        }
    }
}
