/*
 * Shows one hardware material that a room unlock needs: an owned/required count, a tick once
 * enough are owned, and a gem price for the shortfall. Configure stores the requirement and a
 * change callback. OnIncrementHardware spends the gems, adds exactly the missing units, redraws
 * the count and then invokes the callback. FormatAmount both builds the label and toggles the tick
 * and the purchase background.
 */
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HardwareCell : MonoBehaviour
{
	public delegate void OnItemChange();

	#pragma warning disable 0649
	[SerializeField] Image				item;
	[SerializeField] TextMeshProUGUI	amount;
	[SerializeField] TextMeshProUGUI	gemCount;
	[SerializeField] Image				purchaseBG;
	[SerializeField] Image				tick;
	#pragma warning restore 0649

	RoomUnlock.RequiredMaterial	hardware;
	OnItemChange				onItemChangeDelegate;
	/// <summary>
	/// This is computed once in Configure and is not recalculated after a purchase.
	/// </summary>
	int gemsCost = 1;

	public void Configure( int index, RoomUnlock.RequiredMaterial hardware, OnItemChange onItemChangeDelegate, bool hidePurchase = false )
	{
		this.hardware = hardware;
		this.onItemChangeDelegate = onItemChangeDelegate;

		item.sprite = hardware.material.Sprite;
		tick.gameObject.SetActive( false );
		amount.text = FormatAmount(GetOwnedCount(), hardware.cost);
		gemsCost = TotalGemCost();

		gemCount.text = gemsCost.ToString("n0");

		// This runs after FormatAmount, so it overrides the purchase background that FormatAmount
		// may have switched on.
		if( hidePurchase )
			purchaseBG.gameObject.SetActive(false);
	}

	private int GetOwnedCount()
	{
		return HardwareManager.Instance.GetHardwareCount(hardware.material);
	}


	private string FormatAmount(int numerator, int denominator)
	{
		tick.gameObject.SetActive( numerator >= denominator );
		purchaseBG.gameObject.SetActive( numerator < denominator );

		// For example, 3 owned of 5 gives "3/5" in the shortfall colour, with the tick hidden and
		// the purchase background shown. 5 of 5 turns white and shows the tick.
		string colorHex = numerator >= denominator ? "<color=white>" : "<color=#800000>";

		return string.Format("{0}{1}</color>/{2}", colorHex, numerator.ToString("n0"), denominator.ToString("n0"));
	}


	public void OnIncrementHardware()
	{
		if( !PlayerCurrency.Instance.CanSpendGems(gemsCost) )
		{
			Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Gem, gemsCost);
			return;
		}

		PlayerCurrency.Instance.SpendGems( gemsCost, hardware.material.ID, "buyHardware");
		// This adds the required count minus the owned count, so ownership lands exactly on the
		// requirement. For example, owning 3 of 5 adds 2.
		HardwareManager.Instance.AddHardware( hardware.material, hardware.cost - GetOwnedCount() );
		amount.text = FormatAmount( GetOwnedCount(), hardware.cost );

		if( onItemChangeDelegate != null ) onItemChangeDelegate();
	}

	void InsufficientCurrency( int index )
	{
		ShopCurrencyPanel panel = Singleton<PanelManager>.Instance.GetPanel<ShopCurrencyPanel>();
		if( panel != null )
			panel.SelectTab( index );
	}

	private int TotalGemCost()
	{
		// The price is the shortfall, floored at zero, times the per-unit gem cost. With 5
		// required, 3 owned and 10 gems per unit, the price is 20. Owning more than required makes
		// it 0.
		return Mathf.Max(0, hardware.cost - GetOwnedCount()) * PlayerDataManager.Instance.Hardware.GemsCost;
	}
}
