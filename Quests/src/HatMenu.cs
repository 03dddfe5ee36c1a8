/*
 * A world-space hat button shown over a kitty. It always turns to face the main camera and shows
 * the currently selected hat's thumbnail. Pressing it passes the parent KittyController to an
 * optional one-shot delegate, moves the camera into kitty view and blocks taps on the cat
 * selection panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HatMenu : MonoBehaviour
{
    public delegate void SelectedDelegate(KittyController kitty);

    [SerializeField]
    private KittyButton hatButton;
    [SerializeField]
    private Image hatImage;

    public SelectedDelegate selectedDelegate;

    private void Start()
    {
        Canvas  canvas = GetComponentInChildren<Canvas>();
        // A world-space canvas uses worldCamera as its event camera, so the button receives input
        // through the world-space UI camera.
        canvas.worldCamera = MasterCamera.Instance.WorldSpaceUICam;
        LookAtCamera(Camera.main);

        if (HatManager.Instance.SelectedHat != null) hatImage.sprite = HatManager.Instance.SelectedHat.SpriteThumbnail;
    }

    void Update()
    {
        LookAtCamera(Camera.main);
    }

    public void SetSelectedDelegate(SelectedDelegate selectedDelegate = null)
    {
        this.selectedDelegate = selectedDelegate;
    }

    private void OnDestroy()
    {
        if (hatImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(hatImage.sprite);
            hatImage.sprite = null;
        }
    }

    //Used for the billboard effect towards our camera
    #region Private methods
    void LookAtCamera(Camera camera = null)
    {
        if (camera == null) camera = Camera.main;
        Vector3 lookVec = camera.transform.position - transform.position;
        Quaternion rotation = Quaternion.LookRotation(lookVec);


        transform.rotation = rotation;
        // This is the same billboard turn as the floating text: face the camera, then flip 180°
        // about Y.
        transform.Rotate(0, 180, 0);
    }
    #endregion

    //Called by the "Hat" button.
    public void OnHat()
    {
        // The delegate is invoked before the camera moves and is cleared afterwards, so it fires
        // once for each SetSelectedDelegate call.
        if (selectedDelegate != null) selectedDelegate(transform.GetComponentInParent<KittyController>());
        MasterCamera.Instance.EnterKittyCam(transform.GetComponentInParent<KittyController>(), false);

        Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>().BlockConfigureTap = true;

        // Clear our stored delegate.
        selectedDelegate = null;
    }
}
