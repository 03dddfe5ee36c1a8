using UnityEngine;

/// <summary>
/// Renders a story object for the object popup: ShowObject puts a copy of the prefab at the anchor
/// and turns the camera on, HideObject removes it and turns the camera off.
/// </summary>
public class ObjectMomentCamera : MonoBehaviour
{
    [SerializeField]
    private Camera objectCamera;
    [SerializeField]
    private Transform objectAnchor;

    private GameObject shownObject;

    public void ShowObject(GameObject prefab)
    {
        HideObject();
        if (prefab != null)
        {
            shownObject = Instantiate(prefab, objectAnchor);
        }
        objectCamera.enabled = true;
    }

    public void HideObject()
    {
        if (shownObject != null)
        {
            Destroy(shownObject);
            shownObject = null;
        }
        objectCamera.enabled = false;
    }
}
