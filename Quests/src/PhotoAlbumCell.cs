/*
 * Shows one album photo with its file name and reports taps to an optional callback with the file
 * path and index. It destroys the photo's texture when the cell is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PhotoAlbumCell : MonoBehaviour
{
    [SerializeField] private Image photo;
    [SerializeField] private TextMeshProUGUI amount;
    [SerializeField] private TextMeshProUGUI filename;
    private string file;
    private int index;
    public PhotoSelectionDelegate photoSelectionDelegate;

    public string File
    {
        get { return file; }
    }

    public void Configure(string file, int index, Sprite sprite = null, PhotoSelectionDelegate photoSelectionDelegate = null)
    {
        this.file = file;
        this.index = index;
        this.photo.sprite = sprite;
        this.photoSelectionDelegate = photoSelectionDelegate;

        // The label is the part after the last '/' with its last four characters dropped, so
        // "shots/cat.png" shows "cat". That final segment must be at least four characters long.
        string[] expandedFile = file.Split('/');
        string filename = expandedFile[expandedFile.Length - 1];
        this.filename.text = filename.Substring(0, filename.Length - 4);
    }

    public void OnSelection()
    {
        if (photoSelectionDelegate != null)
        {
            photoSelectionDelegate(file, index);
        }
    }

    private void OnDestroy()
    {
        // Only an unpacked sprite's texture is destroyed, since a packed sprite shares its atlas
        // texture with other sprites.
        if (photo != null &&
            photo.sprite != null &&
            photo.sprite.texture != null &&
            !photo.sprite.packed)
        {
            Object.Destroy(photo.sprite.texture);
        }
    }

    public delegate void PhotoSelectionDelegate(string file, int index);

}
