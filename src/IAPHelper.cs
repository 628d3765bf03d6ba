/*
 * Drives Android in-app billing through a Java helper object reached over JNI, and keeps the
 * product and price data the shop reads. Initialize passes the public key and the Unity activity
 * to the helper. The private methods in the Messages region each take a single string, the form of
 * Unity messages sent from native code, and carry the flow onward. The billing-setup message sends
 * ProductIds to SetupProducts, and the products JSON fills Products and raises
 * ProductsLoadedEvent. Purchase results hide the loading indicator and then raise
 * ProductObtainedEvent or log the error. Prices and package values fall back to fixed defaults
 * until products have loaded.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using CyreVex;
using CyreVex.SDK;
using CyreVex.Utilities;
using UnityEngine;
using UnityEngine.Networking;
using Logger = CyreVex.Logger;

/// <summary>
/// Field names of these serializable classes are the JSON keys JsonUtility maps, so renaming one
/// changes what is read or written.
/// </summary>
[Serializable]
public class RemoteIAPItemInfo {
    public string name;
    public int value;
}

[Serializable]
class ValidateRequestInfo {
    public string bundleId;
    public string receiptData;
    public string env;
    public string platform;

    public ValidateRequestInfo(string bundleId, string receiptData, string env, string platform) {
        this.bundleId = bundleId;
        this.receiptData = receiptData;
        this.env = env;
        this.platform = platform;
    }
}

[Serializable]
class ReceiptValidationResponse {
    public int status;
    public string environment;
    public List<ReceiptInfo> latest_receipt_info;
}

[Serializable]
class ReceiptInfo {
    public string product_id;
    public string purchase_date;
    public string purchase_date_ms;
    public string expires_date;
    public string expires_date_ms;
    public bool is_trial_period;
    public bool is_in_intro_offer_period;
}

[Serializable]
public class ProductInfo {
    public int index;
    public string name;
    public float price;
    public string priceFull;
    public string currency;

    /// <summary>
    /// Uses the store's formatted price when present. Otherwise it joins the number and currency
    /// with no space, so 0.99 and "USD" give "0.99USD".
    /// </summary>
    public string GetFullPrice() {
        if (string.IsNullOrEmpty(priceFull)) {
            return price + currency;
        }
        return priceFull;
    }
}

[Serializable]
public class IAPProducts {
    public List<ProductInfo> products;
    public IAPProducts() {
        products = new List<ProductInfo>();
    }
}

public class IAPHelper : SingletonPersistent<IAPHelper> {
    GameInfo gameInfo;

    public StringEvent SubscriptionSuccessEvent;
    public StringEvent SubscriptionExpiredEvent;
    public BasicEvent SubscriptionErrorEvent;

    public BasicEvent ProductsLoadedEvent;
    public StringEvent ProductObtainedEvent;
    public BoolEvent ShowLoadingEvent;
    
    /// <summary>
    /// Product ids to query. Initialize does nothing while this list is empty.
    /// </summary>
    public List<string> ProductIds;
    List<RemoteIAPItemInfo> IAPPackages;
    public bool IsInitialized { get; private set; } = false;
    bool isFinishGetProducts;
    public IAPProducts Products { get; private set; }

    public bool IsFinishGetProducts {
        get { return isFinishGetProducts; }
    }

    private AndroidJavaObject IAPHelperInstance;

    public override void Awake() {
        base.Awake();
        isFinishGetProducts = false;
        IsInitialized = false;
    }

    /// <summary>
    /// Builds a java.lang.String[] of the same length through java.lang.reflect.Array, because the
    /// helper's SetupProducts receives a Java array rather than a C# one.
    /// </summary>
    private AndroidJavaObject javaArrayFromCS(string[] values)
    {
        AndroidJavaClass arrayClass = new AndroidJavaClass("java.lang.reflect.Array");
        AndroidJavaObject arrayObject = arrayClass.CallStatic<AndroidJavaObject>("newInstance", new object[] { new AndroidJavaClass("java.lang.String"), values.Length });
        for (int i = 0; i < values.Length; i++)
        {
            arrayClass.CallStatic("set", arrayObject, i, new AndroidJavaObject("java.lang.String", values[i]));
        }

        return arrayObject;
    }

    /// <summary>
    /// Creates the Java helper once and reuses it. The calling thread is attached to the Java VM
    /// first so the JNI constructor call can run on it.
    /// </summary>
    private AndroidJavaObject GetHelperInstance()
    {
        if (IAPHelperInstance == null)
        {
            AndroidJNI.AttachCurrentThread();
            IAPHelperInstance = new AndroidJavaObject("co.cyrevex.cyrevexsdk.IAPHelper");
        }

        return IAPHelperInstance;
    }

    private void _iap_initialize(string publicKey)
    {
        GetHelperInstance().Call("SetPublicKey", publicKey);
        GetHelperInstance().Call("Initialize", CyreVexSDK.GetUnityActivity());
    }

    private void _iap_resume()
    {
        GetHelperInstance().Call("OnResume");
    }

    private void _iap_buyItem(string itemName)
    {
        GetHelperInstance().Call("BuyItem", itemName);
    }

    /// <summary>
    /// Runs once: IsInitialized is set before the Java call and is reset only when the products
    /// response fails to parse, which lets a later call try again.
    /// </summary>
    public void Initialize(GameInfo gameInfo) {
        if (IsInitialized || ProductIds.Count == 0) {
            return;
        }
        IsInitialized = true;
        this.gameInfo = gameInfo;

        _iap_initialize(gameInfo.ggpPublicKey);
    }

    /// <summary>
    /// Ignored before Initialize. The loading indicator shown here is hidden again by
    /// OnPurchasedItem or OnFailedPayment.
    /// </summary>
    public void OnBuyItem(string itemName) {
        if (!IsInitialized) {
            return;
        }

        ShowLoadingEvent.Raise(true);

        //Sending event
        TrackingManager.Instance.SendEvent("iap_buy_pack", itemName);

        _iap_buyItem(itemName);
    }

    /// <summary>
    /// Returns the store-side index of the named product. It returns -1 before products load, for
    /// an unknown name, or when the lookup throws.
    /// </summary>
    int GetItemIndex(string itemName) {
        if (isFinishGetProducts == false)
            return -1;

        try {
            for (int i = 0, li = Products.products.Count; i < li; i++) {
                if (itemName.Equals(Products.products[i].name)) {
                    return Products.products[i].index;
                }
            }
        }
        catch (Exception ex) {
            Logger.Error(ex.Message, "[IAPHelper]");
        }
        return -1;
    }

    public bool CanMakePayments() {
        return false;
    }

    public void OnRestorePurchases() {
        //Sending event
        TrackingManager.Instance.SendEvent("iap_restore_purchase");
    }

    void OnApplicationPause(bool pauseStatus) {
    }

    public void SetPackages(List<RemoteIAPItemInfo> packages) {
        IAPPackages = packages;
    }

    /// <summary>
    /// Reads the packages given to SetPackages, but only once products have loaded. Before that, or
    /// for an unknown name, the value is 0.
    /// </summary>
    public int GetPackageValue(string packageName) {
        if (isFinishGetProducts == false) return 0;

        for (int i = 0, li = IAPPackages.Count; i < li; i++) {
            if (IAPPackages[i].name.Equals(packageName)) {
                return IAPPackages[i].value;
            }
        }

        return 0;
    }

    public string GetPackagePrice(string packageName) {
        // Shows a fixed default price before products load and for names not in the product list.
        if (isFinishGetProducts == false) return "$3.99";

        for (int i = 0, li = Products.products.Count; i < li; i++) {
            if (Products.products[i].name.Equals(packageName)) {
                return Products.products[i].GetFullPrice();
            }
        }

        return "$3.99";
    }

    #region Messages
    /// <summary>
    /// JsonUtility throws on malformed JSON, and the catch turns that into a null Products so the
    /// failure branch runs.
    /// </summary>
    void OnRequestProductsResponse(string productsJSON) {
        try {
            Products = JsonUtility.FromJson<IAPProducts>(productsJSON);
        }
        catch (Exception ex) {
            Logger.Error(ex.Message);
            Products = null;
        }

        if (Products != null) {
            Logger.Warning("Init success");
            isFinishGetProducts = true;
            ProductsLoadedEvent.Raise();

            //Sending event
            TrackingManager.Instance.SendEvent("iap_initialization_success");
        }
        else {
            // Clearing IsInitialized lets a later Initialize start the billing setup again.
            isFinishGetProducts = false;
            IsInitialized = false;
            Logger.Error("Something Wrong. Data Response: " + productsJSON);

            //Sending event
            TrackingManager.Instance.SendEvent("iap_initialization_failed", productsJSON);
        }
    }

    void OnPurchasedItem(string itemName) {
        ShowLoadingEvent.Raise(false);

        //Sending event
        TrackingManager.Instance.SendEvent("iap_success_payment", itemName);

        ProductObtainedEvent.Raise(itemName);
    }

    void OnFailedPayment(string error) {
        //Sending event
        TrackingManager.Instance.SendEvent("iap_failed_payment", error);

        ShowLoadingEvent.Raise(false);
        Logger.Error("[IAP]Error: " + error);
    }

    /// <summary>
    /// The product query is sent only on this setup message, using ProductIds as they are at that
    /// moment; the status string is not checked.
    /// </summary>
    void OnBillingClientSetupFinished(string status) {
        Logger.Info("OnBillingClientSetupFinished");
        GetHelperInstance().Call("SetupProducts", javaArrayFromCS(ProductIds.ToArray()));
    }
    #endregion
}
