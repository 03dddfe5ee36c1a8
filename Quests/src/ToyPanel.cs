/*
 * Lists the player's owned toys as cells in a scroll view, with a preview area for the selected
 * toy. OnShow builds one cell per owned toy id that resolves to a toy item and selects the first
 * cell, and OnHide destroys them.
 */
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class ToyPanel : Panel
{
    #region ### VARIABLES ###

    [SerializeField]
    ToyCell toyCellPrefab = null;

    [SerializeField]
    Transform scrollParent = null;

    [SerializeField]
    TextMeshProUGUI previewName;

    [SerializeField]
    Image previewImage;

    List<ToyCell> cells;

    #endregion VARIABLES ###

    #region ### CONSTRUCTORS & DESTRUCTORS ###

    public ToyPanel()
    {
    }

    #endregion CONSTRUCTORS & DESTRUCTORS ###

    #region ### METHODS ###

    protected override void OnShow()
    {
        base.OnShow();
        FillItems();
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    /// <summary>
    /// Destroys every child of the scroll parent, then empties the list; the list exists only after
    /// FillItems has run.
    /// </summary>
    public void ClearItems()
    {
        foreach (Transform child in this.scrollParent)
        {
            GameObject.Destroy(child.gameObject);
        }

        this.cells.Clear();
    }

    public void FillItems()
    {
        if (this.cells == null)
        {
            this.cells = new List<ToyCell>();
        }

        // Ids with no matching toy item are skipped, so they get no cell.
        foreach (string toyId in ToyInventory.Instance.GetItems())
        {
            var toyItem = ToysManager.Instance.GetToyItemFromId(toyId);
            if (toyItem != null)
            {
                var cell = GameObject.Instantiate<ToyCell>(this.toyCellPrefab, this.scrollParent);
                if (cell != null)
                {
                    // The selection callback writes the chosen toy's name and image into the
                    // shared preview.
                    cell.Configure(toyItem, (item) =>
                    {
                        previewName.text = item.Name;
                        previewImage.sprite = item.Image;
                    });
                }

                this.cells.Add(cell);
            }
        }

        // Selecting the first cell fills the preview as soon as the panel opens; with no toys the
        // preview keeps its previous content.
        if (this.cells.Count > 0)
        {
            this.cells[0].OnSelection();
        }
    }

    #endregion
}
