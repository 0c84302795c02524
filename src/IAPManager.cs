/*
 * Runs the game's in-app purchases as a MonoBehaviour. Start hooks the purchase plugin's events,
 * uses PlayerPrefs to decide whether to ask for a transaction restore, and queries store items;
 * their prices arrive later in _iapStorePriceData. A coroutine separately fills _iapStoreData,
 * keyed by lowercase product id, once StoreDataManager is ready. Purchases go through BuyProduct,
 * which is reached directly, from the two-item recommend popups or from the one-time recommend
 * popup; it raises _isPurchaseTransactionning and shows a loading popup. The plugin's pending
 * callback then delivers currency and items, while the failed and cancelled callbacks show an
 * error, and Update times out a purchase that gets no answer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

using Zenmetor.Plugins.AInAppPurchase;

public class IAPManager : MonoBehaviour
{
    #region Private Fields
    /// <summary>
    /// Seconds between Update polls while combat is not paused; TIMEOUT_TIME below counts those
    /// polls rather than seconds.
    /// </summary>
    private const float UPDATE_TIME = 3.0f;
    /// <summary>
    /// With the check "_timeOut &gt; TIMEOUT_TIME" and 3-second polls, a pending purchase is
    /// dropped on the 12th poll, when the counter has reached 11, so about 36 seconds after it
    /// started.
    /// </summary>
    private const int TIMEOUT_TIME = 10;

    /// <summary>
    /// Language-specific store table from StoreDataManager; ClearStoreDataList walks its rows and
    /// it is null until InitIapStoreData has run.
    /// </summary>
    private StoreDataList _storeDataList;
    /// <summary>
    /// IAP store rows keyed by their IapId in lowercase. It stays null until InitIapStoreData
    /// finishes, and most lookups below index it directly, so an unknown id throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, StoreData> _iapStoreData;
	/// <summary>
	/// Localized price strings keyed by the SKU exactly as the store reported it; created and
	/// filled in HandleStoreItemsReceived.
	/// </summary>
	private Dictionary<string, string> _iapStorePriceData;
    /// <summary>
    /// Searched by IsProductValid; while it is null every product id counts as invalid.
    /// </summary>
    private CInAppPurchaseProduct[] _validProductList;
    /// <summary>
    /// Counts polls, or frames while combat is paused, since the current purchase began; Update
    /// resets it when no purchase is pending.
    /// </summary>
    private int _timeOut;
    /// <summary>
    /// Accumulates Time.deltaTime between unpaused polls; it is reset to zero each time it passes
    /// UPDATE_TIME.
    /// </summary>
    private float _time;
    /// <summary>
    /// Time.realtimeSinceStartup recorded at the last BuyProduct; the Callback_* methods subtract
    /// it to report elapsed seconds.
    /// </summary>
    private float _iapTime;
    /// <summary>
    /// Static master switch; Update does nothing at all while it is false.
    /// </summary>
    public static bool _isIapOn;
    private bool _isSymbolSent;
    /// <summary>
    /// True from BuyProduct until a plugin callback clears it or Update times it out.
    /// </summary>
    public bool _isPurchaseTransactionning;
    /// <summary>
    /// Product ids chosen by the recommend popups; BuyPreferedProduct and BuyPreferedProduct2 buy
    /// them after a button tap.
    /// </summary>
    private string _preferedIapProductId;
    private string _preferedIapProductId2;
    /// <summary>
    /// Set by TryShowIapOneTimeRecommend and bought by BuyOneTimeRecommendIap.
    /// </summary>
    private string _oneTimeRecommendIapId;
    /// <summary>
    /// Table that maps a most-consumed product id to a recommended id, with a default; read by
    /// GetIapPopupIapId.
    /// </summary>
    public IapPopupDataBase _iapPopupDataBase;
    /// <summary>
    /// Table that maps a last-bought id to a recommended id, plus the percentage used as the
    /// threshold in ShouldShowIapOneTimeRecommend.
    /// </summary>
    public IapOneTimeRecommendDataBase _iapOneTimeRecommendDataBase;

    /// <summary>
    /// Product ids registered with ICInAppPurchase in Start and matched against receipt SKUs in
    /// HandlePurchasePending. Entries line up by index with IAP_USD_LIST, so both arrays must keep
    /// the same order and length (twenty entries each).
    /// </summary>
    private string[] IAP_PRODUCT_LIST = {"com.zenmetor.ewarriors2.HC_10",
        "com.zenmetor.ewarriors2.HC_20",
        "com.zenmetor.ewarriors2.HC_30",
        "com.zenmetor.ewarriors2.HC_40",
        "com.zenmetor.ewarriors2.HC_50",
        "com.zenmetor.ewarriors2.HC_60",
        "com.zenmetor.ewarriors2.SC_10",
        "com.zenmetor.ewarriors2.SC_20",
        "com.zenmetor.ewarriors2.SC_30",
        "com.zenmetor.ewarriors2.SC_40",
        "com.zenmetor.ewarriors2.SC_50",
        "com.zenmetor.ewarriors2.SC_60",
        "com.zenmetor.ewarriors2.HC_70",
        "com.zenmetor.ewarriors2.HC_80",
        "com.zenmetor.ewarriors2.HC_90",
        "com.zenmetor.ewarriors2.HC_100",
        "com.zenmetor.ewarriors2.HC_110",
        "com.zenmetor.ewarriors2.HC_120",
        "com.zenmetor.ewarriors2.HC_130",
        "com.zenmetor.ewarriors2.HC_140"};

    /// <summary>
    /// One value per product id at the same index in IAP_PRODUCT_LIST; for example the HC_10 entry
    /// at index 0 pairs with 199.
    /// </summary>
    private int[] IAP_USD_LIST = {199,
        499,
        999,
        1999,
        4999,
        9999,
        199,
        499,
        999,
        1999,
        4999,
        9999,
        99,
        199,
        1999,
        4999,
        9999,
        1999,
        4999,
        9999};
    #endregion

    /// <summary>
    /// Linear, case-insensitive search of IAP_PRODUCT_LIST that returns the IAP_USD_LIST value at
    /// the matching index, so "com.zenmetor.ewarriors2.hc_70" (index 12) gives 99. An unknown id
    /// gives 0, and a null id throws on ToLower.
    /// </summary>
    public int getIapDollar(string iapId)
    {
        for (int i = 0; i < IAP_PRODUCT_LIST.Length; ++i)
        {
            if(iapId.ToLower() == IAP_PRODUCT_LIST[i].ToLower())
            {
                return IAP_USD_LIST[i];
            }
        }
        return 0;
    }

    #region Singleton
    /// <summary>
    /// Cached singleton, cleared again in OnDestroy.
    /// </summary>
    private static IAPManager _instance = null;
    public static IAPManager Instance 
    {
        get 
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a stale
            // reference triggers a new FindObjectOfType search. The getter returns null when no
            // IAPManager exists in the scene.
            if(_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(IAPManager)) as IAPManager;
            }
            return _instance;
        }
    }
    
    //called when the instance is being destroyed
    void OnDestroy()
    {
        // Unsubscribes the same four handlers Start added, so the static plugin events no longer
        // call into this destroyed component. The plugin is then torn down and the cached instance
        // cleared.
        AInAppPurchase.PurchasePending -= HandlePurchasePending;
        AInAppPurchase.PurchaseFailed -= HandlePurchaseFailed;
        AInAppPurchase.PurchaseCancelled -= HandlePurchaseCancelled;
        AInAppPurchase.StoreItemsReceived -= HandleStoreItemsReceived;
        AInAppPurchase.Destroy();
		
        _instance = null;
    }


    #endregion

    #region Override Function
    // Use this for initialization
    void Start()
    {   
        // Start launches the store-data coroutine, registers products, hooks plugin events,
        // optionally requests a restore, and finally queries store prices. The coroutine finishes
        // on a later frame, after the rest of Start has run.
        Logger.log(LOG_TYPE.StoreData, "============ IAP ============= init");
        StartCoroutine(InitIapStoreData());
        // Registers the full product list with the ICInAppPurchase wrapper; BuyPreferedProduct
        // later asks that wrapper whether purchasing is turned on.
        ICInAppPurchase.GetInstance().Init(IAP_PRODUCT_LIST);

		// The plugin is initialised before the handlers are added, so the events below exist from
		// the first callback onward.
		AInAppPurchase.Init(gameObject, null);
		AInAppPurchase.PurchasePending += HandlePurchasePending;
		AInAppPurchase.PurchaseFailed += HandlePurchaseFailed;
		AInAppPurchase.PurchaseCancelled += HandlePurchaseCancelled;
		AInAppPurchase.StoreItemsReceived += HandleStoreItemsReceived;

		// The first-launch branch always requests a restore. Other launches restore only when the
		// last request is over 7 days old or no subscription was recorded.
		if(AJavaTools.Util.IsFirstLaunch())
		{
			//first launch, so we should check if we can recover lost subscriptions...

			//bypass gameManager value stored on disk after a clear data (value defaults to true when clearing data)
			PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
			//set flag to false so that callback function knows how to handle restoring subscriptions
			PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");

			AInAppPurchase.RestoreTransactions();
		}
		else
		{
			//regular launch, so we should restore subscriptions if:
			//1. more than 7 day has passed
			//2. last recorded double coin status is false

			string soundPlayerPrefsString = PlayerPrefs.GetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
			// Writes the stored time back, or now when the key is missing, so the key exists on
			// later launches. For example, with a last request 8 days ago timeDiff is about 8 and
			// a restore is sent. With a request 3 days ago and the flag "true", no restore is sent
			// and double coin is forced on. The parse uses the current culture, as
			// DateTime.ToString did when the value was stored.
			PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", soundPlayerPrefsString);

			//actual time of last restore request
			DateTime lastAttemptTime = Convert.ToDateTime(soundPlayerPrefsString);

			//days since the last restore request
			double timeDiff = (DateTime.Now - lastAttemptTime).TotalDays;

			//check for conditions and fire or not fire

			if(timeDiff > 7 || PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag", "false") == "false")
			{
				//reset intial value just for this case
				GameManager.Instance.forceDoubleCoin = false;

				//set flag to false so that callback function knows how to handle restoring subscriptions
				PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "false");

				//restore attempt is valid
				AInAppPurchase.RestoreTransactions();
			}
			else if(PlayerPrefs.GetString("AndroidLastRecordedDoubleCoinFlag") == "true")
			{
				//set doublecoin to true even when not restoring since player has active subscription with atleast 7 days skipped
				GameManager.Instance.forceDoubleCoin = true;
			}
		}

        // Runs on every Start; the prices it asks for come back through HandleStoreItemsReceived.
        QueryInitialStoreItems();
    }

    /// <summary>
    /// Yields one frame at a time until StoreDataManager reports ready, then keeps only rows
    /// flagged _isIap. Dictionary.Add throws if two IAP rows share an id ignoring case, which ends
    /// the coroutine.
    /// </summary>
    IEnumerator InitIapStoreData()
    {
        while(!StoreDataManager.Instance.IsReady)
        {
            yield return null;
        }

        _storeDataList = StoreDataManager.Instance.GetStoreDataListByLang();

        _iapStoreData = new Dictionary<string, StoreData>();
        foreach (StoreData data in _storeDataList._dataTable)
        {
            if(data._isIap)
            {
                _iapStoreData.Add(data.IapCost.IapId.ToLower(), data);
            }
        }
    }

    /// <summary>
    /// Drops the icon reference from every row of the store table; it returns immediately when the
    /// table was never loaded.
    /// </summary>
    public void ClearStoreDataList()
    {
        if(null==_storeDataList)//already cleared
        {
            return;
        }
        foreach(StoreData item in _storeDataList._dataTable)
        {
            item._storeIcon = null;
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Update has two modes. While CombatController._inPause is set, checks run every frame and
        // the timeout is counted in frames. Otherwise they run every UPDATE_TIME seconds and the
        // timeout is counted in polls.
        if(_isIapOn)
        {
            if(CombatController._inPause)
            {
                // Both modes need billing support; IsTurnedOn always returns true here.
                if(IsAvailable() && IsTurnedOn())
                {
                    if(_isPurchaseTransactionning)
                    {
                        CheckTransactionnStatus();
                    }

                    CheckIAPSuccessList();

                    if(_isPurchaseTransactionning)
                    {
                        // Paused timeout: the counter must pass 30 * 60 = 1800, so the purchase is
                        // dropped on about the 1802nd paused frame, roughly 30 seconds at 60
                        // frames per second.
                        if(_timeOut > 30 * 60)
                        {
                            _timeOut = 0;
                            HideTransactionnMessage();
                            _isPurchaseTransactionning = false;
                            ShowTimeOutMessage();
                        }
                        // The increment comes after the check, so a new purchase starts counting
                        // from 0.
                        _timeOut++;
                    }
                    else
                    {
                        _timeOut = 0;
                    }
                }

            }
            else
            {
                // Only the unpaused branch advances _time, so a pause neither advances the poll
                // timer nor resets it.
                _time += Time.deltaTime;
                //limit for update frequency.
                if(_time > UPDATE_TIME)
                {
                    _time = 0.0f;
                    if(IsAvailable() && IsTurnedOn())
                    {

                        // The product list refresh is skipped while there is no network, but
                        // status and timeout checks still run.
                        if(Application.internetReachability != NetworkReachability.NotReachable)
                        {

                            UpdateProductList();
                        }
							
                        if(_isPurchaseTransactionning)
                        {
                            CheckTransactionnStatus();
                        }

                        CheckIAPSuccessList();

                        if(_isPurchaseTransactionning)
                        {
                            // Same timeout as the paused branch, but counted in 3-second polls;
                            // see TIMEOUT_TIME.
                            if(_timeOut > TIMEOUT_TIME)
                            {
                                _timeOut = 0;
                                HideTransactionnMessage();
                                _isPurchaseTransactionning = false;
                                ShowTimeOutMessage();
                            }
                            _timeOut++;
                        }
                        else
                        {
                            _timeOut = 0;
                        }
                    }

                }
            }
        }
    }
    #endregion

    public void UpdateProductList()
    {
    }

    void CheckTransactionnStatus()
    {
    }

    /// <summary>
    /// SUCCESS maps to Buy and CANCELLED to Cancel; FAILED and any other state both map to Error.
    /// </summary>
    public PlayHaven.PurchaseResolution ConvertToPHPurchaseResolutionType(ICInAppPurchase.TRANSACTION_STATE nVal)
    {
        switch(nVal)
        {
            case ICInAppPurchase.TRANSACTION_STATE.SUCCESS:
                return PlayHaven.PurchaseResolution.Buy;
            case ICInAppPurchase.TRANSACTION_STATE.CANCELLED:
                return PlayHaven.PurchaseResolution.Cancel;
            case ICInAppPurchase.TRANSACTION_STATE.FAILED:
                return PlayHaven.PurchaseResolution.Error;
            default:
                return PlayHaven.PurchaseResolution.Error;
        }
    }

    public void CheckIAPSuccessList()
    {
    }

    /// <summary>
    /// Reports whole seconds since the last BuyProduct, truncated, so 12.7 seconds becomes 12.
    /// Before any purchase _iapTime is 0, and the value is then the time since startup.
    /// </summary>
    public void Callback_VerifySuccess(string productIdentifier)
    {
        int time = (int)(Time.realtimeSinceStartup - _iapTime);
        FlurryManager.Instance.SendEvent_IAP_VerifySuccess(time, productIdentifier);
    }
    
    /// <summary>
    /// Sends two failure events for the same product: one with the elapsed time, one without.
    /// </summary>
    public void Callback_VerifyFail(string productIdentifier)
    {
        int time = (int)(Time.realtimeSinceStartup - _iapTime);
        FlurryManager.Instance.SendEvent_IAP_VerifyFail(time, productIdentifier);
        FlurryManager.Instance.SendEvent_IapVerifyFail(productIdentifier);
    }
    
    /// <summary>
    /// Reports a network failure with the elapsed time, computed the same way as in
    /// Callback_VerifySuccess.
    /// </summary>
    public void Callback_NetworkFail(string productIdentifier)
    {
        int time = (int)(Time.realtimeSinceStartup - _iapTime);
        FlurryManager.Instance.SendEvent_IAP_NetworkFail(time, productIdentifier);
    }

    /// <summary>
    /// Does nothing when billing is unsupported. The id is lowercased both for the plugin request
    /// and for the _iapStoreData lookup. A subscription is requested with ItemType.Subscription,
    /// everything else as an in-app product. The result arrives later through
    /// HandlePurchasePending, HandlePurchaseFailed or HandlePurchaseCancelled.
    /// </summary>
    public void BuyProduct(string pruductId, bool subscription = false)
    {
        if(IsAvailable() && IsTurnedOn())
        {
		if(subscription)
		{
			AInAppPurchase.RequestPurchase(pruductId.ToLower(), ItemType.Subscription, "subscription");
		}
		else
		{
			AInAppPurchase.RequestPurchase(pruductId.ToLower(), ItemType.InAppProduct, null);
		}

		// The flag and loading popup are set after the request; Update and the callbacks clear
		// them again.
		_isPurchaseTransactionning = true;
		ShowTransactionnMessage();
		
		// The timestamp that the Callback_* methods measure from.
		_iapTime = Time.realtimeSinceStartup;

		// Needs the lowercased id to be a key in _iapStoreData, otherwise this throws after the
		// request has already been sent.
		if(_iapStoreData[pruductId.ToLower()]._isJustOneTimeRecommendIap)
			{
				int level = GameManager.Instance.PlayerProfile.CurrentLevel;
				FlurryManager.Instance.SendEvent_RecommendedIapPopupBuyAttempt(pruductId, level);
			}
        }


    }

    
    /// <summary>
    /// Shows the loading popup that HideTransactionnMessage closes; it is skipped on the "amazon"
    /// build type or when no PopupManager exists.
    /// </summary>
    void ShowTransactionnMessage()
    {
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
            return;
        }

        if (null == PopupManager.Instance)
        {
            return;
        }
        string msg = LanguageTextManager.GetString("IDS_BUTTON_LOADING");
        PopupManager.Instance.ShowTextPopup(msg);
    }

    /// <summary>
    /// Runs on every build type, including "amazon", where ShowTransactionnMessage shows nothing.
    /// </summary>
    void HideTransactionnMessage()
    {
        if (null == PopupManager.Instance)
        {
            return;
        }
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// The OK button calls ClosePop by method name through the popup's script reference.
    /// </summary>
    void ShowTimeOutMessage()
    {
        if (null == PopupManager.Instance)
        {
            return;
        }
        string msg = LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT");
        PopupManager.Instance.ShowGeneralPopup(msg, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
    }


    /// <summary>
    /// Builds a gift popup around a fresh copy of the item's picture prefab. When a mask prefab
    /// exists, it becomes a child tinted with _maskColor and offset one unit down. The popup's
    /// single OK button calls ClosePop by name.
    /// </summary>
    void ShowSusscessWithExtraItem(ItemData iData)
    {
        string msg = LanguageTextManager.GetString("IDS_GIFT_POPUP_TEXT");
        
        GameObject iBody = Instantiate(iData.PicPrefab) as GameObject;
        if(null != iData.MaskPrefab)
        {
            GameObject iMask = Instantiate(iData.MaskPrefab) as GameObject;
            Transform iMaskTrans = iMask.transform;
            iMaskTrans.parent = iBody.transform;
            iMask.GetComponent<PackedSprite>().Color = iData._maskColor;
            
            iMaskTrans.localPosition = new Vector3(0f, -1f);
        }
        
        ButtonConfig btnConfig = new ButtonConfig();
        btnConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        btnConfig.script = this;
        btnConfig._method = "ClosePop";
        
        PopupManager.Instance.ShowPopup(msg, string.Empty, string.Empty, string.Empty, iBody, null, btnConfig, null, null);
    }

    /// <summary>
    /// Both hard- and soft-currency purchases use the same success text. When both counts are zero
    /// the message stays empty, yet the popup is still shown. Skipped on the "amazon" build type.
    /// </summary>
    void ShowSuccessMessage(int hcCount, int scCount)
    {
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
            return;
        }

        string msg = string.Empty;
        if(hcCount > 0)
        {
            msg = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
        }
        else if(scCount > 0)
        {
             msg = LanguageTextManager.GetString("IDS_IAP_PURCHASE_SUCCESSFUL");
        }
        if (null == PopupManager.Instance)
        {
            return;
        }
        PopupManager.Instance.ShowGeneralPopup(msg, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
    }
    
    /// <summary>
    /// Invoked by name from popup buttons. Besides closing the popup it clears the home-screen flag
    /// that ShowFailedMessage sets.
    /// </summary>
    void ClosePop()
    {
        if (null == PopupManager.Instance)
        {
            return;
        }        
        
        PopupManager.Instance.Close();
        if (null != HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingAnyPopUp = false;
        }
    }
    
    /// <summary>
    /// Closes the current popup, normally the loading one, before opening the failure popup.
    /// Skipped on the "amazon" build type.
    /// </summary>
    void ShowFailedMessage()
    {
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
            return;
        }

        if (null == PopupManager.Instance)
        {
            return;
        }
        PopupManager.Instance.Close();

        string msg = LanguageTextManager.GetString("IDS_IAP_PURCHASE_FAILED");
        PopupManager.Instance.ShowGeneralPopup(msg, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "ClosePop");
        // On the home screen the back key closes this popup first.
        if (null != HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingAnyPopUp = true;
        }
    }

    /// <summary>
    /// Delivers a purchase. The id must be a lowercase key of _iapStoreData. Sale amounts replace
    /// the regular ones while IsIapProductOnSale holds. For example, a row with 100 HC regularly
    /// and 150 HC in SaleOffIapCost credits 150 during the sale. Currency, an optional bonus item,
    /// recommend state, tracking, a save and a popup then follow in that order.
    /// </summary>
    void HandlePurchaseSuccess(string successProductID)
    {
        if(null != successProductID)
        {
            int hcNum = _iapStoreData[successProductID].IapCost._hcCount;
            int scNum = _iapStoreData[successProductID].IapCost._scCount;
            if(IsIapProductOnSale(successProductID))
            {
                hcNum = _iapStoreData[successProductID].SaleOffIapCost._hcCount;
                scNum = _iapStoreData[successProductID].SaleOffIapCost._scCount;
            }

            // Soft currency goes both to the wallet helper and to the player profile; hard
            // currency is credited here only through GWalletHelper.AddCurrency.
            GWalletHelper.AddSoftCurrency(scNum, "CREDIT_SC", successProductID);
            GWalletHelper.AddCurrency(hcNum, "CREDIT_GC_PURCHASE", successProductID);

            GameManager.Instance.PlayerProfile.AddSoftCurrency(scNum);

            bool itemValid = false;
            ItemData iData = null;

            // An ItemID of "0" means the pack has no bonus item, and Items must hold at least one
            // entry.
            StoreData data = _iapStoreData[successProductID];
            string itemId = data.Items[0].ItemID;
            if("0" != itemId)
            {
                iData = GameManager.Instance.ItemDatabase[itemId];
            }

            if(null != iData)
            {
                itemValid = true;
                ItemData.ItemType type = ItemData.GetItemType(iData);
                // Only weapons and armor are added to the inventory and reported through
                // trackGift. Other item types still count as valid, so the gift popup still shows
                // them.
                if(type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
                {
                    EquipAttList attList = UiUtils.GetAttList(iData);
                    ItemInfo newItemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                    GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(iData, newItemInfo, attList);

                    PluginManager.Instance.trackGift(successProductID);
                }
            }

            if(data._isJustOneTimeRecommendIap)
            {
                // Once this is set, ShouldShowIapOneTimeRecommend returns false, and the open
                // store is rebuilt to match.
                GameManager.Instance.PlayerProfile.IsIapRecommendBought = true;
                if(null != StoreUIController.Instance)
                {
                    StoreUIController.Instance.ReSetupStore();
                }
            }

            //Discount tracking
            GameManager.Instance.PlayerProfile.BuyIAP(successProductID, GetProductPriceStr(successProductID), 0f, hcNum, scNum);
            // The save happens after all profile changes and before any popup is shown.
            GameManager.Instance.Save();

            if(hcNum > 0)
            {
                // Hard-currency gain is tracked here; soft-currency gain is tracked further down,
                // and only when hcNum is zero.
                PluginManager.Instance.trackGainHc("HC_IAP", hcNum); 
            }

            // A pack with both hard and soft currency is reported by its hard-currency amount
            // only.
            bool hc = hcNum > 0;
            int gain = hc ? hcNum : scNum;
            // Purchases made while the game state is COMBAT are attributed to the in-game source;
            // all others to the IAP source.
            PluginManager.HcSource source = GameManager.Instance.CurrentState == GameManager.State.COMBAT ?
                PluginManager.HcSource.E_HCS_IN_GAME : PluginManager.HcSource.E_HCS_IAP;
            PluginManager.Instance.trackIAPPurchase(source, hc, successProductID, gain, GetProductPriceStr(successProductID));

            if(!hc)
            {
                PluginManager.Instance.trackGainSc("Iap", scNum); 
            }

            if(_iapStoreData[successProductID]._isJustOneTimeRecommendIap)
            {
                int level = GameManager.Instance.PlayerProfile.CurrentLevel;
                FlurryManager.Instance.SendEvent_RecommendedIapPopupBuySucceed(successProductID, level);
            }

            // The item popup replaces the plain success popup instead of following it.
            if(!itemValid)
            {
                ShowSuccessMessage(hcNum, scNum);
            }
            else
            {
                ShowSusscessWithExtraItem(iData);
            }
        }
    }

    /// <summary>
    /// Grants only a product's bonus item, with no currency; HandlePurchasePending calls it for
    /// subscriptions. It returns silently when store data is not loaded yet or the id is unknown,
    /// and it shows the gift popup only when an item was found.
    /// </summary>
    void AwardExtraItem(string successProductID)
    {
        if(null == _iapStoreData || !_iapStoreData.ContainsKey(successProductID))
        {
            return;
        }

        bool itemValid = false;
        ItemData iData = null;
        
        StoreData data = _iapStoreData[successProductID];
        string itemId = data.Items[0].ItemID;
        if("0" != itemId)
        {
            iData = GameManager.Instance.ItemDatabase[itemId];
        }
        
        if(null != iData)
        {
            itemValid = true;
            ItemData.ItemType type = ItemData.GetItemType(iData);
            // As in HandlePurchaseSuccess, only weapons and armor reach the inventory, but here no
            // gift tracking is sent.
            if(type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor)
            {
                EquipAttList attList = UiUtils.GetAttList(iData);
                ItemInfo newItemInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(iData, newItemInfo, attList);
            }
        }

        if(itemValid)
        {
            ShowSusscessWithExtraItem(iData);
        }
    }

    void FindFitHcProduct(int hcNeedCount, int scNeedCount)
    {
    }

    /// <summary>
    /// Finds the IAP row with the smallest positive hard-currency count, where hc == 0 means
    /// nothing has been found yet. With counts 500, 100 and 300 it returns the id of the 100 row.
    /// On a tie the row met first in dictionary order is kept, and when no row has hard currency
    /// the result is null.
    /// </summary>
    string FindMinHcProduct()
    {
        string minHcProductID = null;
        int hc = 0;
        foreach(StoreData storeData in _iapStoreData.Values)
        {
            if(storeData.IapCost._hcCount > 0)
            {
                if(hc == 0)
                {
                    hc = storeData.IapCost._hcCount;
                    minHcProductID = storeData.IapCost.IapId.ToLower();
                }
                else
                {
                    if(storeData.IapCost._hcCount < hc)
                    {
                        hc = storeData.IapCost._hcCount;
                        minHcProductID = storeData.IapCost.IapId.ToLower();
                    }
                }
            }
        }
        return minHcProductID;
    }

    /// <summary>
    /// Reads the configured recommended hard-currency id straight from LateGameConst.
    /// </summary>
    string FindRecommendHcProduct()
    {
        return GameManager.Instance.LateGameConst.RecommendIAPHcId;
    }

    /// <summary>
    /// When the recommend manager holds valid purchase data, the id comes from the popup table via
    /// the most expensive purchase. Otherwise the second LateGameConst id is used.
    /// </summary>
    string FindRecommendHcProduct2()
    {
        string id = string.Empty;
        if(IAPRecommendManager.Instance.IapPurchaseData._isValid)
        {
            id = GetIapPopupIapId(IAPRecommendManager.Instance.IapPurchaseData._mostExpensiveIapID);
        }
        else
        {
            id = GameManager.Instance.LateGameConst.RecommendIAPHcId_2;
        }
        return id;
    }

    /// <summary>
    /// The soft-currency recommendations come straight from LateGameConst, with no purchase-history
    /// step.
    /// </summary>
    string FindRecommendScProduct()
    {
        return GameManager.Instance.LateGameConst.RecommnedIAPScId;
    }

    string FindRecommendScProduct2()
    {
        return GameManager.Instance.LateGameConst.RecommnedIAPScId_2;
    }

    /// <summary>
    /// Same search as FindMinHcProduct, but over soft-currency counts.
    /// </summary>
    string FindMinScProduct()
    {
        string minScProductID = null;
        int sc = 0;
        foreach(StoreData storeData in _iapStoreData.Values)
        {
            if(storeData.IapCost._scCount > 0)
            {
                if(sc == 0)
                {
                    sc = storeData.IapCost._scCount;
                    minScProductID = storeData.IapCost.IapId.ToLower();
                }
                else
                {
                    if(storeData.IapCost._scCount < sc)
                    {
                        sc = storeData.IapCost._scCount;
                        minScProductID = storeData.IapCost.IapId.ToLower();
                    }
                }
            }
        }
        return minScProductID;
    }

    /// <summary>
    /// Builds and shows the two-item recommend popup from the hard-currency recommendations. Both
    /// ids must be keys of _iapStoreData. The buttons call BuyPreferedProduct and
    /// BuyPreferedProduct2 by name, and those use the ids stored here.
    /// </summary>
    public void ShowIapPurchaseConfirmHc()
    {
        if(null == RecommendIAPPopupController.Instance)
        {
            return;
        }

        // Lowercased so that the ids match the _iapStoreData keys.
        string id = FindRecommendHcProduct().ToLower();
        string id2 = FindRecommendHcProduct2().ToLower();
        if(id != null && id2 != null)
        {
            CombatController.Instance.isShowingRecommendedIAPPopUp = true;
            _preferedIapProductId = id;
            _preferedIapProductId2 = id2;
            
            #region Item_1
            StoreData data = _iapStoreData[_preferedIapProductId];
            string digitalUnitStr = string.Empty;
            // Hard currency takes priority for the unit label. A row with neither count leaves the
            // format string empty, and so does the count text.
            if(data.IapCost._hcCount > 0)
            {
                digitalUnitStr = LanguageTextManager.GetString("IDS_NAME_CREDITS");
            }
            else if(data.IapCost._scCount > 0)
            {
                digitalUnitStr = LanguageTextManager.GetString("IDS_NAME_COINS");
            }
            
            // The shown amount adds the hard- and soft-currency counts. The grouped number from
            // StringUtils is inserted into the localized unit format.
            int itemCount = data.IapCost._hcCount + data.IapCost._scCount;
            string itemCountStr = StringUtils.GetSplitNumberString(itemCount);
            itemCountStr = string.Format(digitalUnitStr, itemCountStr);

            //free iap
            string itemFreeCountStr = string.Empty;
            // The bonus line is filled only when _bonusAdd is positive, otherwise it stays empty.
            if (data.IapCost._bonusAdd > 0)
            {
                string bonus = StringUtils.GetSplitNumberString(data.IapCost._bonusAdd);
                string freeFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
                itemFreeCountStr = string.Format(freeFormat, bonus);
            }

            // Null when the store has not returned a price for this id; see GetProductPriceStr.
            string priceString = Instance.GetProductPriceStr(_preferedIapProductId);
            ButtonConfig buttonConfig = new ButtonConfig();
            buttonConfig._text = priceString;
            buttonConfig.script = this;
            buttonConfig._method = "BuyPreferedProduct";
            // Each popup gets its own instance of the store icon prefab.
            GameObject itemImage = Instantiate(data.StoreIcon) as GameObject;

            RecommendIAPItem iapData_1 = new RecommendIAPItem();
            iapData_1._buttonConfig = buttonConfig;
            iapData_1._displayName = LanguageTextManager.GetString(data._displayName);
            iapData_1._itemCount = itemCountStr;
            iapData_1._freeItemCount = itemFreeCountStr;
            iapData_1._itemIcon = itemImage;
            #endregion

            #region Item_2
            StoreData data2 = _iapStoreData[_preferedIapProductId2];
            string digitalUnitStr2 = string.Empty;
            if(data2.IapCost._hcCount > 0)
            {
                digitalUnitStr2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
            }
            else if(data2.IapCost._scCount > 0)
            {
                digitalUnitStr2 = LanguageTextManager.GetString("IDS_NAME_COINS");
            }

            int itemCount2 = data2.IapCost._hcCount + data2.IapCost._scCount;
            string itemCountStr2 = StringUtils.GetSplitNumberString(itemCount2);
            itemCountStr2 = string.Format(digitalUnitStr2, itemCountStr2);

            string priceString2 = Instance.GetProductPriceStr(_preferedIapProductId2);
            ButtonConfig buttonConfig2 = new ButtonConfig();
            buttonConfig2._text = priceString2;
            buttonConfig2.script = this;
            buttonConfig2._method = "BuyPreferedProduct2";
            GameObject itemImage2 = Instantiate(data2.StoreIcon) as GameObject;

			//free iap
            string itemFreeCountStr2 = string.Empty;
            if (data2.IapCost._bonusAdd > 0)
            {
                string bonus = StringUtils.GetSplitNumberString(data2.IapCost._bonusAdd);
                string freeFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
                itemFreeCountStr2 = string.Format(freeFormat, bonus);
            }

            RecommendIAPItem iapData_2 = new RecommendIAPItem();
            iapData_2._buttonConfig = buttonConfig2;
            iapData_2._displayName = LanguageTextManager.GetString(data2._displayName);
            iapData_2._itemCount = itemCountStr2;
            iapData_2._freeItemCount = itemFreeCountStr2;
            iapData_2._itemIcon = itemImage2;
            #endregion

			string hint = string.Empty;
			// The connection warning shows when a PGS match is in multiplayer mode or when
			// NetworkManager multiplayer is on; the second check simply sets the same text again.
			if(PGSNetworkManager.UsingPGS && PGSNetworkManager.Instance.IsMultiplayerMode)
			{
				// If client is playing
				hint = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
			}
			if(NetworkManager.Instance.IsMultiplayerEnabled)
			{
				hint = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
			}
			
            // Setup must run before Show so the popup shows both items and the hint.
            RecommendIAPPopupController.Instance.Setup(iapData_1, iapData_2, hint);

            RecommendIAPPopupController.Instance.Show();
        }
    }

    /// <summary>
    /// Soft-currency version of ShowIapPurchaseConfirmHc, with the same two-item layout and button
    /// methods. It differs in where its ids come from and in its PGS hint condition.
    /// </summary>
    public void ShowIapPurchaseConfirmSc()
    {
        if (null == RecommendIAPPopupController.Instance)
        {
            return;
        }
        
        string id = FindRecommendScProduct().ToLower();
        string id2 = FindRecommendScProduct2().ToLower();
        if(id != null && id2 != null)
        {
            CombatController.Instance.isShowingRecommendedIAPPopUp = true;
            _preferedIapProductId = id;
            _preferedIapProductId2 = id2;

            #region Item_1
            StoreData data = _iapStoreData[_preferedIapProductId];
            string digitalUnitStr = string.Empty;
            if(data.IapCost._hcCount > 0)
            {
                digitalUnitStr = LanguageTextManager.GetString("IDS_NAME_CREDITS");
            }
            else if(data.IapCost._scCount > 0)
            {
                digitalUnitStr = LanguageTextManager.GetString("IDS_NAME_COINS");
            }

            int itemCount = data.IapCost._hcCount + data.IapCost._scCount;
            string itemCountStr = StringUtils.GetSplitNumberString(itemCount);
            itemCountStr = string.Format(digitalUnitStr, itemCountStr);
            
            string priceString = Instance.GetProductPriceStr(_preferedIapProductId);
            ButtonConfig buttonConfig = new ButtonConfig();
            buttonConfig._text = priceString;
            buttonConfig.script = this;
            buttonConfig._method = "BuyPreferedProduct";
            GameObject itemImage = Instantiate(data.StoreIcon) as GameObject;

            //free iap
            string itemFreeCountStr = string.Empty;
            if (data.IapCost._bonusAdd > 0)
            {
                string bonus = StringUtils.GetSplitNumberString(data.IapCost._bonusAdd);
                string freeFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
                itemFreeCountStr = string.Format(freeFormat, bonus);
            }

            RecommendIAPItem iapData_1 = new RecommendIAPItem();
            iapData_1._buttonConfig = buttonConfig;
            iapData_1._displayName = LanguageTextManager.GetString(data._displayName);
            iapData_1._itemCount = itemCountStr;
            iapData_1._freeItemCount = itemFreeCountStr;
            iapData_1._itemIcon = itemImage;
            #endregion
            
            #region Item_2
            StoreData data2 = _iapStoreData[_preferedIapProductId2];
            string digitalUnitStr2 = string.Empty;
            if(data2.IapCost._hcCount > 0)
            {
                digitalUnitStr2 = LanguageTextManager.GetString("IDS_NAME_CREDITS");
            }
            else if(data2.IapCost._scCount > 0)
            {
                digitalUnitStr2 = LanguageTextManager.GetString("IDS_NAME_COINS");
            }
            
            int itemCount2 = data2.IapCost._hcCount + data2.IapCost._scCount;
            string itemCountStr2 = StringUtils.GetSplitNumberString(itemCount2);
            itemCountStr2 = string.Format(digitalUnitStr2, itemCountStr2);

            string priceString2 = Instance.GetProductPriceStr(_preferedIapProductId2);
            ButtonConfig buttonConfig2 = new ButtonConfig();
            buttonConfig2._text = priceString2;
            buttonConfig2.script = this;
            buttonConfig2._method = "BuyPreferedProduct2";
            GameObject itemImage2 = Instantiate(data2.StoreIcon) as GameObject;

			//free iap
            string itemFreeCountStr2 = string.Empty;
            if (data2.IapCost._bonusAdd > 0)
            {
                string bonus = StringUtils.GetSplitNumberString(data2.IapCost._bonusAdd);
                string freeFormat = LanguageTextManager.GetString("IDS_FREE_IAP");
                itemFreeCountStr2 = string.Format(freeFormat, bonus);
            }

            RecommendIAPItem iapData_2 = new RecommendIAPItem();
            iapData_2._buttonConfig = buttonConfig2;
            iapData_2._displayName = LanguageTextManager.GetString(data2._displayName);
            iapData_2._itemCount = itemCountStr2;
            iapData_2._freeItemCount = itemFreeCountStr2;
            iapData_2._itemIcon = itemImage2;
            #endregion

			string hint = string.Empty;
			// Here the warning depends on this device being the PGS server rather than on
			// multiplayer mode.
			if(PGSNetworkManager.UsingPGS && PGSNetworkManager.Instance.IsServer)
			{
				// If host is playing
				hint = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");
			}
			if(NetworkManager.Instance.IsMultiplayerEnabled)
			{
				hint = LanguageTextManager.GetString("IDS_WARNING_LOSE_CONNECTION");   
			}
			
            RecommendIAPPopupController.Instance.Setup(iapData_1, iapData_2, hint);
            RecommendIAPPopupController.Instance.Show();
        }
    }

    /// <summary>
    /// Hides the recommend popup first, then buys only if the ICInAppPurchase wrapper reports
    /// purchasing turned on. On success it sends attempt tracking labelled "small"; otherwise it
    /// shows a general message popup with an OK button.
    /// </summary>
    public void BuyPreferedProduct()
    {
        if(null != RecommendIAPPopupController.Instance)
        {
            RecommendIAPPopupController.Instance.Hide();
        }

        if(ICInAppPurchase.GetInstance().IsTurnedOn())
        {
            if(_preferedIapProductId != null)
            {
                BuyProduct(_preferedIapProductId);

                int level = GameManager.Instance.PlayerProfile.CurrentLevel;
                int playerCount = GameManager.Instance.GetPlayerCount();
                // Gain is the hard-currency count when there is one, otherwise the soft-currency
                // count, as in HandlePurchaseSuccess.
                bool hc = _iapStoreData[_preferedIapProductId].IapCost._hcCount > 0;
                int gain = hc ? _iapStoreData[_preferedIapProductId].IapCost._hcCount :
                                    _iapStoreData[_preferedIapProductId].IapCost._scCount;
                PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME,
                                                               hc, _preferedIapProductId, gain, playerCount);
                FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId, "small", level);
            }
        }
        else
        {
            string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
            string ok = LanguageTextManager.GetString("IDS_BUTTON_OK");
            if (null != PopupManager.Instance)
            {
                PopupManager.Instance.ShowGeneralPopup(message, ok, this, "ClosePop");
            }
        }
    }

    /// <summary>
    /// Same flow as BuyPreferedProduct for the second item, labelled "usual" in tracking.
    /// </summary>
    public void BuyPreferedProduct2()
    {
        if(null != RecommendIAPPopupController.Instance)
        {
            RecommendIAPPopupController.Instance.Hide();
        }

        if(ICInAppPurchase.GetInstance().IsTurnedOn())
        {
            if(_preferedIapProductId2 != null)
            {
                BuyProduct(_preferedIapProductId2);

                int level = GameManager.Instance.PlayerProfile.CurrentLevel;
                int playerCount = GameManager.Instance.GetPlayerCount();
                bool hc = _iapStoreData[_preferedIapProductId2].IapCost._hcCount > 0;
                int gain = hc ? _iapStoreData[_preferedIapProductId2].IapCost._hcCount : 
                                    _iapStoreData[_preferedIapProductId2].IapCost._scCount;
                PluginManager.Instance.trackIAPPurchaseAttempt(PluginManager.HcSource.E_HCS_IN_GAME, 
                                                               hc, _preferedIapProductId2, gain, playerCount);
                FlurryManager.Instance.SendEvent_IngameIAPPopupChoice(_preferedIapProductId2, "usual", level);
            }
        }
        else
        {
            string message = LanguageTextManager.GetString("IDS_APP_TEXT1");
            string ok = LanguageTextManager.GetString("IDS_BUTTON_OK");
            if (null != PopupManager.Instance)
            {
                PopupManager.Instance.ShowGeneralPopup(message, ok, this, "ClosePop");
            }
        }
    }
    
    /// <summary>
    /// Compares ids exactly, with case, against each product's GetProductIdentifier and stops at
    /// the first match.
    /// </summary>
    public bool IsProductValid(string productID)
    {
        bool isValid = false;
        if(_validProductList != null)
        {
            foreach(CInAppPurchaseProduct product in _validProductList)
            {
                if(product.GetProductIdentifier() == productID)
                {
                    isValid = true;
                    break;
                }
            }
        }
        return isValid;
    }
    
    /// <summary>
    /// Always true, so availability in this class rests only on IsAvailable.
    /// </summary>
    public bool IsTurnedOn()
    {
        return true;
    }
    
    /// <summary>
    /// True when the purchase plugin reports billing support; Update and BuyProduct both require
    /// it.
    /// </summary>
    public bool IsAvailable()
    {
        return AInAppPurchase.IsBillingSupported;
    }

	/// <summary>
	/// Looks up the lowercased id, so a price is found only when the store reported the SKU in
	/// lowercase; the requests in QueryInitialStoreItems are lowercase. Returns null when prices
	/// have not arrived or the SKU is missing, and callers put the result into button text.
	/// </summary>
	public string GetProductPriceStr(string productID)
	{
        if(_iapStorePriceData != null && _iapStorePriceData.ContainsKey(productID.ToLower()))
        {
			Debug.Log("**SUBSCRIPTION DEBUG** productID: " + productID.ToLower() + " "+_iapStorePriceData[productID.ToLower()]);
            return _iapStorePriceData[productID.ToLower()];
        }
		Debug.Log("**SUBSCRIPTION DEBUG** productID: " + productID + " does not exist");
		return null;
	}

    /// <summary>
    /// A "0" start or end string means no sale. The window includes both ends, and _saleOff must
    /// exceed 0.00001 to count. For example, with the current time between the parsed start and end
    /// and _saleOff 0.2, the product is on sale. Start and end strings are comma-separated and
    /// parsed by TimeUtils, and the current time comes from TimeUtils.GetPSTDateTime.
    /// </summary>
    public bool IsIapProductOnSale(string productId)
    {
        bool onSale = false;
        StoreData productData = _iapStoreData[productId];
        DateTime currentTime = TimeUtils.GetPSTDateTime();
        if(productData._saleStartTime != "0" && productData._saleEndTime != "0")
        {
            DateTime startTime = TimeUtils.ConvertFromStringWithSplit(productData._saleStartTime, ",");
            DateTime endTime = TimeUtils.ConvertFromStringWithSplit(productData._saleEndTime, ",");
            if(currentTime.CompareTo(endTime) <= 0
                && currentTime.CompareTo(startTime) >= 0
                && productData._saleOff > 0.00001f)
            {
                onSale = true;
            }
        }
        return onSale;
    }

    public StoreData GetIapProductStoreData(string productId)
    {
        // Throws KeyNotFoundException for an id that is not a lowercase IAP key, or that has not
        // loaded yet.
        return _iapStoreData[productId];
    }

    /// <summary>
    /// Starts from the table's default id. The loop has no break, so when several rows match, the
    /// last one wins, and the comparison is case-sensitive.
    /// </summary>
    public string GetIapPopupIapId(string mostExpensiveIapId)
    {
        string recommendIapId = _iapPopupDataBase._defaultRecommendIapId;
        foreach(IapPopupData data in _iapPopupDataBase._dataTable)
        {
            if(data._mostConsumeIapId.Equals(mostExpensiveIapId))
            {
                recommendIapId = data._recommendIapId;
            }
        }
        return recommendIapId;
    }

    /// <summary>
    /// The first row whose last id matches exactly wins. With no match the result is an empty
    /// string, which TryShowIapOneTimeRecommend then uses as a dictionary key.
    /// </summary>
    public string GetOneTimeRecommendIapId(string lastIapId)
    {
        string recommendIapId = string.Empty;
        foreach(IapOneTimeRecommendData data in _iapOneTimeRecommendDataBase._dataTable)
        {
            if(data._lastIapId.Equals(lastIapId))
            {
                recommendIapId = data._recommendIapId;
                break;
            }
        }
        return recommendIapId;
    }

    /// <summary>
    /// Never shows again once the popup was shown or its product bought. It needs valid purchase
    /// data whose last id is a known key. The threshold is the last pack's total currency times the
    /// configured percent, truncated. For example, a 500-currency pack at 0.2 gives 100, so a
    /// player holding 80 hard currency qualifies and one holding 100 does not.
    /// </summary>
    public bool ShouldShowIapOneTimeRecommend()
    {
        if(GameManager.Instance.PlayerProfile.IsIapRecommendShowed
            || GameManager.Instance.PlayerProfile.IsIapRecommendBought)
        {
            return false;
        }

        if(IAPRecommendManager.Instance.IapPurchaseData._isValid)
        {
            string lastIapId = IAPRecommendManager.Instance.IapPurchaseData._lastIapID;
            if(null != lastIapId && _iapStoreData.ContainsKey(lastIapId))
            {
                IAPCost iapCost = _iapStoreData[lastIapId].IapCost;
                int gained = iapCost._hcCount + iapCost._scCount;
                int threshold = (int)(gained * _iapOneTimeRecommendDataBase._recommendHcPercent);
                int playerHc = GameManager.Instance.PlayerProfile.CurrentHardCurrency;
                if(playerHc < threshold)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Builds "later" and "buy" buttons that call back by name. It records in the profile that the
    /// popup was shown, with the id and start time, before showing it, so dismissing it still
    /// counts as shown. Returns true only when the popup was shown.
    /// </summary>
    public bool TryShowIapOneTimeRecommend()
    {
        if(ShouldShowIapOneTimeRecommend())
        {
            ButtonConfig later = new ButtonConfig();
            later.script = this;
            later._method = "OnRecommendIapPopLaterButtonTapped";
            later._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

            ButtonConfig buy = new ButtonConfig();
            buy.script = this;
            buy._method = "OnRecommendIapPopBuyButtonTapped";
            buy._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");

            string lastIapId = IAPRecommendManager.Instance.IapPurchaseData._lastIapID;
            string recommendIapId = GetOneTimeRecommendIapId(lastIapId);
            _oneTimeRecommendIapId = recommendIapId;

            GameManager.Instance.PlayerProfile.IsIapRecommendShowed = true;
            GameManager.Instance.PlayerProfile.IapRecommendId = recommendIapId;
            GameManager.Instance.PlayerProfile.IapRecommendStartTime = TimeUtils.ConvertTimeDataToSplitString(DateTime.Now);

            // The recommended id must be a key of _iapStoreData, otherwise this throws after the
            // profile has been updated.
            StoreData recommendData = _iapStoreData[recommendIapId];
            IapOneTimeRecommendPopupController.Instance.Setup(later, buy, recommendData);
            IapOneTimeRecommendPopupController.Instance.Show();

            int level = GameManager.Instance.PlayerProfile.CurrentLevel;
            FlurryManager.Instance.SendEvent_RecommendedIapPopup(recommendIapId, level);

            // Rebuilds the store after the profile now holds the recommend id and start time.
            StoreUIController.Instance.ReSetupStore();

            return true;
        }
        return false;
    }

    /// <summary>
    /// Closes the popup before the purchase, so the loading popup from BuyProduct is shown on its
    /// own.
    /// </summary>
    public void OnRecommendIapPopBuyButtonTapped()
    {
        IapOneTimeRecommendPopupController.Instance.Close();
        BuyOneTimeRecommendIap();
    }

    public void BuyOneTimeRecommendIap()
    {
        // Uses the id stored by TryShowIapOneTimeRecommend; before that the field is null, and
        // BuyProduct's ToLower would throw.
        BuyProduct(_oneTimeRecommendIapId);
    }

    public void OnRecommendIapPopLaterButtonTapped()
    {
        IapOneTimeRecommendPopupController.Instance.Close();
    }

    #region Amazon IAP Callback
    /// <summary>
    /// Handles a completed purchase receipt. The product type is tested as a flag, so any type that
    /// includes InAppProduct takes the first branch. Known SKUs are delivered and every in-app
    /// receipt is confirmed, even one with an unknown SKU. Subscriptions go to the wallet service
    /// and grant only a bonus item. Every path ends by closing the loading popup and clearing the
    /// pending flag.
    /// </summary>
    void HandlePurchasePending(object sender, ReceiptReceivedEventArgs e)
    {
        Receipt receipt = e.Receipt;
        string skuId = receipt.SKU;
        ItemType itemType = receipt.Type;
        
		//SKUs are compared case insensitively
        if ((itemType & ItemType.InAppProduct) != 0)
        {
            // Check the SKU to see which item was purchased
            string purchasedProductId = null;
            // The SKU is matched case-insensitively with the current culture; the id found is then
            // lowercased to match the _iapStoreData keys.
            foreach (string productId in IAP_PRODUCT_LIST)
            {
                if (string.Equals(skuId, productId, StringComparison.CurrentCultureIgnoreCase))
                {
                    purchasedProductId = productId;
                    break;
                }
            }

            // Deliver the purchase if it was an item we know
            if (purchasedProductId != null)
            {
                HandlePurchaseSuccess(purchasedProductId.ToLower());
            }

            // Confirm the receipt
            receipt.Confirm();
        }
        else if (itemType == ItemType.Subscription)
        {
			///SUBSCRIPTION HANDLING///
			string jsonReceiptData = string.Format(@"{{""nonce"":-100, ""orders"":[{0}]}}", receipt.Data);
			// Wraps the receipt data as the only element of an orders array in a JSON object, then
			// passes it with the plugin's user id to GWallet.Subscribe.
			GWallet.Subscribe(jsonReceiptData, Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.UserID);

			//set flag to true so that query subscription will use when restoring subscriptions(if player access game after > X days)
			if(skuId.Contains("com.zenmetor.ewarriors2.hc_60.sub"))
			{
				PlayerPrefs.SetString("AndroidLastRecordedDoubleCoinFlag", "true");
				GameManager.Instance.forceDoubleCoin = true;
				// The timestamp is renewed too, so the 7-day check in Start counts from this
				// subscription purchase.
				PlayerPrefs.SetString("AndroidLastRestoreTransactionRequestTime", DateTime.Now.ToString());
			}		

			// Subscriptions grant no currency here; AwardExtraItem gives only the row's bonus
			// item, if the SKU is a known key.
			AwardExtraItem(skuId.ToLower());

            // Confirm the receipt
            receipt.Confirm();
        }
        else
        {
            // Receipts of any other type are logged as errors and left unconfirmed.
            string message = String.Format("Unexpected item type (sku={0}, type={1})", skuId, receipt.Type);
            Debug.LogError(message);
        }

        // Runs after every branch above, including the error branch.
        HideTransactionnMessage();
        _isPurchaseTransactionning = false;
    }

    /// <summary>
    /// A queried failure returns before touching the pending flag, so an ongoing purchase can still
    /// time out in Update. On the "amazon" build no popups change, but the flag is still cleared.
    /// </summary>
    void HandlePurchaseFailed(object sender, ReceiptReceivedEventArgs e)
    {
        //Requested failure, won't put up a failure dialog
        if (e.IsQueried)
        {
            return;
        }
        if(AJavaTools.Properties.GetBuildType() != "amazon") 
        {
            HideTransactionnMessage();
            ShowFailedMessage();
        }
        _isPurchaseTransactionning = false;
    }

    /// <summary>
    /// Treated exactly like a failure, including the same failure popup text.
    /// </summary>
    void HandlePurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
    {
        //Requested failure, won't put up a failure dialog
        if (e.IsQueried)
        {
            return;
        }

        if(AJavaTools.Properties.GetBuildType() != "amazon")
        {
            HideTransactionnMessage();
            ShowFailedMessage();
        }
        _isPurchaseTransactionning = false;
    }

    /// <summary>
    /// Builds the SKU request list. It adds one store SKU per combined recommendation entry, the
    /// subscription SKU or the IAP SKU depending on isSubscription. The twelve base packs are added
    /// only when no recommendation is available, and the eight larger packs every time. All are
    /// lowercase, which GetProductPriceStr relies on.
    /// </summary>
    void QueryInitialStoreItems()
    {
	    IList<string> requested_skus = new List<string>();
		
		Debug.Log("**SUBSCRIPTION DEBUG** QueryInitialStoreItems");
		for (int i = 0; i < GWalletHelper.combined_recommendations.Length; ++i) {
			if (GWalletHelper.combined_recommendations[i].isSubscription) {
				requested_skus.Add(GWalletHelper.combined_recommendations[i].sub.m_storeSkuCode);
			} else {
				requested_skus.Add(GWalletHelper.combined_recommendations[i].iap.m_storeSkuCode);
			}
		}

		Debug.Log("**SUBSCRIPTION DEBUG** GWalletHelper.IsIAPRecommendationAvailable() = " + GWalletHelper.IsIAPRecommendationAvailable());
		if(!GWalletHelper.IsIAPRecommendationAvailable()) // If no IAPRecommendation is available, we need to query X button IAPs to show in the IAPRecommendation page
		{
			requested_skus.Add("com.zenmetor.ewarriors2.hc_10");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_20");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_30");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_40");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_50");
			requested_skus.Add("com.zenmetor.ewarriors2.hc_60");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_10");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_20");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_30");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_40");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_50");
			requested_skus.Add("com.zenmetor.ewarriors2.sc_60");
		}
        requested_skus.Add("com.zenmetor.ewarriors2.hc_70");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_80");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_90");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_100");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_110");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_120");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_130");
        requested_skus.Add("com.zenmetor.ewarriors2.hc_140");

		Debug.Log("**SUBSCRIPTION DEBUG** AInAppPurchase.QueryStoreItems(requested_skus);");
        AInAppPurchase.QueryStoreItems(requested_skus);
    }

    /// <summary>
    /// Ignores any response whose status is not ERROR_NONE. The dictionary is created on first use
    /// and kept across responses. Dictionary.Add throws if a later response repeats a SKU, which
    /// stops the loop at that item. Only the price is stored, keyed by the SKU as returned.
    /// </summary>
    void HandleStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
    {
        if (e.Status != ResponseStatus.ERROR_NONE) 
		{
            return;
        }
		if (_iapStorePriceData == null) 
		{
			_iapStorePriceData = new Dictionary<string,string>();
		}
        IList<Zenmetor.Plugins.AInAppPurchase.ItemDescription> items = e.Items;
        foreach (Zenmetor.Plugins.AInAppPurchase.ItemDescription itemDescription in items) 
        {
            string sku = itemDescription.SKU;
            string title = itemDescription.Title;
            string itemDesc = itemDescription.Description;
            string price = itemDescription.Price;
            Zenmetor.Plugins.AInAppPurchase.ItemType type = itemDescription.Type;
            Debug.Log("**SUBSCRIPTION DEBUG** Adding " + sku + " price " + price);
			_iapStorePriceData.Add(sku, price);
        }
    }
    #endregion

	/// <summary>
	/// Unlike GetProductPriceStr, this looks up the id exactly as given, without lowercasing it.
	/// </summary>
	public bool CheckPriceExist(string productID)
	{
		if(_iapStorePriceData != null && _iapStorePriceData.ContainsKey(productID))
		{
			return true;
		}
		return false;
	}
}
