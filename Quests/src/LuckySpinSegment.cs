/*
 * Displays one lucky-spin reward slot, asking LuckySpinManager for the amount text and the sprite
 * that match the given reward.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LuckySpinSegment : MonoBehaviour
{
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private TextMeshProUGUI itemAmount;

    private LuckySpinManager.LuckySpinReward reward;

    public Image ItemImage { get { return itemImage; } }
    public TextMeshProUGUI ItemAmount { get { return itemAmount; } }

    public void Configure(LuckySpinManager.LuckySpinReward reward)
    {
        this.reward = reward;
        itemAmount.text = LuckySpinManager.Instance.GetItemAmount(reward);
        // Keeps differently shaped reward sprites from stretching.
        itemImage.preserveAspect = true;
        itemImage.sprite = LuckySpinManager.Instance.GetSpriteForReward(reward);
    }
}
