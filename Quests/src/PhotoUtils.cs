using System.IO;
using System.Linq;
using UnityEngine;

// Where the player's photos and their quarter-size thumbnails are kept: PNG files named by their
// index (0.png, 1.png...) in Photos/ and Thumbnails/ under Application.persistentDataPath.
// PhotoIndex is the index the next photo is written at.
public class PhotoUtils
{
    public enum PhotoType
    {
        Photo,
        Thumbnail
    }

    private static PhotoUtils instance;

    public static PhotoUtils Instance => instance ?? (instance = new PhotoUtils());

    public static int PhotoIndex;

    // One past the highest index stored, so a new photo never overwrites an old one.
    public void SetPhotoIndex()
    {
        PhotoIndex = GetPhotos().Select(IndexOf).DefaultIfEmpty(-1).Max() + 1;
    }

    public string StoredPath(int index, PhotoType type)
    {
        return Folder(type) + "/" + index + ".png";
    }

    // Sorted by index, so the same position holds a photo and its thumbnail.
    public string[] GetPhotos()
    {
        return Files(PhotoType.Photo);
    }

    public string[] GetThumbnails()
    {
        return Files(PhotoType.Thumbnail);
    }

    private string[] Files(PhotoType type)
    {
        return Directory.GetFiles(Folder(type), "*.png").Select(x => x.Replace('\\', '/')).Where(x => IndexOf(x) >= 0).OrderBy(IndexOf).ToArray();
    }

    private static int IndexOf(string file)
    {
        int index;
        return int.TryParse(Path.GetFileNameWithoutExtension(file), out index) ? index : -1;
    }

    private static string Folder(PhotoType type)
    {
        string folder = Application.persistentDataPath + (type == PhotoType.Photo ? "/Photos" : "/Thumbnails");
        Directory.CreateDirectory(folder);
        return folder;
    }
}
