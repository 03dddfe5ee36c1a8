/*
 * A sticker picker cell. Each tap clones a draggable sticker onto the photo at one of four corner
 * offsets, tags it with a running index and registers it with the photo edit panel for undo and
 * usage tracking. The index is static, so all sticker cells share one counter.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;

public class StickerCell : MonoBehaviour
{
    [SerializeField] private Image stickerImage;
    /// <summary>
    /// Keeps the template from Configure, so a clone can still be made after the last clone was
    /// destroyed.
    /// </summary>
    private StickerDraggableItem backup;
    private StickerDraggableItem draggableItem;
    private Transform parent;
    private StickerItem sticker;
    private static int index = 0;
    private const int x = 250;
    private const int y = 250;
    /// <summary>
    /// The offsets are the corners of a 500 by 500 square centred on the parent; (-250, 250) is the
    /// top-left corner.
    /// </summary>
    private static readonly Vector2[] stickerPos = new Vector2[4] { new Vector2(-x, -y), new Vector2(-x, y), new Vector2(x, -y), new Vector2(x, y) };

    public static int Index { get { return index; } set { index = value; } }
    public StickerItem Sticker { get { return sticker; } }

    public void Configure(StickerItem sticker, StickerDraggableItem draggableItem, Transform parent)
    {
        this.sticker = sticker;
        this.draggableItem = draggableItem;
        this.backup = draggableItem;
        this.parent = parent;
        stickerImage.sprite = sticker.Sprite;
    }

    public void OnCreateSticker()
    {
        if (draggableItem == null)
        {
            draggableItem = backup;
        }
        // After the first tap, each sticker is cloned from the previous clone rather than the
        // template, then its position, name, image and tag are overwritten below.
        StickerDraggableItem clone = Object.Instantiate(draggableItem, parent);
        clone.gameObject.layer = LayerMask.NameToLayer(Utils.LayerMasks.Photo);
        clone.GetComponent<RectTransform>().localPosition = RandomiseStickerPosition();
        clone.gameObject.name = index.ToString();
        clone.GetComponent<Image>().sprite = stickerImage.sprite;
        clone.GetComponent<Image>().preserveAspect = true;
        clone.GetComponent<StickerDraggableItem>().tag = index;
        clone.uiCamera = MasterCamera.Instance.UiCam;
        clone.SetSticker(Sticker);
        MKAudioManager.Play("sticker add (photo)", Utils.SoundLibraries.Sounds);

        EditPhotoPanel panel = Singleton<PanelManager>.Instance.GetPanel<EditPhotoPanel>();
        if (panel != null)
        {
            panel.UndoManager.AddEvent(new UndoableEvent(clone.gameObject));
            panel.UpdateNotificationCount();
            panel.AddUsedSticker(clone);
        }

        draggableItem = clone;
        // The shared index rises after each sticker, giving each one a distinct name and tag until
        // Index is reset.
        index++;
    }

    private void OnDestroy()
    {
        // If any copy of this sticker is still used on the photo, the sprite is not released,
        // because the copy shows that same sprite.
        if (Singleton<PanelManager>.Instance != null)
        {
            EditPhotoPanel panel = Singleton<PanelManager>.Instance.GetPanel<EditPhotoPanel>();
            if (panel != null && panel.UsedStickers.Exists(used => used.Sticker == sticker))
            {
                return;
            }
        }

        if (stickerImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(stickerImage.sprite);
        }
        stickerImage.sprite = null;
    }

    private Vector2 RandomiseStickerPosition()
    {
        return stickerPos[Random.Range(0, stickerPos.Length)];
    }

}
