// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service, not rebuilt. The store answers as a phone with no
// billing service: Initialize ends in OnInitializeFailed(PurchasingUnavailable), unless a test sets UnityPurchasing.StandInPaid;
// then it initializes and answers a purchase with a Google Play receipt that this stand-in cannot sign, so
// CrossPlatformValidator and the game's server check still decide.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule sInstance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => sInstance;
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// The price text stays empty. Unity IAP fills it from the store's product data after
        /// initialization.
        /// </summary>
        public string localizedPriceString { get; internal set; } = string.Empty;
    }

    public class Product
    {
        internal Product(ProductDefinition pDefinition) { definition = pDefinition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Every product counts as purchasable. Unity IAP reports what the store says for each
        /// product.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> mProducts = new List<Product>();
        public Product WithID(string id) => mProducts.FirstOrDefault(p => p.definition.id == id);
        public Product[] all => mProducts.ToArray();
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product pProduct) { purchasedProduct = pProduct; }
        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> mProducts = new List<ProductDefinition>();
        ConfigurationBuilder() { }
        /// <summary>
        /// The modules are ignored. In Unity IAP they choose which store the builder talks to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (mProducts.All(p => p.id != id)) mProducts.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Not a Unity API: the test's switch that makes the store answer with a purchase.</summary>
        public static bool StandInPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (!StandInPaid)
            {
                Console.WriteLine("[UnityIAP] initialize: PurchasingUnavailable");
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            StoreController lController = new StoreController(listener);
            // the store's catalog: the products with an id (an item with no store id, e.g. one bought with gems, is none of them)
            lController.products.mProducts.AddRange(builder.mProducts.Where(d => !string.IsNullOrEmpty(d.id)).Select(d => new Product(d)));
            // The listener hears OnInitialized inside the Initialize call itself, and
            // OnInitializeFailed likewise. Unity IAP answers later, once the store has replied.
            listener.OnInitialized(lController, lController);
        }

        class StoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener mListener;
            int mNextOrder;
            public StoreController(IStoreListener pListener) { mListener = pListener; }
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (!StandInPaid)
                {
                    Console.WriteLine("[UnityIAP] purchase " + product.definition.id + ": unpaid");
                    mListener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                    return;
                }
                product.transactionID = "GPA.standin-" + (++mNextOrder);
                string lPurchase = JsonConvert.SerializeObject(new
                {
                    orderId = product.transactionID,
                    packageName = Application.identifier,
                    productId = product.definition.id,
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    purchaseState = 0,
                    purchaseToken = Guid.NewGuid().ToString("N"),
                });
                product.receipt = JsonConvert.SerializeObject(new
                {
                    Store = "GooglePlay",
                    TransactionID = product.transactionID,
                    Payload = JsonConvert.SerializeObject(new { json = lPurchase, signature = string.Empty }),
                });
                Console.WriteLine("[UnityIAP] purchase " + product.definition.id + ": paid, pending");
                // The Complete or Pending result is ignored, so nothing is ever delivered again.
                // Unity IAP keeps a Pending purchase until ConfirmPendingPurchase and delivers it
                // again on the next launch.
                mListener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>
            /// Confirming only prints. No pending state is kept that this call could clear.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) => Console.WriteLine("[UnityIAP] confirmed " + product.definition.id + " " + product.transactionID);
        }
    }
}
