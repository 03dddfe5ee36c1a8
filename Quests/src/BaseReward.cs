/*
 * Base for all reward types. It holds the PlayerReward given at construction and GetReward returns
 * it unchanged. ApplyReward and ApplyWithParticles do nothing until a subclass overrides them.
 */
using TorvaRa;
using UnityEngine;

public class BaseReward : IReward<PlayerReward>
{
    // inspector
    [SerializeField] protected PlayerReward reward;

    public BaseReward(PlayerReward reward)
    {
        this.reward = reward;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public PlayerReward GetReward()
    {
        return reward;
    }

    public virtual void ApplyReward()
    {
    }

    public virtual void ApplyWithParticles(Vector3 originScreenPos)
    {
    }

    #endregion
}
