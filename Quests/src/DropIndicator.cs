/*
 * Keeps a world-space drop or no-drop image facing the main camera every frame, and swaps its
 * sprite on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropIndicator : MonoBehaviour
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private Sprite dropSprite;
    [SerializeField]
    private Sprite noDropSprite;

    void Start()
    {
        LookAtCamera( Camera.main );
    }

    void Update()
    {
        LookAtCamera( Camera.main );
    }

    private void LookAtCamera( Camera camera = null )
    {
        if( camera == null )
        {
            camera = Camera.main;
        }

        Vector3 toCam = camera.transform.position - transform.position;

        Quaternion dirQuaternion = Quaternion.LookRotation( toCam );

        transform.rotation = dirQuaternion;
        // LookRotation points forward at the camera; the 180-degree yaw turns forward away from
        // it, so the image's front side faces the camera.
        transform.Rotate( 0f, 180f, 0f );
    }

    public void ShowDrop()
    {
        image.sprite = dropSprite;
    }

    public void ShowNoDrop()
    {
        image.sprite = noDropSprite;
    }
}
