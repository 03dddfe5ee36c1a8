/*
 * Lets the player choose how many of one fish lure to buy. Minus and plus buttons keep the amount
 * between 0 and the configured maximum, and the coin price is discounted per cat. Every amount
 * change goes through AmountChanged, which refreshes the count label, recomputes the price,
 * updates the buttons and reports amount and cost to the registered delegate. SetActiveState sets
 * isFTUActive, which locks both buttons.
 */
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LuresCell : MonoBehaviour
{
	public delegate void OnAmountChangedDelegate( int amount, int cost );

	/// <summary>
	/// Each cat after the first lowers the price multiplier by this step: 1, then 0.85, then 0.70,
	/// and so on.
	/// </summary>
	public const float DISCOUNT_PER_CAT = 0.15f;

	private LuresPanel.Fish fish;
	private int             cost;
	private int             amount;

	#pragma warning disable 0649
	[SerializeField] TextMeshProUGUI	lureName;
	[SerializeField] Image				lureImage;
	[SerializeField] Image				bgImage;
	[SerializeField] TextMeshProUGUI	count;
	[SerializeField] TextMeshProUGUI	purchase;
	[SerializeField] KittyButton		minusButton;
	[SerializeField] KittyButton		plusButton;
	#pragma warning restore 0649
	
	private int                               catCount;
	public bool isFTUActive;
	
	public  OnAmountChangedDelegate amountChangedDelegate;

	public KittyButton PlusButton => plusButton;

    public void Configure( LuresPanel.Fish fish, int catCount = 1 )
    {
        // The name's translation key is built from the fish enum's name.
        lureName.text = Translation.Get( "Lures/{0}/Name", fish.ToString() );

		this.catCount = catCount;
		this.fish = fish;

		// Only the button states refresh here. The count and price labels update on the next
		// amount change.
		UpdateButtonStates();
    }

	private void UpdateButtonStates()
	{
		// While the lock is on, both buttons stay disabled whatever the amount is.
		if (isFTUActive)
		{
			minusButton.Interactable = false;
			plusButton.Interactable = false;

			return;
		}
		
		minusButton.Interactable = amount > 0;
		plusButton.Interactable = amount < PlayerDataManager.Instance.Lures.MaxLimit;
	}

    /// <summary>
    /// Resetting to 0 also notifies the delegate, which receives an amount and cost of 0.
    /// </summary>
    public void ClearDetails()
    {
        amount = 0;
		AmountChanged();
    }

    public void SetAmountChangedDelegate( OnAmountChangedDelegate amountChangedDelegate )
    {
        this.amountChangedDelegate = amountChangedDelegate;
    }

	void SetPurchasePrice()
	{
		cost = 0;

		float discount = 1f;

		// The price adds one floored term per cat. With a base of 10, an amount of 3 and 2 cats,
		// the terms are floor(30) and floor(25.5), for 55 in total. A catCount of 0 gives a price
		// of 0.
		for( int i = 0; i < catCount; ++i )
		{
			cost += Mathf.FloorToInt( PlayerDataManager.Instance.Lures.BaseCost * amount * discount );
			discount -= DISCOUNT_PER_CAT;
		}

		purchase.text = string.Format( "<sprite name=\"Coin\">{0}", cost );
	}

	void AmountChanged()
	{
		count.text = amount.ToString();
		SetPurchasePrice();

		UpdateButtonStates();

		if( amountChangedDelegate != null )
			amountChangedDelegate( amount, cost );
	}

	public void OnMinus()
	{
		if( amount == 0 )
			return;

		amount--;
		AmountChanged();
		
		MKAudioManager.Play("fish lure remove", Utils.SoundLibraries.Sounds, false);
	}

	public void OnPlus()
	{
		// The upper bound holds because SetAmount rejects values above MaxLimit and this check
		// stops increments at it.
		if( amount == PlayerDataManager.Instance.Lures.MaxLimit )
			return;

		amount++;
		AmountChanged();
		
		MKAudioManager.Play("fish lure add", Utils.SoundLibraries.Sounds, false);
	}

	public void SetAmount( int count )
	{
		// Out-of-range counts are ignored: the amount stays the same and no callback fires.
		if( count < 0 || count > PlayerDataManager.Instance.Lures.MaxLimit )
			return;

		amount = count;
		AmountChanged();
	}

	public void SetActiveState( bool active )
	{
		// Inactive sets the lock and half alpha. Active clears the lock and enables both buttons
		// without checking the amount limits; UpdateButtonStates applies those on the next amount
		// change.
		isFTUActive = !active;

		float alpha = active ? 1f : 0.5f; 
		Color bg = bgImage.color;
		bg.a = alpha;
		bgImage.color = bg;
		bg = lureImage.color;
		bg.a = alpha;
		lureImage.color = bg;
		minusButton.Interactable = active;
		plusButton.Interactable = active;
	}
}
