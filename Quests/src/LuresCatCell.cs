/*
 * Shows one cat's picture, shadow and name. Common cats take their sprite from their custom
 * attributes. Other rarities look up a KittyItem by catId and get a null sprite if none is found.
 * useThumbnail picks the thumbnail or the full sprite. On destroy, a cat sprite that is not packed
 * into an atlas has its texture destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LuresCatCell : MonoBehaviour
{
	#pragma warning disable 0649
	[SerializeField] Image			    cat;
	[SerializeField] Image			    shadow;
	[SerializeField] TextMeshProUGUI	nameText;
    [SerializeField] bool               useThumbnail;
    #pragma warning restore 0649

    public void SetCat( CustomKittyAttributes kitty )
    {
        Sprite catSprite = null;
        if( kitty.rarity == KittyController.Rarity.Common )
        {
            catSprite = useThumbnail ? kitty.GetCatThumbSprite() : kitty.GetCatSprite();
        }
        else
        {
            KittyItem kittyItem = KittyManager.Instance.GetKittyItem( kitty.catId );
            if( kittyItem != null ) catSprite = useThumbnail ? kittyItem.GetThumbnailSprite() : kittyItem.GetSprite();
        }

        if( cat != null )       cat.sprite = catSprite;
        if( shadow != null )    shadow.sprite = catSprite;

		if( nameText != null ) nameText.text = kitty.Name;
    }

    void OnDestroy()
    {
        // Packed sprites belong to an atlas texture, so only an unpacked sprite's texture is
        // destroyed.
        if( cat != null && cat.sprite != null && cat.sprite.texture != null && !cat.sprite.packed )
        {
            Object.Destroy( cat.sprite.texture );
            cat.sprite = null;
        }
    }
}
