// Stand-in for Unity IAP's entry points and store: it initialises on the next frame and declines payment unless a test's own call sets StandardPurchasingModule.TestStorePays.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static bool TestStorePays = false;

        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// Both modules are ignored, so every builder leads to the TestStore below, whatever store
        /// the modules name.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            TestStore store = new TestStore(listener, builder.products);
            EngineLoop.Post(store.Initialize);
        }
    }

    internal class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly List<Product> pending = new List<Product>();
        private readonly HashSet<string> owned = new HashSet<string>();

        public ProductCollection products { get; private set; }

        public TestStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            // Every product gets the same fixed price, $0.99 in USD, not a store's own listing.
            products = new ProductCollection
            {
                all = definitions.Select(d => new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = "$0.99", localizedPrice = 0.99m, isoCurrencyCode = "USD" },
                    availableToPurchase = true
                }).ToArray()
            };
        }

        public void Initialize()
        {
            if (products.all.Length == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(this, this);
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void InitiatePurchase(Product product)
        {
            EngineLoop.Post(() =>
            {
                if (product == null || !product.availableToPurchase)
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (pending.Contains(product))
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                else if (!StandardPurchasingModule.TestStorePays && !owned.Contains(product.definition.id))
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                    Deliver(product);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            pending.Remove(product);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (this is T extension) return extension;
            throw new ArgumentException("No store extension " + typeof(T).Name);
        }

        /// <summary>
        /// Success is always reported, and each owned non-consumable is delivered again with a new
        /// transaction id.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineLoop.Post(() =>
            {
                foreach (Product product in products.all.Where(p => owned.Contains(p.definition.id)))
                    Deliver(product);
                if (callback != null) callback(true);
            });
        }

        private void Deliver(Product product)
        {
            product.transactionID = Guid.NewGuid().ToString("N");
            // The Payload is only the product id, not a receipt signed by a store.
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", "TestStore" }, { "TransactionID", product.transactionID }, { "Payload", product.definition.id }
            });
            if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
            if (listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }) == PurchaseProcessingResult.Pending && !pending.Contains(product))
                pending.Add(product);
        }
    }
}
