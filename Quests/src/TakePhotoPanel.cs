/*
 * Photo mode: while shown, a dedicated camera renders to a texture, the HUD and quest popup are
 * hidden and camera taps are locked. Taking a photo saves the full image and a thumbnail as PNG
 * files under the current photo index, bumps the index, raises onPhotoTaken, hides this panel and
 * opens the PhotoPanel. SetLockOnNextShow makes the close button non-interactable for the next
 * showing only, which also blocks the back button.
 */
using System.IO;

using UnityEngine;
using DG.Tweening;

public class TakePhotoPanel : Panel
{
    #region Types

    public delegate void PhotoDelegate();

    #endregion

    #region Variables

    [SerializeField]
    private Camera photoCam = null;

    [SerializeField]
    private KittyButton closeButton = null;

    [SerializeField]
    private KittyButton camButton = null;

    public event PhotoDelegate onPhotoTaken = null;

    /// <summary>
    /// Reset in OnHide, so a lock lasts for one showing.
    /// </summary>
    private bool lockOnNextShow = false;

    #endregion

    #region Properties

    /// <summary>
    /// Get the button for the camera to highlight
    /// </summary>
    /// <value>The camera button.</value>
    public KittyButton CameraButton
    {
        get{ return this.camButton; }
    }
    #endregion

    #region MonoBehaviour

    #endregion

    #region Overriden Methods PanelBase

    protected override void OnShow()
    {
        // The photo camera is turned on before the base show and off after the base hide.
        this.photoCam.gameObject.SetActive(true);

        base.OnShow();

        PhotoUtils.Instance.SetPhotoIndex();

        PanelManager.Instance.GetPanel<HUDPanel>().gameObject.SetActive(false);
        PanelManager.Instance.GetPanel<QuestPopupPanel>().gameObject.SetActive(false);

        MasterCamera.Instance.LockTap();

        // Handle locking
        this.closeButton.Interactable = !this.lockOnNextShow;

        // Furniture editing is locked only once all tutorial groups are done; OnHide unlocks it
        // under the same check.
        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            ItemPlacement.Instance.LockFurnitureEditing = true;
        }
    }

    protected override void OnHide()
    {
        PanelManager.Instance.GetPanel<HUDPanel>().gameObject.SetActive(true);
        PanelManager.Instance.GetPanel<QuestPopupPanel>().gameObject.SetActive(true);

        MasterCamera.Instance.LockGestures(false);

        base.OnHide();

        this.photoCam.gameObject.SetActive(false);

        this.lockOnNextShow = false;

        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted())
        {
            ItemPlacement.Instance.LockFurnitureEditing = false;
        }
    }

    #endregion

    #region Events

    public void OnTakePhoto()
    {
        TorvaRa.MKAudioManager.Play("camera shutter", Utils.SoundLibraries.Sounds);

        SavePhoto();

        Hide();

        PanelManager.Instance.ShowPanel(typeof(PhotoPanel), false);
    }

    /// <summary>
    /// ReadPixels copies from the active render target, so the camera's texture is made active for
    /// the read and reset to null afterwards. The 24-bit format keeps no alpha.
    /// </summary>
    private void SavePhoto()
    {
        RenderTexture rT = this.photoCam.targetTexture;
        Texture2D t = new Texture2D(rT.width, rT.height, TextureFormat.RGB24, false);
        RenderTexture.active = rT;
        t.ReadPixels(new Rect(0, 0, rT.width, rT.height), 0, 0);
        RenderTexture.active = null;

        var bytes = t.EncodeToPNG();
        // Photo and thumbnail are written under the same index, which is bumped only after both
        // files exist.
        File.WriteAllBytes(PhotoUtils.Instance.StoredPath(PhotoUtils.PhotoIndex, PhotoUtils.PhotoType.Photo), bytes);
        
        // Save a thumbnail
        var tT = t.ResizeTexture(MKExtensions.ImageFilterMode.Average, 0.25f);
        bytes = tT.EncodeToPNG();
        File.WriteAllBytes(PhotoUtils.Instance.StoredPath(PhotoUtils.PhotoIndex, PhotoUtils.PhotoType.Thumbnail), bytes);

        PhotoUtils.PhotoIndex++;

        // Both textures were created here and are destroyed once encoded.
        GameObject.Destroy(tT);
        GameObject.Destroy(t);

        if (this.onPhotoTaken != null)
        {
            this.onPhotoTaken();
        }
    }

    public void SetLockOnNextShow()
    {
        this.lockOnNextShow = true;
    }

    /// <summary>
    /// Back closes the panel only when the close button is interactable.
    /// </summary>
    public override void OnBackPressed()
    {
        if (this.closeButton.Interactable)
        {
            this.Hide();
        }
    }
    #endregion
}
