/*
 * Shows a cat or furniture reward sprite with a marker for whether the player already has it,
 * keeps a light-rays image turning, and releases the item sprite when destroyed.
 */
using System.Linq;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemCell : MonoBehaviour
{
	public Image Item => item;

	public void Configure( IReward<PlayerReward> reward )
    {
		CatReward catReward = reward as CatReward;
		if(catReward != null)
		{
			string catID = catReward.KittyItem.Attributes.catId;
			item.sprite = SpriteLookup.GetResourceSprite("Kitties/" + catID);
			// The cat counts as found when the player's collection holds any cat with the same
			// catId.
			found.gameObject.SetActive(PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == catID) != null);
		}
		else
		{
			// Reward types other than cat and furniture leave the sprite and the marker unchanged.
			FurnitureReward furnitureReward = reward as FurnitureReward;
			if(furnitureReward != null)
			{
				item.sprite = furnitureReward.ShopItem.Sprite;
				found.gameObject.SetActive(ItemManager.Instance.GetItemOwned(furnitureReward.ShopItem));
			}
		}
	}

	private void Update()
	{
		if(lightRays != null)
			lightRays.transform.Rotate( 0, 0, -50 * Time.unscaledDeltaTime);
	}

	void OnDestroy()
	{
		if( item.sprite != null )
		{
			SpriteLookup.ReleaseResourceSprite(item.sprite);
			item.sprite = null;
		}
	}

	#pragma warning disable 0649
	[SerializeField] Image		lightRays;
	[SerializeField] Image		item;
	[SerializeField] Image		found;
	#pragma warning restore 0649
}
