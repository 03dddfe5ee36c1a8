/*
 * Plays a room reveal that spins the light rays each frame and hides itself on the first tap
 * anywhere.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RevealPanel : Panel
{
    [SerializeField]
    Image lightRays;

    TKTapRecognizer tapRecognizer;

    public string roomNumber;

    /// <summary>
    /// A new recognizer is made on each show and removed in OnHide, so one registration exists per
    /// showing.
    /// </summary>
    void ConfigureTap()
    {
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += (TKTapRecognizer obj) =>
        {
            Hide();
        };
        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    public void ShowForRoom(string roomNumber)
    {
        this.roomNumber = roomNumber;
        Show();
    }

    protected override void OnShow()
    {
        base.OnShow();
        ConfigureTap();
    }

    protected override void OnHide()
    {
        TouchKit.removeGestureRecognizer(tapRecognizer);
        base.OnHide();
    }

    void Update()
    {
        if (lightRays != null)
        {
            // Turns 50 degrees per second on z using unscaled time, so it keeps spinning when the
            // time scale is 0.
            lightRays.transform.Rotate(0, 0, -50 * Time.unscaledDeltaTime);

        }
    }

    public override void OnBackPressed()
    {
        Hide();
    }

}
