// Stand-in for Unity IAP (UnityEngine.Purchasing, billing): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// ConfigurationBuilder.AddProduct gathers product ids, and a repeated id replaces the earlier
    /// one. At Initialize, StandInStore prices those ids from its table and logs and drops ids it
    /// lacks; with none left, the listener gets NoProductsAvailable instead of a controller.
    /// StoreController then refuses a second purchase with ExistingPurchasePending while one is
    /// queued, and queues each answer under the UnityPurchasing runner.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
    }

    /// <summary>Store-specific extensions; the stand-in store has none.</summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored and every call returns an empty builder, unlike Unity
        /// IAP, which builds its configuration from the given purchasing modules.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }

        public ProductMetadata(decimal price, string priceString, string currencyCode)
        {
            localizedPrice = price;
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>Unified receipt JSON: {"Store","TransactionID","Payload"}; null until paid.</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;

        internal ProductCollection(List<Product> products)
        {
            list = products;
        }

        public Product WithID(string id)
        {
            return list.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Connects to the stand-in store; the listener hears back on a later frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }

    /// <summary>
    /// The billing stand-in. Its product table holds the real-money products (ids and USD prices of
    /// the shared id list). Every purchase answers unpaid (PaymentDeclined) unless the host called
    /// MarkNextPurchasePaid() first; a paid one reaches ProcessPurchase with a Google Play style
    /// receipt whose order id (= transactionID) is unique. Signature(json) gives the signature the
    /// store puts next to a receipt json.
    /// </summary>
    public static class StandInStore
    {
        private static readonly Dictionary<string, decimal> priceTable = new Dictionary<string, decimal>
        {
            { "cb000", 0.99m },
            { "cb001", 4.99m },
            { "gb000", 0.99m },
            { "gb001", 4.99m },
            { "dc001", 2.99m },
            { "da001", 1.99m },
        };

        private const string Currency = "USD";
        private const string SigningKey = "stand-in store signing key";

        private static bool nextPaid;

        public static void MarkNextPurchasePaid()
        {
            nextPaid = true;
        }

        public static string Signature(string receiptJson)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(receiptJson)));
            }
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition d in builder.definitions)
            {
                decimal price;
                if (priceTable.TryGetValue(d.id, out price))
                {
                    string text = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
                    products.Add(new Product(d, new ProductMetadata(price, text, Currency)));
                }
                else
                {
                    Debug.LogWarning("Purchasing: unknown product " + d.id);
                }
            }
            if (products.Count == 0)
            {
                LaterRunner.Later("UnityPurchasing", () => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
                return;
            }
            StoreController controller = new StoreController(listener, new ProductCollection(products));
            LaterRunner.Later("UnityPurchasing", () => listener.OnInitialized(controller, controller));
        }

        internal static bool TakePaid()
        {
            bool paid = nextPaid;
            nextPaid = false;
            return paid;
        }

        internal static string MakeReceipt(Product product, string orderId)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string json = global::MiniJSON.JsonCore.Serialize(new Dictionary<string, object>
            {
                { "orderId", orderId },
                { "productId", product.definition.id },
                { "purchaseTime", now },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
            });
            string payload = global::MiniJSON.JsonCore.Serialize(new Dictionary<string, object>
            {
                { "json", json },
                { "signature", Signature(json) },
            });
            return global::MiniJSON.JsonCore.Serialize(new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", orderId },
                { "Payload", payload },
            });
        }
    }

    internal sealed class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;
        private bool pending;

        public ProductCollection products { get; private set; }

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), null);
                LaterRunner.Later("UnityPurchasing", () => listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (pending && LaterRunner.Alive("UnityPurchasing"))
            {
                LaterRunner.Later("UnityPurchasing", () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            pending = true;
            bool paid = StandInStore.TakePaid();
            LaterRunner.Later("UnityPurchasing", () =>
            {
                pending = false;
                if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string orderId = "GPA.STANDIN-" + Guid.NewGuid().ToString("N");
                product.transactionID = orderId;
                product.receipt = StandInStore.MakeReceipt(product, orderId);
                // The result ProcessPurchase returns is dropped here. In Unity IAP, Pending keeps
                // the transaction open until ConfirmPendingPurchase and delivers it again on a
                // later initialization.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }
}
