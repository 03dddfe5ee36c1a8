/*
 * A badge that shows thumbnails of a package's kitties, shop items and hats in fixed image slots,
 * and spins its light rays. Configure activates the badge and fills the slots at the end of the
 * frame. When the badge is destroyed, the kitty thumbnails are released back to SpriteLookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventDealBannerItemsBadge : MonoBehaviour
{
    [SerializeField]
    private List<Image> kittyImages;

    [SerializeField]
    private List<Image> itemImages;

    [SerializeField]
    private List<Image> hatImages;

    [SerializeField]
    private List<Image> lightRays;

    public void Configure(List<KittyItem> kittyItems, List<ShopItem> shopItems = null, List<ShopHatItem> hatItems = null)
    {
        // The object must be active before StartCoroutine, because Unity does not start a
        // coroutine on an inactive object.
        Show(true);
        
        StartCoroutine(ShowSprites(kittyItems, shopItems, hatItems));
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
    
    private IEnumerator ShowSprites(List<KittyItem> kittyItems, List<ShopItem> shopItems, List<ShopHatItem> hatItems)
    {
        yield return new WaitForEndOfFrame();

        if (kittyItems != null)
        {
            for (int i = 0; i < kittyItems.Count; i++)
            {
                Image image = null;
                // Items beyond the slot count are skipped, e.g. three kitties with two images fill
                // only two slots. Unused slots keep their previous sprite.
                if (i >= kittyImages.Count)
                {
                    break;
                }

                image = kittyImages[i];
                image.sprite = kittyItems[i].GetThumbnailSprite();
                image.preserveAspect = true;
            }
        }

        if (shopItems != null)
        {
            for (int i = 0; i < shopItems.Count; i++)
            {
                if (i >= itemImages.Count)
                {
                    break;
                }

                itemImages[i].sprite = shopItems[i].Sprite;
            }
        }
        
        if (hatItems != null)
        {
            for (int i = 0; i < hatItems.Count; i++)
            {
                if (i >= hatImages.Count)
                {
                    break;
                }
        
                hatImages[i].sprite = hatItems[i].Sprite;
            }
        }
    }

    private void ClearCatSprite()
    {
        for (int i = 0; i < kittyImages.Count; i++)
        {
            if (kittyImages[i].sprite != null)
            {
                // Only kitty slots are released; shop and hat slot sprites are left as they are.
                SpriteLookup.ReleaseResourceSprite(kittyImages[i].sprite);
                kittyImages[i].sprite = null;
            }
        }
    }

    private void Update()
    {
        foreach (var lightRay in lightRays)
        {
            if (lightRay != null)
            {
                // Null entries are skipped, and each ray turns 50 degrees per second clockwise in
                // unscaled time.
                lightRay.transform.Rotate(0f, 0f, -50f * Time.unscaledDeltaTime);
            }    
        }
    }

    private void OnDestroy()
    {
        ClearCatSprite();
    }
}
