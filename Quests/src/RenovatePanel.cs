/*
 * Shows a room's renovation price and required hardware, then spends both when the player
 * confirms. Configure stores the room and shows the panel; OnShow writes the price, creates one
 * HardwareCell per required material and sets the renovate button state, and OnHide destroys those
 * cells. Confirming checks coins, spends each material and the coins, fires the story trigger and
 * delegate, records the start time and hides. Tutorial hooks can lock closing or hardware purchase
 * and point a tap hand at either button.
 */
using TorvaRa;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RenovatePanel : Panel
{
    /// <summary>
    /// Must be set through Configure before the panel shows, because OnShow reads it.
    /// </summary>
    private RoomManager room;

    [SerializeField]
    private TextMeshProUGUI priceText;
    [SerializeField]
    private KittyButton renovateButton;

    private List<RoomUnlock.RequiredMaterial> requiredHardware;

    [SerializeField]
    private HardwareCell cellPrefab;
    [SerializeField]
    Transform hardwareBG;

    [SerializeField]
    KittyButton closeButton;

    bool lockPurchaseHardware = false;

    // Hand states
    TutorialHand tutorialHand;
    RectTransform showHandTarget = null;

    RenovationStartedDelegate renoStartedDelegate;
    public RenovationStartedDelegate RenoStartedDelegate { get { return renoStartedDelegate; } set { renoStartedDelegate = value; } }
    public delegate void RenovationStartedDelegate();

    protected override void OnShow()
    {
        base.OnShow();

        // The n0 format adds group separators and no decimals, so a cost of 12500 shows the Coin
        // sprite and 12,500 under an English culture.
        priceText.text = "<sprite name=\"Coin\"> " + room.RoomUnlock.RenovationCost.ToString("n0");

        requiredHardware = room.RoomUnlock.RequiredMaterials;
        AddItems();

        SetButton();

        // Shows a hand requested earlier while the panel was inactive.
        TryShowHand();

        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.RenovatePopupShown);
        
    }

    /// <summary>
    /// Tops the owned count up to total: owning 3 with total 5 adds 2, owning 5 or more adds
    /// nothing.
    /// </summary>
    private void AddRequiredHardwareAmount(string key, int total)
    {
        int count = HardwareManager.Instance.GetHardwareCount(HardwareManager.Instance.GetHardwareItem(key));

        int diff = total - count;

        if (diff > 0)
        {
            HardwareManager.Instance.AddHardware(HardwareManager.Instance.GetHardwareItem(key), diff);
        }
    }

    protected override void OnHide()
    {
        ClearItems();
        closeButton.Pulsing = false;
        KillHand();
        base.OnHide();
    }

    public void Configure(RoomManager room)
    {
        this.room = room;
        Show();
    }

    /// <summary>
    /// Starts interactable and disables if any material cannot be removed at its cost; pulsing
    /// mirrors the result. Each HardwareCell receives this method as a callback so the button state
    /// can be re-evaluated.
    /// </summary>
    public void SetButton()
    {
        renovateButton.Interactable = true;

        foreach (var requiredItem in requiredHardware)
        {
            if (!HardwareManager.Instance.CanRemoveHardware(requiredItem.material, requiredItem.cost))
            {
                renovateButton.Interactable = false;
            }
        }

        renovateButton.Pulsing = renovateButton.Interactable;
    }

    /// <summary>
    /// Only coins are checked here; materials are spent first, and the button is interactable only
    /// while SetButton found every material removable.
    /// </summary>
    public void RenovateButtomPressed()
    {
        if (!PlayerCurrency.Instance.CanSpendCoins(room.RoomUnlock.RenovationCost))
        {
            Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Coin, room.RoomUnlock.RenovationCost);
            return;
        }

        foreach (var requiredItem in requiredHardware)
        {
            HardwareManager.Instance.SpendHardware(requiredItem.material, requiredItem.cost);
        }

        PlayerCurrency.Instance.SpendCoins(room.RoomUnlock.RenovationCost, PlayerCurrency.SpendTypes.Renovation, room.Name, "room");

        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.RoomRenovateStarted);

        if (renoStartedDelegate != null)
        {
            renoStartedDelegate();
        }

        HouseController.Instance.SetRenovationStartTime(room.RoomNumber);

        Hide();
    }

    /// <summary>
    /// The index passed is the material's position in requiredHardware. lockPurchaseHardware is
    /// read now, so LockHardwarePurchase must be called before Show to affect the cells.
    /// </summary>
    private void AddItems()
    {
        int index = 0;
        HardwareCell newCell = null;
        foreach (var requiredItem in requiredHardware)
        {
            newCell = Instantiate(cellPrefab, hardwareBG);
            if (newCell != null)
            {
                newCell.Configure(index, requiredItem, SetButton, lockPurchaseHardware);
            }
            index++;
        }
    }

    /// <summary>
    /// Opens the given tab on the currency shop panel when one is found.
    /// </summary>
    void InsufficientCurrency(int index)
    {
        ShopCurrencyPanel shopCurrencyPanel = PanelManager.Instance.GetPanel<ShopCurrencyPanel>();
        if (shopCurrencyPanel != null)
        {
            shopCurrencyPanel.SelectTab(index);
        }
    }

    /// <summary>
    /// Destroys every child of hardwareBG, so each show starts from an empty list.
    /// </summary>
    private void ClearItems()
    {
        foreach (Transform child in hardwareBG)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Also blocks the back button, since OnBackPressed checks the same flag.
    /// </summary>
    public void LockClose(bool lockClose = true)
    {
        closeButton.Interactable = !lockClose;
    }

    public void LockHardwarePurchase(bool lockPurchase = true)
    {
        lockPurchaseHardware = lockPurchase;
    }

    public void PulseClose()
    {
        closeButton.Pulsing = true;
    }

    public void ShowCloseHand()
    {
        showHandTarget = closeButton.transform as RectTransform;
        TryShowHand();
    }

    public void ShowBuyHand()
    {
        showHandTarget = renovateButton.transform as RectTransform;
        TryShowHand();
    }

    private void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand);
            tutorialHand = null;
        }
    }

    /// <summary>
    /// Needs a target and an active hierarchy; otherwise the target is kept for the next OnShow. It
    /// is cleared after use, so each request shows one hand.
    /// </summary>
    private void TryShowHand()
    {
        if (showHandTarget != null && gameObject.activeInHierarchy)
        {
            KillHand();
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(showHandTarget, 0.3f, 1);
            tutorialHand.LoopDelay = 1.5f;
            // Only show properly once
            showHandTarget = null;
        }
    }

    public override void OnBackPressed()
    {
        if (closeButton.Interactable)
        {
            Hide();
        }
    }
}
