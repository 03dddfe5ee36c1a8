/*
 * Fills a preview panel for one item. It releases the previous sprite, then shows the new image,
 * title, info text and button labels, and tints the image black when the item is not found.
 * isSpriteLoadedFromResources records how the current sprite was obtained, so the next
 * ConfigureCell frees it in the matching way.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryShopPanelPreviewCell : MonoBehaviour
{
	[SerializeField] protected TextMeshProUGUI previewTitle;
	[SerializeField] protected TextMeshProUGUI mainButtonTitle;
    [SerializeField] protected TextMeshProUGUI infoText;
	[SerializeField] protected KittyTextButton mainButton;
	[SerializeField] protected TextMeshProUGUI secondaryButtonTitle;
	[SerializeField] protected KittyTextButton secondaryButton;
	[SerializeField] protected Image itemImage;
	private bool isSpriteLoadedFromResources;

	public KittyTextButton MainButton { get { return mainButton; } }
	public KittyTextButton SecondaryButton { get { return secondaryButton; } }

	public void ConfigureCell(Sprite image, string previewTitleText, string mainButtonText, string secondaryButtonText, string infoTextTitle = "", bool isSpriteLoadedFromResources = true, bool found = true)
	{
		if (itemImage.sprite != null)
		{
			// The flag still describes the sprite being replaced. Resource sprites go back to
			// SpriteLookup; otherwise, if the sprite is not packed, its texture is destroyed.
			if (this.isSpriteLoadedFromResources)
			{
				SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
			}
			else if(!itemImage.sprite.packed)
			{
				Destroy(itemImage.sprite.texture);
			}
			itemImage.sprite = null;
		}

		if (mainButton != null)
		{
			mainButton.gameObject.SetActive(true);
		}

		if (infoText != null)
		{
			infoText.text = infoTextTitle;
			// A null or empty infoTextTitle hides the label instead of showing a blank line.
			infoText.gameObject.SetActive(!string.IsNullOrEmpty (infoTextTitle));
		}

        if (itemImage != null)
        {
			itemImage.sprite =  image;
            itemImage.preserveAspect = true;
            itemImage.gameObject.SetActive(true);
			// The flag is saved only when an image exists, and the next call reads it to decide
			// how to release this sprite.
			this.isSpriteLoadedFromResources = isSpriteLoadedFromResources;
		}

        if (previewTitle != null)
        {
            previewTitle.gameObject.SetActive(true);
            previewTitle.text = previewTitleText;
        }

		// These two labels must be assigned; an empty or null text hides the label.
		mainButtonTitle.text = mainButtonText;
		mainButtonTitle.gameObject.SetActive(!string.IsNullOrEmpty(mainButtonText));

		secondaryButtonTitle.text = secondaryButtonText;
		secondaryButtonTitle.gameObject.SetActive(!string.IsNullOrEmpty(secondaryButtonText));

        // Colour multiplies the sprite, so black draws an item that is not found as a solid
        // silhouette.
        if (found == true)
        {
            itemImage.color = Color.white;
        }
        else
        {
            itemImage.color = Color.black;
        }

    }
}
