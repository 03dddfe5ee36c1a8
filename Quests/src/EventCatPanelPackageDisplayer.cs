/*
 * Fills fixed lists of Image slots with sprites for a package's kitties, shop items and hats.
 * Configure waits until the end of the frame before filling, so the panel has a chance to resize.
 * Each list fills slots in order, up to the smaller of the item count and the slot count, and
 * ignores extra items. When the component is destroyed, kitty sprites are handed back to
 * SpriteLookup and cleared; item and hat sprites are not released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventCatPanelPackageDisplayer : MonoBehaviour
{
    #region Properties
    #region Serialized
    [SerializeField]
    private List<Image> kittyImages;
    [SerializeField]
    private List<Image> itemImages;
    [SerializeField]
    private List<Image> hatImages;
    #endregion
    #endregion

    #region Creation/Destruction
    #endregion

    #region Public Methods
    public void Configure(List<KittyItem> kittyItems, List<ShopItem> shopItems = null, List<ShopHatItem> hatItems = null)
    {
        // StartCoroutine needs this object to be active, which is why callers show the badge
        // before configuring it.
        StartCoroutine(ShowSpritesIE(kittyItems, shopItems, hatItems));
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
    #endregion

    #region Private Methods
    private IEnumerator ShowSpritesIE(List<KittyItem> kittyItems, List<ShopItem> shopItems, List<ShopHatItem> hatItems)
    {
        // waiting 1 extra frame for the panel to resize
        yield return new WaitForEndOfFrame();

        ShowSprites(kittyItems, shopItems, hatItems);
    }

    private void ShowSprites(List<KittyItem> kittyItems, List<ShopItem> shopItems, List<ShopHatItem> hatItems)
    {
        // show each item
        if (kittyItems != null)
        {
            for (int i = 0; i < kittyItems.Count; i++)
            {
                Image kitty = null;

                if (i < kittyImages.Count)
                {
                    kitty = kittyImages[i];
                    // Only kitty images preserve aspect. Example: three kitties and two slots fill
                    // both slots and skip the third kitty.
                    kitty.sprite = kittyItems[i].GetSprite();
                    // resize correctly
                    kitty.preserveAspect = true;
                }
                else
                {
                    break;
                }
            }
        }

        if (shopItems != null)
        {
            for(int i = 0; i < shopItems.Count; i++)
            {
                if (i < itemImages.Count)
                {
                    itemImages[i].sprite = shopItems[i].Sprite;
                }
                else
                {
                    break;
                }
            }
        }

        if (hatItems != null)
        {
            for (int i = 0; i < hatItems.Count; i++)
            {
                if (i < hatImages.Count)
                {
                    hatImages[i].sprite = hatItems[i].Sprite;
                }
                else
                {
                    break;
                }
            }
        }
    }

    private void ClearCatSprite()
    {
        for (int i = 0; i < kittyImages.Count; i++)
        {
            if (kittyImages[i].sprite != null)
            {
                SpriteLookup.ReleaseResourceSprite(kittyImages[i].sprite);
                kittyImages[i].sprite = null;
            }
        }
    }

    private void OnDestroy()
    {
        ClearCatSprite();
    }
    #endregion
}
