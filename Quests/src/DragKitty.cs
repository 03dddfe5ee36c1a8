using UnityEngine;
using Utils;

/// <summary>
/// Touch on a cat in a room: a tap opens its menu and the cat camera; holding lifts the cat, which
/// then follows the finger over the floor until it is let go, onto the furniture under the finger
/// or onto the floor.
/// </summary>
[RequireComponent(typeof(KittyController))]
public class DragKitty : MonoBehaviour
{
    private const float HoldTime = 0.3f;
    private const float LiftHeight = 0.5f;

    private KittyController controller;
    private bool wasDown;
    private bool touching;
    private float heldTime;

    private void Awake()
    {
        controller = GetComponent<KittyController>();
    }

    private void Update()
    {
        bool down = Input.GetMouseButton(0);
        if (down && !wasDown)
        {
            touching = controller.Room != null && RayHits(LayerMasks.Kitty, out RaycastHit kittyHit) && kittyHit.transform.IsChildOf(transform);
            heldTime = 0f;
        }
        wasDown = down;

        if (!touching)
        {
            return;
        }

        bool dragging = controller.CurrentAction == KittyController.CurrentActions.Dragging;
        if (down)
        {
            heldTime += Time.deltaTime;
            if (!dragging && heldTime >= HoldTime)
            {
                controller.StartDrag();
            }
            if (controller.CurrentAction == KittyController.CurrentActions.Dragging && RayHits(LayerMasks.Floor, out RaycastHit floorHit))
            {
                transform.position = controller.Room.GetClosestDragPos(floorHit.point) + Vector3.up * LiftHeight;
            }
            return;
        }

        touching = false;
        if (!dragging)
        {
            MasterCamera.Instance.EnterKittyCam(controller);
            controller.ShowCatMenu();
            return;
        }

        transform.position -= Vector3.up * LiftHeight;
        ItemPlacementGuide guide = RayHits(LayerMasks.PlacementGuide, out RaycastHit guideHit) ? guideHit.transform.GetComponentInParent<ItemPlacementGuide>() : null;
        controller.Drop(guide != null ? guide.Item : null);
    }

    private bool RayHits(string layer, out RaycastHit hit)
    {
        return Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, LayerMask.GetMask(layer));
    }
}
