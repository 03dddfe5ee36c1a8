/*
 * Lets the player pick a cat by tapping it in the 3D scene. On show it locks the camera to the
 * current room, remembering the previous lock, and registers a TouchKit tap recognizer; on hide it
 * removes that recognizer and restores the lock. A tap whose raycast on the Kitty layer hits an
 * object carrying a CameraNode makes the KittyController on its parent the selected kitty, then
 * reports it to the selection callback and hides the panel. Cancel reports null to the same
 * callback.
 */
using TorvaRa;
using UnityEngine;
using Utils;

public class SelectCatPanel : Panel {
    public CatSelectionDelegate catSelectionDelegate;
    /// <summary>
    /// While true, taps that hit a cat are ignored. OnShow and OnHide both reset it to false, so
    /// callers must set it after Show.
    /// </summary>
    private bool blockConfigureTap;
    public HatRoomChangeDelegate hatRoomChangeDelegate;

    [SerializeField]
    private KittyButton closeButton;

    [SerializeField]
    private KittyButton changeRoomButton;

    private TKTapRecognizer tapRecognizer;

    /// <summary>
    /// Camera room-lock value saved in OnShow so that OnHide puts back the earlier value.
    /// </summary>
    private bool wasLockingInRoomBeforeShow;

    public bool BlockConfigureTap
    {
        get { return blockConfigureTap; }
        set { blockConfigureTap = value; }
    }

    /// <summary>
    /// Both buttons stay disabled until ReturnToNormal.
    /// </summary>
    public void ConfigureForFTU() {
        changeRoomButton.Interactable = false;
        closeButton.Interactable = false;
    }

    public void ReturnToNormal() {
        changeRoomButton.Interactable = true;
        closeButton.Interactable = true;
    }

    protected override void OnShow()
    {
        base.OnShow();

        wasLockingInRoomBeforeShow = MasterCamera.Instance.LockPlayerInRoom;
        MasterCamera.Instance.LockPlayerInRoom = true;
        
        // A new recognizer is built on each show, and OnHide removes whichever one tapRecognizer
        // holds.
        ConfigureTap();
        blockConfigureTap = false;
    }

    protected override void OnHide()
    {
        TouchKit.removeGestureRecognizer(tapRecognizer);
        MasterCamera.Instance.LockPlayerInRoom = wasLockingInRoomBeforeShow;
        blockConfigureTap = false;
        base.OnHide();
    }

    public void Cancel() {
        if (catSelectionDelegate != null) {
            catSelectionDelegate(null);
        }

        Hide();
    }

    private void ConfigureTap()
    {
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += (TKTapRecognizer r) =>
        {
            Ray ray = Camera.main.ScreenPointToRay(tapRecognizer.touchLocation());
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(LayerMasks.Kitty)))
            {
                if (blockConfigureTap)
                {
                    return;
                }
                // Only hits whose own transform has a CameraNode count, and the cat is looked up
                // on the parent object.
                if (hit.transform.GetComponent<CameraNode>() != null)
                {

                    KittyController kitty = hit.transform.parent.gameObject.GetComponent<KittyController>();
                    if (kitty != null)
                    {
                        PlayerKitties.Instance.SelectedKitty = kitty.Attributes;
                    }

                    // The callback also runs when the parent has no KittyController, in which case
                    // it receives null, just as with Cancel.
                    if (catSelectionDelegate != null)
                    {
                        catSelectionDelegate(kitty);
                    }

                    Hide();
                }

            }
        };
        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    public void SetCancelEnabled(bool cancelEnabled) {
        closeButton.gameObject.SetActive(cancelEnabled);
    }

    public void SetCatSelectionDelegate(CatSelectionDelegate catSelectionDelegate = null) {
        this.catSelectionDelegate = catSelectionDelegate;
    }

    /// <summary>
    /// A null delegate hides the change-room button, and ChangeRoomPressed then does nothing.
    /// </summary>
    public void AllowRoomChange(HatRoomChangeDelegate changeRoomDelegate = null) {
        this.hatRoomChangeDelegate = changeRoomDelegate;
        changeRoomButton.gameObject.SetActive(changeRoomDelegate != null);
    }

    public void ChangeRoomPressed() {
        if (hatRoomChangeDelegate != null) {
            hatRoomChangeDelegate();
        }
    }

    /// <summary>
    /// Back acts as Cancel only while the close button is active in the hierarchy, which
    /// SetCancelEnabled controls.
    /// </summary>
    public override void OnBackPressed()
    {
        if (closeButton.gameObject.activeInHierarchy) {
            Cancel();
        }
    }

    public delegate void CatSelectionDelegate(KittyController selected);
    public delegate void HatRoomChangeDelegate();
}
