/*
 * Sells coins and crystals through either the Google or the Amazon in-app store, picked by
 * Settings.currentBuild. OnEnable subscribes to the chosen store manager's events and calls
 * InitShop, which collects the store-specific ids from listProducts, disables their buttons and
 * starts the store's product query. When the store reports its available ids, they go into
 * arrAmazonProducts and Init re-enables the matching buttons. BuyProductWithId starts a purchase
 * behind a short lock, and the success callbacks credit the product through OnProductBuySuccess.
 * Google purchases reported by the inventory query are queued in _consumeSkus and consumed one by
 * one, with retries capped by _endurance.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class BankController : MonoBehaviour
{
    private const string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    /// <summary>
    /// Cap on consume retries: once _failedConsumCount reaches 8, the failure handlers stop
    /// re-requesting consumption. The count resets only when a consume succeeds and leaves the
    /// queue empty.
    /// </summary>
    private const int _endurance = 8;

    /// <summary>
    /// Set in Awake, so it refers to the last BankController that woke.
    /// </summary>
    public static BankController instance;
    /// <summary>
    /// Set first from the caller's amounts in BuyProductWithId, then overwritten by the matching
    /// product in OnProductBuySuccess. If no product matches the purchased id, the caller's amounts
    /// from the last purchase are credited instead.
    /// </summary>
    private int _goldToAdd;
    private int _crystalsToAdd;
    /// <summary>
    /// Google product ids still waiting to be consumed. Ids are appended without checking for
    /// repeats, and each consume success removes one occurrence.
    /// </summary>
    private List<string> _consumeSkus = new List<string>();
    /// <summary>
    /// Store-specific ids built from listProducts in InitShop, in the same order, and sent with
    /// every store query.
    /// </summary>
    private List<string> _listInAppsId = new List<string>();
    private int _failedConsumCount = 0;

    /// <summary>
    /// While true, BuyProductWithId ignores requests. It is set when a purchase starts, and cleared
    /// by InternetLockDisable after 3 seconds or by any store callback.
    /// </summary>
    public bool internetBlock = false;
    public AudioClip soundBuyCoins;
    public List<ProductInfo> listProducts = new List<ProductInfo>();


    /// <summary>
    /// Available product ids from whichever store is active. It is null until the first query
    /// result, and Init matches buttons against it.
    /// </summary>
    string[] arrAmazonProducts;
    private void Awake()
    {
        instance = this;
        // Starting null makes the first OnEnable run InitShop.
        arrAmazonProducts = null;
    }

    void Start()
    {
        HOTween.Init(false, false, false);
    }

    private void InitShop()
    {
        _listInAppsId.Clear();
        foreach (ProductInfo item in listProducts)
        {
            if (Settings.currentBuild == TypeBuild.GoogleRelease)
            {
                _listInAppsId.Add(item.ProductIdGoogle);
            }
            else
            {
                _listInAppsId.Add(item.ProductIdAmazone);
            }
            // Buttons stay disabled until Init finds the product among the ids the store reports
            // as available.
            item.BtnDisable(true);
        }

        // With no products, no store request is made, so no callbacks follow and no button is
        // re-enabled.
        if (_listInAppsId.Count == 0)
        {
            Debug.LogError("Bank inapps list is empty");
            return;
        }
        if (Settings.currentBuild == TypeBuild.GoogleRelease)
        {
            // On Google the query happens later: init leads to billingSupportedEvent, which
            // queries the inventory.
            GoogleIAB.init(key);
        }
        else
        {
            Debug.Log("init amazon");
            AmazonIAP.initiateItemDataRequest(_listInAppsId.ToArray());
        }
        Debug.Log("amount in-apps = " + _listInAppsId.Count);
    }

    void OnEnable()
    {
        // Cleared so that a lock left over from before the component was disabled cannot block
        // purchases.
        internetBlock = false;

        Debug.Log("Enable");
        if (Settings.currentBuild == TypeBuild.GoogleRelease)
        {
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;               
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;  
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;  
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;  
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;  
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;                           
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;                                   
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;             
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        }
        else
        {
            AmazonIAPManager.onSdkAvailableEvent += amazonSdkAvailableEvent;                               
            AmazonIAPManager.onGetUserIdResponseEvent += amazonGetUserIdResponseEvent;                    
            AmazonIAPManager.itemDataRequestFinishedEvent += amazonItemDataRequestFinishedEvent;          
            AmazonIAPManager.itemDataRequestFailedEvent += amazonItemDataRequestFailedEvent;              
            AmazonIAPManager.purchaseSuccessfulEvent += amazonPurchaseSuccessfulEvent;                    
            AmazonIAPManager.purchaseFailedEvent += amazonFailedEvent;
        }

        // InitShop reruns whenever the store has not yet returned any available ids, so
        // re-enabling retries the query. Once arrAmazonProducts has entries, re-enabling keeps the
        // current button state.
        if (_listInAppsId.Count == 0)
        {
            InitShop();
        }
        else
        {
            if (arrAmazonProducts == null || arrAmazonProducts.Length == 0) InitShop();
        }
    }

    /// <summary>
    /// Unsubscribes exactly the set added in OnEnable, so handlers on a disabled controller do not
    /// fire.
    /// </summary>
    void OnDisable()
    {
        StopCoroutine(InternetLockDisable());

        if (Settings.currentBuild == TypeBuild.GoogleRelease)
        {
            GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;                    
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;              
            GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;      
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;            
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;  
            GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;                  
            GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;                        
            GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;    	
            GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;          	
        }
        else
        {
            AmazonIAPManager.onSdkAvailableEvent -= amazonSdkAvailableEvent;
            AmazonIAPManager.onGetUserIdResponseEvent -= amazonGetUserIdResponseEvent;
            AmazonIAPManager.itemDataRequestFinishedEvent -= amazonItemDataRequestFinishedEvent;
            AmazonIAPManager.itemDataRequestFailedEvent -= amazonItemDataRequestFailedEvent;
            AmazonIAPManager.purchaseSuccessfulEvent -= amazonPurchaseSuccessfulEvent;
            AmazonIAPManager.purchaseFailedEvent -= amazonFailedEvent;
        }
    }

    /// <summary>
    /// Compares each product's ProductIdGoogle with every id in arrAmazonProducts and enables the
    /// first match. For example, with ["coins_100"] returned, only the product whose
    /// ProductIdGoogle is "coins_100" is enabled. Both callers assign arrAmazonProducts before
    /// calling.
    /// </summary>
    private void Init()
    {
        Debug.Log("Start init");
        foreach (ProductInfo item in listProducts)
        {
            for (int j = 0; j < arrAmazonProducts.Length; j++)
            {
                Debug.Log("!!!!" + arrAmazonProducts[j]);

                if (item.ProductIdGoogle == arrAmazonProducts[j])
                {
                    item.BtnDisable(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The id goes to the store unchanged, so the caller must pass the id of the active store.
    /// </summary>
    public void BuyProductWithId(string id, int amountCoins, int amountCrystals)
    {
        if (internetBlock)
            return;

        _goldToAdd = amountCoins;
        _crystalsToAdd = amountCrystals;

        Debug.Log("preparing to purchase product: " + id);
        if (Settings.currentBuild == TypeBuild.GoogleRelease)
        {
            GoogleIAB.purchaseProduct(id);
        }
        else
        {
            AmazonIAP.initiatePurchaseRequest(id);
        }

        // The lock is set after the request, and the coroutine lifts it after 3 seconds even if
        // the store never answers.
        internetBlock = true;
        StartCoroutine(InternetLockDisable());
    }

    IEnumerator InternetLockDisable()
    {
        yield return new WaitForSeconds(3);
        internetBlock = false;
        Debug.Log("InternetLock = disable");
    }

    /// <summary>
    /// Looks up the product by the active store's id and adds its amounts to the totals saved in
    /// ProtectedPrefs. For example, 250 stored coins plus an AmountCoins of 100 sets
    /// Settings.CoinsCount to 350. Needs IndicatorsMoneyWindow.instance to exist for the label
    /// refresh.
    /// </summary>
    private void OnProductBuySuccess(string nameItem)
    {
        foreach (ProductInfo item in listProducts)
        {
            if (Settings.currentBuild == TypeBuild.GoogleRelease)
            {
                if (item.ProductIdGoogle == nameItem)
                {
                    _goldToAdd = item.AmountCoins;
                    _crystalsToAdd = item.AmountCrystals;
                    break;
                }
            }
            else if (item.ProductIdAmazone == nameItem)
            {
                _goldToAdd = item.AmountCoins;
                _crystalsToAdd = item.AmountCrystals;
                break;
            }
        }
        Debug.Log("BuySuccess");
        Settings.CoinsCount = ProtectedPrefs.LoadInt("CoinsCount_") + _goldToAdd;
        Settings.CrystalCount = ProtectedPrefs.LoadInt("CrystalCount_") + _crystalsToAdd;
        IndicatorsMoneyWindow.instance.UpdateLabelCoinsAndCrystal();
    }


    /// <summary>
    /// false hides LoadingWindow only if an instance exists; true asks WindowManager to show it.
    /// </summary>
    public void SetEnableIndictatorLoading(bool onLoading)
    {
        if (!onLoading)
        {
            if (LoadingWindow.instance == null)
                return;

            LoadingWindow.instance.Hide();
        }
        else
        {
            WindowShowParams _showParams = new WindowShowParams(true);
            WindowManager.instance.ShowWindow(typeof(LoadingWindow), _showParams);
        }
    }

    public void PlaySoundBuyProduct()
    {
        if (soundBuyCoins != null)
        {
        }
    }

    #region Google

    /// <summary>
    /// Fires after GoogleIAB.init and queries every listed id; the answer arrives in
    /// queryInventorySucceededEvent or queryInventoryFailedEvent.
    /// </summary>
    void billingSupportedEvent()
    {
        Debug.Log("DebInfo billingSupportedEvent");
        GoogleIAB.queryInventory(_listInAppsId.ToArray());
    }

    void billingNotSupportedEvent(string error)
    {
        Debug.LogWarning("DebInfo billingNotSupportedEvent: " + error);
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // The sku ids returned by the query become the available list used by Init.
        arrAmazonProducts = skus.Select(x => x.productId).ToArray();
        string freshSkus = System.String.Join(", ", arrAmazonProducts);
        string purchasesList = System.String.Join(", ", purchases.Select(x => x.productId).ToArray());
        string result =string.Format("queryInventorySucceededEvent;    Purchases: [{0}], Skus: [{1}]", purchasesList, freshSkus);
        Debug.Log("DebInfo " + result);
        // Purchases the inventory reports are queued and consumption starts with the first one;
        // consumePurchaseSucceededEvent carries the chain through the rest.
        foreach (GooglePurchase purchase in purchases)
        {
            _consumeSkus.Add(purchase.productId);
        }
        if (_consumeSkus.Any()) //Есть покупки которые не подтвердились, подтверждаем их
        {
            GoogleIAB.consumeProduct(_consumeSkus.First());
        }
        // Runs whether or not anything was queued, so buttons are enabled as soon as the sku list
        // arrives.
        Init();
    }

    void queryInventoryFailedEvent(string error)
    {
        Debug.LogWarning("DebInfo Google: queryInventoryFailedEvent: " + error);
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("DebInfo purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("DebInfo Google: purchaseSucceededEvent: " + purchase);
        // Credits first, then consumes, so the same consumable product can be bought again.
        OnProductBuySuccess(purchase.productId);
		
		GoogleIAB.consumeProduct(purchase.productId);
		
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void purchaseFailedEvent(string error)
    {
        Debug.LogWarning("purchaseFailedEvent: " + error);
        // Also retries a pending consume with the last queued id, but does not raise
        // _failedConsumCount.
        if (_consumeSkus.Any() && _failedConsumCount < _endurance)
        {
            GoogleIAB.consumeProduct(_consumeSkus.Last());
        }
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    /// <summary>
    /// Advances the queue. For example, with [a, b] queued, consuming a removes it and requests b;
    /// consuming b empties the queue and resets the failure count. A consume started from
    /// purchaseSucceededEvent also lands here, and List.Remove does nothing when the id is not
    /// queued.
    /// </summary>
    void consumePurchaseSucceededEvent(GooglePurchase consumedPurchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + consumedPurchase);
        _consumeSkus.Remove(consumedPurchase.productId);
        if (_consumeSkus.Any()) //Есть еще покупки которые не подтвердились
        {
            GoogleIAB.consumeProduct(_consumeSkus.First());
        }
        else //Все покупки подтверждены
        {
            _failedConsumCount = 0;
        }
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    void consumePurchaseFailedEvent(string error)
    {
        Debug.LogWarning("consumePurchaseFailedEvent: " + error);
        // Each failure counts toward the cap and retries with the last queued id. At a count of 7
        // the next failure makes it 8, and 8 < 8 fails, so retries stop.
        _failedConsumCount++;
        if (_consumeSkus.Any() && _failedConsumCount < _endurance)
        {
            GoogleIAB.consumeProduct(_consumeSkus.Last());
        }
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }
    #endregion
    #region Amazon

    private void amazonSdkAvailableEvent(bool isSandboxMode)
    {
        Debug.Log("Amazon SDK available in sandbox mode: " + isSandboxMode);
        // Unsubscribes itself, so the extra item data request is made at most once per enable;
        // OnEnable subscribes it again.
        AmazonIAPManager.onSdkAvailableEvent -= amazonSdkAvailableEvent;
        AmazonIAP.initiateItemDataRequest(_listInAppsId.ToArray());
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonGetUserIdResponseEvent(string userId)
    {
        Debug.Log("Amazon: User: " + userId);
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonItemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableSkus)
    {
        try
        {
            // Copies the available skus into arrAmazonProducts in order; unavailable skus are only
            // logged. An empty result leaves a zero-length array, which makes the next OnEnable
            // rerun InitShop.
            string[] avaibleSkus = availableSkus.Select(x => x.sku).ToArray();
            string freshSkus = System.String.Join(", ", avaibleSkus);
            string unAvaibleSkus = System.String.Join(", ", unavailableSkus.ToArray());
            string debugString = string.Format("Item data request finished;    Unavailable skus: [{0}], Available skus: [{1}]", unAvaibleSkus, freshSkus);
            Debug.Log(debugString);
            arrAmazonProducts = new string[availableSkus.Count];
            int i = 0;
            Debug.Log("Resault arr dostupnih products:");
            foreach (AmazonItem item in availableSkus)
            {
                arrAmazonProducts[i] = item.sku;
                i++;
                Debug.Log(item.sku);
            }
        }
        finally
        {

        }
        Init();
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonItemDataRequestFailedEvent()
    {
        Debug.LogWarning("Amamzon: Item data request failed.");
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonPurchaseSuccessfulEvent(AmazonReceipt amazonReceipt)
    {
        Debug.Log("Amazon: purchaseSuccessfulEvent: " + amazonReceipt);
        // Credits by the receipt's sku; Amazon purchases have no consume step here.
        OnProductBuySuccess(amazonReceipt.sku);
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonFailedEvent(string error)
    {
        Debug.LogWarning("purchaseFailedEvent: " + error);
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    /// <summary>
    /// Only clears the loading indicator and the lock; it credits nothing.
    /// </summary>
    private void amazonPurchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> newEntitlements)
    {
        Debug.Log("amazonPurchaseUpdatesRequestSuccessfulEvent");
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }

    private void amazonPurchaseUpdatesRequestFailedEvent()
    {
        Debug.LogWarning("Amazon: Purchase updates request failed.");
        SetEnableIndictatorLoading(false);
        internetBlock = false;
    }
    #endregion
}
