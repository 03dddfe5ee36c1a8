/*
 * Shows up to three reward multipliers (luck, coin and XP) as icon-and-text pairs in a horizontal
 * row. ConfigureMultipliers stores the values and reorders the children. It then hides each group
 * whose multiplier is 1 or less, writes the amounts as text and picks the row spacing from which
 * groups are visible. Every reference is null-checked, so a prefab missing a group still
 * configures the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class MultipliersCell : MonoBehaviour
{
    private HorizontalLayoutGroup layoutGroup;

    [Header("Luck")]
    [SerializeField] private GameObject luckParent;
    [SerializeField] private Image luckImage;
    [SerializeField] private TextMeshProUGUI luckAmount;
    [Header("Coin")]
    [SerializeField] private GameObject coinParent;
    [SerializeField] private Image coinImage;
    [SerializeField] private TextMeshProUGUI coinAmount;
    [Header("XP")]
    [SerializeField] private GameObject xpParent;
    [SerializeField] private Image xpImage;
    [SerializeField] private TextMeshProUGUI xpAmount;
    /// <summary>
    /// Amount label format. With the "0.#" pattern, 1.5 becomes "1.5x", 2 becomes "2x" and 1.25
    /// becomes "1.3x".
    /// </summary>
    private const string amount = "{0}x";
    private float luck, coin, xp;
    [Header("SpacingDefaults")]
    [SerializeField] public int allActive = -40;
    [SerializeField] public int twoActive = -80;

    public void ConfigureMultipliers(float luck, float coin, float xp, bool customSpacing = false, int customSpacingInt = 0)
    {
        this.luck = luck;
        this.coin = coin;
        this.xp = xp;
        layoutGroup = GetComponent<HorizontalLayoutGroup>();
        ResetPositions();

        // A multiplier of exactly 1 means no bonus, so its group is hidden, as is any value below
        // 1.
        ShowLuck(luck > 1);
        ShowCoin(coin > 1);
        ShowXP(xp > 1);

        DisplayAmount(luckAmount, string.Format(amount, luck.ToString("0.#")));
        DisplayAmount(coinAmount, string.Format(amount, coin.ToString("0.#")));
        DisplayAmount(xpAmount, string.Format(amount, xp.ToString("0.#")));

        if (layoutGroup != null && luckParent != null && coinParent != null && xpParent != null)
        {
            // activeInHierarchy is also false while this cell's own object is inactive, so an
            // inactive cell falls through to the custom or two-group spacing.
            if (luckParent.activeInHierarchy && coinParent.activeInHierarchy && xpParent.activeInHierarchy)
            {
                GetComponent<HorizontalLayoutGroup>().spacing = allActive;
                return;
            }

            // A custom value of 0 counts as not given, so the row gets twoActive instead.
            if (customSpacing && customSpacingInt != 0)
            {
                GetComponent<HorizontalLayoutGroup>().spacing = customSpacingInt;
                return;
            }

            GetComponent<HorizontalLayoutGroup>().spacing = twoActive;
        }
    }

    private void ResetPositions()
    {
        // Each call moves the image and then its text to the end of their parent's children. The
        // text therefore follows its image, and where pairs share a parent they end up in luck,
        // coin, XP order.
        SetPairToLastSiblings(luckImage, luckAmount);
        SetPairToLastSiblings(coinImage, coinAmount);
        SetPairToLastSiblings(xpImage, xpAmount);
    }

    private void ShowLuck(bool show = true)
    {
        NullCheckedSetActive(luckParent, show);
    }

    private void ShowCoin(bool show = true)
    {
        NullCheckedSetActive(coinParent, show);
    }

    private void ShowXP(bool show = true)
    {
        NullCheckedSetActive(xpParent, show);
    }

    private void DisplayAmount(TextMeshProUGUI amountDisplay, string value)
    {
        if (amountDisplay != null)
        {
            amountDisplay.text = value;
        }
    }

    private void SetPairToLastSiblings(Image image, TextMeshProUGUI text)
    {
        if (image != null)
        {
            image.transform.SetAsLastSibling();
        }
        if (text != null)
        {
            text.transform.SetAsLastSibling();
        }
    }

    #region NULL CHECK SET ACTIVE
    private void NullCheckedSetActive(Image target, bool active)
    {
        if (target != null)
        {
            target.gameObject.SetActive(active);
        }
    }

    private void NullCheckedSetActive(GameObject targetParent, bool active)
    {
        if (targetParent != null)
        {
            targetParent.gameObject.SetActive(active);
        }
    }
    #endregion


}
