/*
 * Lists the player's owned cats that are placed or out exploring, with a find button on each cell,
 * and shows how many of the collection are placed. The cells are rebuilt on every show and
 * destroyed on hide.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatListPanel : Panel
{
    [SerializeField] private CatListCell catListCellPrefab;
    [SerializeField] private Transform catListScrollParent;
    [SerializeField] private TextMeshProUGUI count;
    List<CatListCell> cells;

    protected override void OnShow()
    {
        base.OnShow();
        FillItems();
        // The ScrollRect sits two levels above the content parent, and a normalized position of 1
        // scrolls to the top.
        ScrollRect rt = catListScrollParent.parent.parent.GetComponent<ScrollRect>();
        rt.verticalNormalizedPosition = 1f;
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    private void ClearItems()
    {
        foreach (Transform child in catListScrollParent)
        {
            // Children are destroyed at the end of the frame, but the tracking list is emptied
            // right away.
            Destroy(child.gameObject);
        }
        cells.Clear();
    }

    private void FillItems()
    {
        if (cells == null)
        {
            cells = new List<CatListCell>();
        }

        // Clean out existing items
        ClearItems();

        // Fill with fresh items
        foreach (CustomKittyAttributes cat in PlayerKitties.Instance.CatCollection)
        {
            if(PlayerKitties.Instance.IsOwned(cat) == false)
            {
                continue;
            }

            // Owned cats that are neither placed nor exploring are left out.
            if (PlayerKitties.Instance.IsPlaced(cat) == false && PlayerKitties.Instance.IsExploring(cat) == false)
            {
                continue;
            }

            CatListCell prefab = Instantiate(catListCellPrefab, catListScrollParent);
            if (prefab != null)
            {
                prefab.Configure(cat);
                // The find action hides MyStuffPanel as well as this panel.
                prefab.SetFindDelegate(() =>
                {
                    PanelManager.Instance.HidePanel(typeof(MyStuffPanel));
                    Hide();
                });
                cells.Add(prefab);
            }
        }
        count.text = PlacedCount();
    }

    private string PlacedCount()
    {
        int placedCount = 0;
        foreach (var cat in PlayerKitties.Instance.CatCollection)
        {
            if (cat.placed)
            {
                placedCount += 1;
            }
        }

        // The numerator counts cats with the placed flag and the denominator counts the whole
        // collection, not the listed cells. Example: 4 placed out of 10 gives 4/10.
        return string.Format("{0}/{1}", placedCount, PlayerKitties.Instance.CatCollection.Count);
    }
}
