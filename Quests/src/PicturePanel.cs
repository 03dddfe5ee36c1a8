/*
 * Plays a sequence of story pictures, each with optional effects and sounds that start after their
 * own delays. ShowPicture stores the pictures and the callback, shows the first picture and then
 * the panel. Each tap or back press moves to the next picture, and with autoCycle so does each
 * second after OnShow. Moving past the last picture calls CloseDialogue, which hides the panel and
 * then runs the callback. Pictures come from Resources through SpriteLookup and are released to it
 * in OnHide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class PicturePanel : Panel
{
    [SerializeField]
    private Image pictureImage;

    [SerializeField]
    private Transform effectAnchor;

    [SerializeField]
    private TextMeshProUGUI caption;

    private PictureCompleteDelegate pictureComplete;

    private int currentPictureShown;
    private PictureData[] pictures;

    /// <summary>
    /// With autoCycle, Update advances only once OnShow sets startedCycling, so timing starts when
    /// the panel is shown, not when it is configured.
    /// </summary>
    private bool autoCycle;
    private bool startedCycling;
    private float cycleTime;

    /// <summary>
    /// Holds the effect instance spawned most recently; each spawn overwrites it.
    /// </summary>
    private GameObject currentEffect;

    public delegate void PictureCompleteDelegate();

    [System.Serializable]
    public struct PictureData
    {
        public string pictureResourceName;
        public EffectData[] effectData;
        public AudioData[] soundsToPlay;
    }

    [System.Serializable]
    public struct EffectData
    {
        public GameObject specialEffect;
        public bool effectAboveImage;
        public float delay;
    }

    [System.Serializable]
    public struct AudioData
    {
        public AudioClip audioClip;
        public float delay;
    }

    private void Update()
    {
        if (autoCycle && startedCycling)
        {
            // Unscaled time keeps the cycle running even when timeScale is zero or reduced.
            cycleTime += Time.unscaledDeltaTime;

            if (cycleTime > 1) // Max time each image can be shown
            {
                cycleTime = 0;

                CycleImage();
            }
        }
    }

    public void ShowPicture(PictureData[] picturesToShow, PictureCompleteDelegate pictureComplete, bool autoCycle)
    {
        // Null or empty input leaves the panel unchanged and the callback unset.
        if (picturesToShow == null || picturesToShow.Length == 0)
        {
            return;
        }

        startedCycling = false;
        // Starts at -1 so that the CycleImage call below moves to index 0.
        currentPictureShown = -1;

        this.autoCycle = autoCycle;
        pictures = picturesToShow;
        this.pictureComplete = pictureComplete;

        CycleImage();

        Show();
    }

    protected override void OnShow()
    {
        base.OnShow();

        startedCycling = true;
    }

    private Sprite GetPictureForName(string picture)
    {
        return SpriteLookup.GetResourceSprite($"StoryMomentPictures/{picture}");
    }

    private void CycleImage()
    {
        currentPictureShown++;

        // With three pictures, the fourth call reaches index 3 and closes the dialogue instead of
        // showing a picture.
        if (currentPictureShown >= pictures.Length)
        {
            CloseDialogue();
        }
        else
        {
            // Show effect and/or play sound
            if (currentEffect != null)
            {
                Destroy(currentEffect);
            }

            pictureImage.sprite = GetPictureForName(pictures[currentPictureShown].pictureResourceName);

            if (pictures[currentPictureShown].effectData != null && pictures[currentPictureShown].effectData.Length > 0)
            {
                foreach (var data in pictures[currentPictureShown].effectData)
                {
                    StartCoroutine(SpawnEffectIE(data));
                }
            }

            if (pictures[currentPictureShown].soundsToPlay != null && pictures[currentPictureShown].soundsToPlay.Length > 0)
            {
                foreach (var data in pictures[currentPictureShown].soundsToPlay)
                {
                    // Sounds run as coroutines on StoryMomentManager rather than on this panel.
                    StoryMomentManager.Instance.StartCoroutine(PlaySoundIE(data));
                }
            }
        }
    }

    public void ShowCaption(string message)
    {
        caption.text = message;
        caption.gameObject.SetActive(true);
    }

    private IEnumerator SpawnEffectIE(EffectData data)
    {
        // A real-time wait, so delays are in seconds whatever the timeScale.
        yield return new WaitForSecondsRealtime(data.delay);

        currentEffect = Instantiate(data.specialEffect, effectAnchor.position, effectAnchor.rotation, effectAnchor);

        // One hopes these don't fight
        if (data.effectAboveImage)
        {
            // This moves the whole anchor, so the setting of whichever effect spawns last decides
            // the order for every effect under it.
            effectAnchor.SetAsLastSibling();
        }
        else
        {
            effectAnchor.SetAsFirstSibling();
        }
    }

    private IEnumerator PlaySoundIE(AudioData data)
    {
        yield return new WaitForSecondsRealtime(data.delay);

        MKAudioManager.Play(data.audioClip);
    }

    public void ImageTapped()
    {
        CycleImage();
    }

    public void CloseDialogue()
    {
        Hide();
        if (pictureComplete != null)
        {
            pictureComplete();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        // Releases the sprite obtained through GetResourceSprite so that SpriteLookup can reuse
        // it.
        if (pictureImage.sprite != null)
        {
            // Free for reuse
            SpriteLookup.ReleaseResourceSprite(pictureImage.sprite);
        }

        caption.text = string.Empty;
        caption.gameObject.SetActive(false);
    }

    // This happens when the user uses the back meta-button.
    // Backing allows user to finish the story moment.
    public override void OnBackPressed()
    {
        // Each back press moves on one picture, and past the last one it closes the dialogue.
        CycleImage();
    }
}
