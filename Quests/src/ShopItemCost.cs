/*
 * Describes an item's price as a currency type and an amount, and renders it as display text.
 */
using TorvaRa;
using System;
using UnityEngine;

[Serializable]
public class ShopItemCost
{
	public const string CostFormat = "<sprite name=\"{0}\"> {1}";
	public enum CostTypes
	{
		Coin,
		Gem,
		Candy,
		Ribbon
	}

    [SerializeField] private CostTypes costType;
	[SerializeField] private int costAmount;

	public CostTypes CostType => costType;
	public int CostAmount => costAmount;

	public string CostString
    {
		get
        {
			// A Coin cost of 1500 renders as a sprite tag named Coin followed by 1,500 in the
			// current culture's grouping; zero or less shows the translated Free label.
			if (costAmount > 0)
				return string.Format(CostFormat, costType.ToString(), costAmount.ToString("n0"));
			else
				return Translation.Get("Panels/Common/Status/Free");
        }
    }

    public ShopItemCost()
    {

    }
}
