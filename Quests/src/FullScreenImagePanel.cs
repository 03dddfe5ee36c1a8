/*
 * Shows a story-moment picture full screen, slowly zooms it, closes on its own and then calls the
 * optional completion delegate. After a 1 s delay the image scales from 1 to 1.1 over 3 s, and one
 * second later the panel hides, about 5 s in all. The picture is a Resources sprite that is
 * released on hide.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenImagePanel : Panel
{

    public delegate void PictureCompleteDelegate();

    [SerializeField] Image pictureImage;

    PictureCompleteDelegate pictureComplete = null;

    public void ShowPicture(string picturesToShow, PictureCompleteDelegate pictureComplete = null)
    {
        pictureImage.sprite = GetPictureForName(picturesToShow);
        this.pictureComplete = pictureComplete;
        // Scale is reset because the previous show left it at 1.1.
        pictureImage.rectTransform.localScale = Vector3.one;
        Show();
    }

    Sprite GetPictureForName(string picture)
    {
        Sprite sprite = SpriteLookup.GetResourceSprite("StoryMomentPictures/" + picture);
        return sprite;
    }

    void CloseDialogueDelayed()
    {
        StartCoroutine(CloseDialogueDelayedIE());
    }

    IEnumerator CloseDialogueDelayedIE()
    {
        yield return new WaitForSeconds(1);
        CloseDialogue();
    }

    public void CloseDialogue()
    {
        Hide();

        if (pictureComplete != null)
        {
            pictureComplete();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        // SetUpdate(false) keeps the tween on scaled time, and the WaitForSeconds that follows
        // also uses scaled time.
        pictureImage.rectTransform.DOScale(1.1f, 3f).SetDelay(1f).SetUpdate(false).OnComplete(CloseDialogueDelayed);
    }

    protected override void OnHide()
    {
        base.OnHide();
        //release sprite
        if (pictureImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(pictureImage.sprite);
            pictureImage.sprite = null;
        }
        
    }

    public override void OnBackPressed()
    {
        //do nothing
    }
}
