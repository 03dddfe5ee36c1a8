/*
 * A sub-category tab that loads its icon from a resource path, shows the selected or normal
 * background, passes presses to the active InventoryShopBasePanel and releases its icon sprite
 * when it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Sprite))]
public class InventoryShopPanelSubCategoryButton : KittyButton
{
	[SerializeField] protected Image image;
	[SerializeField] protected Image backgroundImage;
	[SerializeField] protected Sprite normalSprite;
	[SerializeField] protected Sprite selectedSprite;
	private KittyController.Rarity rarity;

	public KittyController.Rarity Rarity
	{
		get { return rarity; }
		set { rarity = value; }
	}

	protected override void Awake()
	{
		base.Awake ();
	}

	public virtual void Select(bool selected)
	{
		if (selected)
		{
			backgroundImage.sprite = selectedSprite;
		}
		else
		{
			backgroundImage.sprite = normalSprite;
		}
	}

	public void Configure(string spriteName, string containerName = "InventorySubCategoryIcons/Icon_", bool showSpecialCat = false)
	{
		// With the default prefix, spriteName "Hats" gives "InventorySubCategoryIcons/Icon_Hats".
		string imageName = containerName + spriteName;

		if (showSpecialCat)
		{
			// Value requires GetRarity to return a rarity for spriteName whenever showSpecialCat
			// is true; a null result throws.
			rarity = KittyController.GetRarity (spriteName).Value;
		}

		if (!string.IsNullOrEmpty(imageName))
		{
			image.sprite = SpriteLookup.GetResourceSprite(imageName);
		}
	}
		
	public void ButtonPressed()
    {
       // The cast gives null when the active panel is not an InventoryShopBasePanel, so presses
       // are only handled while such a panel is active.
       InventoryShopBasePanel currentPanel = Singleton<PanelManager>.Instance.GetActivePanel() as InventoryShopBasePanel;
	   currentPanel.SubCategoryButtonPressed(this);
    }

	// Delete the sprite manually. UI.Image doesn't release resources programatically
	private void OnDestroy()
	{
		if (image != null && image.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(image.sprite);
			image.sprite = null;
		}
	}
}
