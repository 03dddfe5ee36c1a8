using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one bonus cell per active bonus (treat first, then hat) under the container, from a
/// template cell.
/// </summary>
public class InventoryCatCollectionBonusView : MonoBehaviour
{
    [SerializeField] private InventoryCatCollectionBonusCell bonusCell;
    [SerializeField] private Transform container;

    private List<InventoryCatCollectionBonusCell> bonusCells = new List<InventoryCatCollectionBonusCell>();

    public void LoadBonuses(CustomKittyAttributes attributes)
    {
        // clear the previous ones out
        ClearBonuses();

        // sensure we are not trying to load bonuses onto a NO cat
        if (attributes == null)
        {
            return;
        }

        // first we need to check what kind of bonuses a cat can have. The 3 types are: TREAT-ONLY, HAT-ONLY or TREAT and HAT
        if (attributes.HasTreat)
        {
            // The template is cloned and then activated, so the template itself can stay inactive
            // in the scene.
            GameObject cellGO = Instantiate(bonusCell.gameObject, container);
            InventoryCatCollectionBonusCell cell = cellGO.GetComponent<InventoryCatCollectionBonusCell>();
            // Cells are tracked so the next load or clear can destroy exactly the ones this view
            // created.
            bonusCells.Add(cell);
            cell.Configure(attributes, InventoryCatCollectionBonusCell.BonusType.Treat);
            cellGO.SetActive(true);
        }

        // HAT-ONLY, TREAT AND HAT
        if (attributes.HasHat)
        {
            GameObject cellGO = Instantiate(bonusCell.gameObject, container);
            InventoryCatCollectionBonusCell cell = cellGO.GetComponent<InventoryCatCollectionBonusCell>();
            bonusCells.Add(cell);
            cell.Configure(attributes, InventoryCatCollectionBonusCell.BonusType.Hat);
            cellGO.SetActive(true);
        }
    }

    public void ClearBonuses()
    {
        // Destroy is deferred to the end of the frame, so the old cells stay visible until then.
        for (int i = 0; i < bonusCells.Count; ++i)
        {
            Destroy(bonusCells[i].gameObject);
        }

        bonusCells.Clear();
    }
}
