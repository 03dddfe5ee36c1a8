// Stand-in for Unity IAP's public types: products, the store listener and controller, and the failure reasons.
using System;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has Subscription, which this stub lacks.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    /// <summary>
    /// Unity IAP has more reasons, such as PurchasingUnavailable and Unknown, which this stub never
    /// reports.
    /// </summary>
    public enum PurchaseFailureReason { ProductUnavailable, ExistingPurchasePending, PaymentDeclined, UserCancelled }
    public enum InitializationFailureReason { NoProductsAvailable }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        /// <summary>
        /// An empty receipt counts as a receipt here, while Unity IAP's hasReceipt is false for an
        /// empty string.
        /// </summary>
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
