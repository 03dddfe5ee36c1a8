/*
 * A shop button that fills its price label at start from the IAP manager, using the item's
 * friendly id.
 */
using TorvaRa;
using UnityEngine;
using TMPro;

public class ShopCurrencyButton : KittyButton
{
    [SerializeField]
    private IAPItem item;

    [SerializeField]
    private TextMeshProUGUI description;

    [SerializeField]
    private TextMeshProUGUI price;

    private void Start() 
    {
        price.text = MKIAPManager.GetPriceForItem(item.friendlyID);
    }
}
