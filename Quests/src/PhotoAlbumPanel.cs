/*
 * Lists saved photos as a scrolling grid of thumbnail cells. OnShow fetches the photo and
 * thumbnail paths from PhotoUtils and sets the count. It then starts a coroutine that sorts both
 * lists by numeric filename and builds one cell per existing thumbnail, one per frame. Tapping a
 * cell opens PhotoViewerPanel with that photo's path, the full sorted photo list and its position.
 * OnHide destroys every cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PhotoAlbumPanel : Panel
{

    [SerializeField]
    private PhotoAlbumCell photoAlbumCellPrefab;

    [SerializeField]
    private Transform scrollParent;

    [SerializeField]
    private TextMeshProUGUI count;

    private List<PhotoAlbumCell> cells;
    private string[] photoFiles;
    private string[] thumbnailFiles;

    protected override void OnShow()
    {
        base.OnShow();

        photoFiles = PhotoUtils.Instance.GetPhotos();
        thumbnailFiles = PhotoUtils.Instance.GetThumbnails();

        FillItems();

        // Jumps to the top; the ScrollRect is expected two levels above the cell parent.
        ScrollRect scrollRect = scrollParent.parent.parent.GetComponent<ScrollRect>();
        scrollRect.verticalNormalizedPosition = 1f;
    }

    protected override void OnHide()
    {
        ClearItems();

        base.OnHide();
    }

    public void ClearItems()
    {
        foreach (Transform child in scrollParent)
        {
            Destroy(child.gameObject);
        }

        cells.Clear();
    }

    public void FillItems()
    {
        if (cells == null)
        {
            cells = new List<PhotoAlbumCell>();
        }

        count.text = $"{thumbnailFiles.Length}";

        StartCoroutine(LoadFiles(thumbnailFiles));
    }

    /// <summary>
    /// Takes the text after the last slash and drops its last four characters, so ".../12.png"
    /// gives 12. int.Parse throws on a name that is not a number.
    /// </summary>
    private int FilenameAsInt(string file)
    {
        var split = file.Split(new char[] { '/' });
        var filename = split[split.Length - 1];
        return int.Parse(filename.Substring(0, filename.Length - 4));
    }

    private string[] SortArray(string[] listToSort)
    {
        var list = new List<string>(listToSort);
        // Sorts by number so that "10" comes after "9", which a string sort would not do.
        var query = from x in list orderby FilenameAsInt(x) select x;
        return query.ToArray();
    }

    private IEnumerator LoadFiles(string[] files)
    {
        // Ensure in sorted order
        files = SortArray(files);
        photoFiles = SortArray(photoFiles);

        int index = 0;
        foreach (var file in files)
        {
            if (File.Exists(file))
            {
                var containerTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
                containerTexture.LoadImage(File.ReadAllBytes(file));

                var photoAlbumCell = Instantiate(photoAlbumCellPrefab, scrollParent);
                if (photoAlbumCell != null)
                {
                    // The sprite is built from ResizeTexture at 0.25 scale, with a rect a quarter
                    // of the original size, so a 400 by 300 thumbnail gives 100 by 75. index pairs
                    // the thumbnail with the photo at the same sorted position.
                    photoAlbumCell.Configure(photoFiles[index], index, Sprite.Create(containerTexture.ResizeTexture(MKExtensions.ImageFilterMode.Average, 0.25f), new Rect(0.0f, 0.0f, containerTexture.width * 0.25f, containerTexture.height * 0.25f), new Vector2(0.5f, 0.5f)), (filepath, pos) =>
                    {
                        PhotoViewerPanel panel = PanelManager.Instance.GetPanel<PhotoViewerPanel>();
                        if (panel != null)
                        {
                            panel.Configure(filepath, photoFiles, pos);
                        }
                    });

                    cells.Add(photoAlbumCell);
                }

                // The full-size decode is not needed once the scaled sprite exists.
                Destroy(containerTexture);
            }

            yield return null;

            // Advances even when a file is missing, so index stays matched to the position in the
            // sorted list.
            index++;
        }

        // Scrolls to the top again once all cells have been added.
        ScrollRect scrollRect = scrollParent.parent.parent.GetComponent<ScrollRect>();
        scrollRect.verticalNormalizedPosition = 1f;
    }
}
