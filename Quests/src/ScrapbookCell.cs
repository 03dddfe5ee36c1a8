/*
 * A scrapbook slot that shows a collectable's thumbnail once it is unlocked, or an unfound marker
 * otherwise. Only an unlocked collectable is passed to the selection callback. The cell releases
 * its sprite through the sprite lookup when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ScrapbookCell : MonoBehaviour
{
    [SerializeField] private Image scrapbookImage;
    [SerializeField] private GameObject unfound;
    [SerializeField] private KittyButton button;

    public CollectableItem Reward
    {
        get; private set;
    }
    public SelectionDelegate selectionDelegate;

    public void Configure(CollectableItem reward, SelectionDelegate selectionDelegate = null)
    {
        this.Reward = reward;
        this.selectionDelegate = selectionDelegate;
        // A null reward hides the image but leaves the unfound marker as it was.
        if (reward == null)
        {
            scrapbookImage.gameObject.SetActive(false);
            return;
        }

        if (reward.Unlocked)
        {
            unfound.SetActive(false);
            scrapbookImage.gameObject.SetActive(true);
            scrapbookImage.sprite = reward.SpriteThumbnail;
            scrapbookImage.preserveAspect = true;
        }
        else
        {
            unfound.SetActive(true);
            scrapbookImage.gameObject.SetActive(false);
        }
    }

    public void OnSelection()
    {
        // Empty or locked slots ignore taps, even when a callback is set.
        if (Reward != null && Reward.Unlocked)
        {
            if (selectionDelegate != null)
            {
                selectionDelegate(Reward);
            }
        }
    }

    /// <summary>
    /// The button reference must be assigned, as it is used without a check.
    /// </summary>
    public void PulseButton(bool pulse)
    {
        button.Pulsing = pulse;
    }

    private void OnDestroy()
    {
        if (scrapbookImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(scrapbookImage.sprite);
        }
        scrapbookImage.sprite = null;
    }

    public delegate void SelectionDelegate(CollectableItem reward);

}
