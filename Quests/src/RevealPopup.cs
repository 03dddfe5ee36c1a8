/*
 * Shows a pulsing ribbon over a room. Tapping it hides the ribbon, opens the reveal panel while
 * tutorials remain, enables the room info canvas and moves the camera into the room.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RevealPopup : MonoBehaviour
{
	[SerializeField]
	private Image ribbon;

	private string roomNumber;

    public Image Ribbon { get { return ribbon; } }

	public void Start()
    {
        Sequence animationQueue = DOTween.Sequence();
        // The sequence yoyos forever, scaling the ribbon up to 1.1 times and back, each leg taking
        // half a second.
        animationQueue.Append(ribbon.transform.DOScale(Vector3.one * 1.1f, 0.5f)).SetLoops(-1, LoopType.Yoyo);
	}

    /// <summary>
    /// Configure this popup's required variables and paramaters.
    /// </summary>
    /// <param name="roomNumber">The room for which this popup is to corespond to.</param>
    public void Configure(string roomNumber)
    {
        this.roomNumber = roomNumber;
    }
	
    public void OnClicked()
    {
        // Taps are ignored once the ribbon or popup is hidden, so the reveal runs once.
        if (!ribbon.gameObject.activeSelf || !gameObject.activeSelf)
        {
            return;
        }

		ribbon.gameObject.SetActive(false);
        ShowParticleEffect();

        RoomManager roomManager = GetComponentInParent<RoomManager>();

        if (roomManager != null && roomManager.RoomInfoPanel != null)
        {
            roomManager.RoomInfoPanel.gameObject.GetComponent<Canvas>().enabled = true;
        }

        if (roomManager != null && MasterCamera.Instance.CurrentCamType != CameraNode.CameraNodeTypes.Room)
        {
            MasterCamera.Instance.EnterRoomCam(roomManager);
        }
    }

    /// <summary>
    /// Uses the room number set by Configure; the popup deactivates only if the reveal panel
    /// exists.
    /// </summary>
    void ShowParticleEffect()
    {   
        var panel = Singleton<PanelManager>.Instance.GetPanel<RevealPanel>();
        if (null != panel)
        {
            if (false == StoryMomentManager.Instance.AllTutorialGroupsCompleted())
            {
                panel.ShowForRoom(roomNumber);
            }
            gameObject.SetActive(false);
        }
    }

    IEnumerator DestroyIE()
    {
        yield return new WaitForEndOfFrame();

        Destroy(gameObject);
    }
}
