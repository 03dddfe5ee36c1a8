/*
 * Manages the player's hat inventory and the interactive flow of putting a hat on a cat. Each
 * hat's owned count, unlock flag and reward flag are kept as Hat records, serialised together as
 * JSON under one pref key. Awake loads these records, adds any that the shop catalogue needs but
 * the saved data lacks, and registers debug actions. GiveHat picks its step from the camera type:
 * room selection, cat selection in the current room, or direct assignment. During selection the
 * HUD is hidden, furniture editing is locked and ineligible cats cannot be dragged or clicked, and
 * each completion path restores these. A successful assignment uses up one owned hat and saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorvaRa;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HatManager : MonoBehaviour {
    /// <summary>
    /// Awake overwrites this without checking, so the instance that awakes last wins.
    /// </summary>
    public static HatManager Instance { get; private set; }

    [SerializeField]
    private List<ShopHatItem> hatItems;
    public List<ShopHatItem> HatItems
    {
        get { return hatItems; }
    }
    [SerializeField]
    private List<Hat> hats;
    public List<Hat> Hats {
        get { return hats; }
    }
    [SerializeField]
    private GameObject spawnParticle;
    public GameObject SpawnParticle {
        get { return spawnParticle; }
    }
    public ShopHatItem SelectedHat { get; private set; }
    /// <summary>
    /// One pref entry holds the whole Hat array as JSON.
    /// </summary>
    public const string prefsKey = "HatManager_HatItems";

    /// <summary>
    /// Looks up a fixed catalogue entry; returns null if the catalogue has no item with that ID.
    /// </summary>
    public ShopHatItem DruidCowl
    {
        get { return GetHatWithId("HAT0049"); }
    }

    public ShopHatItem Halo
    {
        get { return GetHatWithId("HAT0050"); }
    }

    public ShopHatItem MagiciansHat
    {
        get { return GetHatWithId("HAT0048"); }
    }

    public ShopHatItem DragonHorns
    {
        get { return GetHatWithId("HAT0051"); }
    }

    void Awake() {
        Instance = this;
        DebugMenu.Instance.SetFunction("HatController_RandomHatsForAllCats", "Random Hat For All Cats", (() => {
            RandomHatForAllCats();
            DebugMenu.Instance.Close();
        }));
        DebugMenu.Instance.SetFunction("HatController_RemoveAllHats", "Remove All Hats", (() => {
            RemoveAllHats();
            DebugMenu.Instance.Close();
        }));
        // Loading must come before the mismatch check so that new records are appended to the
        // loaded list; those additions stay in memory only until the next save.
        LoadHatOwnedCounts();
        CheckForItemMismatch();
        DebugMenu.Instance.SetFunction("Add3OfEachHat", "Add 3 Of Each Hat", DebugAddThreeOfEachHat);
    }

    void LoadHatOwnedCounts() {
        hats = new List<Hat>();
        // hats has just been cleared, so on first run this writes an empty array and the read
        // below always has JSON to parse.
        if (!MKPlayerPrefs.HasKey(prefsKey)) {
            SaveHatOwnedCounts();
        }
        string jsonString = MKPlayerPrefs.GetString(prefsKey, string.Empty);
        hats = new List<Hat>(JsonHelper.FromJson<Hat>(jsonString));

    }

    void CheckForItemMismatch() {
        foreach (ShopHatItem shopItem in hatItems) {
            if (shopItem == null) {
                continue;
            }
            string lookupId = shopItem.ItemId;
            Hat hat = GetHat(lookupId);
            if (hat == null) {
                // A hat missing from the saved data starts with zero owned and not unlocked, and
                // is marked rewarded if the shop item is an exploration or quest reward.
                hats.Add(new Hat(lookupId, 0, shopItem.ExplorationReward || shopItem.QuestReward));
            }
        }
    }


    /// <summary>
    /// Each increase saves, so this writes prefs three times per hat; unlike CheckForItemMismatch,
    /// it does not skip null catalogue entries.
    /// </summary>
    void DebugAddThreeOfEachHat() {
        foreach (ShopHatItem hatItem in hatItems) {
            IncreaseHatOwned(hatItem);
            IncreaseHatOwned(hatItem);
            IncreaseHatOwned(hatItem);
        }
    }

    public void RandomHatForAllCats()
    {
        foreach (RoomManager room in HouseController.Instance.AllRooms ()) {

            foreach (KittyController kitty in room.RoomKitties.KittiesInRoom) {
                // Picks from the full catalogue without checking CanWearHat or owned counts, and
                // consumes no hats.
                kitty.AddHatToKitty (hatItems [UnityEngine.Random.Range (0, hatItems.Count)].ItemId, false);
            }
        }
        PlayerKitties.Instance.SaveCats(false);
    }

    /// <summary>
    /// Clears hats on cats placed in rooms and also on every stored cat record, including cats not
    /// currently in a room, then saves once.
    /// </summary>
    public void RemoveAllHats()
    {
        foreach (RoomManager room in HouseController.Instance.AllRooms ()) {
            foreach (KittyController kitty in room.RoomKitties.KittiesInRoom) {
                kitty.RemoveHatFromKitty(false);
            }
        }
        foreach (CustomKittyAttributes attributes in PlayerKitties.Instance.CatCollection) {
            attributes.SetHat(string.Empty);
        }
        PlayerKitties.Instance.SaveCats (false);
    }

    /// <summary>
    /// Linear search that returns the first record with a matching identifier, or null if there is
    /// none.
    /// </summary>
    Hat GetHat(string identifier) {
        return hats.FirstOrDefault(x => x.identifier == identifier);
    }

    /// <summary>
    /// This method and the unlock methods below dereference the record without a null check; they
    /// rely on CheckForItemMismatch having created a record for every non-null catalogue item.
    /// </summary>
    public void IncreaseHatOwned(ShopHatItem hatItem) {
        Hat hat = GetHat(hatItem.ItemId);
        hat.ownedCount++;
        SaveHatOwnedCounts();
    }
    public bool IsHatUnlocked(ShopHatItem hatItem) {
        Hat hat = GetHat(hatItem.ItemId);
        return hat.unlocked;
    }
    public void SetHatUnlocked(ShopHatItem hatItem) {
        Hat hat = GetHat(hatItem.ItemId);
        hat.unlocked = true;
        SaveHatOwnedCounts();
    }

    public void RemoveHatOwned(ShopHatItem hatItem) {
        Hat hat = GetHat(hatItem.ItemId);
        // Clamped at zero, so removing a hat while owning none leaves the count at 0.
        hat.ownedCount = Mathf.Max(0, hat.ownedCount - 1);
        SaveHatOwnedCounts();
    }

    public void SaveHatOwnedCounts() {
        string jsonString = JsonHelper.ToJson<Hat>(hats.ToArray());
        MKPlayerPrefs.SetString(prefsKey, jsonString);
        MKPlayerPrefs.Save(true);
    }

    /// <summary>
    /// Returns false for a null or empty ID, an unknown ID, or a count of zero.
    /// </summary>
    public bool GetHatOwned(string itemID)
    {
        if (string.IsNullOrEmpty(itemID)) {
            return false;
        }
        Hat hat = GetHat(itemID);
        if (hat == null) {
            return false;
        }
        return hat.ownedCount > 0;
    }

    public bool GetHatOwned(ShopHatItem hat)
    {
        if (hat == null) {
            return false;
        }
        return GetHatOwned(hat.ItemId);
    }

    public List<ShopHatItem> AllOwnedHats()
    {
        List<ShopHatItem> ownedHats = new List<ShopHatItem>();

        foreach (ShopHatItem hat in hatItems) {
            if (GetHatOwned(hat)) {
                ownedHats.Add(hat);
            }
        }
        return ownedHats;
    }

    public int GetHatOwnedCount(ShopHatItem hatItem)
    {
        Hat hat = GetHat(hatItem.ItemId);
        if (hat == null) {
            return 0;
        }
        return hat.ownedCount;
    }

    public ShopHatItem GetHatWithId(string hatId) {
        if (string.IsNullOrEmpty(hatId)) {
            return null;
        }
        return hatItems.FirstOrDefault(x => x.ItemId == hatId);
    }

    /// <summary>
    /// Cancels the current step, unlocks furniture, sends the camera back to pan, then restarts
    /// through GiveHat, which picks its step from the camera type at that moment.
    /// </summary>
    public void ChangeRooms(ShopHatItem hat)
    {
        OnCancelled();
        ItemPlacement.Instance.LockFurnitureEditing = false;
        MasterCamera.Instance.ReturnToPan(false);
        GiveHat(hat);
    }

    /// <summary>
    /// Hiding the HUD first marks the start of the flow; each completion path calls
    /// SetHUDButtonsVisible(true) through OnCancelled or AssignHatToCat.
    /// </summary>
    public void GiveHat(ShopHatItem hat)
    {
        SetHUDButtonsVisible(false);

        switch (MasterCamera.Instance.CurrentCamType)
        {
            case CameraNode.CameraNodeTypes.Pan:
                SelectRoom(hat);
                break;
            case CameraNode.CameraNodeTypes.Room:
                SelectCat(hat);
                break;
            case CameraNode.CameraNodeTypes.Kitty:
                AssignHatToCat(hat);
                break;
            default:
                break;
        }
    }

    private void SelectRoom(ShopHatItem hat)
    {
        RoomSelectorPanel panel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();

        if (panel != null)
        {
            // The room selector reuses its treat configuration; confirming a room moves on to cat
            // selection, and cancelling restores the HUD.
            panel.ConfigureForTreats();
            panel.SetConfirmDelegate((RoomManager room) => {
                MasterCamera.Instance.StartCoroutine(SetCamNode(room, hat));
            },
                                  () => {
                OnCancelled();
            });
        }
    }

    /// <summary>
    /// Waits until the end of the frame, then enters the room camera and continues with cat
    /// selection; the coroutine runs on MasterCamera.
    /// </summary>
    private IEnumerator SetCamNode(RoomManager room, ShopHatItem hat)
    {
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterRoomCam(room, false);
        SelectCat(hat);
    }

    /// <summary>
    /// Disables dragging and the collider only for cats that fail CanWearHat, including cats
    /// already wearing a hat, so only eligible cats stay interactive.
    /// </summary>
    private void DisableNonTargetCats(RoomManager room)
    {
        if (room != null)
        {
            foreach (KittyController kitty in room.RoomKitties.KittiesInRoom)
            {
                if (!CanWearHat(kitty.Attributes)) {
                    kitty.GetComponent<DragKitty>().enabled = false;
                    kitty.GetComponentInChildren<Collider>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Re-enables every cat in the room, whether or not it was disabled.
    /// </summary>
    private void RestoreAllCats(RoomManager room)
    {
        if (room != null)
        {
            foreach (KittyController kitty in room.RoomKitties.KittiesInRoom)
            {
                kitty.GetComponent<DragKitty>().enabled = true;
                kitty.GetComponentInChildren<Collider>().enabled = true;
            }
        }
    }

    /// <summary>
    /// CanWearHat already rejects cats whose stored record has a hat; the HasHat test here checks
    /// the controller's own attributes as well.
    /// </summary>
    List<KittyController> KittiesWithoutHats(RoomManager room)
    {
        List<KittyController> availableKitties = new List<KittyController>();
        foreach (KittyController kitty in room.RoomKitties.KittiesInRoom) {
            if (!CanWearHat (kitty.Attributes)) {
                continue;
            }
            if (!kitty.Attributes.HasHat) {
                availableKitties.Add(kitty);
            }
        }
        return availableKitties;
    }

    /// <summary>
    /// A hat can be assigned in two ways: by tapping a hat menu shown above each eligible cat, or
    /// through the SelectCatPanel's selection delegate. Both paths hide the menus, unlock
    /// furniture, clear the room-change callback and restore the room's cats.
    /// </summary>
    private void SelectCat(ShopHatItem hat)
    {
        SelectedHat = hat;

        List<KittyController> availableKitties = KittiesWithoutHats(HouseController.Instance.CurrentRoom);

        DisableNonTargetCats(HouseController.Instance.CurrentRoom);
        ItemPlacement.Instance.LockFurnitureEditing = true;

        foreach (KittyController kitty in availableKitties)
        {
            kitty.ShowHatMenu((KittyController kc) => {
                foreach (KittyController k in availableKitties)
                {
                    k.HideHatMenu();
                }
                // AssignHatToCat reads PlayerKitties.Instance.SelectedKitty, so it must be set
                // before the call.
                PlayerKitties.Instance.SelectedKitty = kc.Attributes;
                AssignHatToCat (hat);
                ItemPlacement.Instance.LockFurnitureEditing = false;
                Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>().AllowRoomChange(null);
                RestoreAllCats(HouseController.Instance.CurrentRoom);
                Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>().Hide();
            });
        }

        SelectCatPanel panel = Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>();

        if (panel != null)
        {
            panel.SetCatSelectionDelegate((KittyController selected) => {
                foreach (KittyController otherKitty in KittiesWithoutHats(HouseController.Instance.CurrentRoom))
                {
                    otherKitty.HideHatMenu();
                }
                // The selected cat only decides whether to assign; AssignHatToCat itself acts on
                // PlayerKitties.Instance.SelectedKitty.
                if ((selected != null) && (selected.Room == HouseController.Instance.CurrentRoom))
                {
                    AssignHatToCat(hat);
                }
                else
                {
                    OnCancelled();
                }

                ItemPlacement.Instance.LockFurnitureEditing = false;
                panel.AllowRoomChange(null);
                RestoreAllCats(HouseController.Instance.CurrentRoom);
            });

            // Changing rooms restarts the whole flow, then restores the cats of whichever room is
            // current after the change.
            panel.AllowRoomChange(() => {
                ChangeRooms(hat);
                RestoreAllCats(HouseController.Instance.CurrentRoom);
            });

            panel.Show();
        }
    }

    public void OnCancelled()
    {
        SetHUDButtonsVisible(true);
    }

    /// <summary>
    /// The HUD is restored first so that every early return below leaves it visible; each null
    /// check aborts without consuming the hat.
    /// </summary>
    private void AssignHatToCat(ShopHatItem hat)
    {
        SetHUDButtonsVisible(true);

        if (PlayerKitties.Instance.SelectedKitty == null)
            return;
        
        GameObject kittyGO = HouseController.Instance.FindCatInRooms(PlayerKitties.Instance.SelectedKitty.catId);

        if (kittyGO == null)
            return;
        
        KittyController kc = kittyGO.GetComponent<KittyController>();

        if (kc == null)
            return;

        if (!CanWearHat(kc.Attributes)) {
            return;
        }
        kc.AddHatToKitty (hat.ItemId, true);
        // The owned count drops and SelectedHat is cleared only after the hat has actually been
        // added.
        RemoveHatOwned(hat);
        SelectedHat = null;
    }

    /// <summary>
    /// A common cat passes the type check automatically, while any other rarity needs a KittyItem
    /// whose hatNotAllowed is false; a missing item returns false. Either way, a cat already
    /// wearing a hat fails. For example, a non-common cat with hatNotAllowed false and no hat
    /// returns true.
    /// </summary>
    static bool CanWearHat(CustomKittyAttributes attributes)
    {
        bool canWearHats = true;
        if (attributes.rarity != KittyController.Rarity.Common) {
            KittyItem kitty = KittyManager.Instance.GetKittyItem(attributes.catId);
            if (kitty == null) {
                return false;
            }
            canWearHats = !kitty.Attributes.hatNotAllowed;
        }
        return canWearHats && !AlreadyWearingHat(attributes);
    }

    /// <summary>
    /// Checks the stored PlayerKitties record; a cat with no record counts as not wearing a hat.
    /// </summary>
    static bool AlreadyWearingHat(CustomKittyAttributes attributes) {
        CustomKittyAttributes kittyAttributes = PlayerKitties.Instance.GetKitty(attributes.catId);
        if (kittyAttributes == null) {
            return false;
        }
        return kittyAttributes.HasHat;
    }

    /// <summary>
    /// Toggles the currency buttons, the HUD buttons and the quest UI together, so they are always
    /// shown or hidden as one.
    /// </summary>
    private void SetHUDButtonsVisible(bool visible)
    {
        HUDPanel hudPanel = Singleton<PanelManager>.Instance.GetPanel<HUDPanel>();
        hudPanel.SetCurrencyButtonsEnabled(visible);

        if (visible) {
            hudPanel.ShowButtons(true);
        }
        else {
            hudPanel.HideButtons(true);
        }
        Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(visible, visible);
    }
}

/// <summary>
/// Serializable with public fields so that JsonHelper can write and read the whole array under
/// prefsKey.
/// </summary>
[System.Serializable]
public class Hat {
    public string identifier;
    public int ownedCount;
    /// <summary>
    /// Set once at creation from the shop item's reward flags; this class never reads it.
    /// </summary>
    public bool rewarded;
    public bool unlocked;

    public Hat(string identifier, int ownedCount = 0, bool rewarded = false, bool unlocked = false) {
        this.identifier = identifier;
        this.ownedCount = ownedCount;
        this.rewarded = rewarded;
        this.unlocked = unlocked;
    }
}
