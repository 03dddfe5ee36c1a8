/*
 * Shows how many cats a room holds against its capacity and offers an expand button when the room
 * is full but may still grow. Confirming the expansion moves the visiting cat picked in the room
 * selector into this room. The move pays the cost, marks the cat owned and placed, saves, notifies
 * listeners, fires tutorial triggers, spawns the cat and points the camera at it. Configure must
 * run first, since every other member reads the stored room.
 */
using System.Collections;
using System.Collections.Generic;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RoomCountPopup : MonoBehaviour
{
    #region Sub-classes & Interfaces

    public delegate void AddedToCollectionDelegate(CustomKittyAttributes kitty);

    #endregion

    #region Static Events

    /// <summary>
    /// Raised after the cat is saved as owned and before it is spawned in the house.
    /// </summary>
    public static event AddedToCollectionDelegate onCatAddedToCollection;

    #endregion

    #region Member Variables

	[SerializeField]
	private TextMeshProUGUI catCount;

    [SerializeField]
    private KittyButton expandButton;

    private RoomManager room;

    #endregion

    #region Properties

    private string CountFormat { get { return "{0} / {1}"; } }

    /// <summary>
    /// Capacity is base cats plus extra slots: with 5 base and 1 extra, a room holding 6 cats is
    /// full.
    /// </summary>
    public bool IsFull { get { return room.GetTotalKittiesFromRoom() >= room.RoomKitties.TotalNumberOfCats + room.RoomKitties.AdditionalNumberOfCats; } }

    /// <summary>
    /// True while the room's extra slots are below the house-wide per-room limit.
    /// </summary>
    private bool CanExpand { get { return room.AdditionalNumberOfCats.CurrentValue < PlayerDataManager.Instance.House.AdditionalCatsAllowedPerRoom; } }

    #endregion

    #region Public Interface

    public void Configure(RoomManager room)
    {
        this.room = room;

        List<CustomKittyAttributes> exploringCats = ExplorationManager.Instance.GetExploringCatsFromRoom(room.RoomNumber);

        catCount.text = string.Format(CountFormat, room.GetTotalKittiesFromRoom(), room.RoomKitties.TotalNumberOfCats + room.AdditionalNumberOfCats.CurrentValue);

        expandButton.gameObject.SetActive(IsFull && CanExpand);
    }

    public void OnExpand()
    {
        if (null == room)
            return;

        // Repeats the CanExpand check, so a room already at the limit opens no panel.
        if (room.AdditionalNumberOfCats.CurrentValue >= PlayerDataManager.Instance.House.AdditionalCatsAllowedPerRoom)
            return;

        AdditionalCatsPanel panel = Singleton<PanelManager>.Instance.GetPanel<AdditionalCatsPanel>();

        // Runs after the expand panel confirms: move the visiting cat in, then close every panel
        // that might hold it (the profile drops a cat still visiting when it hides).
        panel.Configure(room, () =>
        {
            AddCatToHouse(Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>().SelectedKitty);
            Singleton<PanelManager>.Instance.HidePanel(typeof(ProfilePanel));
            Singleton<PanelManager>.Instance.HidePanel(typeof(CollectionPanel));

            if (Singleton<PanelManager>.Instance.GetPanel<LuckySpinPanel>().UnlockSpecialPanel != null)
            {
                Singleton<PanelManager>.Instance.GetPanel<LuckySpinPanel>().UnlockSpecialPanel.Hide();
            }
            if (ExplorationManager.Instance.CatUnlockSpecialPanel != null)
            {
                ExplorationManager.Instance.CatUnlockSpecialPanel.Hide();
            }
            if (DataController.Instance.DailyRewardsCatUnlockSpecialPanel != null)
            {
                DataController.Instance.DailyRewardsCatUnlockSpecialPanel.Hide();
            }

            Singleton<PanelManager>.Instance.HidePanel(typeof(LuckySpinPanel));
        });
    }
    #endregion

    #region Private Implementation

    /// <summary>
    /// Waits for the end of the frame before pointing the camera at the spawned cat's controller.
    /// </summary>
    private IEnumerator SetCamNode(GameObject kitty)
    {
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(kitty.GetComponentInChildren<KittyController>());

    }

    /// <summary>
    /// The cat is flagged and saved before listeners hear of it and is spawned only afterwards. A
    /// null cat logs and changes nothing, and no coins are spent.
    /// </summary>
    private void AddCatToHouse(CustomKittyAttributes kitty)
    {
        if (null == kitty)
        {
            Debug.LogErrorFormat("[RoomCountPopup] AddCatToHouse(): kitty == null");
            return;
        }

        PlayerCurrency.Instance.SpendCoins(Utils.Currency.AddCatToHouseCost(), PlayerCurrency.SpendTypes.PlaceCat);

        kitty.owned = true;
        kitty.placed = true;
        kitty.isVisiting = false;

        PlayerKitties.Instance.SaveCats();

        if (onCatAddedToCollection != null)
        {
            MKLog.Log("AddToCollection delegate", "yellow");
            onCatAddedToCollection.Invoke(kitty);
        }

        KittySpawner.Instance.LiftVisitingKittyUILocks(kitty);
        KittyQuestManager.Instance.TriggerFTUProgresS(FtuTriggerQuestFactory.FTUQuestTrigger.MovedCatIntoHouse);
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.AddVisitingCatToHouse);

        GameObject cat = HouseController.Instance.AddKitty(kitty, room);

        // Started on MasterCamera rather than on this popup, so the coroutine keeps running if the
        // popup is disabled or destroyed.
        MasterCamera.Instance.StartCoroutine(SetCamNode(cat));

        cat.GetComponent<KittyController>().ForceNonSleepingIdle();

        MeetCatQuestFactory.MeetCatQuest.NewCatMet(kitty);

        // Common cats get the naming panel configured for them.
        if (kitty.rarity == KittyController.Rarity.Common)
        {
            NamePanel namePanel = Singleton<PanelManager>.Instance.GetPanel<NamePanel>();
            if (namePanel != null)
                namePanel.Configure(kitty);
        }
    }

    #endregion
}
