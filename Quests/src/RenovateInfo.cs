using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The badge at a room's corner that shows its renovation state: a lock while the player's level
/// is too low, a badge to tap while it can be renovated, a countdown while the work runs (the room
/// is renovated when it ends), and nothing once renovated.
/// </summary>
public class RenovateInfo : MonoBehaviour
{
    public enum RenovateStatus
    {
        Ready,
        Locked,
        Renovating,
        Unlocked
    }

    private const float LockedLevelSeconds = 2.5f;

    [SerializeField] private GameObject lockedImage;
    [SerializeField] private GameObject unlockedImage;
    [SerializeField] private GameObject constructionTimer;
    [SerializeField] private TextMeshProUGUI constructionTimerText;
    [SerializeField] private GameObject lockedLevel;
    [SerializeField] private TextMeshProUGUI lockedLevelText;

    private RoomManager room;

    public RenovateStatus CurrentStatus { get; private set; }
    public GameObject UnlockedImage { get { return unlockedImage; } }
    public GameObject ConstructionTimer { get { return constructionTimer; } }

    public void Configure(RoomManager room, RenovateStatus status)
    {
        this.room = room;
        CurrentStatus = status;

        lockedImage.SetActive(status == RenovateStatus.Locked);
        unlockedImage.SetActive(status == RenovateStatus.Unlocked);
        constructionTimer.SetActive(status == RenovateStatus.Renovating);
        lockedLevel.SetActive(false);
    }

    private void Update()
    {
        if (room == null || CurrentStatus != RenovateStatus.Renovating)
        {
            return;
        }

        // The work takes the room's unlock time from when the player paid for it.
        DateTime end = HouseController.Instance.GetRenovationStartTime(room.RoomNumber).AddSeconds(room.RoomUnlock.UnlockTimeSeconds);
        TimeSpan left = end - DateTime.Now;
        if (left <= TimeSpan.Zero)
        {
            room.RoomUnlock.Renovate();
            return;
        }

        constructionTimerText.text = Utils.Date.TimeFormat(left);
    }

    // A tap on a locked room tells the player, for a moment, at which level it unlocks.
    public void ShowLocked()
    {
        StopAllCoroutines();
        StartCoroutine(ShowLockedIE());
    }

    private IEnumerator ShowLockedIE()
    {
        lockedLevelText.text = Utils.IconAndText.UnlocksAtLevel(room.RoomUnlock.GetUnlockedLevel(), false);
        lockedLevel.SetActive(true);

        yield return new WaitForSecondsRealtime(LockedLevelSeconds);

        lockedLevel.SetActive(false);
    }
}
