/*
 * Runs in-app purchases through OpenIAB for the shop item types in the enum. A single persistent
 * ShopController maps each configured item name to the store SKUs in Start, then initializes
 * billing. The billing-supported callback queries the inventory, whose details fill the static
 * AllItems price table that the price getters read. BuyItem starts one purchase at a time. A
 * successful purchase is consumed, and only the consume callback raises OnItemPurchaseSucceded
 * with type, price and order id; failures raise OnItemPurchaseFailed. The static methods read the
 * singleton's Items or Stores, so they need Awake to have run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Globalization;
using OnePF;

public enum ShopTypes : int
{
  Coins1,
  Coins2,
  Coins3,
  Coins4,
  ActionFirst,
  ActionSecond,
  ActionVip,
  ActionPurse,
  Action39,
  Unlimited,
  Coins5,
  Coins6,
  Coins7,
  Coins8,
  Action3,
  Action4,
  ActionVip2,
  ValentineSale,
  ValentineSaleBouns,
  ChristmasSale,
  ChristmasSaleBonus,
  SpringcomeSale,
  SpringcomeSaleBonus,
  FoolsDaySale,
  FoolsDaySaleBonus,
  PlantTreeSale,
  PlantTreeSaleBonus,
  ParentsDaySale3k,
  ParentsDaySale12k
}

[Serializable]
public class ShopItem
{
  public ShopTypes Type;
  public string Name;
}

/// <summary>
/// Result handed to OnItemPurchaseSucceded: the bought type, the store order id, and price data
/// taken from the loaded SKU details when available.
/// </summary>
public class PurchaseData
{
	public ShopTypes Type;
	
	public string CurrencyCode;
	public long PriceInMicros;
	
	public string TransactionID;
	
	public void ReadDataFromJson(string json) {
		
	}
}

[Serializable]
public class ItemStore
{
  public StoreTypes Type;
  public string PublicKey;
}

public class ShopController : MonoBehaviour
{
  private const string GOOGLE_PLAY = "com.android.vending";
  private const string AMAZON = "com.amazon.venezia";
  private const string YANDEX_STORE = "com.yandex.com";
  private const string T_STORE = "something";
  private const string SAMSUNG_APPs = "com.sec.android.app.samsungapps";
  private const string THIS_PACKAGE_NAME = "com.example.KK2";
  private const string NOKIA = "com.nokia.payment.iapenabler";
  
  /// <summary>
  /// Each entry's Name serves as the SKU in every store and as the key of AllItems; lookups by type
  /// take the first matching entry.
  /// </summary>
  [SerializeField]
  private ShopItem[] Items;
  
  /// <summary>
  /// Only Google entries are read, each supplying a public key for verification.
  /// </summary>
  [SerializeField]
  private ItemStore[] Stores;
  
  private static ShopController _singletone;
  
  /// <summary>
  /// Type of the purchase in progress: BuyItem sets it, and a purchase failure reports it back.
  /// </summary>
  private static ShopTypes _currentItem;
  
  /// <summary>
  /// Set by the billing-supported callback; while false, Init only warns and BuyItem only reports
  /// through OnBillingNotSupported.
  /// </summary>
  private static bool _isSupported;
  
  private string[] _sku;
  
  /// <summary>
  /// Last billing-not-supported message, which BuyItem passes on; it stays null until such an error
  /// arrives.
  /// </summary>
  static string _purchaseError;
  
  /// <summary>
  /// True once an inventory query returned data; TryInitBilling re-initializes only while this is
  /// false.
  /// </summary>
  static bool _isPriceLoaded = false;
  
  public static event System.Action<PurchaseData> OnItemPurchaseSucceded;
  
  public static event System.Action<ShopTypes> OnItemPurchaseFailed;
  
  public static event System.Action<string> OnBillingNotSupported;
  
  /// <summary>
  /// BuyItem skips requests while this is true and sets it before starting a purchase.
  /// </summary>
  public static bool IsProcessingPayment { get; set; }
  
  /// <summary>
  /// Maps SKU name to store details and is filled by inventory queries. A value is null when the
  /// store returned no details for that SKU.
  /// </summary>
  public static Dictionary<string, SkuDetails> AllItems { get; private set; }
  
  private void Awake()
  {
    // Kept across scene loads so the OpenIAB handlers hooked below stay alive for purchases that
    // finish after a scene change; a copy from the scene loaded again goes, so they are hooked once.
    if (_singletone != null)
    {
      Destroy(gameObject);
      return;
    }
    DontDestroyOnLoad(gameObject);
    _singletone = this;
    
    OpenIABEventManager.billingSupportedEvent += onBillingSupported;
    OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
    OpenIABEventManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
    OpenIABEventManager.queryInventoryFailedEvent += onQueryInventoryFailed;
    OpenIABEventManager.purchaseSucceededEvent += onPurchaseSucceded;
    OpenIABEventManager.purchaseFailedEvent += onPurchaseFailed;
    OpenIABEventManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceeded;
    OpenIABEventManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
    OpenIABEventManager.transactionRestoredEvent += onTransactionRestored;
    OpenIABEventManager.restoreSucceededEvent += onRestoreSucceeded;
    OpenIABEventManager.restoreFailedEvent += onRestoreFailed;
  }
  
  /// <summary>
  /// Only the instance that subscribed in Awake unhooks and unbinds; duplicates destroyed in Awake
  /// return here at once.
  /// </summary>
  private void OnDestroy()
  {
    if (_singletone != this)
    {
      return;
    }
    OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
    OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
    OpenIABEventManager.queryInventorySucceededEvent -= onQueryInventorySucceeded;
    OpenIABEventManager.queryInventoryFailedEvent -= onQueryInventoryFailed;
    OpenIABEventManager.purchaseSucceededEvent -= onPurchaseSucceded;
    OpenIABEventManager.purchaseFailedEvent -= onPurchaseFailed;
    OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumePurchaseSucceeded;
    OpenIABEventManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
    OpenIABEventManager.transactionRestoredEvent -= onTransactionRestored;
    OpenIABEventManager.restoreSucceededEvent -= onRestoreSucceeded;
    OpenIABEventManager.restoreFailedEvent -= onRestoreFailed;
    
    OpenIAB.unbindService();
  }

  void Start()
  {
    // AllItems must exist before InitBilling, because the billing-supported callback reaches Init,
    // which reads AllItems.Count.
    _sku = new string[Items.Length];
    AllItems = new Dictionary<string, SkuDetails>(Items.Length);
    
    for (int i = 0; i < Items.Length; i++)
    {
      // Each item keeps the same SKU name in the Google, Amazon and iOS stores.
      OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_GOOGLE, Items[i].Name);
      OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_AMAZON, Items[i].Name);
      OpenIAB.mapSku(Items[i].Name, OpenIAB_iOS.STORE, Items[i].Name);
      _sku[i] = Items[i].Name;
    }
    
    InitBilling();
  }
  
  /// <summary>
  /// Maps one to one by name, with ValentineSaleBonus going to ValentineSaleBouns; any type not
  /// listed falls back to Coins1.
  /// </summary>
  private static ShopTypes GetShopTypeFromPurchaseType(PurchaseType type)
  {
    switch (type)
    {
    case PurchaseType.CoinsPackage1:
      return ShopTypes.Coins1;
    case PurchaseType.CoinsPackage2:
      return ShopTypes.Coins2;
    case PurchaseType.CoinsPackage3:
      return ShopTypes.Coins3;
    case PurchaseType.CoinsPackage4:
      return ShopTypes.Coins4;
    case PurchaseType.ActionFirst:
      return ShopTypes.ActionFirst;
    case PurchaseType.ActionSecond:
      return ShopTypes.ActionSecond;
    case PurchaseType.ActionVip:
      return ShopTypes.ActionVip;
    case PurchaseType.ActionPurse:
      return ShopTypes.ActionPurse;
    case PurchaseType.Action39:
      return ShopTypes.Action39;
    case PurchaseType.Unlimited:
      return ShopTypes.Unlimited;
    case PurchaseType.CoinsPackage5:
      return ShopTypes.Coins5;
    case PurchaseType.CoinsPackage6:
      return ShopTypes.Coins6;
    case PurchaseType.CoinsPackage7:
      return ShopTypes.Coins7;
    case PurchaseType.CoinsPackage8:
      return ShopTypes.Coins8;
    case PurchaseType.Action3:
      return ShopTypes.Action3;
    case PurchaseType.Action4:
      return ShopTypes.Action4;
    case PurchaseType.ActionVip2:
      return ShopTypes.ActionVip2;
    case PurchaseType.CristmasSale:
      return ShopTypes.ChristmasSale;
    case PurchaseType.CristmasSaleBonus:
      return ShopTypes.ChristmasSaleBonus;
    case PurchaseType.ValentineSale:
      return ShopTypes.ValentineSale;
    case PurchaseType.ValentineSaleBonus:
      return ShopTypes.ValentineSaleBouns;
    case PurchaseType.SpringcomeSale:
      return ShopTypes.SpringcomeSale;
    case PurchaseType.SpringcomeSaleBonus:
      return ShopTypes.SpringcomeSaleBonus;
    case PurchaseType.FoolsDaySale:
      return ShopTypes.FoolsDaySale;
    case PurchaseType.FoolsDaySaleBonus:
      return ShopTypes.FoolsDaySaleBonus;
    case PurchaseType.PlantTreeSale:
      return ShopTypes.PlantTreeSale;
    case PurchaseType.PlantTreeSaleBonus:
      return ShopTypes.PlantTreeSaleBonus;
    case PurchaseType.ParentsDay3k:
      return ShopTypes.ParentsDaySale3k;
    case PurchaseType.ParentsDay12k:
      return ShopTypes.ParentsDaySale12k;
    default:
      return ShopTypes.Coins1;
    }
  }
  
  /// <summary>
  /// Returns the Name of the first configured item of the mapped type, or an empty string when none
  /// is configured.
  /// </summary>
  public static string GetNameOfItemFromPurchaseType(PurchaseType type)
  {
    foreach (ShopItem item in _singletone.Items)
    {
      if (item.Type == GetShopTypeFromPurchaseType(type))
      {
        return item.Name;
      }
    }
    return string.Empty;
  }
  
  /// <summary>
  /// Verification covers everything, and only Google store entries add keys; other store types are
  /// skipped. init answers through the billing-supported or not-supported events hooked in Awake.
  /// </summary>
  public static void InitBilling()
  {
    var options = new Options();
    options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
    
    foreach(var item in _singletone.Stores)
    {
      switch (item.Type)
      {
        case StoreTypes.Google:
          options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, item.PublicKey);
          break;
      }
    }
    
    OpenIAB.init(options);
  }
  
  /// <summary>
  /// Queries prices only while AllItems is empty, so once details are loaded, repeated calls send
  /// no new query.
  /// </summary>
  public static void Init()
  {
    if (!_isSupported)
    {
      Debug.LogWarning("========>Init: Payment system NOT SUPPORTED!");
      return;
    }
    if (AllItems.Count == 0)
    {
      OpenIAB.queryInventory(_singletone._sku);
    }
  }
  
  /// <summary>
  /// Lets callers retry setup after a null inventory, since _isPriceLoaded stays false until a
  /// query returns data.
  /// </summary>
  public static void TryInitBilling()
  {
    if (!_isPriceLoaded)
    {
      InitBilling();
    }
  }
  
  #region Event Handlers
  
  private static void onBillingSupported()
  {
    _isSupported = true;
    Init();
  }

  private void onBillingNotSupported(string error)
  {
    Debug.LogWarning("ShopController. Billing not supported: " + error);
    _isSupported = false;
    _purchaseError = error;
  }
  
  private void onQueryInventorySucceeded(Inventory inventory)
  {
    // A null inventory leaves prices marked unloaded so TryInitBilling can retry.
    if (inventory == null)
    {
      _isPriceLoaded = false;
      Debug.Log("onQueryInventorySucceeded: inventory is null");
      return;
    }
    _isPriceLoaded = true;
    
    foreach (var item in _sku)
    {
      // Only SKUs not yet present are added, so a repeat query keeps the first details and avoids
      // a duplicate-key exception.
      if (!AllItems.ContainsKey(item))
      {
        AllItems.Add(item, inventory.GetSkuDetails(item));
        
        if (inventory.GetSkuDetails(item) == null)
        {
          Debug.Log(string.Format("inventory.GetSkuDetails({0}) is Null", item));
        }
        else
        {
          Debug.Log(inventory.GetSkuDetails(item).ToString());
        }
      }
    }

    // Every owned SKU is consumed, so purchases left unconsumed earlier also pass through
    // onConsumePurchaseSucceeded and raise OnItemPurchaseSucceded.
    var purchases = inventory.GetAllOwnedSkus();
    
    Debug.Log("Query inventory succeeded: " + inventory);
    foreach (var item in purchases)
    {
      OpenIAB.consumeProduct(inventory.GetPurchase(item));
      Debug.Log("==> Purchase restored: " + item);
    }
  }
  
  private void onQueryInventoryFailed(string error)
  {
    Debug.LogWarning("Query inventory failed: " + error);
  }
  
  /// <summary>
  /// The success event is raised from the consume callback, not here.
  /// </summary>
  private void onPurchaseSucceded(Purchase purchase)
  {
    OpenIAB.consumeProduct(purchase);
  }
  
  /// <summary>
  /// Reports the type saved by BuyItem, since this callback carries only an error code and text.
  /// </summary>
  private void onPurchaseFailed(int errorCode, string error)
  {
    Debug.LogWarning("Purchase failed: " + error);
    
    if (OnItemPurchaseFailed != null)
    {
      OnItemPurchaseFailed(_currentItem);
    }
  }
  
  /// <summary>
  /// Nothing is built when there are no subscribers. The first item whose Name equals the SKU is
  /// reported, and a SKU matching no item raises no event. Price fields stay at their defaults when
  /// details are missing or null.
  /// </summary>
  private void onConsumePurchaseSucceeded(Purchase purchase)
  {
    Debug.Log("Consume purchase succeded: " + purchase.Serialize());
    if (OnItemPurchaseSucceded != null)
    {
      foreach (var it in Items)
      {
        if (it.Name == purchase.Sku)
        {
          var data = new PurchaseData();
          data.Type = it.Type;
          
          if (AllItems.ContainsKey(it.Name))
          {
            var skuDetails = AllItems[it.Name];
            if (skuDetails != null)
            {
              if (!string.IsNullOrEmpty(skuDetails.Json)) {
                data.ReadDataFromJson(skuDetails.Json);
              }
              else
              {
                data.CurrencyCode = skuDetails.CurrencyCode;
                double priceValue = 0;
                if (double.TryParse(skuDetails.PriceValue, NumberStyles.Float, CultureInfo.InvariantCulture, out priceValue)) {
                  // A price such as "1.99" becomes 1990000 micros.
                  data.PriceInMicros = (long)Math.Round(priceValue * 1000000);
                }
              }
            }
          }
          
          data.TransactionID = purchase.OrderId;
          
          OnItemPurchaseSucceded(data);
          break;
        }
      }
    }
  }
  
  private void onConsumePurchaseFailed(string error)
  {
    Debug.LogWarning("Consume purchase failed: " + error);
  }

  private void onTransactionRestored(string sku)
  {
    Debug.Log("Transaction restored: " + sku);
  }
	
  private void onRestoreSucceeded()
  {
    Debug.Log("Transactions restored successfully");
  }
  
  private void onRestoreFailed(string error)
  {
    Debug.Log("Transaction restore failed: " + error);
  }
  #endregion
  
  /// <summary>
  /// Unsupported billing is reported through OnBillingNotSupported. A type with no configured item,
  /// or a call while a payment is processing, is ignored without a message.
  /// </summary>
  public static void BuyItem(ShopTypes type)
  {
    if (!_isSupported)
    {
      if (OnBillingNotSupported != null)
      {
        OnBillingNotSupported(_purchaseError);
      }
      return;
    }
    if (IsProcessingPayment == false)
    {
      if (_singletone.Items.Any(x => x.Type == type))
      {
        ShopItem itemToBuy = _singletone.Items.FirstOrDefault(x => x.Type == type);
        if (itemToBuy != null)
        {
          _currentItem = type;
          Debug.Log("BuyItem! store name: " + itemToBuy.Name);
          IsProcessingPayment = true;
          OpenIAB.purchaseProduct(itemToBuy.Name, string.Empty);
        }
        else
        {
          Debug.LogError("Unknown shop type: " + type);
        }
      }
    }
  }
  
  /// <summary>
  /// Returns the store's formatted price string for the first matching item with details, or an
  /// empty string before prices load.
  /// </summary>
  public static string GetPriceForItem(ShopTypes type)
  {
    string price = string.Empty;
    if (AllItems != null)
    {
      foreach (ShopItem item in _singletone.Items)
      {
        if (item.Type == type && AllItems.ContainsKey(item.Name) && AllItems[item.Name] != null)
        {
          price = AllItems[item.Name].Price;
          break;
        }
      }
    }

    return price;
  }
  
  /// <summary>
  /// Parses PriceValue of matching items that have details. It returns 0 when nothing matches or
  /// parsing fails, since TryParse sets its out value to 0 on failure.
  /// </summary>
  public static double GetPriceValueForItem(ShopTypes type) {
    double price = 0;
    if (AllItems != null)
    {
      foreach (ShopItem item in _singletone.Items)
      {
        if (item.Type == type && AllItems.ContainsKey(item.Name) && AllItems[item.Name] != null) {
          if (!double.TryParse(AllItems[item.Name].PriceValue, out price)) {
            Debug.LogError(string.Format("cannot parse price for item {0}, priceValue: {1}", item.Name, AllItems[item.Name].PriceValue));
          }
        }
      }
    }
    
    return price;
  }
  
  /// <summary>
  /// The first matching item with details wins; the result is an empty string when prices are not
  /// loaded.
  /// </summary>
  public static string GetCurrencyCodeForItem(ShopTypes type)
  {
    string currencyCode = string.Empty;
    if (AllItems != null)
    {
      foreach (ShopItem item in _singletone.Items)
      {
        if (item.Type == type && AllItems.ContainsKey(item.Name) && AllItems[item.Name] != null)
        {
          return AllItems[item.Name].CurrencyCode;
        }
      }
    }
    return currencyCode;
  }
  
  /// <summary>
  /// Unbinds the billing service on quit as well as in OnDestroy.
  /// </summary>
  void OnApplicationQuit()
  {
    OpenIAB.unbindService();
  }
}
