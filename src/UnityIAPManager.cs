using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Real-money purchases through Unity IAP. Product ids are the PlayFab item ids; a completed
/// purchase is validated by PlayFabController and the result is told through PurchaseSuccess /
/// PurchaseFailed and the Popup. Persists across scenes.
/// </summary>
public class UnityIAPManager : MonoBehaviour, IStoreListener
{
    public static UnityIAPManager unityiap_manager;

    public delegate void IAPAction();
    public static event IAPAction PurchaseSuccess;
    public static event IAPAction PurchaseFailed;

    public IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Non-consumables: ads off, and double credits (which also turns ads off).
    /// </summary>
    public string disable_adsID = "da001";
    public string doubleCoins = "dc001";
    /// <summary>
    /// Consumable currency packs.
    /// </summary>
    public List<string> bundleIDs = new List<string> { "cb000", "cb001", "gb000", "gb001" };

    private void Awake()
    {
        if (unityiap_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            unityiap_manager = this;
        }
        else if (unityiap_manager != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (unityiap_manager == this && controller == null)
        {
            InitializePurchasing();
        }
    }

    private void InitializePurchasing()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in bundleIDs)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        builder.AddProduct(disable_adsID, ProductType.NonConsumable);
        builder.AddProduct(doubleCoins, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return controller != null && extensions != null;
    }

    /// <summary>
    /// Starts buying the product; the store answers in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void OnPurchaseClicked(string productId)
    {
        if (!IsInitialized())
        {
            print("IAP not initialized, cannot buy " + productId);
            TellFailed();
            return;
        }
        Product product = controller.products.WithID(productId);
        if (product != null)
        {
            print("Purchasing " + productId);
            controller.InitiatePurchase(productId);
        }
        else
        {
            print("Product " + productId + " not available");
            TellFailed();
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        print("IAP initialized");
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        print("IAP initialization failed: " + error);
    }

    /// <summary>
    /// A paid purchase: PlayFab validates the receipt and grants the item, then the result is
    /// shown.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        print("Purchase complete: " + e.purchasedProduct.definition.id);
        PlayFabController.playfab_control.ValidatePurchase(e, Platform(e.purchasedProduct.receipt), PlayFabController.GA_EVENT_ITEMTYPE.rmPurchase.ToString());
        if (PurchaseSuccess != null)
        {
            PurchaseSuccess();
        }
        if (Popup.p != null)
        {
            Popup.p.RMSuccess();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        print("Purchase of " + product.definition.id + " failed: " + failureReason);
        TellFailed();
    }

    private void TellFailed()
    {
        if (PurchaseFailed != null)
        {
            PurchaseFailed();
        }
        if (Popup.p != null)
        {
            Popup.p.RMFailed();
        }
    }

    /// <summary>
    /// "Apple" for an App Store receipt, else "Google" (the receipt's "Store" field).
    /// </summary>
    private static string Platform(string receipt)
    {
        Dictionary<string, object> keys = MiniJSON.Json.Deserialize(receipt) as Dictionary<string, object>;
        return keys != null && keys.ContainsKey("Store") && keys["Store"] as string == "AppleAppStore" ? "Apple" : "Google";
    }
}
