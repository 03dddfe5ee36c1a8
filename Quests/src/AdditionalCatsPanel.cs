/*
 * Lets the player pick up to three extra cat slots for one room and buy the ones the room does not
 * yet own with gems. Configure stores the room and an optional callback, sets both title texts and
 * shows the panel. OnShow then turns on the owned slots plus the next free one. The three slot
 * toggles keep the selection contiguous, and each change recomputes totalGemCost. OnAddCatSlot
 * spends that cost before writing the active-slot count back to the room.
 */
using UnityEngine;
using TMPro;

public class AdditionalCatsPanel : Panel
{
    [SerializeField] private TextMeshProUGUI titleBack;
    [SerializeField] private TextMeshProUGUI titleFront;
    [Header("Slots")]
    [SerializeField] private CatSlotButton firstSlot;
    [SerializeField] private CatSlotButton secondSlot;
    [SerializeField] private CatSlotButton thirdSlot;

    [Header("Adding slots")]
    [SerializeField] private KittyButton addCatsButton;
    [SerializeField] private TextMeshProUGUI addCatGemCost;

    private RoomManager room;
    /// <summary>
    /// Sum of the costs of active slots that the room does not yet own. UpdateGemCost sets it and
    /// OnAddCatSlot spends it.
    /// </summary>
    private int totalGemCost;

    public delegate void CompletionDelegate();
    private CompletionDelegate completionDelegate;

    protected override void OnShow()
    {
        base.OnShow();
        CheckRoomSlots();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }

	public void Configure(RoomManager room, CompletionDelegate completionDelegate = null)
    {
        // OnShow's slot setup reads room, so it is stored before Show.
        this.room = room;        
        this.completionDelegate = completionDelegate;

        var title = titleBack;
        string roomName = room.Name;
        titleFront.text = roomName;
        title.text = roomName;

        Show();
    }

    private void CheckRoomSlots()
    {
        // All slots start off. The switch then turns on the owned ones and toggles the next slot
        // on. Example: with 1 extra cat, first is set and OnSecondAction turns second on. With 3
        // or more owned, no case matches, so every slot stays off and the cost is zero.
        firstSlot.IsActive = secondSlot.IsActive = thirdSlot.IsActive = false;
        if (room != null)
        {
            switch (room.RoomKitties.AdditionalNumberOfCats)
            {
                case 0:
                    OnFirstAction();
                    break;
                case 1:
                    firstSlot.IsActive = true;
                    OnSecondAction();
                    break;
                case 2:
                    firstSlot.IsActive = true;
                    secondSlot.IsActive = true;
                    OnThirdAction();
                    break;
            }
        }

        UpdateGemCost();
    }

    #region Button Actions
    public void OnFirstAction()
    {
        // Turning the first slot off also clears the later ones, because a later slot cannot be
        // active without the earlier ones.
        firstSlot.IsActive = !firstSlot.IsActive;
        if (!firstSlot.IsActive) 
        {
            secondSlot.IsActive = false;
            thirdSlot.IsActive = false;
        }
        UpdateGemCost();
    }

    public void OnSecondAction()
    {
        // Turning second on forces first on, and turning it off drops third. This keeps the
        // selection a prefix of the three slots.
        secondSlot.IsActive = !secondSlot.IsActive;
        if (secondSlot.IsActive)
        {
            firstSlot.IsActive = true;
        }
        else
        {
            thirdSlot.IsActive = false;
        }
        UpdateGemCost();
    }

    public void OnThirdAction()
    {
        // Turning third on forces both earlier slots on; turning it off leaves them as they are.
        thirdSlot.IsActive = !thirdSlot.IsActive;
        if (thirdSlot.IsActive)
        {
            firstSlot.IsActive = true;
            secondSlot.IsActive = true;
        }
        UpdateGemCost();
    }
    #endregion

    private void UpdateGemCost() 
    {
        int gemCost = 0;
        // A slot is charged only when it is active and lies beyond the room's current count.
        // Example: with 1 extra cat owned and all three slots active, only SecondCatCost and
        // ThirdCatCost are added.
        if (firstSlot.IsActive && room.RoomKitties.AdditionalNumberOfCats < 1)
        {
            gemCost += PlayerDataManager.Instance.AdditionalCats.FirstCatCost;
        }
        if (secondSlot.IsActive && room.RoomKitties.AdditionalNumberOfCats < 2)
        {
            gemCost += PlayerDataManager.Instance.AdditionalCats.SecondCatCost;
        }
        if (thirdSlot.IsActive && room.RoomKitties.AdditionalNumberOfCats < 3)
        {
            gemCost += PlayerDataManager.Instance.AdditionalCats.ThirdCatCost;
        }

        totalGemCost = gemCost;

        addCatGemCost.text = string.Format("<sprite name=\"Gem\"> {0}", gemCost);
        // The add button is usable, and pulses, only when something is left to buy.
        addCatsButton.Interactable = totalGemCost > 0; 
        addCatsButton.Pulsing = totalGemCost > 0;
    }

    public void OnAddCatSlot()
    {
        if (room != null)
        {
            // On success the room count becomes the number of active slots, which includes owned
            // ones because those stay active. On failure the shop panel's Gems tab is selected
            // instead.
            if (PlayerCurrency.Instance.SpendGems(totalGemCost, string.Empty, "additionCatSlot"))
            {
                // Units
                int units = (firstSlot.IsActive ? 1 : 0) + (secondSlot.IsActive ? 1 : 0) + (thirdSlot.IsActive ? 1 : 0);
                // Set the room's cat count
                room.RoomKitties.SetAdditionalCats(units);

                if (completionDelegate != null)
                {
                    completionDelegate();
                }
            }
            else
            {
                ShopCurrencyPanel panel = PanelManager.Instance.GetPanel<ShopCurrencyPanel>();
                if (panel != null)
                {

                    panel.SelectTab(Constants.CurrencyType.Gems);
                }
            }
            
        }
        // Reached on every path, including a null room and a failed purchase.
        Hide();
    }
}
