/*
 * Hardware reward that adds reward.amount of one material item through HardwareManager, with an
 * optional matching particle burst. The item is either passed in, or drawn at random from all
 * hardware when only a location is given.
 */
using System;
using TorvaRa;
using UnityEngine;

[Serializable]
public class HardwareReward : BaseReward
{
    // public properties
    public MaterialItem Hardware => hardware;
    public LocationItem Location => location;

    // inspector
    [SerializeField] private MaterialItem hardware;
    [SerializeField] private LocationItem location;
    [SerializeField] private bool ignoreLocation;

    public HardwareReward(PlayerReward reward, MaterialItem hardware, LocationItem location) : base(reward)
    {
        this.hardware = hardware;
        this.location = location;
    }

    public HardwareReward(PlayerReward reward, LocationItem location) : base(reward)
    {
        this.location = location;

        var allHardware = HardwareManager.Instance.AllHardware;
        // With int bounds Range excludes the upper bound, so the index runs from 0 to Count minus
        // 1.
        hardware = allHardware[UnityEngine.Random.Range(0, allHardware.Count)];
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    public override void ApplyReward()
    {
        // Without a location nothing is added, unless ignoreLocation, which can only be set in the
        // inspector, is turned on.
        if (location == null && !ignoreLocation)
        {
            return;
        }

        HardwareManager.Instance.AddHardware(hardware,
            reward.amount);
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        // The storm still spawns even when ApplyReward returned early because the location was
        // missing.
        ApplyReward();
        ParticleStorms.Instance.SpawnHardwareStorm(originScreenPos,
            ParticleStorms.GetParticleCoutForRewardSize(reward.amount), hardware);
    }

    #endregion
}
