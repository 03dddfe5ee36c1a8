/*
 * Keeps a column of quest cells in step with the quest manager and opens a details popup beside a
 * pressed cell. Quest start and end events only set flags, and Update reacts to those flags, or to
 * a cell count that differs from TargetCellCount, by restarting the PopulateQuestsIE coroutine,
 * which reuses, creates or destroys cells. That coroutine can also open the details of a
 * just-started quest for autoShowDuration seconds. A cell press goes through OnCellPressed, which
 * toggles details and defers building the popup to DelayedDetailsShow two frames later;
 * HideDetails tears it down. Lock flags gate presses and dismissal, and the story moment reminder
 * is hidden while details show and restored afterwards through needToRestoreReminder.
 */
using DG.Tweening;
using TorvaRa;
using TorvaRa.Quests;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class QuestPopupPanel : Panel
{
    [Header("Prefabs")]
    [SerializeField, FormerlySerializedAs("cell")]
    private QuestPopupCell cellPrefab;
    [SerializeField, FormerlySerializedAs("popup")]
    private QuestDetailsPopup popupPrefab;

    [Header("Misc")]
    [SerializeField]
    private Transform questContainer;
    [SerializeField]
    private GameObject dismissButton;
    [Header("FTU Reminder")]
    [SerializeField]
    private StoryMomentReminder storyMomementReminder;
    [SerializeField]
    float autoShowDuration = 3f;

    private List<QuestPopupCell> cellsToDestroy;
    /// <summary>
    /// Null until the first PopulateQuestsIE run creates it, so Update's count check does nothing
    /// before that, and ShowFTUHand and ReplaceOrCreateCell treat null as not yet populated.
    /// </summary>
    private List<QuestPopupCell> cells;
    public List<QuestPopupCell> QuestPopupCells { get { return cells; } }

    /// <summary>
    /// Kept so a new call can stop the previous run before starting another; PopulateQuestsIE
    /// clears its own handle when it finishes.
    /// </summary>
    private Coroutine populateRoutine;
    private Coroutine dismissButtonRoutine;
    private Coroutine delayRoutine;
    /// <summary>
    /// Set when the reminder was visible as details opened, or when reminder text arrived while it
    /// could not be shown; HideDetails(false) and SetQuestUIVisible read it to show the reminder
    /// again.
    /// </summary>
    private bool needToRestoreReminder;

    /// <summary>
    /// While true, OnCellPressed ignores presses and the dismiss button does nothing;
    /// lockDetailsPending turns into lockDetails on the next press, after that press's details
    /// still open.
    /// </summary>
    private bool lockDetails = false;
    private bool lockDetailsPending = false;
    private bool cellsLocked = false;


    /// <summary>
    /// Set by both quest events; Update rebuilds on the next frame and only a completed
    /// PopulateQuestsIE run clears it.
    /// </summary>
    private bool forceRefresh;

    public QuestDetailsPopup ActiveQuestDetailsPopup { get; private set; }

    public delegate void DetailsDelegate(IQuest quest);
    public event DetailsDelegate onDetailsShown;
    public event DetailsDelegate onDetailsHidden;

    private TutorialHand tutorialHand;

    /// <summary>
    /// True only while ReplaceOrCreateCell runs; OnCellPressed leaves the story moment reminder on
    /// screen when called during that span.
    /// </summary>
    private bool AutoShownNewQuestDetails = false;

    /// <summary>
    /// When set, the next SetStoryMomentReminder only updates the text and clears this flag.
    /// </summary>
    private bool ignoreNextRestoreReminderText = false;

    public StoryMomentReminder StoryMomentReminder { get { return storyMomementReminder; } }

    public bool IgnoreNextRestoreReminderText { get { return ignoreNextRestoreReminderText; } set { ignoreNextRestoreReminderText = value; } }

    /// <summary>
    /// -1 means none. OnQuestStarted overwrites it, so only the latest start is remembered, and
    /// PopulateQuestsIE consumes it once.
    /// </summary>
    private long justStartedId = -1L;

    /// <summary>
    /// Update rebuilds whenever the cell count differs from this, so the count is re-read each
    /// frame: a fixed 3 once post-FTU quests are enabled, otherwise the manager's current active
    /// count.
    /// </summary>
    private int TargetCellCount
    {
        get
        {
            // For legacy players, they need to finish the FTU quests
            // 0: Daily Quests (need to discover)
            // 1-2: Manual quests
            return KittyQuestManager.Instance.PostFtuQuestsEnabled
                 ? 3
                 : KittyQuestManager.Instance.Quests.CurrentActive;
        }
    }

    /// <summary>
    /// Subscribing here rather than in OnEnable keeps the events setting flags while the panel is
    /// disabled; OnDestroy removes the handlers.
    /// </summary>
    void Start()
    {
        KittyQuestManager.Instance.Quests.onQuestEnded += OnQuestEnded;
        KittyQuestManager.Instance.Quests.onQuestStarted += OnQuestStarted;

        SetDismissButtonActive(false);
    }

    void OnEnable()
    {
       PopulateQuests();
    }

    void OnDestroy()
    {
        if (KittyQuestManager.Instance != null)
        {
            KittyQuestManager.Instance.Quests.onQuestEnded -= OnQuestEnded;
            KittyQuestManager.Instance.Quests.onQuestStarted -= OnQuestStarted;
        }
    }

    void Update()
    {
        // Since some quests manage themselves via the ITimer interface, they may automatically
        // end without the QuestManger knowing, so it's easier to just let Update handle polling
        // for these events for now.
        if (forceRefresh || (cells != null && cells.Count != TargetCellCount))
        {
            PopulateQuests();
        }
    }

    void ClearCells()
    {
        HideDetails(false);

        foreach (Transform child in questContainer)
        {
            GameObject.Destroy(child.gameObject);
        }
        cells.Clear();

        SetDismissButtonActive(false);
    }

    /// <summary>
    /// Restarts rather than queues: a running rebuild is stopped and a new one begun, so only the
    /// latest request completes.
    /// </summary>
    public void PopulateQuests()
    {
        if (populateRoutine != null)
        {
            StopCoroutine(populateRoutine);
        }
        populateRoutine = StartCoroutine(PopulateQuestsIE());
    }

    /// <summary>
    /// Null entries are skipped; a destroyed Unity object also compares equal to null.
    /// </summary>
    public void RefreshProgress()
    {
        foreach (QuestPopupCell cell in cells)
        {
            if (cell != null)
            {
                cell.SetProgress();
            }
        }

        if (ActiveQuestDetailsPopup != null)
        {
            ActiveQuestDetailsPopup.SetProgress();
        }
    }

    public IEnumerator PopulateQuestsIE()
    {
        if (cells == null)
        {
            cells = new List<QuestPopupCell>();
        }
        // Because every PopulateQuests call restarts this routine, several triggers within one
        // frame fold into a single rebuild at end of frame.
        yield return new WaitForEndOfFrame();

        List<QuestPopupCell> touchedCells = new List<QuestPopupCell>();

        foreach (var pair in KittyQuestManager.Instance.Quests)
        {
            touchedCells.Add(ReplaceOrCreateCell(pair.Key, pair.Value));
        }

        // Daily quest may not actually be active, still need to create a cell for it.
        var dailyCell = GetQuestCell(2L);
        // Passing a null quest makes ReplaceOrCreateCell call SetTimer on the cell instead of
        // SetQuest.
        if (dailyCell == null || !touchedCells.Contains(dailyCell))
        {
            if (KittyQuestManager.Instance.PostFtuQuestsEnabled)
            {
                touchedCells.Add(ReplaceOrCreateCell(2L, null));
            }
        }

        // Walks backwards so RemoveAt(i) never shifts entries not yet visited; a cell showing
        // details has them closed before its object is destroyed.
        for (int i = cells.Count - 1; i >= 0; i--)
        {
            if (!touchedCells.Contains(cells[i]))
            {
                if (cells[i].GetQuestDetailsActive())
                {
                    HideDetails(false);
                }

                GameObject.Destroy(cells[i].gameObject);
                cells.RemoveAt(i);
            }
        }

        // With autoShowDuration at 0 or below nothing opens, but the id is still cleared. Example:
        // quest 5 starts, this run opens cell 5's details, and AutoHideDetails closes them 3
        // seconds of real time later with the default duration.
        if (justStartedId != -1)
        {
            // need extra time, because we're still in transition and can't press button yet
            if (autoShowDuration > 0)
            {
                QuestPopupCell cell = GetQuestCell(justStartedId);
                OnCellPressed(cell);

                StartCoroutine(AutoHideDetails());
            }
            justStartedId = -1L;
        }

        // Cleared only here, so a run that was stopped and restarted leaves forceRefresh set until
        // some run reaches the end.
        populateRoutine = null;
        forceRefresh = false;
        RefreshProgress();
    }

    /// <summary>
    /// Releases any details lock, closes the ended quest's details with ended left true so the
    /// reminder is not re-shown, and leaves the rebuild to the next Update.
    /// </summary>
    void OnQuestEnded(long questID, IQuest quest, bool wasComplete)
    {
        UnlockDetails();

        var cell = GetQuestCell(questID);
        if (cell != null && cell.GetQuestDetailsActive())
        {
            HideDetails();
        }

        forceRefresh = true;
    }

    void OnQuestStarted(long questID, IQuest quest)
    {
        UnlockDetails();
        forceRefresh = true;
        justStartedId = questID;
    }

    /// <summary>
    /// Returns null while cells is null. Reusing a cell first closes any open details with ended
    /// true. The name is set before sorting so the container order follows the id-based names.
    /// </summary>
    QuestPopupCell ReplaceOrCreateCell(long questID, IQuest quest)
    {
        if (cells != null)
        {
            AutoShownNewQuestDetails = true;

            bool wasNew = false;
            var cell = GetQuestCell(questID);
            if (cell == null)
            {
                cell = Instantiate(cellPrefab, questContainer);
                cells.Add(cell);
                wasNew = true;
            }
            else
            {
                HideDetails();
            }
            cell.Button.Interactable = !cellsLocked;

            cell.name = "QuestCell_" + questID;
            questContainer.SortChildrenAlphabetically();

            cell.Configure(OnCellPressed);
            // A reused cell is re-filled and revealed again only when its quest reference changed;
            // with a null quest, a cell whose Quest is already null counts as unchanged.
            wasNew = wasNew || cell.Quest != quest;
            if (wasNew)
            {
                if (quest == null)
                {
                    cell.SetTimer(questID);
                }
                else
                {

                    cell.SetQuest(quest as KittyQuest, questID);
                }
                cell.TriggerReveal();
            }
            AutoShownNewQuestDetails = false;

            return cell;
        }
        return null;
    }

    /// <summary>
    /// With a popup open the hand goes to the popup at once; otherwise a coroutine waits for a cell
    /// to exist.
    /// </summary>
    public void ShowFTUHand()
    {
        if (cells != null)
        {
            if (ActiveQuestDetailsPopup == null)
            {
                StartCoroutine(ShowFTUHandIE());
            }
            else
            {
                ActiveQuestDetailsPopup.ShowFTUHandNow();
            }
        }
        else
        {
            Debug.LogError("ShowFTUHand called but QuestPopupPanel has no cells!!");
        }
    }

    /// <summary>
    /// Polls each end of frame until a cell matches id 0, then points the hand at cells[0], the
    /// first tracked cell, whose press removes the hand again in OnCellPressed.
    /// </summary>
    IEnumerator ShowFTUHandIE()
    {
        // Wait for the new daily cell to spawn
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (GetQuestCell(0L) == null);

        tutorialHand = PawManager.Instance.PlayTapHandOnUI(cells[0].transform as RectTransform, 0.3f, 1f);
        tutorialHand.LoopDelay = 1.5f;
    }

    /// <summary>
    /// Matches either QuestID or TimerID, so cells filled through SetTimer are found by the same
    /// id; the first match in list order wins.
    /// </summary>
    public QuestPopupCell GetQuestCell(long id)
    {
        if (cells != null)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].QuestID == id || cells[i].TimerID == id)
                {
                    return cells[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Pressing cells[0] removes the tutorial hand even while cells are locked, since that cleanup
    /// runs before the lock check.
    /// </summary>
    public void OnCellPressed(QuestPopupCell questCell)
    {
        if (tutorialHand != null
            && questCell != null
            && questCell == cells[0]
        )
        {
            PawManager.Instance.CleanupHand(tutorialHand);
            tutorialHand = null;
        }

        if (questCell == null || cellsLocked)
        {
            return;
        }

        if (!lockDetails)
        {
            if (lockDetailsPending)
            {
                lockDetails = true;
                lockDetailsPending = false;
            }

            // Read before HideDetails clears every cell's flag, so pressing the open cell closes
            // its details instead of reopening them.
            bool prevActive = questCell.GetQuestDetailsActive();

            HideDetails(false);

            if (prevActive)
            {
                // Toggle off
                return;
            }

            // Stopping a pending show means only the latest of several quick presses opens a
            // popup.
            if (delayRoutine != null)
            {
                StopCoroutine(delayRoutine);
                delayRoutine = null;
            }
            delayRoutine = StartCoroutine(DelayedDetailsShow(questCell));

            // Records whether the reminder was visible so HideDetails(false) can bring it back.
            needToRestoreReminder = storyMomementReminder.Showing;
            if (needToRestoreReminder)
            {
                if (!AutoShownNewQuestDetails)
                {
                    storyMomementReminder.Hide();
                }

                return;
            }
        }
    }

    public void StoryMomentReminderVisibility(bool show)
    {
        if (show)
        {
            storyMomementReminder.Show();
        }
        else
        {
            storyMomementReminder.Hide();
        }
    }

    /// <summary>
    /// ended true, used when a quest ends or a cell is reused, stops the reminder from being
    /// re-shown; false is a user or timed close. onDetailsHidden fires before the popup is
    /// destroyed so listeners still receive its Quest.
    /// </summary>
    public void HideDetails(bool ended = true)
    {
        MKLog.Log("Hide Details " + ended, "red");
        foreach (var cell in cells)
        {
            cell.SetQuestDetailsActive(false);
        }
        if (ActiveQuestDetailsPopup != null)
        {
            if (onDetailsHidden != null)
            {
                onDetailsHidden(ActiveQuestDetailsPopup.Quest);
            }
            GameObject.Destroy(ActiveQuestDetailsPopup.gameObject);
            SetDismissButtonActive(false);
            if (needToRestoreReminder && !ended)
            {
                MKLog.Log("reshow called " + ended, "magenta");
                storyMomementReminder.Show();
            }
        }
    }

    /// <summary>
    /// With a popup open the lock applies at once; with none it waits for the next cell press.
    /// </summary>
    public void LockDetails()
    {
        if (ActiveQuestDetailsPopup != null)
        {
            lockDetails = true;
            lockDetailsPending = false;
        }
        else
        {
            lockDetails = false;
            lockDetailsPending = true;
        }
    }

    /// <summary>
    /// Both quest events call this, so a quest start or end always releases the details lock.
    /// </summary>
    public void UnlockDetails()
    {
        lockDetailsPending = false;
        lockDetails = false;
    }

    /// <summary>
    /// Stored in cellsLocked as well, so cells made later start non-interactable and OnCellPressed
    /// ignores presses.
    /// </summary>
    public void LockCells()
    {
        cellsLocked = true;
        if (cells != null)
        {
            foreach (var cell in cells)
            {
                if (cell != null)
                {
                    cell.Button.Interactable = false;
                }
            }
        }
    }

    public void UnlockCells()
    {
        cellsLocked = false;
        if (cells != null)
        {
            foreach (var cell in cells)
            {
                if (cell != null)
                {
                    cell.Button.Interactable = true;
                }
            }
        }
    }

    /// <summary>
    /// Enabling is immediate while disabling waits a frame in DelayedDisable, and any pending
    /// disable is stopped first. Example: DelayedDetailsShow calls HideDetails(false), which queues
    /// a disable, then SetDismissButtonActive(true) in the same frame, so the queued disable is
    /// cancelled and the button stays on.
    /// </summary>
    void SetDismissButtonActive(bool active)
    {
        if (dismissButtonRoutine != null)
        {
            StopCoroutine(dismissButtonRoutine);
        }
        if (active)
        {
            dismissButton.gameObject.SetActive(active);
        }
        else
        {
            dismissButtonRoutine = StartCoroutine(DelayedDisable());
        }
    }

    IEnumerator DelayedDisable()
    {
        yield return null;
        dismissButton.gameObject.SetActive(false);
        dismissButtonRoutine = null;
    }

    /// <summary>
    /// Closes with ended false so the reminder can reappear.
    /// </summary>
    public void OnDismissButtonPressed()
    {
        if (!lockDetails)
        {
            HideDetails(false);
        }
    }

    /// <summary>
    /// The text is always updated. Unless ignoring, an open popup hides the reminder and marks it
    /// for restoring, and an inactive reminder object is marked too, so HideDetails or
    /// SetQuestUIVisible shows it later.
    /// </summary>
    public void SetStoryMomentReminder(string reminderText)
    {

        storyMomementReminder.SetReminderText(reminderText);

        if (!ignoreNextRestoreReminderText)
        {
            if (ActiveQuestDetailsPopup != null)
            {

                needToRestoreReminder = true;
                storyMomementReminder.Hide();

            }

            if (!storyMomementReminder.gameObject.activeInHierarchy)
            {
                needToRestoreReminder = true;

            }
        }
        else if (ignoreNextRestoreReminderText)
        {
            ignoreNextRestoreReminderText = false;
        }
    }

    public void SetStoryMomentReminderTick(bool ticked)
    {
        storyMomementReminder.SetTick(ticked);
    }

    public void ClearReminderFlag()
    {
        needToRestoreReminder = false;
    }

    /// <summary>
    /// Waits two frames, then replaces any open popup with a new child of this panel placed 7 units
    /// left of the cell on x. RefreshProgress runs after the cell is marked active so the new popup
    /// shows current progress; onDetailsShown fires last.
    /// </summary>
    IEnumerator DelayedDetailsShow(QuestPopupCell questCell)
    {
        yield return null;
        yield return null;

        HideDetails(false);

        ActiveQuestDetailsPopup = Instantiate(popupPrefab, transform);
        if (ActiveQuestDetailsPopup != null)
        {
            ActiveQuestDetailsPopup.transform.position = questCell.gameObject.transform.position - new Vector3(7f, 0f, 0f);
            ActiveQuestDetailsPopup.Configure(questCell.Quest);

            SetDismissButtonActive(true);

            questCell.SetQuestDetailsActive(true);

            RefreshProgress();

            if (onDetailsShown != null)
            {
                onDetailsShown(questCell.Quest);
            }
        }
    }

    /// <summary>
    /// A pending restore calls Show after the active state is set, whatever reminderVisible was,
    /// and clears the flag.
    /// </summary>
    public void SetQuestUIVisible(bool questVisible, bool reminderVisible)
    {
        questContainer.gameObject.SetActive(questVisible);
        storyMomementReminder.gameObject.SetActive(reminderVisible);
        if (needToRestoreReminder)
        {
            needToRestoreReminder = false;
            StoryMomentReminder.Show();
        }
    }

    /// <summary>
    /// Waits in real time so the timer runs even with time scale 0, then closes whichever popup is
    /// open at that moment.
    /// </summary>
    IEnumerator AutoHideDetails()
    {
        yield return new WaitForSecondsRealtime(autoShowDuration);
        if (ActiveQuestDetailsPopup != null)
        {
            HideDetails(false);
        }
    }
}
