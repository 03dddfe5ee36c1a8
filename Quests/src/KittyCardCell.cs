/*
 * Renders a collectible kitty card with its title, art, category overlay, type colour and a badge
 * for duplicate copies. It forwards select and inspect clicks to caller-supplied delegates along
 * with the card's index. Configure stores the card, index and selection delegate, hides the badge
 * and calls UpdateCardUI. UpdateCardUI draws the normal look, then applies InventoryView for
 * inventory grids and RevealView when a positive count override is given. Because RevealView runs
 * last, a count override wins over the inventory look. The light rays spin only while
 * spinningLightRays is true.
 */
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KittyCardCell : MonoBehaviour
{
	public delegate void SelectionDelegate( int index, KittyCard card );
	public delegate void InspectionDelegate( int index );

	private SelectionDelegate	selectionDelegate;
	private InspectionDelegate inspectionDelegate;

	#pragma warning disable 0649
	[SerializeField] KittyCardManager.KittyCardType cardType;
	[SerializeField] Image						background;
	[SerializeField] Image						lightRays;
	[SerializeField] Image						cardImage;
	[SerializeField] Image						overlay;
	[SerializeField] TextMeshProUGUI			cardTitle;
	[SerializeField] Transform					banner;
	[SerializeField] Transform					notification;
	[SerializeField] TextMeshProUGUI			notificationCount;
    #pragma warning restore 0649

    KittyCard									kittyCard;
	int											index;
	[SerializeField] Image						unownedMask;
	/// <summary>
	/// These are serialized, but UpdateCardUI overwrites both from the card data each time it runs.
	/// </summary>
	[SerializeField] bool						owned;
	[SerializeField] bool						found;
	KittyButton									kittyButton;

	public KittyCardManager.KittyCardType CardType => cardType;
	public bool IsRare { get; private set; }

	/// <summary>
	/// This starts true, so the rays spin unless InventoryView or RevealView sets it from the owned
	/// state.
	/// </summary>
	bool spinningLightRays = true;

	public void Configure(KittyCard kittyCard, int index, bool small, SelectionDelegate selectionDelegate = null, bool shownInInventory = false, int cardCountOverride = -1, bool noCardsLeft = false )
	{
		this.kittyCard = kittyCard;
		this.index = index;
		// A null delegate is allowed, and OnSelect then does nothing.
		this.selectionDelegate = selectionDelegate;

		if( notification != null ) notification.gameObject.SetActive(false);
		if( notificationCount != null )	notificationCount.gameObject.SetActive(false);

		UpdateCardUI(kittyCard, small, shownInInventory, cardCountOverride, noCardsLeft);

	}

	/// <summary>
	/// Draws an empty slot with the translated "None" title and a green card back. The stored card,
	/// index and delegates are left as they were.
	/// </summary>
	public void ConfigureBlank(SelectionDelegate selectionDelegate = null)
	{
		cardTitle.text = Translation.Get( "Panels/Common/Term/None" );
		overlay.sprite = SpriteLookup.GetResourceSprite("KittyCards/Card_GreenBack");
		overlay.preserveAspect = true;
		notification.gameObject.SetActive(false);
	}

	public void UpdateCardUI(KittyCard kittyCard, bool small, bool shownInInventory = false, int cardCountOverride = -1, bool noCardsLeft = false )
	{
		cardTitle.text = kittyCard.DisplayName;

		cardImage.sprite = Singleton<KittyCardManager>.Instance.GetSpriteForCard(kittyCard);
		cardImage.preserveAspect = true;

		overlay.sprite = Singleton<KittyCardManager>.Instance.GetOverlayForCardCategory(kittyCard.category, small);
		overlay.type = Image.Type.Sliced;

		background.color = Singleton<KittyCardManager>.Instance.GetColourForCardType(kittyCard);

		int cardCount = KittyCard.OwnedCount( kittyCard );
		// The badge appears only when more than one copy is owned. One copy leaves it hidden, as
		// Configure set it, and three copies show "3".
		if( cardCount > 1 )
		{
			if( notification != null ) notification.gameObject.SetActive(true);
			if( notificationCount != null )
			{
				notificationCount.text = string.Format("{0}", cardCount );
				notificationCount.gameObject.SetActive( true );
			}
		}

		// check owned here and full config for inventory grid
		owned = KittyCard.Owned( kittyCard );
		found = KittyCard.HasBeenFound( kittyCard );

		InventoryView(small, shownInInventory);
		RevealView(small, cardCountOverride);

	}

	private void InventoryView(bool small, bool shownInInventory = false)
	{
		if( shownInInventory )
		{
			// In an inventory grid, an unfound card shows the unknown title, a black image, the
			// Unknown overlay and the UnknownCard colour. A found but unowned card gets the mask,
			// and the rays spin only for owned cards.
			cardTitle.text = found ? kittyCard.DisplayName : Translation.Get( "Cats/UnknownCard" );
			spinningLightRays = owned;

			if( unownedMask != null ) unownedMask.gameObject.SetActive( found && !owned );

			string hex = found ? "FFFFFFFFF" : "000000FF";
			cardImage.color = Utils.Colours.NormaliseColour(Utils.Colours.HexToColour(hex));

			overlay.sprite = Singleton<KittyCardManager>.Instance.GetOverlayForCardCategory(found ? kittyCard.category : KittyCardManager.KittyCardCategory.Unknown, small);
			overlay.type = Image.Type.Sliced;

			background.color = Singleton<KittyCardManager>.Instance.GetColourForCardType( found ? kittyCard : Singleton<KittyCardManager>.Instance.UnknownCard );

			int cardCount = KittyCard.OwnedCount( kittyCard );

			// Here the badge shows whenever the card has been found, even with zero or one copy.
			if( notification != null ) notification.gameObject.SetActive( found );
			if( notificationCount != null )
			{
				notificationCount.text = string.Format("{0}", cardCount );
				notificationCount.gameObject.SetActive( found );
			}

			// The KittyButton is looked up once and cached for later calls.
			if( kittyButton == null )
				kittyButton = GetComponent<KittyButton>();

			if( kittyButton != null )
				kittyButton.Interactable = KittyCard.Owned( kittyCard );
		}
	}

	private void RevealView(bool small, int cardCount = -1)
	{
		// The default of -1, or any value of zero or below, skips the reveal look.
		if( cardCount > 0 )
		{
			// Forcing both flags true makes every found check below take the found branch and
			// keeps the mask hidden.
			owned = true;
			found = true;
			cardTitle.text = found ? kittyCard.DisplayName : Translation.Get( "Cats/UnknownCard" );
			spinningLightRays = owned;

			if( unownedMask != null ) unownedMask.gameObject.SetActive( found && !owned );

			string hex = found ? "FFFFFFFFF" : "000000FF";
			cardImage.color = Utils.Colours.NormaliseColour(Utils.Colours.HexToColour(hex));

			overlay.sprite = Singleton<KittyCardManager>.Instance.GetOverlayForCardCategory(found ? kittyCard.category : KittyCardManager.KittyCardCategory.Unknown, small);
			overlay.type = Image.Type.Sliced;

			background.color = Singleton<KittyCardManager>.Instance.GetColourForCardType( found ? kittyCard : Singleton<KittyCardManager>.Instance.UnknownCard );

			int cardCountReal = cardCount;

			if( notification != null ) notification.gameObject.SetActive( found );
			if( notificationCount != null )
			{
				// The badge shows the override count rather than the owned count.
				notificationCount.text = string.Format("{0}", cardCountReal );
				notificationCount.gameObject.SetActive( found );
			}
		}
	}

	public void ShowBanner( bool show = true )
	{
		if( banner != null ) banner.gameObject.SetActive(show);
	}

    void Update()
    {
	    if( lightRays != null &  spinningLightRays )
		    lightRays.transform.Rotate( 0, 0, -50 * Time.unscaledDeltaTime);
    }

	public void OnSelect()
	{
		if( selectionDelegate != null )
			selectionDelegate( index, kittyCard );
	}

	public void OnInspect()
	{
		if( inspectionDelegate != null )
			inspectionDelegate( index );
	}

	/// <summary>
	/// This is set apart from Configure, and calling it with no argument clears the delegate.
	/// </summary>
	public void SetInspectionDelegate( InspectionDelegate inspectionDelegate = null )
	{
		this.inspectionDelegate = inspectionDelegate;
	}

	void OnDestroy()
	{
		// The card sprite is released here, and both delegates are dropped so the cell no longer
		// holds the callers' references.
		if( cardImage.sprite != null )
		{
			SpriteLookup.ReleaseResourceSprite(cardImage.sprite);
			cardImage.sprite = null;
		}

		selectionDelegate = null;
		inspectionDelegate = null;
	}
}
