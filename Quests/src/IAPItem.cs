using UnityEngine;
using UnityEngine.Purchasing;

// One product of the in-app store. Its friendly ID is also its ID in the store; every item that
// is loaded joins MKIAPManager's catalogue, which the store is started with.
public class IAPItem : ScriptableObject
{
    public string friendlyID;

    [SerializeField] private ProductType type = ProductType.Consumable;

    public ProductType Type => type;

    // What the pack gives, as shown to the player ("500 coins").
    public string Description => Translation.Get("IAP/{0}/Description", friendlyID);

    private void OnEnable()
    {
        TorvaRa.MKIAPManager.AddProduct(this);
    }
}
