/*
 * Lists the player's storage for one of three categories (hardware, lures or treats) as cells
 * inside a scroll view. ShowWithType sets the category before Show; OnShow then sets both title
 * labels and builds the cells, and OnHide destroys them. The cell list is created on the first
 * fill and kept, so Refresh can reach every cell built for the current showing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class StorageInfoPanel : Panel
{
    public enum StorageType
    {
        Hardware,
        Lures,
        Treats,
    }

    /// <summary>
    /// Set by ShowWithType and read by PanelTitle and FillItems, so it must be assigned before the
    /// panel shows.
    /// </summary>
    private StorageType type;

    /// <summary>
    /// Holds the same title text as storageTitle; both labels are set together in OnShow.
    /// </summary>
    [SerializeField]
    TextMeshProUGUI storageTitleBack;

    [SerializeField]
    TextMeshProUGUI storageTitle;

    [SerializeField]
    Transform scrollContent;

    [SerializeField]
    StorageCell storageCellPrefab;

    List<StorageCell> cells;

    public StorageInfoPanel()
    {
    }


    #region ### PROPERTIES ###

    /// <summary>
    /// The category name is passed for the {0} in the translation key, so Lures gives a key ending
    /// in "Lures/Title".
    /// </summary>
    string PanelTitle
    {
        get
        {
            return Translation.Get("Panels/StorageInfoPanel/{0}/Title", type.ToString());
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        var title = storageTitleBack;
        var titleText = PanelTitle;
        storageTitle.text = titleText;
        title.text = titleText;
        FillItems();
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    #endregion


    public void ShowWithType(StorageType type)
    {
        this.type = type;
        Show();
    }

    /// <summary>
    /// Destroys every child of the scroll content, not just the tracked cells, then empties the
    /// list.
    /// </summary>
    private void ClearItems()
    {
        foreach(Transform child in scrollContent)
        {
            GameObject.Destroy(child.gameObject);
        }

        cells.Clear();
    }

    /// <summary>
    /// With sort off, the manager's full list comes back as is. With sort on, Normal hardware comes
    /// first and Special after it, as a new list.
    /// </summary>
    List<MaterialItem> GetHardwareList(bool sort = true)
    {
        if (!sort)
        {
            return HardwareManager.Instance.AllHardware;
        }

        var allOrderedByRarity = 
            HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Normal)
            .Concat(HardwareManager.Instance.GetHardwareWithCategory(MaterialItem.MaterialCategories.Special))
            .ToList()
            ;

        return allOrderedByRarity;
    }

    private void FillItems()
    {
        if (cells == null)
        {
            cells = new List<StorageCell>();
        }

        if (type == StorageType.Hardware)
        {
            StorageCell cell;
            foreach(var item in GetHardwareList(true))
            {
                // Null entries are skipped, so a gap in the hardware list leaves no empty cell.
                if (item == null)
                {
                    continue;
                }

                cell = GameObject.Instantiate<StorageCell>(storageCellPrefab, scrollContent);
                if (cell != null)
                {
                    cell.Configure(item);
                    cells.Add(cell);
                }
            }
        }
        else if (type == StorageType.Lures)
        {
            StorageCell cell;
            // Lures are a fixed set of three sprites from the "Lures/Lure_" resource path; each
            // cell gets a count of zero and empty texts.
            string[] luresSprites = new string[]
            {
                "Mackerel",
                "Salmon",
                "Tuna",
            };
            foreach(string lureString in luresSprites)
            {
                cell = GameObject.Instantiate<StorageCell>(storageCellPrefab, scrollContent);
                if (cell != null)
                {
                    cell.Configure(SpriteLookup.GetResourceSprite("Lures/Lure_" + lureString),
                        0,
                        string.Empty,
                        string.Empty);
                    cells.Add(cell);
                }
            }
        }
        else if (type == StorageType.Treats)
        {
            StorageCell cell;
            // One cell per treat, in the manager's order.
            foreach(var treat in TreatsManager.Instance.Treats)
            {
                cell = GameObject.Instantiate<StorageCell>(storageCellPrefab, scrollContent);
                if (cell != null)
                {
                    cell.Configure(treat);
                    cells.Add(cell);
                }
            }
        }
    }

    /// <summary>
    /// Force a refresh on all the storage cells
    /// </summary>
    public void Refresh()
    {
        // Works only after FillItems has created the list during a show.
        for (int i = 0; i < this.cells.Count; i++)
        {
            this.cells[i].Refresh();
        }
    }
}
