/*
 * Inventory shop panel for the special-event candy store. It themes its background for the current
 * event. For a Christmas event the player has the level for, it swaps the map's gift box progress
 * bar for its own. Each frame it refreshes the event countdown and the candy bar, and on hide it
 * restores the map's bar according to the map's state. ShowWithSelectedItem adds a one-shot hook
 * that selects a given furniture item's cell once the panel is shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CandyStorePanel : InventoryShopBasePanel
{

    [SerializeField] private TextMeshProUGUI timeRemaining;
    [SerializeField] public GameObject miniGiftBoxes;
    private ShopItem showWithItemItem;

    [Header("Special Event")]
    [SerializeField] private Image panelBackground;
    [SerializeField] private List<ThemeUIGroup> themesUIGroups;
    /// <summary>
    /// Lazily replaces a null serialized list with an empty one, so theme updates always receive a
    /// list.
    /// </summary>
    private List<ThemeUIGroup> ThemesUIGroups
    {
        get
        {
            if (themesUIGroups == null)
            {
                themesUIGroups = new List<ThemeUIGroup>();
            }
            return themesUIGroups;
        }
    }

    [SerializeField] private GiftBoxProgressBar giftBoxProgressBar;
    public GiftBoxProgressBar GiftBoxProgressBar
    {
        get { return giftBoxProgressBar; }
    }
    [SerializeField] private CandyBar candyBar;

    /// <summary>
    /// When true, the next hide also hides MapPanel and then resets the flag.
    /// </summary>
    public bool CanHideMapPanel { get; set; }

    public void ShowWithSelectedItem(ShopItem item)
    {
        showWithItemItem = item;
        // ShownWithItem removes itself from onShowDelegate after it runs, so it fires for this
        // show only.
        onShowDelegate += ShownWithItem;
        Show();
    }

    protected override void OnShow()
    {
        base.OnShow();

        UpdateThemeUI(SpecialEventManager.Instance.GetCurrentEvent());

        var specialEvent = SpecialEventManager.Instance.GetCurrentEvent();
        // The gift box swap needs a current event, a player level of at least the event's
        // MinimumLevel, and the Christmas category.
        if (specialEvent != null && PlayerLevel.Instance.Level.Value >= specialEvent.MinimumLevel)
        {
            if (specialEvent.EventCategory == SpecialEventManager.EventCategory.Christmas)
            {
                PanelManager.Instance.GetPanel<MapPanel>().GiftBoxProgressBar.gameObject.SetActive(false);
                giftBoxProgressBar.gameObject.SetActive(true);
                giftBoxProgressBar.Configure();
            }
        }

        titleText.text = currentInventoryCategoryContainer.ContainerTitle;
    }

    private void ShownWithItem()
    {
        // This is an exact type match, so subclasses of ShopFurnitureItem are not selected. The
        // cast requires the current container to be a CandyStoreItemsContainer.
        if (showWithItemItem.GetType() == typeof(ShopFurnitureItem))
        {
            InventoryShopPanelCell cell = ((CandyStoreItemsContainer)CurrentInventoryCategoryContainer).GetCellForItem(showWithItemItem);
            if (cell != null)
            {
                cell.Interactable = true;
                cell.OnCellSelected();
            }
        }

        showWithItemItem = null;

        onShowDelegate -= ShownWithItem;
    }

    protected override void OnHide()
    {
        if (CanHideMapPanel)
        {
            PanelManager.Instance.HidePanel(typeof(MapPanel));
            CanHideMapPanel = false;
        }
        var mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
        // The map's own gift box bar stays hidden while the island map is active or a location is
        // set, and is shown otherwise.
        if (mapPanel.IslandMap.gameObject.activeInHierarchy || mapPanel.Location != null)
        {
            mapPanel.GiftBoxProgressBar.gameObject.SetActive(false);
        }
        else
        {
            mapPanel.GiftBoxProgressBar.gameObject.SetActive(true);
        }

        base.OnHide();
    }

    private void Update()
    {
        var currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
        if (currentEvent != null)
        {
            // Rebuilt every frame from the event's TimeRemaining. With no current event, the text
            // keeps its last value.
            timeRemaining.text = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/TimeRemainingText"), Utils.Date.TimeFormat(currentEvent.TimeRemaining()));
        }

        ConfigureCandyBar();
    }

    public void ConfigureCandyBar()
    {
        var currentEvent = SpecialEventManager.Instance.GetCurrentEvent();
        // Visible only while an event exists and has started.
        candyBar.gameObject.SetActive(currentEvent != null && currentEvent.IsStarted());
    }
    private void UpdateThemeUI(SpecialEvent specialEvent)
    {
        SpecialEventTheme.SetImageMaterial(panelBackground, specialEvent);
        ThemeUIGroup.UpdateThemeUI(ThemesUIGroups, specialEvent);
    }

}
