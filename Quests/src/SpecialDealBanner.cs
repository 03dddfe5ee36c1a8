/*
 * Shows a limited-time offer banner for a kitty the player doesn't own yet. For the kitties named
 * Tipple and Kola, ShowOffer stores a persisted deadline on first display and Update counts down
 * to it. At expiry OfferExpired hides the offer panel, marks that offer as shown and deactivates
 * the banner. The thumbnail is loaded through SpriteLookup's reference counting and released when
 * replaced or destroyed.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpecialDealBanner : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI timeLeft;

    [SerializeField]
    private Image lightRays;
    
    [SerializeField]
    private Image catImage;

    private KittyItem kitty;
    
    public bool LockForFtu { get; set; }
    
    private bool IsTipple
    {
        get { return kitty != null && kitty.name == "Tipple"; }
    }
    
    private bool IsKola
    {
        get { return kitty != null && kitty.name == "Kola"; }
    }

    /// <summary>
    /// Returns false and hides the banner when there is no kitty, it is already owned, or its offer
    /// was marked shown. DateTime.MinValue means no deadline, so the first call sets it to now plus
    /// the configured hours and later calls keep it. Other kitties get no deadline and no
    /// countdown.
    /// </summary>
    public bool ShowOffer(KittyItem kitty)
    {
        this.kitty = kitty;

        if (kitty == null || PlayerKitties.Instance.ContainsKitty(kitty.Attributes))
        {
            gameObject.SetActive(false);
            return false;
        }

        if (IsTipple && DataController.Instance.HasShownSpecialCatTippleOffer)
        {
            gameObject.SetActive(false);
            return false;
        }
        
        if (IsKola && DataController.Instance.HasShownSpecialCatKolaOffer)
        {
            gameObject.SetActive(false);
            return false;
        }

        if (IsTipple && DataController.Instance.SpecialCatTippleOfferTargetDate.Value == DateTime.MinValue)
        {
            DataController.Instance.SpecialCatTippleOfferTargetDate.Value =
                DateTime.Now.AddHours(PlayerDataManager.Instance.IAP.SpecialTippleOfferDuration);
        }
        
        if (IsKola && DataController.Instance.SpecialCatKolaOfferTargetDate.Value == DateTime.MinValue)
        {
            DataController.Instance.SpecialCatKolaOfferTargetDate.Value =
                DateTime.Now.AddHours(PlayerDataManager.Instance.IAP.SpecialKolaOfferDuration);
        }

        gameObject.SetActive(true);

        StartCoroutine(ShowCatSprite());

        return true;
    }
    
    /// <summary>
    /// If the sprite named catId plus "-thumb" is already shown, nothing reloads. Otherwise the old
    /// sprite is released and the new one is loaded from Kitties/Thumbs after the frame ends.
    /// </summary>
    private IEnumerator ShowCatSprite()
    {
        if (catImage.sprite != null && $"{kitty.Attributes.catId}{"-thumb"}" == catImage.sprite.name)
        {
            yield break;
        }
        
        ClearCatSprite();
        
        yield return new WaitForEndOfFrame();
        
        catImage.sprite = SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + kitty.Attributes.catId + "-thumb");
        catImage.preserveAspect = true;
    }

    /// <summary>
    /// Receives the time left to the deadline; once it turns negative the offer expires.
    /// </summary>
    private void ElapsedTimeCheck(TimeSpan elapsedTime)
    {
        if (elapsedTime.TotalHours >= 0)
        {
            timeLeft.text = Utils.Date.TimeFormat(elapsedTime);
        }
        else
        {
            OfferExpired();
        }
    }

    void Update()
    {
        if (lightRays != null)
        {
            // Rotates the rays 50 degrees per second of unscaled time.
            lightRays.transform.Rotate(0f, 0f, -50f * Time.unscaledDeltaTime);
        }

        if (IsTipple && DataController.Instance.SpecialCatTippleOfferTargetDate.Value > DateTime.MinValue)
        {
            ElapsedTimeCheck(DataController.Instance.SpecialCatTippleOfferTargetDate.Value - DateTime.Now);
        }

        if (IsKola && DataController.Instance.SpecialCatKolaOfferTargetDate.Value > DateTime.MinValue)
        {
            ElapsedTimeCheck(DataController.Instance.SpecialCatKolaOfferTargetDate.Value - DateTime.Now);
        }
    }

    /// <summary>
    /// The parameter shadows the field, and IsTipple and IsKola check the banner's own kitty. The
    /// shown flag is set when no kitty is passed, or when the passed one is that same special
    /// kitty.
    /// </summary>
    public void OfferExpired(KittyItem kitty = null)
    {
        PanelManager.Instance.GetPanel<SpecialCatPanel>().Hide();
        
        if (IsTipple)
        {
            if (kitty == null || kitty == KittyManager.Instance.Tipple)
            {
                DataController.Instance.HasShownSpecialCatTippleOffer.Value = true;
            }
        }

        if (IsKola)
        {
            if (kitty == null || kitty == KittyManager.Instance.Kola)
            {
                DataController.Instance.HasShownSpecialCatKolaOffer.Value = true;
            }
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Taps are ignored with no kitty or while LockForFtu is set.
    /// </summary>
    public void OnSelect()
    {
        if (kitty == null)
        {
            return;
        }
        
        if (LockForFtu)
        {
            return;
        }

        PanelManager.Instance.GetPanel<SpecialCatPanel>().ShowWithKitty(kitty);
    }

    private void ClearCatSprite()
    {
        if (catImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            catImage.sprite = null;
        }
    }

    private void OnDestroy()
    {
        ClearCatSprite();
    }
}
