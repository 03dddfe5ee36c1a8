/*
 * Defines the two modes that switch the collection panel between browsing and card assignment.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;

public partial class InventoryCatCollectionPanel : InventoryShopBasePanel
{
    #region Enums
    public enum CollectionType
    {
        Collection,
        AssignCard
    }
    #endregion
}
