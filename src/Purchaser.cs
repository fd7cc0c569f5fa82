/*
 * Sets up and starts in-app purchases with Unity IAP. Start registers seven products and asks the
 * store to initialise, and OnInitialized keeps the controller in static fields shared by every
 * instance. Each Buy method goes through BuyProductID, which starts a purchase only when the store
 * is ready and the product can be bought. The store then calls back either ProcessPurchase, which
 * hands the product id to the matching ShopManager success handler, or OnPurchaseFailed or
 * OnInitializeFailed, which only log.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: gem packs 2 to 6 (consumable) and extra stories 3 and 4 (non-consumable). A purchase
/// only starts here; the store's answer decides whether ShopManager's success handler runs.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake, so it points at the most recently woken instance.
    /// </summary>
    public static Purchaser Instance;

    static IStoreController storeController;
    static IExtensionProvider storeExtensionProvider;

    public const string productGemPack2 = "gem_pack_2";
    public const string productGemPack3 = "gem_pack_3";
    public const string productGemPack4 = "gem_pack_4";
    public const string productGemPack5 = "gem_pack_5";
    public const string productGemPack6 = "gem_pack_6";
    public const string productExtraStory3 = "extra_story_3";
    public const string productExtraStory4 = "extra_story_4";

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Initialisation is requested only while no controller has been received, so an instance
        // started after OnInitialized has run reuses the existing store.
        if (storeController == null)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(productGemPack2, ProductType.Consumable);
            builder.AddProduct(productGemPack3, ProductType.Consumable);
            builder.AddProduct(productGemPack4, ProductType.Consumable);
            builder.AddProduct(productGemPack5, ProductType.Consumable);
            builder.AddProduct(productGemPack6, ProductType.Consumable);
            // The two stories are non-consumable, so the store treats each as owned once bought,
            // unlike the gem packs, which can be bought again.
            builder.AddProduct(productExtraStory3, ProductType.NonConsumable);
            builder.AddProduct(productExtraStory4, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }
    }

    public void BuyConsumableGemPack2() { BuyProductID(productGemPack2); }
    public void BuyConsumableGemPack3() { BuyProductID(productGemPack3); }
    public void BuyConsumableGemPack4() { BuyProductID(productGemPack4); }
    public void BuyConsumableGemPack5() { BuyProductID(productGemPack5); }
    public void BuyConsumableGemPack6() { BuyProductID(productGemPack6); }
    public void BuyNonConsumableExtraStory3() { BuyProductID(productExtraStory3); }
    public void BuyNonConsumableExtraStory4() { BuyProductID(productExtraStory4); }

    void BuyProductID(string productId)
    {
        if (storeController == null)
        {
            Debug.Log("Purchase of " + productId + " failed: the store is not initialised");
            return;
        }
        Product product = storeController.products.WithID(productId);
        // WithID gives null for an id the controller does not know. A known product can still be
        // unavailable, and in both cases the method only logs.
        if (product == null || !product.availableToPurchase)
        {
            Debug.Log("Purchase of " + productId + " failed: the product is not available");
            return;
        }
        storeController.InitiatePurchase(product);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("The store could not be initialised: " + error);
    }

    /// <summary>
    /// A paid purchase: the matching success handler gives what was bought.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // The case labels are the same constants registered in Start, so each id bought maps to
        // one handler.
        switch (e.purchasedProduct.definition.id)
        {
            case productGemPack2: GM.gm.shopm.SuccessBuyGemPack2(); break;
            case productGemPack3: GM.gm.shopm.SuccessBuyGemPack3(); break;
            case productGemPack4: GM.gm.shopm.SuccessBuyGemPack4(); break;
            case productGemPack5: GM.gm.shopm.SuccessBuyGemPack5(); break;
            case productGemPack6: GM.gm.shopm.SuccessBuyGemPack6(); break;
            case productExtraStory3: GM.gm.shopm.SuccessBuyExtraStory3(); break;
            case productExtraStory4: GM.gm.shopm.SuccessBuyExtraStory4(); break;
        }
        // Complete tells Unity IAP the purchase has been granted, so it is not sent to
        // ProcessPurchase again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + (product == null ? "an unknown product" : product.definition.id) + " failed: " + reason);
    }
}
