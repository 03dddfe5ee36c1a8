/*
 * Shows one cat in the collection grid with its thumbnail and home and exploring badges.
 * Non-common cats in the player's collection also get a bonus multiplier, and purchasable cats get
 * a rewards badge. When no thumbnail is returned, non-common cats fall back to a resource
 * silhouette with a lock icon, while common cats keep whatever sprite the image had. Tapping
 * passes the attributes and grid index to a callback and plays a meow sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionCell : MonoBehaviour
{
	[SerializeField] private Image catImage;
	[SerializeField] private TextMeshProUGUI newCat;
	[SerializeField] private Image lockImage;
	[SerializeField] private TextMeshProUGUI unlockLevel;
	[SerializeField] private Image homeImage;
	[SerializeField] private Image exploringImage;
	[SerializeField] private Image multiplierImage;
	[SerializeField] private TextMeshProUGUI multiplier;
	[SerializeField] private RewardsBadge rewardsBadge;
    [SerializeField] private TextMeshProUGUI catLevel;

	private bool hasSilhouette;

	[SerializeField] private CustomKittyAttributes attributes;

	public delegate void OnSelectionDelegate(CustomKittyAttributes attributes, int index);
	public OnSelectionDelegate selectionDelegate;

	public CustomKittyAttributes Attributes
	{ get { return attributes; } }

	public int Index{ get; set;}
	
	public void SetSelectionDelegate(OnSelectionDelegate selectionDelegate)
	{
		this.selectionDelegate = selectionDelegate;
	}
	
	public void Configure (CustomKittyAttributes attributes, int index)
	{
		this.attributes = attributes;
		Index = index;
		
		// Overlays are hidden first, so a reused cell does not keep badges from the previous cat.
		lockImage.gameObject.SetActive(false);
		unlockLevel.gameObject.SetActive(false);
		rewardsBadge.gameObject.SetActive (false);

		Sprite catThumbSprite = attributes.GetCatThumbSprite();
		if(catThumbSprite != null)
		{
			catImage.sprite = catThumbSprite;
		}
		else
		{
			hasSilhouette = true;
			if (attributes.rarity != KittyController.Rarity.Common) {
				catImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", attributes.catId));
				lockImage.gameObject.SetActive (true);
			}
		}

		homeImage.gameObject.SetActive (attributes.owned && attributes.placed);
		exploringImage.gameObject.SetActive (attributes.exploring);
		multiplierImage.gameObject.SetActive (false);
		multiplier.gameObject.SetActive (false);
		
		if(attributes.rarity != KittyController.Rarity.Common)
		{
			KittyItem kitty = KittyManager.Instance.GetKittyItem(attributes.catId);

			// The multiplier only appears for cats that have a KittyItem entry and are contained
			// in the player's collection.
			if ((kitty != null) && PlayerKitties.Instance.CatCollection.Contains(attributes))
			{
                ShowMultiplierUI(kitty);
            }
        }

        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(attributes.catId);
        if (kittyItem != null && kittyItem.Purchasable)
        {
            rewardsBadge.gameObject.SetActive(true);
            // Purchasable cats show the rewards badge at a fixed multiplier of 2.
            rewardsBadge.SetMultiplier(2);
        }
    }
	
	private void ShowMultiplierUI (KittyItem kitty)
	{
		// A multiplier of 15 shows "+15%". Zero or a negative value hides both the icon and the
		// text.
		bool showGraphics = kitty.Multiplier > 0;
		
		multiplierImage.gameObject.SetActive (showGraphics);
		multiplier.gameObject.SetActive (showGraphics);
		multiplier.text = showGraphics ? string.Format("+{0}%", kitty.Multiplier) : "0%";
	}
	
	public void OnSelection()
	{
		if(selectionDelegate != null)
		{
			selectionDelegate(attributes, Index);
		}
		
		TorvaRa.MKAudioManager.Play("Meow", Utils.SoundLibraries.Sounds);
	}

	void OnDestroy()
	{
		// Cells that fell back to a silhouette return here without releasing it. Otherwise an
		// unpacked thumbnail has its texture destroyed.
		if(hasSilhouette)
		{
			return;
		}
		if(catImage.sprite != null)
		{
			if(hasSilhouette)
			{
				SpriteLookup.ReleaseResourceSprite(catImage.sprite);
			}
			else if(!catImage.sprite.packed)
			{
				Destroy(catImage.sprite.texture);
			}
			catImage.sprite = null;
		}
	}
}
