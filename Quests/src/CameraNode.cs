using UnityEngine;

/// <summary>
/// A place for the house camera: the overview of the house, a room, a room's furniture placement
/// view, or a kitty's close-up (a child of the kitty, which the camera follows). The camera takes
/// cameraPosition's position and rotation.
/// </summary>
public class CameraNode : MonoBehaviour
{
    public enum CameraNodeTypes
    {
        Pan,
        Room,
        Kitty,
        Placement,
        // Other names the callers give the same views.
        House = Pan,
        HouseOverview = Pan,
        Exterior = Pan,
        Free = Pan,
        Cat = Kitty
    }

    public Transform cameraPosition;
}
