/*
 * Shows an activity feed of house cats that have used an item. Each cell names the cat and the
 * item and shows when it was used. Tapping a cell opens the map at an exploring cat's location, or
 * sends the camera to the cat in its room. It then hides this panel and MyStuffPanel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatPanel : Panel
{

    [SerializeField] private ActivityCell activityCellPrefab;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private Transform scrollContentParent;
    [SerializeField] private TextMeshProUGUI count;

    private List<ActivityCell> cells;

    protected override void OnShow()
    {
        base.OnShow();
        FillItems();
        scrollRect.verticalNormalizedPosition = 1f;
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

    private void ClearItems()
    {
        foreach (Transform child in scrollContentParent)
        {
            Destroy(child.gameObject);
        }

        cells.Clear();
    }

    private void FillItems()
    {
        if (cells == null)
        {
            cells = new List<ActivityCell>();
        }

        ActivityCell activityCell;

        List<ShopItem> ShopItems = ItemManager.Instance.ShopItems;
        foreach (CustomKittyAttributes kitty in PlayerKitties.Instance.CatCollectionInHouse)
        {
            // Cats with no recorded item are left out.
            if (string.IsNullOrEmpty(kitty.lastUsedItemId))
            {
                continue;
            }

            activityCell = Instantiate(activityCellPrefab, scrollContentParent);
            if (activityCell != null)
            {
                // Validate item hasn't been removed
                ShopItem furniture = ShopItems.FirstOrDefault(x => x.ItemId == kitty.lastUsedItemId);
                // An item that is no longer in ShopItems gives an empty name instead of failing.
                string itemName = furniture != null ? furniture.ItemName : string.Empty;
                // An unset date (DateTime.MinValue) falls back to the current time.
                System.DateTime lastUsedDate = kitty.lastUsedDate != System.DateTime.MinValue ? kitty.lastUsedDate : System.DateTime.Now;

                activityCell.Configure(kitty, string.Format(Translation.Get("Panels/CatPanel/ActivityCell/Info"), kitty.Name, itemName), lastUsedDate, (CustomKittyAttributes cat) =>
                {
                    if (cat.exploring)
                    {
                        var mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
                        if (mapPanel != null)
                        {
                            mapPanel.Configure(cat.locationObject);
                        }
                    }
                    else
                    {
                        GameObject cameraHost = HouseController.Instance.FindCatInRooms(cat.catId);

                        // The coroutine runs on MasterCamera, so it is not tied to this panel,
                        // which hides right afterwards.
                        MasterCamera.Instance.StartCoroutine(SetCamNode(cameraHost));
                    }

                    PanelManager.Instance.HidePanel(typeof(MyStuffPanel));
                    Hide();
                });

                cells.Add(activityCell);
            }
        }

        // Counts the created cells, so cats without a last-used item are not included.
        count.text = string.Format("{0}", cells.Count);
    }

    private IEnumerator SetCamNode(GameObject newKitty)
    {
        // Waits until the end of the frame before entering kitty cam.
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }
}
