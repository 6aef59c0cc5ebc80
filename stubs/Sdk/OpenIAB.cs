// Stand-in for the OnePF OpenIAB billing plug-in: billing is supported, the inventory is empty, and a purchase fails unless a test called OpenIAB.TestSetNextPurchasePaid() first.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING }

    public class Options
    {
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class SkuDetails
    {
        public string Price;
        public string PriceValue;
        public string CurrencyCode;
        public string Json;
    }

    public class Purchase
    {
        public string Sku;
        public string OrderId;

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class Inventory
    {
        public SkuDetails GetSkuDetails(string sku) { return null; }
        public List<string> GetAllOwnedSkus() { return new List<string>(); }
        public Purchase GetPurchase(string sku) { return null; }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
        internal static void PurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(int errorCode, string error) { purchaseFailedEvent?.Invoke(errorCode, error); }
        internal static void ConsumePurchaseSucceeded(Purchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    }

    public static class OpenIAB
    {
        private const int UserCancelled = -1005;
        private static bool _nextPurchasePaid;
        private static int _orders;

        public static void TestSetNextPurchasePaid()
        {
            _nextPurchasePaid = true;
        }

        public static void init(Options options)
        {
            OpenIABEventManager.BillingSupported();
        }

        public static void mapSku(string sku, string storeName, string storeSku) { }

        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.QueryInventorySucceeded(new Inventory());
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!_nextPurchasePaid)
            {
                OpenIABEventManager.PurchaseFailed(UserCancelled, "User canceled.");
                return;
            }
            _nextPurchasePaid = false;
            OpenIABEventManager.PurchaseSucceeded(new Purchase { Sku = sku, OrderId = "test-order-" + ++_orders });
        }

        public static void consumeProduct(Purchase purchase)
        {
            OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
        }

        public static void unbindService() { }
    }
}
