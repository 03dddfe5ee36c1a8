/*
 * Holds a room's renovation requirements (coins, shed upgrade price, unlock time and materials)
 * and its debris objects, and passes unlock and renovation actions on to HouseController.
 * RoomManager calls SetRoom during its Awake, which also caches the gem cost to rush the unlock.
 * RoomManager switches debris visibility as the room's state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RoomUnlock : MonoBehaviour
{
    public RoomUnlock Instance { get; private set; }

    [Serializable]
    public struct RequiredMaterial
    {
        public MaterialItem material;
        public int cost;
    }

    private RoomManager room;

    [SerializeField] private int renovationCost = 0;
    [SerializeField] private int shedUpgrade = 0;
    [SerializeField] private int unlockTimeSeconds = 0;
    // this is the amount of time to calculate the rush gem cost (this is cached so set in SetRoom and use field)
    private int rushGemRequirement = 0;
    [SerializeField] private List<RequiredMaterial> requiredMaterials;

    [SerializeField] private List<GameObject> debris;

    public int RenovationCost { get { return renovationCost; } }
    public int ShedUpgrade { get { return shedUpgrade; } }
    public int UnlockTimeSeconds { get { return unlockTimeSeconds; } }
    public int RushGemRequirement { get { return rushGemRequirement; } set { rushGemRequirement = value; } }
    
    public List<RequiredMaterial> RequiredMaterials { get { return requiredMaterials; } }

    private void Awake()
    {
        if( Instance != null ) { return; }
        Instance = this;
    }

    public void SetRoom( RoomManager room ) 
    { 
        this.room = room; 
        // Seconds become hours for the gem calculation; 7200 s is 2 hours.
        rushGemRequirement = Utils.Currency.CalculateGemCost( unlockTimeSeconds / 3600f);
    }

    public void Unlock()
    {
        // Unlocking only asks HouseController to recompute every room's status.
        HouseController.Instance.ConfigureRoomStatuses();
    }
    public void Renovate()
    {
        HouseController.Instance.SetRenovatedRoom(room.RoomNumber);
    }

    /// <summary>
    /// Needs enough coins and every listed material; an empty material list leaves only the coin
    /// check.
    /// </summary>
    private bool CanUpgrade() {
        if (!PlayerCurrency.Instance.CanSpendCoins(renovationCost))
            return false;
        foreach (RequiredMaterial material in RequiredMaterials)
            if (!HardwareManager.Instance.CanRemoveHardware(material.material, material.cost))
                return false;
        return true;
    }

    public void RemoveDebris() {
        foreach (GameObject go in debris)
            go.gameObject.SetActive(false);
    }

    public void ShowDebris() {
        foreach (GameObject go in debris)
            go.gameObject.SetActive(true);
    }

    private bool ShedUpgradeAvailable()
    {
        return ShedUpgrade > 0;
    }
    public void UpgradeShed()
    {
        // Coins are spent only when a positive shed price is set.
        if(ShedUpgradeAvailable())
        {
            PlayerCurrency.Instance.SpendCoins( ShedUpgrade, PlayerCurrency.SpendTypes.ShedUpgrade, string.Empty, string.Empty );
        }
    }

    public int? GetUnlockedLevel() {
        // Level of the first level entry whose roomUnlock names this room.
        return PlayerLevel.Instance.AllLevelData.FirstOrDefault( x => ( !string.IsNullOrEmpty( x.roomUnlock ) && x.roomUnlock == room.RoomNumber ) ).level;
    }
}
