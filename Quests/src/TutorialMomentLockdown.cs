using TorvaRa;
using UnityEngine;

/// <summary>
/// Holds inspector flags only. Nothing in this class reads them.
/// </summary>
public class TutorialMomentLockdown : MonoBehaviour
{
    //GESTURE LOCKDOWN settings
    // lock all gestures if true
    [SerializeField] private bool lockAllGestures;

    /// <summary>
    /// Each lock flag is independent. lockAllGestures is a separate switch, not derived from these.
    /// </summary>
    [SerializeField] private bool lockInRoom;

    [SerializeField] private bool lockInPan;

    [SerializeField] private bool lockPan;

    [SerializeField] private bool lockRotate;

    [SerializeField] private bool lockDrag;

    [SerializeField] private bool lockKittyCam;

    //BUTTON LOCKDOWN settings
    [SerializeField] private bool lockAllButtons;

    //hide and deactivate all buttons
    [SerializeField] private bool hideAllButtons;
}
