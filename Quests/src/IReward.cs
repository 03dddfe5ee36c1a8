using UnityEngine;

/// <summary>
/// A reward that can be shown (GetReward) and given, with or without the particles that fly from
/// where it was collected.
/// </summary>
public interface IReward<T>
{
    T GetReward();

    void ApplyReward();

    void ApplyWithParticles(Vector3 originScreenPos);
}
