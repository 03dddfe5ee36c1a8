/*
 * Pans, pinch-zooms and tap-centres the map content inside its parent panel through TouchKit
 * recognizers, which Start registers and OnDestroy removes. The gestures only set targetPosition
 * or the scale; Update then eases localPosition toward the target. SetConstraints recomputes the
 * pan bounds from the current scale so the content cannot be dragged past its edges. LockGestures
 * blocks all three gestures; enabling the component clears it, and disabling it resets the scale
 * to 1.
 */
using UnityEngine;

public class MapViewTouch : MonoBehaviour
{
    private TKPanRecognizer panRecognizer       = null;
    private TKPinchRecognizer pinchRecognizer   = null;
    private TKTapRecognizer   tapRecognizer     = null;
    private RectTransform panelRect = null;
    private RectTransform contentRect = null;

    private float currentScale;
    private float maxX;
    private float minX;
    private float maxY;
    private float minY;
    /// <summary>
    /// Multiplies the drag delta; dividing by the scale then slows panning as the view zooms in.
    /// </summary>
    const float panSpeed = 15f;
    const float panLerpSpeed = 10f;
    private Vector3 targetPosition;

    public bool LockGestures
    {
        get { return lockGestures; }
        set { lockGestures = value; }
    }

    /// <summary>
    /// Checked at the start of each gesture handler; OnEnable resets it to false.
    /// </summary>
    private bool lockGestures;

    // Use this for initialization
    void Start()
    {
        targetPosition = Vector3.zero;
        panelRect = transform.parent.GetComponent<RectTransform>();
        contentRect = GetComponent<RectTransform>();
        currentScale = contentRect.localScale.x;

        // The pan, zoom and tap gestures are registered here.
        ConfigurePan();
        ConfigureZoom();
        ConfigureTap();
        SetConstraints();
    }

    void Update()
    {
        // Each frame covers a factor of 10 × deltaTime of the remaining distance: about 1/6 at 60
        // fps.
        contentRect.localPosition = Vector3.Lerp(contentRect.localPosition, targetPosition, panLerpSpeed * Time.deltaTime);
    }

    private void OnDestroy()
    {
        TouchKit.removeGestureRecognizer(panRecognizer);
        TouchKit.removeGestureRecognizer(pinchRecognizer);
        TouchKit.removeGestureRecognizer(tapRecognizer);
    }

    private void ConfigurePan()
    {
        panRecognizer = new TKPanRecognizer(0.5f);
        // A one-touch limit leaves two-finger input to the pinch recognizer.
        panRecognizer.maximumNumberOfTouches = 1;
        panRecognizer.gestureRecognizedEvent += (r) =>
        {
            if (lockGestures == true)
            {
                return;
            }
            SetConstraints();

            // For example, a 2-unit drag at scale 2 moves the target 2 × 15 / 2 = 15 units.
            var x = contentRect.localPosition.x + panRecognizer.deltaTranslation.x * panSpeed / currentScale;
            var y = contentRect.localPosition.y + panRecognizer.deltaTranslation.y * panSpeed / currentScale;

            targetPosition = ClampedTargetPos(new Vector3(x, y));
        };

        TouchKit.addGestureRecognizer(panRecognizer);
    }

    private void ConfigureZoom()
    {
        pinchRecognizer = new TKPinchRecognizer();
        pinchRecognizer.minimumScaleDistanceToRecognize = 0.5f;
        pinchRecognizer.gestureRecognizedEvent += (r) =>
        {
            if (lockGestures == true)
            {
                return;
            }

            // The new scale is scale × (1 + deltaScale), kept within the map zoom limits; 1 with a
            // delta of 0.1 gives 1.1. Bounds are then recomputed and the target re-clamped for the
            // new size.
            var newScale = Mathf.Clamp(currentScale + currentScale * pinchRecognizer.deltaScale, PlayerDataManager.Instance.Map.MinZoomScale, PlayerDataManager.Instance.Map.MaxZoomScale);
            contentRect.localScale = new Vector2(newScale, newScale);
            SetConstraints();
            targetPosition = ClampedTargetPos(targetPosition);
        };

        TouchKit.addGestureRecognizer(pinchRecognizer);
    }

    private void ConfigureTap()
    {
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += (r) =>
        {
            if (lockGestures == true)
            {
                return;
            }
            SetConstraints();
            // The target moves by the tap's offset from the panel centre. A tap at (600, 400) in
            // an 800×600 panel gives an offset of (200, 100), so the target moves by (−200, −100).
            Vector3 screenCenter = new Vector3(panelRect.rect.width / 2, panelRect.rect.height / 2);
            Vector3 delta = (Vector3)tapRecognizer.touchLocation() - screenCenter;
            targetPosition = ClampedTargetPos(targetPosition - delta);
        };

        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    /// <summary>
    /// Each bound is half the amount the scaled content overhangs the panel. Content 2000 wide at
    /// scale 1 in a 1000-wide panel allows x from −500 to 500.
    /// </summary>
    private void SetConstraints()
    {

        currentScale = contentRect.localScale.x;
        maxX = (contentRect.rect.size.x * currentScale - panelRect.rect.width) / 2;
        minX = -maxX;

        maxY = (contentRect.rect.size.y * currentScale - panelRect.rect.height) / 2;
        minY = -maxY;
    }

    /// <summary>
    /// Z is dropped, and the Vector2 converts back to a Vector3 with z = 0.
    /// </summary>
    private Vector2 ClampedTargetPos(Vector3 targetPos)
    {
        return new Vector3(Mathf.Clamp(targetPos.x, minX, maxX), Mathf.Clamp(targetPos.y, minY, maxY));
    }

    private void OnEnable()
    {
        lockGestures = false;
    }

    /// <summary>
    /// Restores the scale to 1 so the map opens unzoomed next time.
    /// </summary>
    private void OnDisable()
    {
        if(contentRect != null)
        {
            contentRect.localScale = Vector2.one;
        }
    }
}
