// The photo panels' scene objects: the photo camera's render texture, the sticker editor's
// templates and stickers, the album's cell template and scroll view.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        /// <summary>
        /// Fills the photo panels' fields on the first sleeping object that has a PanelManager;
        /// First throws if there is none.
        /// </summary>
        static void BuildHomePhotos()
        {
            var panels = sleeping.Select(g => g.GetComponent<PanelManager>()).First(p => p != null);
            // This holder is separate from the shared one and inactive, so the templates made
            // under it are inactive in the hierarchy and run no Awake or Start.
            var prefabs = new GameObject("PhotoPrefabs");
            prefabs.SetActive(false);

            var take = panels.GetComponentInChildren<TakePhotoPanel>(true);
            var camera = new GameObject("PhotoCamera").AddComponent<Camera>();
            // The texture is 64 by 48 pixels with a 24-bit depth buffer, and the camera object
            // stays inactive, so it does not render on its own.
            camera.targetTexture = new RenderTexture(64, 48, 24);
            camera.gameObject.SetActive(false);
            Set(take, "photoCam", camera);

            var edit = panels.GetComponentInChildren<EditPhotoPanel>(true);
            var undo = edit.gameObject.AddComponent<UndoManager>();
            Set(edit, "undoManager", undo);
            Set(edit, "stickerCellPrefab", Template<StickerCell>(prefabs));
            // The sticker item template is an Image with the draggable component on the same
            // object.
            var sticker = Template<Image>(prefabs);
            Set(edit, "stickerItemPrefab", sticker.gameObject.AddComponent<StickerDraggableItem>());
            Set(edit, "tabButtonPrefab", Template<StoreTabButton>(prefabs));
            Set(edit, "stickers", new System.Collections.Generic.List<StickerItem> { Resources.Load<StickerItem>("StickerItems/Paw") });

            var album = panels.GetComponentInChildren<PhotoAlbumPanel>(true);
            // Builds Scroll over Viewport over Content and hands Content to the album as its
            // scroll parent; the chain sits at the scene root, outside the panel.
            var content = new GameObject("Content").transform;
            content.SetParent(new GameObject("Viewport").transform);
            content.parent.SetParent(new GameObject("Scroll").AddComponent<ScrollRect>().transform);
            Set(album, "scrollParent", content);
            Set(album, "photoAlbumCellPrefab", Template<PhotoAlbumCell>(prefabs));
        }

        /// <summary>
        /// Makes an object named after the component type under the given holder and returns the
        /// added component.
        /// </summary>
        static T Template<T>(GameObject prefabs) where T : Component
        {
            var template = new GameObject(typeof(T).Name);
            template.transform.SetParent(prefabs.transform);
            return template.AddComponent<T>();
        }
    }
}
