/*
 * Candy reward that adds a fixed amount to the shared candy counter when applied, then reports an
 * analytics event for it.
 */
using System;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;

[Serializable]
public class CandyReward : BaseReward
{
    int amount;
    
    public CandyReward(PlayerReward reward, int amount) : base(reward)
    {
        this.amount = amount;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        CandyManager.Instance.CandyAmount.Value += amount;
        
        // The payload's amount is the candy total after the addition, not the amount added; e.g. a
        // total of 10 plus 5 reports 15.
        Dictionary<string, object> payload = new Dictionary<string, object>()
        {
            {"type", "Candy"},
            {"amount", CandyManager.Instance.CandyAmount.Value}
        };
        
        MKAnalytics.ReportKittyEvent("candy_acquired", payload);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        // No particles are spawned for candy, so the screen position is ignored.
        ApplyReward();
    }

    #endregion
}
