/*
 * XP reward that adds reward.amount experience with the XPReward source. In the particle variant
 * it also spawns an XP burst sized from the same amount.
 */
using TorvaRa;
using UnityEngine;

public class XPReward : BaseReward
{
    public XPReward(PlayerReward reward) : base(reward)
    {
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        PlayerLevel.Instance.AddXP(reward.amount, PlayerLevel.XPSources.XPReward);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        ApplyReward();
        // XP is granted before the burst appears.
        ParticleStorms.Instance.SpawnXPStorm(originScreenPos,
            ParticleStorms.GetParticleCoutForRewardSize(reward.amount));
    }

    #endregion
}
