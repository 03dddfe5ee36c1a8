/*
 * Lists the player's owned kitty cards as cells in a scroll view. The cells are built on show and
 * destroyed on hide, when the cat data is also saved. A cell's select action hands its card to the
 * cat collection panel and hides this panel, while inspecting a cell opens an overlay card with a
 * blackout behind it. The overlay reads filteredCards at selectedIndex, so the list and the index
 * must stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TorvaRa;

public class KittyCardsPanel : Panel
{
    private List<KittyCard> kittyCards;
    private List<KittyCardCell> cells;
    private int selectedIndex;

    [SerializeField]
    private Transform scrollTransform;
    [SerializeField]
    private KittyCardCell kittyCardCellPrefab;

    [SerializeField]
    private Image cardPanelBlackOut;
    [SerializeField]
    private KittyCardCell cardPanel;

    protected override void OnShow()
    {
        base.OnShow();
        FillItems();
    }

    protected override void OnHide()
    {
        ClearItems();
        PlayerKitties.Instance.SaveCats(false);
        base.OnHide();
    }

    private void FillItems()
    {
        // Created lazily so ClearItems has a list to clear on the first fill.
        if (cells == null) {
            cells = new List<KittyCardCell>();
        }
        ClearItems();

        // index advances even when instantiation fails, so it stays equal to the card's position
        // in filteredCards.
        int index = 0;
        filteredCards = Singleton<KittyCardManager>.Instance.GetCardList(KittyCardManager.KittyCardSort.None, KittyCard.Owned);
        foreach (KittyCard card in filteredCards) {
            KittyCardCell cell = Instantiate(kittyCardCellPrefab, scrollTransform);
            if (cell != null) {
                // Selecting stores the index, passes the card to the collection panel and closes
                // this panel.
                cell.Configure(card, index, true, (int selectIndex, KittyCard selectCard) => {
                    selectedIndex = selectIndex;
                    Singleton<PanelManager>.Instance.GetPanel<InventoryCatCollectionPanel>().SelectedKittyCard = selectCard;
                    Hide();
                });
                // Inspection sets selectedIndex, so the panel shows the inspected card.
                cell.SetInspectionDelegate((int inspectIndex) => {
                    selectedIndex = inspectIndex;
                    ShowCardPanel();
                });
                cells.Add(cell);
            }
            ++index;
        }
    }

    private void ClearItems()
    {
        foreach (Transform t in scrollTransform)
        {
            Destroy(t.gameObject);
        }
        cells.Clear();
    }

    /// <summary>
    /// Pass false to hide the overlay; the overlay card's own action calls back with false to close
    /// it.
    /// </summary>
    private void ShowCardPanel(bool show = true)
    {
        cardPanelBlackOut.gameObject.SetActive(show);
        cardPanel.gameObject.SetActive(show);
        cardPanel.Configure(filteredCards[selectedIndex], 0, false, (int selectIndex, KittyCard selectCard) => {
            ShowCardPanel(false);
        });
    }

    List<KittyCard> filteredCards;
}
