/*
 * Cat reward that picks a room for the new cat and opens an unlock panel under Parent. A common
 * reward generates a fresh cat of random gender. Otherwise the configured kittyItem is shown, but
 * only when its rarity is not Common and its catId is not already in the player's collection. The
 * created panel is stored on ExplorationManager so other code can reach it later.
 */
using System;
using System.Linq;
using TorvaRa;
using UnityEngine;

[Serializable]
public class CatReward : BaseReward
{
    // public properties
    public KittyItem KittyItem => kittyItem;
    public float Chance
    {
        get => chance;
        set => chance = value;
    }

    public Transform Parent { get; set; }
    
    public bool IsCommon { get; set; }

    // inspector
    [SerializeField] protected KittyItem kittyItem;
    /// <summary>
    /// Chance is limited to 0..1 in the inspector; this class only stores it and exposes it through
    /// the property.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)] protected float chance;

    public CatReward(PlayerReward reward) : base(reward)
    {
    }

    public CatReward(PlayerReward reward, KittyItem kittyItem, Transform specialUnlockPanelParent) : base(reward)
    {
        this.kittyItem = kittyItem;
        Parent = specialUnlockPanelParent;
    }

    // -----------------------------------------------------------------------------------------------------------------
    #region Public methods

    /// <summary>
    /// Special cats can only be placed in the room of their kind
    /// If room is full for this special kind, set ignoreInventory to true to avoid problems later on
    /// </summary>
    public override void ApplyReward()
    {
        bool ignoreInventory = true;

        // Starts from the last visited room and falls back to the default room when none is
        // recorded.
        RoomManager findRoomForCatRewards = HouseController.Instance.LastVisitedRoom ?? HouseController.Instance.DefaultRoom;

        // When that room is full, another room with space is searched for. ignoreInventory becomes
        // false if none is found or if that room's renovation status is not Ready.
        if (findRoomForCatRewards.IsFullRoom)
        {
            findRoomForCatRewards = KittySpawner.Instance.FindNextRoomWithAvailableSpace();
            if (findRoomForCatRewards == null || findRoomForCatRewards.RenovateInfo.CurrentStatus != RenovateInfo.RenovateStatus.Ready)
                ignoreInventory = false;
        }

        //Commons
        if (IsCommon)
        {
            UnlockSpecialPanel commonCatPanel =  UnityEngine.Object.Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), Parent);
            if (commonCatPanel != null)
            {
                // Gender is drawn uniformly from every value of the Gender enum; the int Range
                // upper bound is exclusive, so the index stays inside the array.
                Array genders = Enum.GetValues(typeof(KittyController.Gender));
                KittyController.Gender selectedGender = (KittyController.Gender) genders.GetValue(UnityEngine.Random.Range(0, genders.Length));

                CustomKittyAttributes newCatAttributes = KittyGenerator.Instance.GenerateNewKittyAttributes(selectedGender, String.Empty, true);
                commonCatPanel.ConfigureKitty(newCatAttributes, ignoreInventory);
                commonCatPanel.Show();
                ExplorationManager.Instance.CatUnlockSpecialPanel = commonCatPanel;
            }
            
            // Common rewards end here and never look at kittyItem.
            return;
        }
        
        
        // This prevents duplicating special types.
        if (kittyItem.Attributes.rarity == KittyController.Rarity.Common)
            return;
        
        // Matching on catId means a special cat the player already owns is not granted a second
        // time.
        var sameCatAvailable = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == kittyItem.Attributes.catId);
        if (sameCatAvailable != null)
            return;
        
        MKLog.Log("===-=-=-=-=-=-=-=-= Instantiating Special panel under: " + Parent.name);
        //Specials
        UnlockSpecialPanel specialCatPanel = UnityEngine.Object.Instantiate(
            PanelManager.Instance.GetPanel<UnlockSpecialPanel>(),
            Parent);

        if (specialCatPanel != null)
        {
            specialCatPanel.ConfigureKitty(kittyItem, ignoreInventory, false);
            specialCatPanel.Show();

            ExplorationManager.Instance.CatUnlockSpecialPanel = specialCatPanel;
        }
    }

    public override void ApplyWithParticles(Vector3 originScreenPos)
    {
        ApplyReward(); // just do the normal things for cats
    }

    #endregion
}
