using UnityEngine;

/// <summary>
/// The handle on a piece of furniture while it is placed or edited, a child of the piece on the
/// PlacementGuide layer. The player drags it; it keeps the piece inside the room, shows whether
/// the piece stands clear of the others, and carries the piece's button canvas.
/// </summary>
public class ItemPlacementGuide : MonoBehaviour
{
    // Place: a new piece on the purchase list. Edit: a piece already standing in the room.
    public enum PlacementMode
    {
        Place,
        Edit
    }

    // Pieces side by side on the grid touch but don't overlap.
    private const float OverlapTolerance = 0.05f;

    [SerializeField] private FurniturePlacementCanvas furniturePlacementCanvas;
    [SerializeField] private Transform interactionPoint;
    [SerializeField] private Renderer guideRenderer;
    [SerializeField] private Material validMaterial;
    [SerializeField] private Material invalidMaterial;

    private Vector3 lastPosition;
    private Vector3 lastRotation;

    public FurnitureItem Item { get; private set; }
    public FurniturePlacementCanvas FurniturePlacementCanvas { get { return furniturePlacementCanvas; } }
    public Transform InteractionPoint { get { return interactionPoint; } }
    public PlacementMode ItemPlacementMode { get; private set; }
    public Vector3 FurnitureStartPosition { get; private set; }
    public Vector3 FurnitureStartRotation { get; private set; }

    // Valid while the piece overlaps no other piece in the room, placed or being placed.
    public bool IsValid
    {
        get
        {
            if (Item == null || HouseController.Instance.CurrentRoom == null)
            {
                return false;
            }

            Bounds space = Item.FurnitureBuffer.bounds;
            space.size -= Vector3.one * OverlapTolerance;
            foreach (FurnitureItem other in HouseController.Instance.CurrentRoom.RoomFurniture.LoadedItems)
            {
                if (Overlaps(space, other))
                {
                    return false;
                }
            }
            foreach (ItemPlacementGuide guide in ItemPlacement.Instance.PlacementGuides)
            {
                if (guide != null && Overlaps(space, guide.Item))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void Configure(FurnitureItem item, bool placingItem, bool hideSwapRoomAndRemoveItem, bool alwaysHideMoveToStorage)
    {
        Item = item;
        ItemPlacementMode = placingItem ? PlacementMode.Place : PlacementMode.Edit;
        FurnitureStartPosition = lastPosition = item.transform.position;
        FurnitureStartRotation = lastRotation = item.transform.eulerAngles;

        // Only a piece being bought shows its cost, and only a piece already bought can go back to storage.
        furniturePlacementCanvas.followObject = transform;
        furniturePlacementCanvas.ShowCostContainer(placingItem);
        furniturePlacementCanvas.ShowMoveToStorage(!placingItem && !alwaysHideMoveToStorage);
        if (hideSwapRoomAndRemoveItem)
        {
            furniturePlacementCanvas.DisableSwapRoomAndRemoveItem(true);
        }

        if (placingItem)
        {
            SelectItem();
        }
        else
        {
            DeselectItem();
        }
    }

    private void Update()
    {
        if (Item == null)
        {
            return;
        }

        guideRenderer.sharedMaterial = IsValid ? validMaterial : invalidMaterial;

        // Any move or turn of the piece rechecks which buttons may be used.
        if (Item.transform.position != lastPosition || Item.transform.eulerAngles != lastRotation)
        {
            lastPosition = Item.transform.position;
            lastRotation = Item.transform.eulerAngles;
            ItemPlacement.Instance.FurnitureChanged();
        }
    }

    public void SelectItem()
    {
        ShowCanvas();
    }

    public void DeselectItem()
    {
        furniturePlacementCanvas.gameObject.SetActive(false);
    }

    public void ShowCanvas()
    {
        furniturePlacementCanvas.gameObject.SetActive(true);
    }

    // A quarter turn, then the piece is pulled back inside the room if the turn took it out.
    public void Rotate()
    {
        Item.transform.Rotate(0f, 90f, 0f);
        ClampBounds(Item.transform);
        Item.PurgeInteractingKitties();
    }

    // Moves target so the piece's floor space lies inside the current room, walls excluded.
    public void ClampBounds(Transform target)
    {
        RoomManager room = HouseController.Instance.CurrentRoom;
        if (room == null || Item == null)
        {
            return;
        }

        Bounds area = room.GetBounds(true);
        Bounds space = Item.FurnitureBuffer.bounds;
        float x = ClampAxis(space.center.x, area.min.x + space.extents.x, area.max.x - space.extents.x);
        float z = ClampAxis(space.center.z, area.min.z + space.extents.z, area.max.z - space.extents.z);
        target.position += new Vector3(x - space.center.x, 0f, z - space.center.z);
    }

    public void CleanUpSelf()
    {
        Destroy(gameObject);
    }

    private bool Overlaps(Bounds space, FurnitureItem other)
    {
        return other != null && other != Item && space.Intersects(other.FurnitureBuffer.bounds);
    }

    // A piece wider than the room sits in its middle.
    private static float ClampAxis(float value, float min, float max)
    {
        return min > max ? (min + max) * 0.5f : Mathf.Clamp(value, min, max);
    }
}
