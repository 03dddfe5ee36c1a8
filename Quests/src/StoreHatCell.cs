/*
 * Shows a hat in the store with its price, XP percent, duration and level lock, and forwards taps
 * to the selection delegate once an item is configured. Exploration-reward hats show the map icon
 * instead of a price or lock. Hats that HatManager reports as locked are drawn black.
 */
using Brarevel.Translations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class StoreHatCell : InventoryShopPanelCell
{
    [SerializeField]
    private TextMeshProUGUI priceText;

    [SerializeField]
    private TextMeshProUGUI xpText;

    [SerializeField]
    private TextMeshProUGUI durationText;

    [SerializeField]
    private Image mapIcon;

    [SerializeField]
    private TextMeshProUGUI lockedText;

    private ShopHatItem item;

    public ShopHatItem Item
    {
        get
        {
            return this.item;
        }
    }

    public override void OnCellSelected()
    {
        if (this.item == null)
        {
            return;
        }
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
    }

    public void Configure(ShopHatItem item, InventoryShopPanelCell.OnCellSelectedDelegate cellSelected)
    {
        this.item = item;
        this.cellSelectedDelegate = cellSelected;
        this.itemImage.sprite = item.SpriteThumbnail;
        this.priceText.text = item.ItemCost.CostString;
        this.xpText.text = string.Format("{0}%", item.XpPercent);
        this.durationText.text = item.Duration + " " + Translation.Get("Time/Hour/Abbr.", new object[0]);
        // Locked hats show the translated level term followed by MinimumLevel, and their price is
        // hidden.
        this.lockedText.gameObject.SetActive(item.ItemLocked);
        this.lockedText.text = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/Level", new object[0]), item.MinimumLevel);
        this.priceText.gameObject.SetActive(!item.ItemLocked);
        // This is applied after the lock settings, so it overrides them: exploration rewards never
        // show price or lock text.
        if (item.ExplorationReward)
        {
            this.mapIcon.gameObject.SetActive(item.ExplorationReward);
            this.priceText.gameObject.SetActive(false);
            this.lockedText.gameObject.SetActive(false);
        }
        if (!HatManager.Instance.IsHatUnlocked(item))
        {
            this.itemImage.color = Color.black;
        }
        else
        {
            this.itemImage.color = Color.white;
        }
    }
}
