/*
 * Lets a placed photo sticker be dragged, pinched to move and scale, and rotated, and deletes it
 * when released over a drop target. Drag callbacks show and hide the trash area through
 * EditPhotoPanel's UndoManager. TouchKit pinch and rotation recognizers are registered in Start
 * and removed in OnDestroy. Update checks for a drop on each mouse release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StickerDraggableItem : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Non-null marks a drop target under the sticker. It is set by CheckForTrashDrop or by
    /// entering any trigger that isn't another sticker, and cleared on exit or after deletion.
    /// </summary>
    private Collider2D collider;
    public int tag { get; set; }

    public StickerItem Sticker { get; private set; }

    [HideInInspector]
    public Camera uiCamera;

    private TKPinchRecognizer pinchRecognizer;

    private EditPhotoPanel editPhotoPanel;
    private RectTransform rectTransform;

    /// <summary>
    /// Multiplies each pinch delta; a delta of 0.1 grows each axis by 0.25.
    /// </summary>
    private float PINCH_SCALAR = 2.5f;
    private bool pinchValid;
    private bool needValidityCheck = true;

    private TKRotationRecognizer rotationRecognizer;
    private bool rotationValid;
    private bool needsRotationCheck = true;

    void Awake()
    {
        editPhotoPanel = PanelManager.Instance.GetPanel<EditPhotoPanel>();
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData data)
    {
        editPhotoPanel.UndoManager.ShowStickerBin();
    }

    public void OnDrag(PointerEventData data)
    {
        // Drag is ignored while a pinch is in progress, since the pinch moves the sticker itself.
        if (pinchRecognizer.state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
            return;
        SetNewPosition(data.position);
    }

    /// <summary>
    /// Converts the screen point into the parent's local space through uiCamera and places the
    /// sticker there.
    /// </summary>
    void SetNewPosition(Vector2 position) {
        var thisRectTransform = GetComponent<RectTransform>();

        var rectTransform = thisRectTransform.transform.parent as RectTransform;

        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, uiCamera, out pos);

        transform.localPosition = pos;
    }

    void CheckForTrashDrop()
    {
        if (gameObject.GetComponent<Collider2D>()
            .bounds.Intersects(editPhotoPanel.TrashArea.gameObject.GetComponent<Collider2D>().bounds))
        {
            collider = editPhotoPanel.TrashArea.gameObject.GetComponent<Collider2D>();
        }
    }

    public void OnEndDrag(PointerEventData data) {
        editPhotoPanel.UndoManager.HideStickerBin();
    }

    public void SetSticker(StickerItem sticker)
    {
        Sticker = sticker;
    }

    void ConfigureRotation()
    {
        rotationRecognizer = new TKRotationRecognizer();
        // The first recognized event only decides whether the gesture began on this sticker. Later
        // events rotate it only if so, until completion resets the check; the pinch below works
        // the same way.
        rotationRecognizer.gestureRecognizedEvent += (TKRotationRecognizer obj) =>
        {
            if(needsRotationCheck)
            {
                needsRotationCheck = false;
                rotationValid = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, rotationRecognizer.touchLocation(), uiCamera);
            }
            else if(rotationValid)
            {
                transform.Rotate(Vector3.back, rotationRecognizer.deltaRotation);
            }
        };

        rotationRecognizer.gestureCompleteEvent += (TKRotationRecognizer obj) =>
        {
            needsRotationCheck = true;
        };

        TouchKit.addGestureRecognizer( rotationRecognizer );
    }

    void ConfigurePinch()
    {
        pinchRecognizer = new TKPinchRecognizer();
        pinchRecognizer.gestureRecognizedEvent += ( TKPinchRecognizer obj ) =>
        {
            if(needValidityCheck)
            {
                needValidityCheck = false;
                pinchValid = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, pinchRecognizer.touchLocation(), uiCamera);
            }
            else if(pinchValid)
            {
                SetNewPosition(pinchRecognizer.touchLocation());
                transform.localScale += Vector3.one * pinchRecognizer.deltaScale * PINCH_SCALAR;
                // X and Y are clamped to 0.5 to 2, so 1.9 plus 0.25 ends at 2. Z is left
                // unchanged.
                transform.localScale = new Vector3(Mathf.Clamp(transform.localScale.x, 0.5f, 2f),  Mathf.Clamp(transform.localScale.y, 0.5f, 2f), transform.localScale.z);
            }
        };

        pinchRecognizer.gestureCompleteEvent += ( TKPinchRecognizer obj ) =>
        {
            needValidityCheck = true;
        };

        TouchKit.addGestureRecognizer( pinchRecognizer );
    }

    void Start()
    {
        ConfigureRotation();
        ConfigurePinch();
    }

    void OnDestroy()
    {
        TouchKit.removeGestureRecognizer( pinchRecognizer );
        TouchKit.removeGestureRecognizer(rotationRecognizer);
    }

    void Update()
    {
        // On release, any drop target deletes the sticker through UndoManager and removes it from
        // the panel's used stickers.
        if (Input.GetMouseButtonUp(0))
        {
            CheckForTrashDrop();

            if (collider != null)
            {
                editPhotoPanel.UndoManager.DeleteSticker(this);

                collider = null;
                editPhotoPanel.RemoveUsedSticker(this);
            }
        }
    }
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.GetComponent<StickerDraggableItem>() == null)
        {
            collider = other;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.GetComponent<StickerDraggableItem>() == null)
        {
            collider = null;
        }
    }
}
