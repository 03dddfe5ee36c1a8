using System.Collections.Generic;
using TMPro;
using UnityEngine;

// The last step before cats go exploring: the player picks lures for the trip and pays their
// coins, then the cats set off. The fish lures are the trip's lure combination, which the
// exploration rewards weigh against the location's (LocationItem.CalculateChance); an island
// takes island lures only. The lures used are kept per location (PlayerLures).
public class LuresPanel : Panel
{
    public enum Fish
    {
        Salmon,
        Tuna,
        Mackerel,
        Island
    }

    #pragma warning disable 0649
    [SerializeField] private LuresCell[] luresCells;     // one per Fish, in the enum's order
    [SerializeField] private LuresCatCell catCellPrefab;
    [SerializeField] private Transform catCellParent;
    [SerializeField] private TextMeshProUGUI totalCostText;
    #pragma warning restore 0649

    private readonly int[] amounts = new int[4];
    private readonly int[] costs = new int[4];
    private readonly List<LuresCatCell> catCells = new List<LuresCatCell>();
    private CustomKittyAttributes[] kitties;
    private LocationItem location;
    private bool preserveExploringKitty;

    private int TotalCost => costs[0] + costs[1] + costs[2] + costs[3];

    // Set when the cat was picked before the map opened: closing the panel without sending it
    // keeps it as the map's explorer, so another location can be chosen for it.
    public void SetPreserveExploringKitty(bool preserve)
    {
        preserveExploringKitty = preserve;
    }

    public void ConfigureIslandLures(CustomKittyAttributes[] kitties, IslandLocationItem location)
    {
        Configure(kitties, location);
    }

    public void Configure(CustomKittyAttributes[] kitties, LocationItem location)
    {
        this.kitties = kitties;
        this.location = location;
        bool island = location is IslandLocationItem;

        foreach (LuresCatCell cell in catCells)
        {
            Destroy(cell.gameObject);
        }
        catCells.Clear();
        foreach (CustomKittyAttributes kitty in kitties)
        {
            LuresCatCell cell = Instantiate(catCellPrefab, catCellParent);
            cell.SetCat(kitty);
            catCells.Add(cell);
        }

        for (int i = 0; i < luresCells.Length; i++)
        {
            int fish = i;
            luresCells[i].gameObject.SetActive(island == (fish == (int)Fish.Island));
            luresCells[i].Configure((Fish)fish, kitties.Length);
            luresCells[i].SetAmountChangedDelegate((amount, cost) =>
            {
                amounts[fish] = amount;
                costs[fish] = cost;
                totalCostText.text = string.Format("<sprite name=\"Coin\">{0}", TotalCost);
            });
            luresCells[i].ClearDetails();
        }

        Show();
    }

    public void OnGo()
    {
        int cost = TotalCost;
        if (!PlayerCurrency.Instance.CanSpendCoins(cost))
        {
            Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Coin, cost);
            return;
        }

        if (cost > 0)
        {
            PlayerCurrency.Instance.SpendCoins(cost, PlayerCurrency.SpendTypes.Lures, "Lures", location.Id);
        }

        LocationItem.LureCombo combo = new LocationItem.LureCombo(amounts[(int)Fish.Salmon], amounts[(int)Fish.Tuna], amounts[(int)Fish.Mackerel]);
        ExplorationManager.Instance.LureCombo = combo;
        PlayerLures.Instance.UpdateLure(location.Id, combo.salmon, combo.tuna, combo.mackerel, amounts[(int)Fish.Island], 0);

        foreach (CustomKittyAttributes kitty in kitties)
        {
            ExplorationManager.Instance.AddExploringCat(kitty, location);
            // The cat leaves the house; its return puts it back in its room.
            HouseController.Instance.RemoveCat(HouseController.Instance.GetRoom(kitty.roomNumber).RoomKitties.KittiesInRoom.Find(x => x.Attributes.catId == kitty.catId));
        }

        MapManager.Instance.CurrentExplorerKitty = null;
        kitties = null;
        Hide();

        MapLocation mapLocation = MapManager.Instance.ZoomedLocation.CurrentLocation;
        if (mapLocation != null)
        {
            mapLocation.SetLocationKitties();
            MapManager.Instance.ZoomedLocation.ConfigureLocation(mapLocation, false, location is IslandLocationItem);
        }
    }

    protected override void OnHide()
    {
        // Closed without sending.
        if (kitties != null && !preserveExploringKitty)
        {
            MapManager.Instance.CurrentExplorerKitty = null;
        }
        kitties = null;

        base.OnHide();
    }
}
