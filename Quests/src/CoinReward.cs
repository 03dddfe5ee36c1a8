/*
 * Coin reward that adds reward.amount as soft currency, tagged with the source "Reward_" followed
 * by reward.source, and can also play a coin particle burst.
 */
using TorvaRa;
using UnityEngine;

public class CoinReward : BaseReward
{
    public CoinReward(PlayerReward reward) : base(reward)
    {
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        PlayerCurrency.Instance.AddCoins(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "Reward_" + reward.source,
            string.Empty);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        ApplyReward();
        // Coins are added first, then a burst whose particle count is scaled from the same reward
        // amount.
        ParticleStorms.Instance.SpawnCoinStorm(originScreenPos,
            ParticleStorms.GetParticleCoutForRewardSize(reward.amount));
    }

    #endregion
}
