/*
 * Shows one cat's thumbnail and name in a map visit cell. SetCat records where the sprite came
 * from so that CleanUp can free it the matching way: non-common cats load a resource sprite by
 * catId, which is returned to SpriteLookup, while common cats get a thumbnail whose texture is
 * destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapVisitCatCell : MonoBehaviour
{
    [SerializeField]
    private Image catImage = null;
    [SerializeField]
    private TextMeshProUGUI catName = null;

    private bool spriteLoadedFromResources;

    public void SetCat(CustomKittyAttributes cat)
    {
        // The previous sprite is freed using the old load flag before the flag is overwritten.
        CleanUp();

        spriteLoadedFromResources = cat.rarity != KittyController.Rarity.Common;
        if (spriteLoadedFromResources)
        {
            catImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", cat.catId));
        }
        else
        {
            catImage.sprite = cat.GetCatThumbSprite();
        }
        catName.text = cat.Name;
    }

    private void CleanUp()
    {
        if (spriteLoadedFromResources)
        {
            if (catImage != null && catImage.sprite != null)
            {
                SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            }
        }
        else if (catImage != null && catImage.sprite != null)
        {
            // Packed sprites share an atlas texture, so only an unpacked sprite's texture is
            // destroyed.
            if (catImage.sprite.texture != null && catImage.sprite.packed == false)
            {
                Destroy(catImage.sprite.texture);
            }
        }
    }
}
