/*
 * Keeps a world-space treat menu turned toward the camera and shows the selected treat's sprite.
 * On a tap it passes the parent kitty to a one-shot delegate, moves the camera to that kitty, and
 * blocks the select-cat panel's configure tap.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TreatsMenu : MonoBehaviour
{
    [SerializeField] KittyButton treatsButton;
    [SerializeField] Image treatImage;

    public SelectedDelegate selectedDelegate;

    void Start()
    {
        // The canvas renders through the world-space UI camera. Start turns it once, and Update
        // keeps it turned every frame after.
        GetComponentInChildren<Canvas>().worldCamera = MasterCamera.Instance.WorldSpaceUICam;
        LookAtCamera();

        if (PlayerTreats.Instance.SelectedTreat != null)
        {
            treatImage.sprite = PlayerTreats.Instance.SelectedTreat.Sprite;
        }
    }

    void Update()
    {
        LookAtCamera();
    }

    void OnDestroy()
    {
        if (treatImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(treatImage.sprite);
            treatImage.sprite = null;
        }
    }

    public void SetSelectedDelegate(SelectedDelegate selectedDelegate)
    {
        this.selectedDelegate = selectedDelegate;
    }

    private void LookAtCamera(Camera camera = null)
    {
        if (camera == null)
        { 
            // Every call here passes no camera, so the menu always turns toward Camera.main.
            camera = Camera.main;
        }

        var newDir = camera.transform.position - transform.position;
        // LookRotation points the forward axis from the menu to the camera.
        var rotation = Quaternion.LookRotation(newDir);

        transform.rotation = rotation; 
        transform.Rotate(0, 180, 0); // This will rotate the canvas so it is not upside down
    }

    private CustomKittyAttributes GetKittyAttributes()
    {
        var kittyController = transform.GetComponentInParent<KittyController>();
        if (kittyController == null)
        {
            return null;
        }

        // Returns null when no KittyController is above this object or when no saved cat matches
        // its id.
        var savedData = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == kittyController.Attributes.catId);
        return savedData;
    }

    public void OnTreat()
    {
        selectedDelegate?.Invoke(transform.GetComponentInParent<KittyController>()); 
        MasterCamera.Instance.EnterKittyCam(transform.GetComponentInParent<KittyController>(), false);

        var selectCatPanel = Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>();
        selectCatPanel.BlockConfigureTap = true;
        // Cleared after one use, so a second tap does not invoke the previous handler again.
        selectedDelegate = null;
    }

    public delegate void SelectedDelegate(KittyController kitty); 
}
