/*
 * Shows the candy-to-coin conversion. UpdateCandyAmount refreshes the candy label and bursts candy
 * particles. The special event given to Configure picks a Christmas or plain storm, and with no
 * event set no candy storm spawns. UpdateCoinAmount turns the whole candy balance into soft coins
 * and zeroes it last.
 */
using UnityEngine;
using TMPro;

public class CandyConversion : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI candyValue;

    [SerializeField]
    private TextMeshProUGUI coinValue;
    
    [SerializeField]
    private UnityEngine.UI.Image lightRays;

    private SpecialEvent specialEvent;

    /// <summary>
    /// A right shift halves the size to give the integer screen centre, e.g. 1920x1080 gives (960,
    /// 540).
    /// </summary>
    private Vector3 CentreScreenSpace
    {
        get { return new Vector3(Screen.width >> 1, Screen.height >> 1); }
    }

    /// <summary>
    /// Top edge, horizontally centred; used as the origin of the candy storms.
    /// </summary>
    private Vector3 CandyBarScreenSpace
    {
        get { return new Vector3(Screen.width >> 1, Screen.height); }
    }

    public void Configure(SpecialEvent specialEvent)
    {
        this.specialEvent = specialEvent;
    }
    
    private void Update()
    {
        if (lightRays != null)
        {
            // Unscaled time keeps the rays turning at 50 degrees per second clockwise even when
            // time scale is zero.
            lightRays.transform.Rotate(0f, 0f, -50f * Time.unscaledDeltaTime);
        }
    }

    public void UpdateCandyAmount()
    {
        candyValue.text = Singleton<CandyManager>.Instance.CandyAmount.Value.ToString("n0");

        if (specialEvent != null)
        {
            if (specialEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
            {
                Singleton<ParticleStorms>.Instance.SpawnChristmasCandyStorm(CandyBarScreenSpace, transform, ParticleStorms.SMALL_COUNT);
            }
            else
            {
                Singleton<ParticleStorms>.Instance.SpawnCandyStorm(CandyBarScreenSpace, transform, ParticleStorms.SMALL_COUNT);
            }
        }
    }

    public void UpdateCoinAmount()
    {
        // The balance must be read here, before it is reset to zero at the end of the method.
        int coinsEarned = Singleton<CandyManager>.Instance.ConvertCandyToCoins((int)Singleton<CandyManager>.Instance.CandyAmount);
        coinValue.text = coinsEarned.ToString("n0");

        ParticleStorms.Instance.SpawnCoinStorm(CentreScreenSpace, ParticleStorms.SMALL_COUNT);

        PlayerCurrency.Instance.AddCoins(coinsEarned, PlayerCurrency.CurrencyTypes.Soft, "CandyConversion");
        Singleton<CandyManager>.Instance.CandyAmount.Value = 0;
    }
}
