/*
 * Shows each chest the chest manager has found in the popup's pre-placed cells, matched by
 * position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ChestRewardsPopup : MonoBehaviour
{
    [SerializeField] private ChestCell cellPrefab;
    [SerializeField] private Transform contentParent;
    [SerializeField] private List<ChestCell> cells;

    public void Configure()
    {
        UpdateCells();
    }

    public void UpdateCells()
    {
        int index = 0;
        // There must be at least one cell per found chest; cells past the last chest keep whatever
        // they showed before.
        foreach (KittyChestsManager.KittyChestItem chest in Singleton<KittyChestsManager>.Instance.FoundChests)
        {
            cells[index].Configure(chest);
            index++;
        }
    }
}
