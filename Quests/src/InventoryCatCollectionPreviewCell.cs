/*
 * Adds two optional extras to a cat's preview cell: an XP bonus percentage and a list of active
 * hat or treat bonuses. Both stay hidden unless show is true. The XP badge appears only when the
 * level-adjusted bonus is above 100. The bonus list is loaded from the player's stored copy of the
 * cat, not from the attributes passed in.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryCatCollectionPreviewCell : InventoryShopPanelPreviewCell
{
    [Header("Cat Collection Preview")]
    [SerializeField]
    private Image xpImage;
    [SerializeField]
    private TextMeshProUGUI xpPercentText;

    [Header("Cat Collection Buff Preview")]
    [SerializeField] private InventoryCatCollectionBonusView buffView;

    public void ConfigurePreviewCellForCatCollection(CustomKittyAttributes attributes, bool show = false)
    {
        ShowXPBonus(attributes, show);

        ShowBonusEffects(attributes, show);
    }

    private void ShowXPBonus(CustomKittyAttributes attributes, bool show = false)
    {
        if(!show || attributes == null)
        {
            xpImage.gameObject.SetActive(false);
            return;
        }

        int xp = CalculateBaseXP(attributes);

        // 100 is the base with no bonus, so only values above it get a badge; a failed item lookup
        // returns 0 and also hides the badge.
        if(xp <= 100)
        {
            xpImage.gameObject.SetActive(false);
            return;
        }
        xpImage.gameObject.SetActive(true);
        xpPercentText.text = String.Format("{0}%", xp);
    }

    private int CalculateBaseXP(CustomKittyAttributes attributes)
    {
        // Starts at 100 and, for any rarity other than Common, adds a positive item multiplier. A
        // multiplier of 25 gives 125 before CatLevelManager adjusts it for the cat's level.
        int xp = 100;

        if (attributes.rarity != KittyController.Rarity.Common)
        {
            KittyItem kittyItem = KittyManager.Instance.GetKittyItem(attributes.catId);
            if (kittyItem == null)
            {
                return 0;
            }

            int multiplier = kittyItem.Multiplier;
            if (multiplier > 0)
            {
                xp += multiplier;
            }
        }

        return Singleton<CatLevelManager>.Instance.GetAdjustedBonus(attributes.level, xp);
    }

    private void ShowBonusEffects(CustomKittyAttributes attributes, bool show = false)
    {
        // fetch up-to-date data from the attributes
        CustomKittyAttributes playerCat = attributes != null ? PlayerKitties.Instance.GetKitty(attributes.catId) : null;

        // A cat the player doesn't have has no stored copy, so the bonus view stays hidden.
        if (playerCat == null)
        {
            buffView.gameObject.SetActive(false);
            return;
        }

        // check if it has any bonuses and handle
        bool hasBonus = HasBonus(playerCat);
        if(!show || !hasBonus)
        {
            buffView.gameObject.SetActive(false);
            return;
        }

        // if it has a bonus, handle and configure the cell accordingly
        buffView.LoadBonuses(playerCat);
        buffView.gameObject.SetActive(true);
    }

    private bool HasBonus(CustomKittyAttributes attributes)
    {
        return attributes.HasHat || attributes.HasTreat;
    }
}
