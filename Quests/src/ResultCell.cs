/*
 * Shows either a sprite with a room title or a player reward with its amount, then reveals its
 * anchor object at once or after a real-time delay. A select callback can be registered and fires
 * at most once per registration, since OnSelect clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResultCell : MonoBehaviour
{
    private SelectDelegate selectDelegate;

    [SerializeField] private Image item;
    [SerializeField] private TextMeshProUGUI amount;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Transform revealAnchor;
    [SerializeField] private KittyButton button;

    public KittyButton Button
    {
        get
        {
            return button;
        }
    }

    /// <summary>
    /// Only coins and gems have icons here; any other type returns null, leaving the image empty
    /// unless a later step sets it.
    /// </summary>
    private Sprite GetSpriteForType(PlayerReward.Reward type)
    {
        switch (type)
        {
            case PlayerReward.Reward.Coins:
                return SpriteLookup.Instance.GetSprite("MainCoin");
            case PlayerReward.Reward.Gems:
                return SpriteLookup.Instance.GetSprite("MainGem");
        }
        return null;
    }

    public void ConfigureCell(Sprite sprite, string roomName, float revealDelay = -1)
    {
        item.sprite = sprite;
        if (titleText != null)
        {
            titleText.text = roomName;
            titleText.gameObject.SetActive(true);
        }
        InitReveal(revealDelay);
    }

    public void ConfigureCell(IReward<PlayerReward> reward, float revealDelay = -1)
    {
        item.sprite = GetSpriteForType(reward.GetReward().type);
        if (amount != null)
        {
            // "n0" adds group separators and drops decimals, so 12500 shows as "12,500" in an
            // English culture.
            amount.text = string.Format("{0}", reward.GetReward().amount.ToString("n0"));
        }

        // A furniture reward replaces the type-based icon with its shop item's thumbnail.
        if (reward is FurnitureReward)
        {
            item.sprite = (reward as FurnitureReward).ShopItem.SpriteThumbnail;
        }

        if (titleText != null)
        {
            titleText.gameObject.SetActive(false);
        }
        InitReveal(revealDelay);
    }

    private void InitReveal(float delay)
    {
        if (revealAnchor != null)
        {
            // A delay of zero or less, including the default -1, shows the anchor at once. A
            // positive delay hides it first and shows it later.
            if (delay > 0)
            {
                StartCoroutine(Reveal(delay));
            }
            else
            {
                revealAnchor.gameObject.SetActive(true);
            }
        }
    }

    public void SetSelectDelegate(SelectDelegate selectDelegate = null)
    {
        this.selectDelegate = selectDelegate;
    }

    public void OnSelect()
    {
        if (selectDelegate != null)
        {
            selectDelegate();
        }
        selectDelegate = null;
    }

    private IEnumerator Reveal(float delay)
    {
        revealAnchor.gameObject.SetActive(false);
        // WaitForSecondsRealtime ignores Time.timeScale, so the reveal still happens while the
        // game is paused.
        yield return new WaitForSecondsRealtime(delay);
        revealAnchor.gameObject.SetActive(true);
    }

    public delegate void SelectDelegate();

}
