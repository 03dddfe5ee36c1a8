/*
 * Currency store with a coin tab and a gem tab. ShowForType or SelectTab store the wanted tab in
 * selectTab and then call Show. OnShow writes each coin and gem pack amount from
 * PlayerDataManager's IAP data, then FillTabs builds the two tab buttons under scrollParent and
 * selects the stored tab or the coin tab. OnHide destroys those buttons, so the tabs are rebuilt
 * on every show. The Give methods start a store purchase by each pack's friendly ID and pass the
 * matching sound method as PurchaseItem's callback.
 */
using System.Collections.Generic;
using TMPro;
using TorvaRa;
using UnityEngine;
using Utils;

public class ShopCurrencyPanel : Panel {

    [SerializeField]
    private TextMeshProUGUI titleBack;
    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private GameObject coinPanel;

    [SerializeField]
    private GameObject gemPanel;

    [SerializeField]
    private StoreTabButton storeTabPrefab;

    [SerializeField]
    private Transform scrollParent;

    [Header("Coins")]
    [SerializeField]
    private TextMeshProUGUI pileOfCoins;
    [SerializeField]
    private TextMeshProUGUI stackOfCoins;
    [SerializeField]
    private TextMeshProUGUI bagOfCoins;
    [SerializeField]
    private TextMeshProUGUI basketOfCoins;
    [SerializeField]
    private TextMeshProUGUI boxOfCoins;
    [SerializeField]
    private TextMeshProUGUI trunkOfCoins;

    [Header("Gems")]
    [SerializeField]
    private TextMeshProUGUI pileOfGems;
    [SerializeField]
    private TextMeshProUGUI stackOfGems;
    [SerializeField]
    private TextMeshProUGUI bagOfGems;
    [SerializeField]
    private TextMeshProUGUI basketOfGems;
    [SerializeField]
    private TextMeshProUGUI boxOfGems;
    [SerializeField]
    private TextMeshProUGUI trunkOfGems;

    /// <summary>
    /// Tab buttons of the current showing, coin at index 0 and gem at 1. FillTabs creates the list
    /// on first use, and ClearTabs empties it.
    /// </summary>
    private List<StoreTabButton> tabButtons;

    /// <summary>
    /// Pending tab index, with -1 meaning none; FillTabs consumes it and resets it to -1.
    /// </summary>
    private int selectTab = -1;

    /// <summary>
    /// Maps cost type to tab index, 0 for coin and 1 for gem. Any other type leaves selectTab as it
    /// was but still shows the panel, and nothing happens if PanelManager returns no panel.
    /// </summary>
    public static void ShowForType(ShopItemCost.CostTypes type) {
        var panel = PanelManager.Instance.GetPanel<ShopCurrencyPanel>();
        if (panel != null)
        {
            switch (type)
            {
                case ShopItemCost.CostTypes.Coin:
                    panel.selectTab = 0;
                    break;
                case ShopItemCost.CostTypes.Gem:
                    panel.selectTab = 1;
                    break;
            }
            panel.Show();
        }

    }

	protected override void OnShow()
	{
		base.OnShow();

        // Format n0 gives whole numbers with group separators, for example 12500 becomes 12,500
        // under an English culture.
        pileOfCoins.text = PlayerDataManager.Instance.IAP.PileOfCoins.ToString("n0");
        stackOfCoins.text = PlayerDataManager.Instance.IAP.StackOfCoins.ToString("n0");
        bagOfCoins.text = PlayerDataManager.Instance.IAP.BagOfCoins.ToString("n0");
        basketOfCoins.text = PlayerDataManager.Instance.IAP.BasketOfCoins.ToString("n0");
        boxOfCoins.text = PlayerDataManager.Instance.IAP.BoxOfCoins.ToString("n0");
        trunkOfCoins.text = PlayerDataManager.Instance.IAP.TrunkOfCoins.ToString("n0");
        pileOfGems.text = PlayerDataManager.Instance.IAP.PileOfGems.ToString("n0");
        stackOfGems.text = PlayerDataManager.Instance.IAP.StackOfGems.ToString("n0");
        bagOfGems.text = PlayerDataManager.Instance.IAP.BagOfGems.ToString("n0");
        basketOfGems.text = PlayerDataManager.Instance.IAP.BasketOfGems.ToString("n0");
        boxOfGems.text = PlayerDataManager.Instance.IAP.BoxOfGems.ToString("n0");
        trunkOfGems.text = PlayerDataManager.Instance.IAP.TrunkOfGems.ToString("n0");

        FillTabs();
	}

    protected override void OnHide()
    {
        // Runs before base.OnHide and uses the list FillTabs created, so it needs OnShow to have
        // run first.
        ClearTabs();
        base.OnHide();
    }

    /// <summary>
    /// Destroys every child of scrollParent, not only the tab buttons, then empties the list. Unity
    /// carries out Destroy at the end of the frame.
    /// </summary>
    private void ClearTabs()
    {
        foreach (Transform child in scrollParent)
        {
            Destroy(child.gameObject);
        }
        tabButtons.Clear();
    }

    private void FillTabs()
    {
        if (tabButtons == null)
        {
            tabButtons = new List<StoreTabButton>();
        }

        StoreTabButton coinTab = (GameObject.Instantiate(storeTabPrefab, scrollParent) as StoreTabButton);
        // Each tab's click callback passes its own fixed index and button to TabSelected.
        coinTab.ConfigureTab(0, () =>
        {
            TabSelected(0, coinTab);
        });

        StoreTabButton gemTab = (GameObject.Instantiate(storeTabPrefab, scrollParent) as StoreTabButton);
        gemTab.ConfigureTab(1, () =>
        {
            TabSelected(1, gemTab);
        });

        tabButtons.Add(coinTab);
        tabButtons.Add(gemTab);

        // For example, ShowForType(Gem) sets selectTab to 1, so tabButtons[1], the gem tab, is
        // selected and selectTab goes back to -1.
        if (selectTab != -1)
        {
            TabSelected(selectTab, tabButtons[selectTab]);
            selectTab = -1;
        }
        else
        {
            TabSelected(0, coinTab);
        }
    }

    /// <summary>
    /// Index must be 0 or 1, the only tabs FillTabs builds.
    /// </summary>
    public void SelectTab(int index) {
        selectTab = index;
        Show();
    }

    /// <summary>
    /// Deselects every tab before selecting the given one, so only one appears selected. Index 0
    /// shows the coin panel and any other index the gem panel, and both title texts get the
    /// currency label for that choice.
    /// </summary>
    private void TabSelected(int index, StoreTabButton button)
    {
        foreach (StoreTabButton tabButton in tabButtons)
        {
            tabButton.Deselect();
        }
        button.Select();

        coinPanel.SetActive(index == 0);
        gemPanel.SetActive(index != 0);
        var txt = Utils.IconAndText.CurrencyText(index != 0, true, true);
        title.text = titleBack.text = txt;
    }

    /// <summary>
    /// The item argument is ignored; the signature fits the callback PurchaseItem takes.
    /// </summary>
    private void PlayCoinSound(string item)
    {
        MKAudioManager.Play("buy with coin", SoundLibraries.Sounds);
    }

    private void PlayGemSound(string item)
    {
        MKAudioManager.Play("buy with gem", SoundLibraries.Sounds);
    }

    /// <summary>
    /// Each Give method buys the pack whose friendly ID PurchaseManager holds. Coin packs play the
    /// coin sound and gem packs the gem sound.
    /// </summary>
    public void GivePileOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.pileOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GiveStackOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.stackOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GiveBagOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.bagOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GiveBasketOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.basketOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GiveBoxOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.boxOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GiveTrunkOfCoins()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.trunkOfCoinsItem.friendlyID, PlayCoinSound);
    }

    public void GivePileOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.pileOfGemsItem.friendlyID, PlayGemSound);
    }

    public void GiveStackOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.stackOfGemsItem.friendlyID, PlayGemSound);
    }

    public void GiveBagOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.bagOfGemsItem.friendlyID, PlayGemSound);
    }

    public void GiveBasketOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.basketOfGemsItem.friendlyID, PlayGemSound);
    }

    public void GiveBoxOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.boxOfGemsItem.friendlyID, PlayGemSound);
    }

    public void GiveTrunkOfGems()
    {
        TorvaRa.MKIAPManager.PurchaseItem(PurchaseManager.Instance.trunkOfGemsItem.friendlyID, PlayGemSound);
    }
}
