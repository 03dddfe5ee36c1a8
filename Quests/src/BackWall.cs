/*
 * Exposes, read-only, the RoomManager assigned to this wall in the Inspector.
 */
using UnityEngine;

public class BackWall : MonoBehaviour
{
    [SerializeField]
    RoomManager currentRoom;

    public RoomManager CurrentRoom
    {
        get
        {
            return currentRoom;
        }
    }
}
