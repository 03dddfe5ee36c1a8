using System;
using System.Linq;
using TorvaRa;
using UnityEngine;

/// <summary>
/// Sends a visiting cat every visitIntervalMinutes. When a visit is due and a room has space,
/// the VisitingPanel is offered once; going there spawns a generated cat as a visitor in the
/// first room with space, and the timer holds until the player keeps or declines it
/// (LiftVisitingKittyUILocks).
/// </summary>
public class KittySpawner : Singleton<KittySpawner>
{
    private const string nextVisitKey = "KittySpawner_NextVisit";

    [SerializeField] private int visitIntervalMinutes = 60;
    [SerializeField] private int skipCost = 30;

    private ObservablePrefDateTime nextVisit;
    private DateTime pausedAt;
    private bool isPaused;
    private bool visitOffered;

    public bool IsPaused { get { return isPaused; } }

    // Skipping costs gems only while the visitor is still on its way.
    public int CurrentSkipCost { get { return SpawnTimeSpan() > TimeSpan.Zero ? skipCost : 0; } }

    protected override void Awake()
    {
        base.Awake();
        // Saved at once, so the first countdown does not start over on every launch.
        nextVisit = new ObservablePrefDateTime(nextVisitKey, DateTime.Now.AddMinutes(visitIntervalMinutes));
        nextVisit.Save();
    }

    private void Update()
    {
        if (visitOffered || isPaused || SpawnTimeSpan() > TimeSpan.Zero || LockdownManager.Instance.LockCatVisits
            || !StoryMomentManager.Instance.AllTutorialGroupsCompleted() || FindNextRoomWithAvailableSpace() == null)
        {
            return;
        }

        visitOffered = true;
        PanelManager.Instance.GetPanel<VisitingPanel>().Show();
    }

    // Time until the next visitor; negative once a visit is due. It stands still while paused.
    public TimeSpan SpawnTimeSpan()
    {
        return nextVisit.Value - (isPaused ? pausedAt : DateTime.Now);
    }

    public void PauseSpawnTimer()
    {
        if (!isPaused)
        {
            isPaused = true;
            pausedAt = DateTime.Now;
        }
    }

    // The paused time is added on, so the countdown goes on from where it stopped.
    public void ResumeSpawnTimer()
    {
        if (isPaused)
        {
            isPaused = false;
            nextVisit.Value = nextVisit.Value + (DateTime.Now - pausedAt);
        }
    }

    public void ForceCatVisit()
    {
        nextVisit.Value = DateTime.Now;
        visitOffered = false;
    }

    public RoomManager FindNextRoomWithAvailableSpace()
    {
        return HouseController.Instance.RoomsRenovated.FirstOrDefault(x => x.HasAvailableRoom);
    }

    /// <summary>
    /// Spawns the visitor, which uses up the visit, so the countdown starts again. With lockUI the
    /// countdown holds and the camera stays on the visitor until it is kept or declined. With
    /// showProfileAsModal its profile opens as a modal panel (the first-time tutorial).
    /// </summary>
    public void AddCat(bool showProfileAsModal, bool lockUI)
    {
        RoomManager room = FindNextRoomWithAvailableSpace();
        if (room == null)
        {
            MKLog.Log("No room for a visiting cat");
            return;
        }

        Array genders = Enum.GetValues(typeof(KittyController.Gender));
        CustomKittyAttributes kitty = KittyGenerator.Instance.GenerateNewKittyAttributes((KittyController.Gender)genders.GetValue(UnityEngine.Random.Range(0, genders.Length)), room.RoomNumber);
        kitty.SetVisiting(true);
        kitty.placed = true;
        PlayerKitties.Instance.SaveCats(false);
        HouseController.Instance.AddCat(KittyGenerator.Instance.LoadKitty(kitty), room, kitty);

        nextVisit.Value = DateTime.Now.AddMinutes(visitIntervalMinutes);
        if (lockUI)
        {
            PauseSpawnTimer();
            MasterCamera.Instance.LockCamera = true;
        }
        if (showProfileAsModal)
        {
            PanelManager.Instance.GetPanel<ProfilePanel>().ConfigureKitty(kitty, true);
        }
    }

    /// <summary>
    /// Called once the visitor is kept, declined or gone: frees the camera and lets the countdown
    /// run again, from the full interval when resetTimer is set, else from where it stopped.
    /// </summary>
    public void LiftVisitingKittyUILocks(CustomKittyAttributes kitty, bool resetTimer = true)
    {
        MasterCamera.Instance.LockCamera = false;
        visitOffered = false;
        ResumeSpawnTimer();
        if (resetTimer)
        {
            nextVisit.Value = DateTime.Now.AddMinutes(visitIntervalMinutes);
        }
    }

    public void SetKittyNotification()
    {
        if (SpawnTimeSpan() > TimeSpan.Zero)
        {
            Notifications.Instance.ScheduleNotification(DateTime.Now + SpawnTimeSpan(), Translation.Get("Notifications/KittyVisit/Text"), NotificationID.KittyVisit);
        }
    }
}
