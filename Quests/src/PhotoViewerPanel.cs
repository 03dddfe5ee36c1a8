/*
 * Shows one full-size photo from a list. Configure stores the starting path, the list and the
 * position, then calls Show, which registers TouchKit gestures and loads the image. A tap hides
 * the panel, and a horizontal swipe loads the previous or next photo, wrapping at either end.
 * OnHide unregisters both gestures and destroys the loaded texture.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PhotoViewerPanel : Panel
{
    [SerializeField]
    private Image photo;

    private string file;
    private int index;
    private string[] photoFiles;

    // Tap = Close, Swipe = Change item
    private TKTapRecognizer tapRecognizer;
    private TKSwipeRecognizer swipeRecognizer;

    protected override void OnShow()
    {
        base.OnShow();

        ConfigureTap();
        ConfigureSwipe();

        StartCoroutine(LoadFile(file));
    }

    protected override void OnHide()
    {
        // The recognizers were added to TouchKit in OnShow, so they are removed here; this keeps
        // taps and swipes from acting on the panel after it closes.
        TouchKit.removeGestureRecognizer(tapRecognizer);
        TouchKit.removeGestureRecognizer(swipeRecognizer);

        ClearPhoto();

        base.OnHide();
    }

    private void ClearPhoto()
    {
        // Each load creates a new Texture2D, so the previous one is destroyed before it is
        // replaced; packed sprites are left alone.
        if (photo != null && photo.sprite != null && photo.sprite.texture != null && photo.sprite.packed == false)
        {
            Destroy(photo.sprite.texture);
        }
    }

    private void ConfigureTap()
    {
        tapRecognizer = new TKTapRecognizer();
        tapRecognizer.gestureRecognizedEvent += (TKTapRecognizer obj) =>
        {
            Hide();
        };

        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    private void ConfigureSwipe()
    {
        swipeRecognizer = new TKSwipeRecognizer();
        swipeRecognizer.gestureRecognizedEvent += (TKSwipeRecognizer obj) =>
        {
            if (photoFiles == null || photoFiles.Length == 0)
            {
                return;
            }

            // A rightward swipe steps back. With three photos at index 0 it goes to -1 and wraps
            // to 2, while a leftward swipe from 2 wraps to 0.
            if ((obj.endPoint.x - obj.startPoint.x) > 0)
            {
                index--;
                if (index < 0)
                {
                    index = photoFiles.Length - 1;
                }
            }
            else
            {
                index++;
                if (index >= photoFiles.Length)
                {
                    index = 0;
                }
            }

            StartCoroutine(LoadFile(photoFiles[index]));
        };

        TouchKit.addGestureRecognizer(swipeRecognizer);
    }

    public void Configure(string file, string[] files, int index)
    {
        this.file = file;
        photoFiles = files;
        this.index = index;

        Show();
    }

    private IEnumerator LoadFile(string file)
    {
        UnityEngine.Debug.LogFormat("*** Load photo: {0}", file);

        ClearPhoto();

        if (File.Exists(file))
        {
            var containerTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            containerTexture.LoadImage(File.ReadAllBytes(file));

            // The sprite covers the whole decoded image, and preserveAspect keeps its proportions
            // in the frame.
            var sprite = Sprite.Create(containerTexture, new Rect(0.0f, 0.0f, containerTexture.width, containerTexture.height), new Vector2(0.5f, 0.5f));
            photo.sprite = sprite;
            photo.preserveAspect = true;
        }

        yield return null;
    }

    public override void OnBackPressed()
    {
    }
}
