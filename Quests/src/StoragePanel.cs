/*
 * Hub panel for storage: each of the three public button handlers maps to one storage category and
 * opens the StorageInfoPanel for it through the PanelManager.
 */
using UnityEngine;
using UnityEngine.Events;

using TMPro;

public class StoragePanel : Panel
{
    #region ### CONSTRUCTORS & DESTRUCTORS ###

    public StoragePanel()
    {
    }

    #endregion

    #region ### PROPERTIES ###

    #endregion

    #region ### METHODS ###
    // PUBLIC

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

    #endregion

    #region EVENT Callbacks
    /// <summary>
    /// Does nothing if the PanelManager has no StorageInfoPanel.
    /// </summary>
    void OnStorageSelection(StorageInfoPanel.StorageType type)
    {
        StorageInfoPanel panel = PanelManager.Instance.GetPanel<StorageInfoPanel>();
        if (panel != null)
        {
            panel.ShowWithType(type);
        }
    }
    #endregion

    #region Public Interface
    public void OnHardwareSelected()
    {
        OnStorageSelection(StorageInfoPanel.StorageType.Hardware);
    }
    public void OnLuresSelected()
    {
        OnStorageSelection(StorageInfoPanel.StorageType.Lures);
    }
    public void OnTreatsSelected()
    {
        OnStorageSelection(StorageInfoPanel.StorageType.Treats);
    }
    #endregion Event Callbacks
}
