/*
 * Furniture reward that, only when found while exploring, instantiates an unlock panel under
 * Parent, configures it with its shop item and shows it. Outside exploring, applying it does
 * nothing, and the particle variant behaves the same as the plain one.
 */
using System;
using UnityEngine;

[Serializable]
public class FurnitureReward : BaseReward
{
    // public properties
    public ShopItem ShopItem => shopItem;
    public LocationItem Location => location;

    public Transform Parent { get; set; }

    public bool FoundExploring { get; set; }

    public float Chance
    {
        get => chance;
        set => chance = value;
    }

    // inspector
    [SerializeField] private ShopItem shopItem;
    private LocationItem location;
    /// <summary>
    /// Chance is limited to 0..1 in the inspector; this class only stores it and exposes it through
    /// the property.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] protected float chance;

    public FurnitureReward(PlayerReward reward, ShopItem shopItem, bool foundExploring = false) : base(reward)
    {
        this.shopItem = shopItem;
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
                // The four flags are passed as fixed values, true and then three false; what they
                // control is decided inside ConfigureShopItem.
                unlockSpecialPanel.ConfigureShopItem(shopItem, true, false, false, false);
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
