/*
 * Gem reward that adds reward.amount gems, passing the soft currency type and the source tag
 * "Reward_" plus reward.source, and can also play a gem particle burst.
 */
using TorvaRa;
using UnityEngine;

public class GemReward : BaseReward
{
    public GemReward(PlayerReward reward) : base(reward)
    {
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        PlayerCurrency.Instance.AddGems(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_" + reward.source,
            string.Empty);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        ApplyReward();
        // Gems are added first, then a burst whose particle count is scaled from the same amount.
        ParticleStorms.Instance.SpawnGemStorm(originScreenPos,
            ParticleStorms.GetParticleCoutForRewardSize(reward.amount));
    }

    #endregion
}
