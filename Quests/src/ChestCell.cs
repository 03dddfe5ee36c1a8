/*
 * Shows one slot of the chest collection, picking closed or opened chest art from
 * KittyChestsManager by chest type and showing a lock overlay for locked chests. Tapping a locked
 * slot asks the manager to unlock the chest at this cell's serialized index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChestCell : MonoBehaviour
{
    [SerializeField]
    private int index;
    
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image chestType;
    [SerializeField]
    private Image openedChestType;
    [SerializeField]
    private Image foundState;
    [SerializeField]
    private Image lockedState;

    private KittyChestsManager.KittyChestItem chestItem;

    public int Index {
        get { return index; }
    }

    public void Configure(KittyChestsManager.KittyChestItem chestItem)
    {
        this.chestItem = chestItem;
        UpdateUI ();
    }

    private void UpdateUI()
    {
        foundState.gameObject.SetActive (false);
        chestType.sprite = Singleton<KittyChestsManager>.Instance.GetSpriteForChestType (chestItem.chestType, "KittyChests/Chest_");
        openedChestType.sprite = Singleton<KittyChestsManager>.Instance.GetOpenSpriteForChestType (chestItem.chestType, "KittyChests/Chest_");

        // Found chests show only the opened art, and every other state shows only the closed art.
        // The lock overlay is optional and skipped when not assigned.
        chestType.gameObject.SetActive (chestItem.foundState != KittyChestsManager.ChestFoundStates.Found);
        openedChestType.gameObject.SetActive (chestItem.foundState == KittyChestsManager.ChestFoundStates.Found);
        if (lockedState != null) {
            lockedState.gameObject.SetActive (chestItem.foundState == KittyChestsManager.ChestFoundStates.Locked);
        }
    }

    public void OnSelect()
    {
        // Only locked chests react to taps. The unlock uses the inspector-set index, not
        // chestItem, so both must refer to the same slot.
        if(chestItem.foundState != KittyChestsManager.ChestFoundStates.Locked)
        {
            return;
        }
        
        Singleton<KittyChestsManager>.Instance.UnlockChest(index);
    }
}
