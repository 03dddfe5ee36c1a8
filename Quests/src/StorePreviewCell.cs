/*
 * Fills the store's preview panel for a furniture item, a hat or a kitty. Each configure method
 * releases the old sprite through SpriteLookup and then sets the image tint, location, XP,
 * availability, lock and main-button elements. In the furniture path, the button text and
 * interactivity chosen first can later be hidden by three separate checks, so the order of those
 * checks matters. Clear hides the elements, and each configure method turns back on the ones it
 * uses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorePreviewCell : InventoryShopPanelPreviewCell
{
	[SerializeField] private Image locationImage;
	[SerializeField] private TextMeshProUGUI locationFound;
	[SerializeField] private TextMeshProUGUI availableText;
	[SerializeField] private Image availabilityImage;
	[SerializeField] private Sprite outOfStockImage;
	[SerializeField] private Sprite soldOutImage;
	[SerializeField] private Image xpImage;
	[SerializeField] private TextMeshProUGUI xpMultiplier;
	[SerializeField] private RectTransform lockedGroup;
	[SerializeField] private TextMeshProUGUI lockedText;
    [SerializeField] private TextMeshProUGUI newItem;

    public void Clear()
    {
        locationImage.gameObject.SetActive(false);
        locationFound.gameObject.SetActive(false);
        availableText.gameObject.SetActive(false);
        availabilityImage.gameObject.SetActive(false);
        xpImage.gameObject.SetActive(false);
        xpMultiplier.gameObject.SetActive(false);
        newItem.gameObject.SetActive(false);
        lockedGroup.gameObject.SetActive(false);
        mainButton.gameObject.SetActive(false);
        xpImage.gameObject.SetActive(false);
        infoText.gameObject.SetActive(false);
        itemImage.gameObject.SetActive(false);
        previewTitle.gameObject.SetActive(false);
    }

	public void ConfigureCellForFurnitureItem(ShopFurnitureItem item)
	{
		previewTitle.text = item.ItemName;

		// The sprite from the last configure call is handed back to SpriteLookup before the item's
		// sprite replaces it.
		if (itemImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
			itemImage.sprite = null;
		}

		itemImage.sprite = item.Sprite;
		itemImage.preserveAspect = true;

		// modify colour of item image
		if(!ItemManager.Instance.GetItemOwned(item) && item.IsFindable && !item.IsSpecialEventItem)
		{
			// show icon as black
			itemImage.color = Color.black;
		}
		else
		{
			itemImage.color = Color.white;
		}

		// A findable item shows the location area even when it has no Location. The as-cast
		// returns the same object as item, so furnitureItem is null only when item is.
		bool showLocation = item.Location != null;
		bool showAvailableText = true;
		ShopFurnitureItem furnitureItem = item as ShopFurnitureItem;
        if (furnitureItem != null && furnitureItem.IsFindable)
        {
            showLocation = true;
        }

		locationImage.gameObject.SetActive(showLocation);
		locationFound.gameObject.SetActive(showLocation);
		infoText.gameObject.SetActive(false);

		if (showLocation)
		{
			// Story-quest findables show centred quest text instead of an icon, and clearing
			// showAvailableText also keeps the lock display hidden below.
			if (furnitureItem.StoryQuestFindable)
			{
				StoryChain chain = Singleton<StoryChainController>.Instance.FindChainForFindable(item);
				showAvailableText = false;
				locationImage.gameObject.SetActive(false);
				locationFound.alignment = TextAlignmentOptions.Center;

				if (chain != null)
				{
					// The chain's display name fills the {0} slot of the translated text.
					locationFound.text = string.Format(Translation.Get("Panels/ShopPanel/ItemFound/StoryQuestChain/Text"), chain.DisplayName);
				}
				else
				{
					locationFound.text = Translation.Get("Panels/ShopPanel/ItemFound/StoryQuest/Text");
				}
			}
			else
			{
				availableText.gameObject.SetActive(false);
				locationImage.gameObject.SetActive(true);

				// The location text is only rewritten when a Location exists, so a findable item
				// without one keeps whatever text the label already showed.
				if (item.Location != null)
				{
					locationImage.sprite = item.Location.Icon;
					locationFound.text = string.Format(Translation.Get("Panels/ShopPanel/ItemFound/AtLocation/Text"), item.Location.NameText);
				}

				locationFound.alignment = TextAlignmentOptions.MidlineLeft;
			}
		}
		else
		{
			availableText.gameObject.SetActive(false);
		}

		bool showXpMultiplier = item.XpMultiplier > 0;
		xpImage.gameObject.SetActive(showXpMultiplier);
		xpMultiplier.gameObject.SetActive(showXpMultiplier);

		// XpMultiplier 15 gives "+15%"; with 0 or less the XP elements are hidden.
		xpMultiplier.text = showXpMultiplier ? string.Format("+{0}%", item.XpMultiplier) : "0%";

		bool itemOwned = ItemManager.Instance.GetItemOwned(item);
		// For example, Quantity 3 and GetCount 3 on an owned item show the marker. The
		// out-of-stock sprite chosen below can only appear when this same condition holds.
		availabilityImage.gameObject.SetActive(itemOwned && item.GetCount() == item.Quantity);
		if (itemOwned)
		{
			if (item.MinimumLevel > PlayerLevel.Instance.Level.Value && item.dailyRewardUnlocked)
			{
				availabilityImage.sprite = outOfStockImage;
			}
			else if (item.GetCount() == item.Quantity)
			{
				availabilityImage.sprite = soldOutImage;
			}
		}
		newItem.gameObject.SetActive(item.IsNew);

		// The lock display also forces a black tint, overriding the tint chosen earlier.
		if (item.ItemLocked && showAvailableText)
		{
			lockedGroup.gameObject.SetActive(true);
			lockedText.text = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/Level"), item.MinimumLevel);
			itemImage.color = Color.black;
		}
		else
		{
			lockedGroup.gameObject.SetActive(false);
		}

		mainButton.gameObject.SetActive(true);
		previewTitle.gameObject.SetActive(true);

		if (!ItemManager.Instance.GetItemOwned(item) && showLocation)
		{
			// Explore can only be pressed while the player's kitties include SirHerbertSherbet.
			mainButton.SetText(Translation.Get("Panels/Common/Term/Explore"));

			mainButton.Interactable = PlayerKitties.Instance.SirHerbertSherbet != null;
		}
		else
		{
			mainButton.SetText(item.ItemCost.CostString);

			mainButton.Interactable = true;
		}

		// Story-quest findables hide the button, unless the first active acquire-furniture quest
		// targets this item.
		bool turnMainButtonOff = furnitureItem.StoryQuestFindable;
		if (turnMainButtonOff)
		{
			AcquireFurnitureQuestFactory.AcquireFurnitureQuest activeFurnitureQuest = Singleton<KittyQuestManager>.Instance.GetFirstActiveQuestOfType<AcquireFurnitureQuestFactory.AcquireFurnitureQuest>();
			if (activeFurnitureQuest != null && activeFurnitureQuest.FurnitureID == furnitureItem.ItemId)
			{
				turnMainButtonOff = false; // it's an active quest we can click to navigate to the daily mission
			}
		}

        // The button is hidden only while the item is not owned.
        if (!ItemManager.Instance.GetItemOwned (item) && turnMainButtonOff)
        {
            mainButton.gameObject.SetActive (false);
        }

        //if it's not found, and use the location button - this is any item you need to "go find"
        if (item.ItemLocked && !showLocation)
        {
            // A locked item with no location loses its button whatever text it was given.
            mainButton.gameObject.SetActive(false);
        }
        
        // If we own all (and have to find) we dont need to show explore button any more
        var ownedItem = ItemManager.Instance.GetItemOwned(item);
        // For example, an owned, findable, non-event item with Quantity 2 and GetCount 2 hides the
        // button.
        var done = item.GetCount() >= item.Quantity;
        if ( ownedItem && done && item.IsFindable && !item.IsSpecialEventItem)
        {
	        mainButton.gameObject.SetActive(false);
        }

        itemImage.gameObject.SetActive(true);
		previewTitle.gameObject.SetActive (true);
	}

	public void ConfigureCellForHatItem(ShopHatItem item)
	{
		previewTitle.text = item.ItemName;

		if (itemImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
			itemImage.sprite = null;
		}

		itemImage.sprite = item.Sprite;
		itemImage.preserveAspect = true;

		// modify colour of item image
		if(!HatManager.Instance.IsHatUnlocked(item) && !item.IsSpecialEventItem)
		{
            // show icon as black
            itemImage.color = Color.black;
        }
        else
        {
            // The black tint applies when the hat is not unlocked and is not a special-event item.
            itemImage.color = Color.white;
        }

		// Every optional element is hidden first so nothing from a previously previewed item
		// remains; the ones hats use are turned on afterwards.
		locationImage.gameObject.SetActive(false);
		locationFound.gameObject.SetActive(false);
		availableText.gameObject.SetActive(false);
		availabilityImage.gameObject.SetActive(false);
        xpImage.gameObject.SetActive(false);
        xpMultiplier.gameObject.SetActive(false);
        newItem.gameObject.SetActive(false);
        lockedGroup.gameObject.SetActive(false);

        mainButton.gameObject.SetActive(true);
		mainButton.Interactable = true;
		mainButton.SetText(item.ItemCost.CostString);

        xpImage.gameObject.SetActive(true);
        xpMultiplier.gameObject.SetActive(true);
        xpMultiplier.text = string.Format("{0}%", item.XpPercent);
		// Duration 2 shows "2" followed by the translated hour abbreviation; XpPercent 10 above
		// shows "10%" without a plus sign.
		infoText.text = item.Duration + " " + Translation.Get( "Time/Hour/Abbr." );
		infoText.gameObject.SetActive (true);

		itemImage.gameObject.SetActive(true);
		previewTitle.gameObject.SetActive (true);

		// A locked hat shows its level requirement and hides the purchase button.
		if (item.ItemLocked )
		{
			lockedGroup.gameObject.SetActive(true);
			lockedText.text = string.Format("{0} {1}", Translation.Get("Panels/Common/Term/Level"), item.MinimumLevel);
			mainButton.gameObject.SetActive(false);
        }

		// An exploration reward overrides the lock: the button comes back as Explore, is disabled
		// while locked, and the level text is hidden.
		if (item.ExplorationReward)
		{
			mainButton.SetText(Translation.Get("Panels/Common/Term/Explore"));
			mainButton.gameObject.SetActive(true);
			mainButton.Interactable = !item.ItemLocked;
			lockedGroup.gameObject.SetActive(false);
		}
	}

	public void ConfigureForKittyItem(CustomKittyAttributes kitty)
	{
		previewTitle.text = kitty.Name;

		if (itemImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
			itemImage.sprite = null;
		}

		// The sprite comes from the resource path "Kitties/" plus catId, so the next configure
		// call can return it to SpriteLookup.
		itemImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", kitty.catId));
		itemImage.preserveAspect = true;

		locationImage.gameObject.SetActive(false);
		locationFound.gameObject.SetActive(false);
		availableText.gameObject.SetActive(false);
		availabilityImage.gameObject.SetActive(false);
		xpImage.gameObject.SetActive(false);
		xpMultiplier.gameObject.SetActive(false);
		newItem.gameObject.SetActive(false);
		lockedGroup.gameObject.SetActive(false);

		mainButton.gameObject.SetActive(true);
		mainButton.Interactable = true;

		xpImage.gameObject.SetActive(true);
		xpMultiplier.gameObject.SetActive(true);
		// The percentage comes from the KittyManager entry for this catId; a multiplier of 20
		// shows "20%".
		xpMultiplier.text = string.Format("{0}%", KittyManager.Instance.GetKittyItem(kitty.catId).Multiplier);

		infoText.gameObject.SetActive(false);

		itemImage.gameObject.SetActive(true);
		previewTitle.gameObject.SetActive (true);
	}
}
