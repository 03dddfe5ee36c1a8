/*
 * Lets the player place stickers on a photo loaded from disk, then flattens the photo and its
 * stickers into new PNG files. Configure stores the file path and shows the panel, and OnShow then
 * loads the image and builds the eight sticker tabs; picking a tab refills the scroll area with
 * that type's sticker cells. Placed stickers become children of the photo's transform, and
 * usedStickers records which ones are in use. OnDone paints every child image onto an offscreen
 * texture, writes a full-size photo and a quarter-size thumbnail under the current PhotoUtils
 * index, hides the panel and raises onPhotoEdited. OnHide destroys the loaded texture, stickers,
 * cells and tabs, and releases the sticker sprites.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditPhotoPanel : Panel
{
    #region Properties
    /// <summary>
    /// Subscribers get each distinct sticker type among the used stickers, in the order the types
    /// first appear in usedStickers.
    /// </summary>
    public delegate void StickerEditedDelegate(List<StickerType> stickerTypesUsed);
    public static event StickerEditedDelegate onPhotoEdited;

    [SerializeField]
    private Image photo;
    [SerializeField]
    private StickerCell stickerCellPrefab;
    [SerializeField]
    private StickerDraggableItem stickerItemPrefab;
    [SerializeField]
    private Transform scrollContent;
    [SerializeField]
    private StoreTabButton tabButtonPrefab;
    [SerializeField]
    private Transform scrollTabContent;
    [SerializeField]
    private TextMeshProUGUI notificationCount;
    [SerializeField]
    private Image trashArea;

    /// <summary>
    /// All sticker definitions; FillItems filters this list by type to build the cells for the
    /// selected tab.
    /// </summary>
    [SerializeField]
    private List<StickerItem> stickers;
    /// <summary>
    /// Set by Configure before Show, because OnShow reads it to load the photo.
    /// </summary>
    private string path;
    private List<StickerCell> cells;
    private List<StoreTabButton> tabs;
    private StoreTabButton selectedTab;
    private UndoManager undoManager;

    /// <summary>
    /// Placed stickers, kept free of duplicates by AddUsedSticker; OnShow starts it as a new empty
    /// list and OnHide releases their sprites and clears it.
    /// </summary>
    [SerializeField]
    private List<StickerDraggableItem> usedStickers;

    public Image TrashArea { get => trashArea; }
    public List<StickerItem> Stickers { get => stickers; }
    public UndoManager UndoManager { get => undoManager; }
    public List<StickerDraggableItem> UsedStickers { get => usedStickers; }
    #endregion

    #region Creation/Destruction
    #endregion

    #region Overrides/Implementations
    void Awake()
    {
        undoManager = GetComponent<UndoManager>();
    }

    /// <summary>
    /// usedStickers must be recreated before any sticker can be added. The LoadPhoto coroutine runs
    /// up to its first yield inside StartCoroutine, so the photo sprite is already set when the
    /// tabs are built.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();

        usedStickers = new List<StickerDraggableItem>();

        StartCoroutine(LoadPhoto(path));
        FillTabs();
    }

    protected override void OnHide()
    {
        // Only a texture that is not packed in an atlas is destroyed. LoadPhoto creates one such
        // texture at runtime for each photo it loads.
        if (photo.sprite != null && photo.sprite.texture != null && !photo.sprite.packed)
        {
            Destroy(photo.sprite.texture);
        }

        ClearStickers();
        ClearItems();
        ClearTabs();

        // Each placed sticker's sprite is handed back to SpriteLookup before the list is cleared,
        // so the next session starts with nothing held.
        for (int i = usedStickers.Count - 1; i >= 0; i--)
        {
            SpriteLookup.ReleaseResourceSprite(usedStickers[i].GetComponent<Image>().sprite);
        }

        usedStickers.Clear();

        base.OnHide();
    }

    public void Configure(string path)
    {
        this.path = path;
        Show();
    }

    /// <summary>
    /// A missing file leaves the photo's current sprite unchanged. LoadImage resizes the 0x0
    /// texture to the decoded image's size, and the sprite covers the whole texture with a centre
    /// pivot.
    /// </summary>
    private IEnumerator LoadPhoto(string file)
    {
        if (File.Exists(file))
        {
            Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            tex.LoadImage(File.ReadAllBytes(file));

            Sprite photoSpr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

            photo.sprite = photoSpr;
        }

        yield return null;
    }
    #endregion

    #region Public Methods
    public void UpdateNotificationCount()
    {
        // Shows how many events the UndoManager can still undo.
        notificationCount.text = $"{undoManager.undoableEvents.Count}";
    }

    public void AddUsedSticker(StickerDraggableItem sticker)
    {
        if (!usedStickers.Contains(sticker))
        {
            usedStickers.Add(sticker);
        }
    }

    public void RemoveUsedSticker(StickerDraggableItem sticker)
    {
        if (usedStickers.Contains(sticker))
        {
            usedStickers.Remove(sticker);
        }
    }
    #endregion

    #region Private Methods
    private void ClearStickers()
    {
        foreach (Transform child in photo.transform)
        {
            Destroy(child.gameObject);
        }
    }

    private void ClearItems()
    {
        foreach (Transform child in scrollContent)
        {
            Destroy(child.gameObject);
        }

        cells.Clear();
    }

    /// <summary>
    /// Rebuilds the scroll area with one cell for each sticker of the given type, and each cell is
    /// told to place its stickers under the photo's transform. A type with no stickers leaves the
    /// area empty.
    /// </summary>
    private void FillItems(StickerType type)
    {
        if (cells == null)
        {
            cells = new List<StickerCell>();
        }

        ClearItems();

        IEnumerable<StickerItem> filtered = stickers.Where(x => x.Type == type);

        foreach (StickerItem sticker in filtered)
        {
            StickerCell newCell = Instantiate(stickerCellPrefab, scrollContent);
            if (newCell != null)
            {
                newCell.Configure(sticker, stickerItemPrefab, photo.transform);
                cells.Add(newCell);
            }
        }
    }

    private void ClearTabs()
    {
        foreach (Transform child in scrollTabContent)
        {
            Destroy(child.gameObject);
        }

        tabs.Clear();
    }

    /// <summary>
    /// Builds tabs for indices 0 to 7, cast to StickerType, and loads each icon from
    /// "StickerTabs/Icon_" plus the enum name. The closing TabSelected call needs at least one
    /// button in tabs.
    /// </summary>
    private void FillTabs()
    {
        if (tabs == null)
        {
            tabs = new List<StoreTabButton>();
        }

        for (int i = 0; i < 8; i++)
        {
            StoreTabButton newButton = Instantiate(tabButtonPrefab, scrollTabContent);
            if (newButton != null)
            {
                newButton.ConfigureTab(i,
                    delegate (StoreTabButton button) { TabSelected(i, button); },
                    StickerTabPath((StickerType)i));
                tabs.Add(newButton);
            }
        }

        TabSelected(0, tabs[0]);
    }

    private string StickerTabPath(StickerType type)
    {
        return "StickerTabs/Icon_" + type;
    }

    /// <summary>
    /// Deselects every tab first so that only one is highlighted. The sticker type comes from
    /// button.Index, not from the index argument.
    /// </summary>
    private void TabSelected(int index, StoreTabButton button)
    {
        foreach (StoreTabButton tab in tabs)
        {
            tab.Deselect();
        }

        selectedTab = button;
        button.Select();

        FillItems((StickerType)button.Index);
    }
    #endregion

    #region UI
    /// <summary>
    /// Fills the scroll area with each StickerType in turn and creates a sticker from one cell
    /// picked at random by sorting on Random.value; a type with no cells adds nothing. It then
    /// refills the area for the tab that is still selected.
    /// </summary>
    public void OnRandomise()
    {
        foreach (StickerType type in System.Enum.GetValues(typeof(StickerType)))
        {
            FillItems(type);
            foreach (StickerCell cell in cells.OrderBy(x => Random.value).Take(1))
                cell.OnCreateSticker();
        }
        FillItems((StickerType)selectedTab.Index);
    }

    public void OnDelete()
    {
        // Only lowers the static StickerCell.Index counter by one.
        StickerCell.Index--;
    }

    /// <summary>
    /// Paints and saves the photo first, then raises the event with the distinct types only when
    /// someone has subscribed.
    /// </summary>
    public void OnDone()
    {
        PaintEditedPhoto();

        if (onPhotoEdited != null)
        {
            List<StickerType> usedTypes = new List<StickerType>();
            for (int i = 0; i < usedStickers.Count; i++)
            {
                var type = usedStickers[i].Sticker.Type;
                if (!usedTypes.Contains(type))
                {
                    usedTypes.Add(type);
                }
            }
            onPhotoEdited(usedTypes);
        }
    }
    #endregion

    #region Save Image to camera roll
    private void ShowUI(bool show = true)
    {
        scrollContent.gameObject.SetActive(show);
        scrollTabContent.gameObject.SetActive(show);
    }

    /// <summary>
    /// Texture-space sizes come from photo.mainTexture. Only children that have an Image component
    /// are painted, in child order, so later stickers cover earlier ones.
    /// </summary>
    private void PaintEditedPhoto()
    {
        var textureWidth = photo.mainTexture.width;
        var textureHeight = photo.mainTexture.height;
        var textureSize = new Vector2((float)textureWidth, (float)textureHeight);

        // create a temporary texture to paint and save
        TexturePainter texturePainter = new TexturePainter(new Vector2Int(textureWidth, textureHeight), Color.white, RenderTextureFormat.ARGB32);

        // paint the main texture before the stickers
        texturePainter.FillTiling(photo.mainTexture, new Vector2(1f, 1f), Color.white, 0f);

        // go through all used stickers and paint them onto the temporary texture
        Vector2 halfSize = photo.rectTransform.rect.size * 0.5f;

        // Example: with a 800x600 photo rect, a sticker at local (100,-150) shifts to (500,150),
        // normalises to (0.625,0.25) and lands at (1000,300) on a 1600x1200 texture.
        for (int i = 0; i < photo.transform.childCount; i++)
        {
            Image sticker = photo.transform.GetChild(i).GetComponent<Image>();

            if (sticker != null)
            {
                // get the sticker's position inside the photo image
                Vector2 stickerPosShifted = (Vector2)sticker.rectTransform.localPosition;

                // make sure the sticker's position is relative to the image's pivot
                stickerPosShifted += halfSize;

                // now compare the image's width/height to the sticker's position to create a 0f-1f coordinate space for the sticker's position
                Vector2 widthDiff = stickerPosShifted;
                widthDiff.x /= photo.rectTransform.rect.size.x;
                widthDiff.y /= photo.rectTransform.rect.size.y;

                // finally multiply around the texture's width and height to get the sticker's position on the texture space
                widthDiff.Scale(textureSize);

                // get the size (and take into account the sticker's scale)
                Vector2 stickerSize = sticker.rectTransform.rect.size;
                // The paint size is the larger side of the scaled rect, in the photo rect's units,
                // and the brush is rotated by the negated z angle.
                stickerSize.x *= sticker.transform.localScale.x;
                stickerSize.y *= sticker.transform.localScale.y;

                texturePainter.PaintTexture(sticker.mainTexture, widthDiff, Color.white, Mathf.Max(stickerSize.x, stickerSize.y), -sticker.transform.eulerAngles.z);
            }
        }

        // bake the temporary texture into a Texture2D
        Texture2D tex2d = texturePainter.BakeToTexture2D(TextureFormat.RGB24, "Edited_Photo");

        // save the Texture2D as a .png
        var bytes = tex2d.EncodeToPNG();
        // The photo and the thumbnail are written under the same PhotoIndex, which is then raised
        // so the next save uses new paths.
        File.WriteAllBytes(PhotoUtils.Instance.StoredPath(PhotoUtils.PhotoIndex, PhotoUtils.PhotoType.Photo), bytes);

        // also save the thumbnail version at a quarter of the size
        var resized = tex2d.ResizeTexture(MKExtensions.ImageFilterMode.Average, 0.25f);
        bytes = resized.EncodeToPNG();
        File.WriteAllBytes(PhotoUtils.Instance.StoredPath(PhotoUtils.PhotoIndex, PhotoUtils.PhotoType.Thumbnail), bytes);

        // and destroy the temporary Texture2D
        PhotoUtils.PhotoIndex++;

        Destroy(tex2d);
        Destroy(resized);
        texturePainter.Destroy();

        // Hiding runs OnHide, which destroys the loaded photo texture and the sticker objects.
        Hide();
    }

    public override void OnBackPressed()
    {
        return;
    }

    void OnSaveComplete()
    {

    }

    void OnSaveImageComplete(string success)
    {
        bool res = bool.Parse(success);

        if (!res)
        {
            return;
        }
    }

    /// <summary>
    /// Fetches the current Android activity's content resolver and calls the static insertImage on
    /// the named Java class, passing the path and a local timestamp as title and description. It
    /// reports "true", or "false" if any step throws.
    /// </summary>
    void SaveToCameraRoll(string Path, string game_object_name, string callback_function_name)
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject contentResolver = jo.Call<AndroidJavaObject>("getContentResolver");

            AndroidJavaClass imageClass = new AndroidJavaClass("com.android.camera.CapturePhotoUtils");

            string currentTime = System.DateTime.Now.ToLocalTime().ToString("yyyyMMddhhmmss");
            imageClass.CallStatic<string>("insertImage", contentResolver, Path, currentTime, currentTime);

            OnSaveImageComplete("true");
        }
        catch (System.Exception)
        {
            OnSaveImageComplete("false");

        }
    }
    #endregion

    #region Permissions
    /// <summary>
    /// All three helpers work on the WRITE_EXTERNAL_STORAGE permission through PermissionManager.
    /// </summary>
    public static bool CanSaveToCameraRoll()
    {
        return PermissionManager.HasPermission("WRITE_EXTERNAL_STORAGE");
    }

    public static bool HasRequestedCameraRollAccess()
    {
        return PermissionManager.HasRequestedPermission("WRITE_EXTERNAL_STORAGE");
    }

    public static void RequestPermission()
    {
        PermissionManager.RequestPermission("WRITE_EXTERNAL_STORAGE");
    }
    #endregion
}
