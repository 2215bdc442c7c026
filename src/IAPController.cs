using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;

/// <summary>
/// Sells a single consumable product: the 3-hint pack.
/// </summary>
public class IAPController : MonoBehaviour, IStoreListener
{
    public System.Action OnInitializedStatusChanged;
    public System.Action OnProcessingEnded;

    public static string kProductID3Hints = "com.selnodor.blicke.3hints";

    /// <summary>
    /// Static, so the store connection is shared across instances and survives scene reloads.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private PurchaseFailureReason? purchaseFailureReason = null;

    private bool isProcessing = false;


    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Setup is asynchronous. The result arrives in OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductID3Hints, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }
    public bool Buy3Hints()
    {
        return BuyProductID(kProductID3Hints);
    }

    /// <summary>
    /// Returns null when the store is not ready or the product cannot be bought.
    /// </summary>
    public string Get3HintsPrice()
    {
        string priceString = null;

        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(kProductID3Hints);
            if (product != null && product.availableToPurchase)
            {
                priceString = product.metadata.localizedPriceString;
            }
        }

        return priceString;
    }

    bool BuyProductID(string productId)
    {
        bool ok = false;
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // The old failure is cleared so the menu does not show a stale error. isProcessing
                // stays true until ProcessPurchase or OnPurchaseFailed.
                ClearPurchaseFailureReason();
                isProcessing = true;
                m_StoreController.InitiatePurchase(product);

                ok = true;
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }

        return ok;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if (OnInitializedStatusChanged != null)
        {
            OnInitializedStatusChanged();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing has failed to initialize. Check InitializationFailureReason for more information.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Purchases of any other product still end the processing state below.
        if (String.Equals(args.purchasedProduct.definition.id, kProductID3Hints, StringComparison.Ordinal))
        {
            Debug.Log("3 Hints has been successfully purchased!");

            Singleton<MyApplication>.Instance.logController.LogEvent("Interação", "Comprou Hint");
            Singleton<MyApplication>.Instance.hintController.EarnBoughtHint();
        }

        isProcessing = false;
        if (OnProcessingEnded != null)
        {
            OnProcessingEnded();
        }

        ClearPurchaseFailureReason();

        // Complete tells Unity IAP the purchase is delivered. Hints were already granted above.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // Kept until cleared, so the menu can read it on its next Refresh.
        purchaseFailureReason = failureReason;

        isProcessing = false;
        if (OnProcessingEnded != null)
        {
            OnProcessingEnded();
        }
    }

    public void ClearPurchaseFailureReason()
    {
        purchaseFailureReason = null;
    }

    public PurchaseFailureReason? GetPurchaseFailureReason()
    {
        return purchaseFailureReason;
    }

    public bool IsProcessing()
    {
        return isProcessing;
    }

    IEnumerator InitiatePurchaseAfterDelay(Product product, float delay)
    {
        yield return new WaitForSeconds(delay);
        m_StoreController.InitiatePurchase(product);
    }
}
