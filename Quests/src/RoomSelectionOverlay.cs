/*
 * Tints and toggles a room's selection overlay. Each Show method lazily caches this object's
 * Renderer, swaps in the matching material from RoomSelectionManager and activates the object,
 * while Hide only deactivates it. RoomManager sets Room during its Awake.
 */
using UnityEngine;

public class RoomSelectionOverlay : MonoBehaviour
{
    public RoomManager Room { get; set; }

    private Renderer selectionRenderer;

    private void CheckRenderer()
    {
        if( selectionRenderer == null ) 
        { 
            selectionRenderer = GetComponent<Renderer>(); 
        }
    }

    public void ShowValid()
    {
        CheckRenderer();

        selectionRenderer.material = RoomSelectionManager.Instance.ValidMaterial;
        gameObject.SetActive( true );
    }
    public void ShowInvalid()
    {
        CheckRenderer();

        selectionRenderer.material = RoomSelectionManager.Instance.InvalidMaterial;
        gameObject.SetActive( true );
    }
    public void ShowLocked()
    {
        CheckRenderer();

        selectionRenderer.material = RoomSelectionManager.Instance.LockedMaterial;
        gameObject.SetActive( true );
    }

    public void Hide()
    {
        CheckRenderer();

        gameObject.SetActive( false );
    }
}
