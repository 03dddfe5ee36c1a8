/*
 * An inventory row for one treat showing its image, name, first-tier duration and multipliers, and
 * the player's current count. Enabling rebuilds the row from the stored treat, and disabling
 * releases the image sprite, so the sprite is reloaded each time the row shows again. Selection
 * passes the cell and the treat to the registered callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class TreatsCell : MonoBehaviour
{
    [SerializeField] private Sprite unselectedBackground;
    [SerializeField] private Sprite selectedBackground;
    [SerializeField] Image treatImage;
    [SerializeField] TextMeshProUGUI treatName;
    [SerializeField] TextMeshProUGUI duration;
    [SerializeField] private MultipliersCell multipliers;
    [SerializeField] TextMeshProUGUI packAmount;

    private TreatItem treat;
    public SelectionDelegate selectionDelegate;

    public void Configure(TreatItem treat)
    {
        this.treat = treat;
        treatImage.sprite = SpriteLookup.GetResourceSprite("Treats/" + treat.ImageName);
        treatImage.preserveAspect = true;
        treatName.text = treat.TreatDisplayName;

        TreatTier tier = treat.Tiers[0];

        // Uses the singular key for exactly one hour, so a duration of 1 reads "Time/hour" and 3
        // reads "Time/hours".
        duration.text = string.Format("{0} {1}", tier.duration, Translation.Get("Time/hour" + (tier.duration == 1 ? string.Empty : "s")));
        multipliers.ConfigureMultipliers(tier.explorationLuckMultiplier, tier.coinMultiplier, tier.xpMultiplier);
        packAmount.text = GetTreatAmount();
    }

    public void SetActiveBackground(bool active = true)
    {
    }

    private string GetTreatAmount()
    {
        // The player must hold a record for this treat, as its amount is read without a check.
        return string.Format("{0}", PlayerTreats.Instance.GetTreat(treat.TreatId).amount);
    }

    public void UpdateTreatAmount()
    {
        packAmount.text = GetTreatAmount();
    }

    public void SetSelectionDelegate(SelectionDelegate selectionDelegate)
    {
        this.selectionDelegate = selectionDelegate;
    }

    public void OnSelect()
    {
        if (selectionDelegate != null)
        {
            selectionDelegate(this, treat);
        }
    }

    private void OnEnable()
    {
        // The treat stays null until the first Configure, so the first enable does nothing.
        if (treat != null)
        {
            Configure(treat);
        }
    }

    private void OnDisable()
    {
        if (treatImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(treatImage.sprite);
            treatImage.sprite = null;
        }
    }

    public delegate void SelectionDelegate(TreatsCell cell, TreatItem treat);
}
