using UnityEngine.Purchasing;

namespace TorvaRa
{
    // What MKIAPManager tells its registered listeners about purchases and restores. itemName is
    // the item's friendly ID.
    public interface IPurchaseEventsListener
    {
        void OnPurchasesInitialized();
        void OnPurchaseStart(string itemName);
        void OnPurchaseSuccess(string itemName);
        void OnPurchaseFailure(string itemName, PurchaseFailureReason error);
        void OnRestoreStart();
        void OnPurchasesRestored(bool success, int restoreCount);
    }
}
