/*
 * Lists the kitties, shop items and hat items that make up one offer as an editor-created asset,
 * and answers whether a given kitty belongs to it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New SpecialOfferPackage.asset", menuName="KittyKeeper/SpecialOffers/SpecialOfferPackage")]
public class SpecialOfferPackage : ScriptableObject
{
	[SerializeField] private List<KittyItem> kittyItems;
	[SerializeField] private List<ShopItem> shopItems;
	[SerializeField] private List<ShopHatItem> shopHatItems;

	public List<KittyItem> KittyItems { get { return kittyItems; } }
	public List<ShopItem> ShopItems { get { return shopItems; } }
	public List<ShopHatItem> ShopHatItems { get { return shopHatItems; } }

	public bool ContainsKitty(KittyItem kitty) {
		// List membership uses the list's default equality, which for these assets is reference
		// equality unless KittyItem overrides it.
		return this.KittyItems.Contains(kitty);
	}
}
