/*
 * Wraps Unity IAP in a lazily created singleton that the purchasing system calls back through
 * IStoreListener. InitInAppPurchase registers six consumable products and starts asynchronous
 * initialization. OnInitialized then stores the controller and extensions, raises
 * OnInitializedCallback and caches each product's localized price for GetPriceStrings. A purchase
 * started with InitiatingPurchase comes back through ProcessPurchase, which checks the receipt, or
 * through OnPurchaseFailed, which separates user cancellation from other failures. Results reach
 * callers only through the public delegate fields, and each is invoked only if set.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class UnityInAppPurchaseManager : IStoreListener
{
    public delegate void BoolCallback(bool isSuccess);
    public delegate void StringCallback(string productId);
    public delegate void VoidCallback();

    /// <summary>
    /// Held in a static field and created on the first GetSharedInstance call, so it is not tied to
    /// any scene.
    /// </summary>
    static UnityInAppPurchaseManager _sharedInstance;

    IStoreController _storeController;
    IExtensionProvider _extensions;

    /// <summary>
    /// Set only in OnInitialized. Callers should check it before InitiatingPurchase or
    /// ProcessAppleRestore, because the fields those use are unset until then.
    /// </summary>
    bool _isInAppInitialized = false;

    public StringCallback PurchaseSuccessCallback;
    public VoidCallback OnInitializedCallback;

    public VoidCallback VelificationFailedCallback;
    public VoidCallback PurchaseFailedCallback;
    public VoidCallback PurchaseCanceledCallback;

    public BoolCallback RestoreCallback;

    /// <summary>
    /// Maps each product id to the store's localized price string; filled in OnInitialized.
    /// </summary>
    public Dictionary<string, string> _priceDict = new Dictionary<string, string>();

    public static UnityInAppPurchaseManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            _sharedInstance = new UnityInAppPurchaseManager();
        }

        return _sharedInstance;
    }

    public void InitInAppPurchase()
    {
        // Each product uses the same id on Google Play and the Apple App Store, and
        // Constants._productId must hold at least six entries.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(Constants._productId[0], ProductType.Consumable, new IDs
        {
            {Constants._productId[0], GooglePlay.Name },
            {Constants._productId[0], AppleAppStore.Name }
        });
        builder.AddProduct(Constants._productId[1], ProductType.Consumable, new IDs
        {
            {Constants._productId[1], GooglePlay.Name },
            {Constants._productId[1], AppleAppStore.Name }
        });
        builder.AddProduct(Constants._productId[2], ProductType.Consumable, new IDs
        {
            {Constants._productId[2], GooglePlay.Name },
            {Constants._productId[2], AppleAppStore.Name }
        });
        builder.AddProduct(Constants._productId[3], ProductType.Consumable, new IDs
        {
            {Constants._productId[3], GooglePlay.Name },
            {Constants._productId[3], AppleAppStore.Name }
        });
        builder.AddProduct(Constants._productId[4], ProductType.Consumable, new IDs
        {
            {Constants._productId[4], GooglePlay.Name },
            {Constants._productId[4], AppleAppStore.Name }
        });
        builder.AddProduct(Constants._productId[5], ProductType.Consumable, new IDs
        {
            {Constants._productId[5], GooglePlay.Name },
            {Constants._productId[5], AppleAppStore.Name }
        });
        // Initialization is asynchronous; the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extentions)
    {
        _storeController = controller;
        _extensions = extentions;

        _isInAppInitialized = true;
        // This callback runs before the price cache below is filled, so a GetPriceStrings call
        // made inside it returns null.
        if (OnInitializedCallback != null)
            OnInitializedCallback();

        foreach (Product product in _storeController.products.all)
        {
            // Dictionary.Add throws on a repeated id, so the cache is filled once per instance.
            _priceDict.Add(product.definition.id, product.metadata.localizedPriceString);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log(error);
    }

    /// <summary>
    /// Returns null for any id not in the cache, including every lookup made before initialization.
    /// </summary>
    public string GetPriceStrings(string productId)
    {
        Debug.Log(productId);
        if (_priceDict.ContainsKey(productId))
        {
            Debug.Log("Contains");
            return _priceDict[productId];
        }
        else
        {
            Debug.Log("Does not exist product id");

            return null;
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;

        // Checks the receipt locally against the store key data and the app's bundle identifier;
        // Validate throws IAPSecurityException when the receipt fails the check.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.bundleIdentifier);

        try
        {
            IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        if (validPurchase)
        {
            Debug.Log("Purchase Success : " + e.purchasedProduct.definition.id);

            if (PurchaseSuccessCallback != null)
                PurchaseSuccessCallback(e.purchasedProduct.definition.id);
            
        }

        else
        {
            if (VelificationFailedCallback != null)
                VelificationFailedCallback();
        }
        

        // Complete is returned for valid and invalid receipts alike, which tells Unity IAP the
        // transaction is finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase Failed : " + i.definition.id + " || " + p);

        // User cancellation gets its own callback; every other failure reason goes to
        // PurchaseFailedCallback.
        switch(p)
        {
            case PurchaseFailureReason.UserCancelled:
                if (PurchaseCanceledCallback != null)
                    PurchaseCanceledCallback();
                break;
            default:
                if (PurchaseFailedCallback != null)
                    PurchaseFailedCallback();
                break;
        }
    }

    public void InitiatingPurchase(string productId)
    {
        _storeController.InitiatePurchase(productId);
    }

    /// <summary>
    /// Asks the Apple extension to restore earlier transactions and passes its success flag to
    /// RestoreCallback.
    /// </summary>
    public void ProcessAppleRestore()
    {
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            Debug.Log("Restore : " + result);
            if (result)
            {
                if (RestoreCallback != null)
                    RestoreCallback(true);
            }

            else
            {
                if (RestoreCallback != null)
                    RestoreCallback(false);
            }
        });
    }

    public bool GetIsInAppInitialized()
    {
        return _isInAppInitialized;
    }
}
