/*
 * PurchaseItem records one requested item with its callbacks and starts the store purchase. The
 * store hands each delivered product to ProcessPurchase, which checks it at once or queues it in
 * waiting until ReadyAndProcessPendingPurchases. Validate counts the receipts still awaiting an
 * answer, and its answer leads to Grant or Fail. Grant saves a non-consumable as owned, tells the
 * listeners, calls the requester back if the item matches and then confirms the transaction. The
 * catalogue is read only when the store is built, so items must be added before that.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace TorvaRa
{
    // The game's in-app purchases over Unity IAP. The store starts with every IAPItem loaded by
    // then, on the first ReadyAndProcessPendingPurchases. A purchase the store delivers is granted
    // only once the backend has found its receipt valid (MKReceiptValidation): then the listeners
    // get OnPurchaseSuccess and the store transaction is finished. An invalid receipt is a failure
    // and its transaction stays open. Purchases delivered before the listeners are ready wait.
    public static class MKIAPManager
    {
        /// <summary>
        /// The saved flag for an owned non-consumable is this prefix followed by its friendly ID.
        /// </summary>
        const string purchasedPrefix = "MKIAPManager_Purchased_";

        static readonly List<IAPItem> catalogue = new List<IAPItem>();
        static readonly List<IPurchaseEventsListener> listeners = new List<IPurchaseEventsListener>();
        /// <summary>
        /// Holds products delivered before ReadyAndProcessPendingPurchases or while no listener is
        /// registered. Each product is held once.
        /// </summary>
        static readonly List<Product> waiting = new List<Product>();
        /// <summary>
        /// Null before the first ReadyAndProcessPendingPurchases, and again after the store fails
        /// to start.
        /// </summary>
        static StoreListener store;
        static bool ready;

        // The purchase the player started, with its callbacks.
        static string requestedItem;
        static Action<string> onSuccess;
        static Action<string> onFailure;
        static string requestSource;
        static bool reportRequest;

        static bool restoring;
        /// <summary>
        /// Null until the store answers the restore request.
        /// </summary>
        static bool? restoreResult;
        static int restoredCount;
        /// <summary>
        /// The number of receipts sent for checking and not yet answered. A restore cannot finish
        /// while it is above zero.
        /// </summary>
        static int validating;

        public static void RegisterListener(IPurchaseEventsListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public static void UnregisterListener(IPurchaseEventsListener listener)
        {
            listeners.Remove(listener);
        }

        public static void AddProduct(IAPItem item)
        {
            // An item with an empty ID, or with an ID already in the catalogue, is dropped, so the
            // first item with that ID stays.
            if (!string.IsNullOrEmpty(item.friendlyID) && !catalogue.Exists(x => x.friendlyID == item.friendlyID))
            {
                catalogue.Add(item);
            }
        }

        public static void ReadyAndProcessPendingPurchases()
        {
            // From here on ProcessPurchase checks products at once, as long as a listener is
            // registered.
            ready = true;

            // The store is built only once per successful start. Items added to the catalogue
            // after that are not offered.
            if (store == null)
            {
                store = new StoreListener();
                ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
                foreach (IAPItem item in catalogue)
                {
                    builder.AddProduct(item.friendlyID, item.Type);
                }
                UnityPurchasing.Initialize(store, builder);
            }

            // The queue is copied and emptied first, so a product that arrives during these checks
            // waits for the next call instead of changing the list being walked.
            Product[] pending = waiting.ToArray();
            waiting.Clear();
            foreach (Product product in pending)
            {
                Validate(product);
            }
        }

        // onSuccess and onFailure get the item's friendly ID and the failure reason. A source
        // names where the purchase was made for the analytics event reported on success.
        public static void PurchaseItem(string friendlyID, Action<string> onSuccess, Action<string> onFailure = null, string source = "", bool reportAnalytics = true)
        {
            // A new request replaces any unfinished one, and the earlier callbacks are then never
            // called.
            requestedItem = friendlyID;
            MKIAPManager.onSuccess = onSuccess;
            MKIAPManager.onFailure = onFailure;
            requestSource = source;
            reportRequest = reportAnalytics;

            // Listeners are walked over a copy, so one can unregister itself while being notified.
            foreach (IPurchaseEventsListener listener in listeners.ToArray())
            {
                listener.OnPurchaseStart(friendlyID);
            }

            // Before the store has started, the failure is reported at once, so onFailure runs
            // before PurchaseItem returns.
            if (store == null || store.controller == null)
            {
                Fail(friendlyID, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            store.controller.InitiatePurchase(friendlyID);
        }

        public static void RestorePurchases()
        {
            foreach (IPurchaseEventsListener listener in listeners.ToArray())
            {
                listener.OnRestoreStart();
            }

            if (store == null || store.extensions == null)
            {
                foreach (IPurchaseEventsListener listener in listeners.ToArray())
                {
                    listener.OnPurchasesRestored(false, 0);
                }
                return;
            }

            restoring = true;
            restoreResult = null;
            restoredCount = 0;
            store.extensions.GetExtension<IAppleExtensions>().RestoreTransactions(success =>
            {
                // The store hands restored products to ProcessPurchase, which sends them to
                // Validate. FinishRestore waits both for this answer and for those checks to
                // finish.
                restoreResult = success;
                FinishRestore();
            });
        }

        // Non-consumables only: true once a purchase of the item has been granted.
        public static bool HasPurchasedItem(string friendlyID)
        {
            return MKPlayerPrefs.GetBool(purchasedPrefix + friendlyID);
        }

        // The store's price, localised ("$0.99") or as amount and currency code ("0.99 USD");
        // empty until the store has loaded the item.
        public static string GetPriceForItem(string friendlyID, bool localised = true)
        {
            // Null when the store has not started or does not know the ID.
            Product product = store != null && store.controller != null ? store.controller.products.WithID(friendlyID) : null;
            if (product == null)
            {
                return string.Empty;
            }

            // The second form uses two decimals and the current culture, for example a price of
            // 0.99 in USD gives "0.99 USD".
            return localised ? product.metadata.localizedPriceString : string.Format("{0:0.00} {1}", product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
        }

        static void Validate(Product product)
        {
            validating++;
            MKReceiptValidation.VerifyReceipt(product.receipt, verified =>
            {
                validating--;
                if (verified)
                {
                    Grant(product);
                }
                else
                {
                    MKLog.LogError("Purchase refused, receipt not valid: " + product.definition.id);
                    Fail(product.definition.id, PurchaseFailureReason.PaymentDeclined);
                }
                // Runs after every check. It returns at once unless a restore is in progress.
                FinishRestore();
            });
        }

        static void Grant(Product product)
        {
            string id = product.definition.id;
            if (product.definition.type == ProductType.NonConsumable)
            {
                MKPlayerPrefs.SetBool(purchasedPrefix + id, true);
                // Save(true) marks this as a save that matters, so it is also sent to the server
                // when possible.
                MKPlayerPrefs.Save(true);
            }

            if (restoring)
            {
                restoredCount++;
            }

            foreach (IPurchaseEventsListener listener in listeners.ToArray())
            {
                listener.OnPurchaseSuccess(id);
            }

            if (id == requestedItem)
            {
                if (reportRequest)
                {
                    MKAnalytics.ReportKittyEvent("iap_purchase", new Dictionary<string, object> { { "item", id }, { "source", requestSource } });
                }

                // The request is cleared before the callback, so a callback that starts a new
                // purchase does not have its request wiped.
                Action<string> callback = onSuccess;
                requestedItem = null;
                if (callback != null)
                {
                    callback(id);
                }
            }

            // The transaction is confirmed only after the listeners and the callback have run.
            store.controller.ConfirmPendingPurchase(product);
        }

        static void Fail(string friendlyID, PurchaseFailureReason reason)
        {
            foreach (IPurchaseEventsListener listener in listeners.ToArray())
            {
                listener.OnPurchaseFailure(friendlyID, reason);
            }

            // Only a failure of the requested item calls onFailure, which gets the reason's name,
            // for example "PaymentDeclined".
            if (friendlyID == requestedItem)
            {
                Action<string> callback = onFailure;
                requestedItem = null;
                if (callback != null)
                {
                    callback(reason.ToString());
                }
            }
        }

        // A restore ends once the store has delivered every owned item and each has been checked.
        static void FinishRestore()
        {
            if (!restoring || restoreResult == null || validating > 0)
            {
                return;
            }

            restoring = false;
            foreach (IPurchaseEventsListener listener in listeners.ToArray())
            {
                listener.OnPurchasesRestored(restoreResult.Value, restoredCount);
            }
        }

        class StoreListener : IStoreListener
        {
            public IStoreController controller;
            public IExtensionProvider extensions;

            public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
                this.controller = controller;
                this.extensions = extensions;
                foreach (IPurchaseEventsListener listener in listeners.ToArray())
                {
                    listener.OnPurchasesInitialized();
                }
            }

            // The next ReadyAndProcessPendingPurchases tries again.
            public void OnInitializeFailed(InitializationFailureReason error)
            {
                MKLog.LogError("In-app purchases unavailable: " + error);
                // Clearing the store lets the next ReadyAndProcessPendingPurchases build it again.
                store = null;
            }

            // Always pending: the transaction is finished in Grant, after the receipt check.
            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
            {
                if (ready && listeners.Count > 0)
                {
                    Validate(e.purchasedProduct);
                }
                else if (!waiting.Contains(e.purchasedProduct))
                {
                    waiting.Add(e.purchasedProduct);
                }
                return PurchaseProcessingResult.Pending;
            }

            public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
            {
                // When the store gives no product, the failure is reported for the item the player
                // requested.
                Fail(product != null ? product.definition.id : requestedItem, reason);
            }
        }
    }
}
