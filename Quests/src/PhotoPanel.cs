/*
 * Shows a photo with two actions: share, which only hides the panel, and edit, which opens
 * EditPhotoPanel on the stored photo at index PhotoUtils.PhotoIndex minus one and then hides.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;
using TMPro;

public class PhotoPanel : Panel
{
    [SerializeField]
    private Camera photoCam;

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    public void OnShare()
    {
        Hide();
    }

    public void OnEdit()
    {
        EditPhotoPanel panel = PanelManager.Instance.GetPanel<EditPhotoPanel>();
        if (panel != null)
        {
            panel.Configure(PhotoUtils.Instance.StoredPath(PhotoUtils.PhotoIndex - 1, PhotoUtils.PhotoType.Photo));
        }

        Hide();
    }
}
