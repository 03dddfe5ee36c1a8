using UnityEngine;

/// <summary>
/// The room of the first-time tutorial, where Jude, the tutorial's cat, waits for the player.
/// </summary>
public class TutorialRoom : MonoBehaviour
{
    // Null once Jude has left the room.
    public KittyController Jude { get { return GetComponentInChildren<KittyController>(); } }
}
