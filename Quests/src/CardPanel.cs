/*
 * Shows one kitty card's title on a background tinted for its card type, with light rays that
 * rotate each frame.
 */
using UnityEngine;
using TorvaRa;
using UnityEngine.UI;
using TMPro;

public class CardPanel : MonoBehaviour
{
    [SerializeField] private Image background;
    [SerializeField] private Image lightRays;
    [SerializeField] private Image overlay;
    [SerializeField] private TextMeshProUGUI cardTitle;

    private KittyCard kittyCard;

    public void Configure(KittyCard kittyCard) 
    {
        this.kittyCard = kittyCard;

        cardTitle.text = kittyCard.DisplayName;

        background.color = KittyCardManager.Instance.GetColourForCardType(kittyCard);
    }

    private void Update()
    {
        if (lightRays != null)
        {
            // Unscaled time keeps the rays turning at 50 degrees per second even when timeScale is
            // zero.
            lightRays.transform.Rotate(0, 0, -50 * Time.unscaledDeltaTime);
        }
    }

    private void PlaySlam()
    {
        MKAudioManager.Play("CardLandLevelUp");
    }

    private void PlayFloat()
    {
        MKAudioManager.Play("CardFloatUp");
    }
}
