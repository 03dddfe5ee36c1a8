/*
 * Ribbon reward that adds a fixed amount to the shared ribbon counter when applied, then reports
 * an analytics event for it.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;

[Serializable]
public class RibbonReward : BaseReward
{
    int amount;
    
    public RibbonReward(PlayerReward reward, int amount) : base(reward)
    {
        this.amount = amount;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        KittyAdventuresManager.Instance.RibbonAmount.Value += amount;
        
        // The payload's amount is the ribbon total after the addition, not the amount added; e.g.
        // a total of 3 plus 2 reports 5.
        Dictionary<string, object> payload = new Dictionary<string, object>()
        {
            {"type", "Ribbon"},
            {"amount", KittyAdventuresManager.Instance.RibbonAmount.Value}
        };
        
        MKAnalytics.ReportKittyEvent("ribbon_acquired", payload);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        // No particles are spawned for ribbons, so the screen position is ignored.
        ApplyReward();
    }

    #endregion
}
