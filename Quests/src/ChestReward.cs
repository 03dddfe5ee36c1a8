/*
 * Chest reward that opens the shared card reveal panel for its chest type, but only when the
 * reward was found while exploring; otherwise applying it has no effect.
 */
using System;
using UnityEngine;

[Serializable]
public class ChestReward : BaseReward
{
    // public properties
    public KittyChestsManager.KittyChestType ChestType => chestType;

    public IslandLocationItem IslandLocationItem => islandLocationItem;

    public Transform Parent { get; set; }

    public bool foundExploring { get; set; }

    // inspector
    [SerializeField] private KittyChestsManager.KittyChestType chestType;
    private IslandLocationItem islandLocationItem;

    public ChestReward(PlayerReward reward, KittyChestsManager.KittyChestType chestType, bool foundExploring = false) : base(reward)
    {
        this.chestType = chestType;
        this.foundExploring = foundExploring;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        if (foundExploring)
        {
            // The panel comes straight from PanelManager and is not instantiated, unlike the
            // unlock panels the cat, furniture and hat rewards create.
            CardRevealPanel cardRevealPanel = PanelManager.Instance.GetPanel<CardRevealPanel>();
            if (cardRevealPanel != null)
            {
                cardRevealPanel.ShowWithChestType(chestType);
            }
        }
    }


    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        // No particles are spawned for chests, so the screen position is ignored and this behaves
        // exactly like ApplyReward.
        ApplyReward();
    }

    #endregion
}
