/*
 * Generic base for lists that create one cell prefab per data item under a content parent and keep
 * the created cells. Subclasses call ClearItems and then one of the FillItems overloads. The
 * coroutine overload leaves creating cells to the enumerator it starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScrollableList<T, U> : MonoBehaviour where T : UnityEngine.Object
{
    #region Sub-classes & Interfaces

    protected delegate void ConfigurationDelegate(U item);

    #endregion

    #region Inspector Variables

    [SerializeField]
    private T cellPrefab;

    [SerializeField]
    private Transform contentParent;

    #endregion

    #region Member Variables

    protected List<T> cells;
    protected ConfigurationDelegate configurationDelegate;

    #endregion

    #region Properties

    public List<T> Cells
    {
        get
        {
            return cells;
        }
    }

    #endregion

    #region Protected Interface

    /// <summary>
    /// Unity destroys the children at the end of the frame, so they still sit under the parent
    /// until then.
    /// </summary>
    protected void ClearItems()
    {
        foreach (Transform child in contentParent)
        {
            Destroy(child.gameObject);
        }
        // cells is created only in FillItems, so it may still be null here.
        if (null != cells)
        {
            cells.Clear();
        }
    }

    /// <summary>
    /// Replaces the stored delegate, which gets only the data item, after that item's cell is
    /// added. Cells are appended, so call ClearItems first to rebuild the list.
    /// </summary>
    protected void FillItems(List<U> items, ConfigurationDelegate configurationDelegate = null)
    {
        if (null == cells)
        {
            cells = new List<T>();
        }

        this.configurationDelegate = configurationDelegate;
        T cell;
        foreach (U item in items)
        {
            cell = Instantiate(cellPrefab, contentParent);
            cells.Add(cell);
            if (null != cell && null != configurationDelegate)
            {
                configurationDelegate(item);
            }
        }
    }

    /// <summary>
    /// Fills items in a progressive/coroutine way.
    /// </summary>
    /// <param name="enumerator">The coroutine that fills the items.</param>
    protected void FillItems(IEnumerator enumerator)
    {
        // Only ensures the list exists; the enumerator must add its own cells.
        if (null == cells)
            cells = new List<T>();

        StartCoroutine(enumerator);
    }

    #endregion
}
