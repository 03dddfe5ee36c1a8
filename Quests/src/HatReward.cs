/*
 * Hat reward that, only when found while exploring, instantiates an unlock panel under Parent,
 * configures it with the hat item, the FtuMode flag and FtuText, and shows it. Otherwise applying
 * it does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class HatReward : BaseReward
{
    // public properties
    public ShopHatItem HatItem => hatItem;
    public LocationItem Location => location;

    public Transform Parent { get; set; }

    public bool FoundExploring { get; set; }

    /// <summary>
    /// FtuMode and FtuText are only passed through to the panel, so they must be set before
    /// ApplyReward to take effect.
    /// </summary>
    public bool FtuMode { get; set; }

    public string FtuText { get; set; }

    public float Chance
    {
        get => chance;
        set => chance = value;
    }

    // inspector
    [SerializeField] private ShopHatItem hatItem;
    private LocationItem location;
    /// <summary>
    /// Chance is limited to 0..1 in the inspector; this class only stores it and exposes it through
    /// the property.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] protected float chance;

    public HatReward(PlayerReward reward, ShopHatItem hatItem, bool foundExploring = false) : base(reward)
    {
        this.hatItem = hatItem;
        FoundExploring = foundExploring;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        if (FoundExploring)
        {
            UnlockSpecialPanel unlockSpecialPanel =
                UnityEngine.Object.Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), Parent);
            if (unlockSpecialPanel != null)
            {
                unlockSpecialPanel.ConfigureHatItem(hatItem, FtuMode, FtuText);
                unlockSpecialPanel.Show();
            }
        }
    }


    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        ApplyReward();
    }

    #endregion
}
