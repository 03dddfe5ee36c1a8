/*
 * Names a toy room by id and exposes the spawn point where ToyInteractionManager places
 * interaction prefabs.
 */
using UnityEngine;

public class ToyRoom : MonoBehaviour
{
    [SerializeField] private string roomId;
    [SerializeField] private Collider groundCollider;
    [SerializeField] private Transform interactionSpawnPoint;

    public string RoomId { get { return roomId; } }
    public Transform InteractionSpawnPoint { get { return interactionSpawnPoint; } }

}
