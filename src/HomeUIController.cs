/*
 * Drives the home scene's menu navigation: each GoTo or DoGoTo method dismisses the current panel
 * through the UIPanelManager, brings in a named panel, and sets the isShowing flags that record
 * what is on screen. Update hands those flags to updateInput, which decides what the Escape key
 * closes. Update also acts on at most one pending navigation request per frame; Start copies these
 * requests from GameManager. Multiplayer entry points can first run a version check
 * (ShowWaitingCheck, then polling in CheckDownloadFinish) and then go to the Photon lobby, the
 * practice lobby, the PvP lobby or the invite lobby. It also runs the post-level store offers, the
 * gift popup chain, and the start and end of the UI tutorial, with popup buttons wired back to
 * methods here by method name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using Glu.Plugins;
public class HomeUIController : MonoBehaviour
{
    /// <summary>
    /// Awake fetches this again from the same GameObject, so a value set in the inspector is
    /// replaced by the UIPanelManager on this object.
    /// </summary>
    public UIPanelManager _panelManager;
    public UIButton _inventoryBack;
    public UIButton _storeBack;
    public UIButton _upgradeBack;

    /// <summary>
    /// The store and inventory tabs share one strip. EnableTab shows or hides both at once, and
    /// InitTabs wires their taps to OnTabStoreTapped and OnTabInventoryTapped.
    /// </summary>
    public UIPanelTab _storeTab;
    public UIPanelTab _inventoryTab;
    public SpriteText _inventoryCountText;
    /// <summary>
    /// RefreshInventoryCountText picks one of these three tints for the inventory counter: safe
    /// below the yellow line, warning from the yellow line up, and full at or above capacity.
    /// </summary>
    public Color _inventoryColorSafe;
    public Color _inventoryColorWarnning;
    public Color _inventoryColorFull;
	/// <summary>
	/// Awake reads the ServerCfgController from this panel, so the panel must carry that component
	/// when the scene starts.
	/// </summary>
	public UIPanel _serverCfg;
	
    private ServerCfgController _serverCfgController;
    private GameObject _shopFlash;

    /// <summary>
    /// GoToStageSelect plays this clip forward at _moveToTowerAnimSpeed. Both GoToHome overloads
    /// play it backward from its end to bring the camera back.
    /// </summary>
    public Animation _moveToTowerAnimation;
    public AnimationClip _moveToTowerAnimClip;
    public float _moveToTowerAnimSpeed = 1.0f;


    /// <summary>
    /// Stays true until the first inventory visit. While it is true, DoGoToInventory and
    /// OnTabInventoryTapped skip ResetNewInfo, so the first look keeps the new-item marks.
    /// </summary>
    private bool _firstGotoInventory = true;
    /// <summary>
    /// One-shot navigation requests copied from GameManager in Start. Update acts on at most one
    /// per frame, in a fixed order, and clears it both here and in GameManager before acting.
    /// </summary>
    private bool _gotoInventory;
    private bool _gotoStore;
    private bool _gotoLevelSelect;
    private bool _gotoLobby;
    private bool _gotoGCLobby;
    private bool _gotoSkill;
    private bool _gotoTowerSelect;
    private bool _gotoOption;
    /// <summary>
    /// The isShowing flags below record the screen state that updateInput reads on Escape.
    /// Navigation methods set them and the back paths clear them. Several can be true at once, for
    /// example store together with compare.
    /// </summary>
    public bool isShowingHcNotEnough = false;
    public bool isShowingAnyPopUp = false;
    public bool isShowingStore = false;
    public bool isShowingInventory = false;
    public bool isShowingSkills = false;
    public bool isShowingQuest = false;
    public bool isShowingStageSelect = false;
    public bool isShowingTowerSelect = false;
    public bool isShowingMultiplayLobby = false;
    public bool isShowingMultiplayerRoom = false;
    public bool isShowingOptions = false;
    public bool isShowingCompare = false;
    public bool isShowingPackDetails = false;
    public bool isShowingEquipmentUpgrade = false;
    public bool isShowingDailyBonus = false;
    /// <summary>
    /// While this is true, updateInput swallows Escape and takes no action.
    /// </summary>
    public bool GangnumIsShown = false;
    public bool isRenownPointsShown = false;
    public bool isShowingIAPPackDetails = false;
    public bool isSowingLevelRecommendWeapon = false;
    public bool isShowingMysteryBox = false;
    /// <summary>
    /// While this is true, Escape in the mystery box does not leave the box, but it can still close
    /// an open compare view.
    /// </summary>
    public bool ignoreBackKey = false;
    public bool isShowingMessageClose = false;
    public bool isShowingPVP = false;
    public bool isShowingLeaderBoards = false;
    public bool isShowingRewards = false;
    public bool isShowingChallengeFriends = false;
    public bool isShowingCancel = false;
    public ServerCfgController ServerController
    {
        get { return _serverCfgController; }
    }
    /// <summary>
    /// Set when Escape is pressed in the multiplayer lobby while a compare view is up. On the next
    /// frame, updateInput hides the item detail before it reads keys again, and also hides the tabs
    /// unless PvP is showing.
    /// </summary>
    private bool waitingAFrame = false;

    private static HomeUIController _instance = null;

    private bool _gotoDragonTitle;
    private bool _gotoPvpLobby = false;
    private bool _gotoPracticeLobby = false;
    private bool _dontChcekForceUpdate;
    public static HomeUIController Instance
    {
        get
        {
            // The second test catches a Unity object that has been destroyed but whose reference
            // is not yet null. In that case the stale instance is replaced by a fresh
            // FindObjectOfType search.
            if(_instance==null || !_instance)
            {
                _instance = FindObjectOfType(typeof(HomeUIController)) as HomeUIController;
            }
            return _instance;
        }
    }
    void OnDestroy()
    {
        // Clears the cached singleton, so the next Instance read searches the scene again instead
        // of returning the destroyed controller.
        _instance = null;
    }


    /// <summary>
    /// Read when the inventory is opened: if it is true, the new-item marks are kept on that visit.
    /// It is then cleared.
    /// </summary>
    private bool _isThereNewInInventory;

    public bool IsThereNewInInventory
    {
        get { return _isThereNewInInventory; }
        set { _isThereNewInInventory = value; }
    }

    void Awake()
    {
        // The tabs and the status bar start hidden. Each navigation method turns them on or off
        // for its own screen.
        EnableTab(false);
        HomeStatesBarController.Instance.Show(false);
        _panelManager = GetComponent<UIPanelManager>();
        _serverCfgController = _serverCfg.GetComponent<ServerCfgController>();
        // Shows the launch notification only when the wallet display is not already active.
        if (!GWalletHelper.IsGWalletDisplayActive())
        {
            GWalletHelper.ShowNotification("LAUNCH");
        }
        _firstGotoInventory = true;
    }
	
	/// <summary>
	/// Index into GiftManager's gift list of the gift now shown. CheckGift sets it to 0 and
	/// OnGiftOkButtonTapped advances it.
	/// </summary>
	private int currentGiftIndex;
    void Start()
    {
        // Without a GameManager, no request flags are read and the launch flow is skipped, but the
        // tabs are still wired and pending purchases requested.
        if (null != GameManager.Instance)
        {
            _gotoInventory = GameManager.Instance.GoToInventory;
            _gotoStore = GameManager.Instance.GoToStore;
            _gotoLevelSelect = GameManager.Instance.GoToLevelSelect;
            _gotoLobby = GameManager.Instance.GoToLobby;
            _gotoSkill = GameManager.Instance.GoToSkill;
            _gotoTowerSelect = GameManager.Instance.GotoTowerSelect;
            _gotoOption = GameManager.Instance.GoToOption;
            _gotoGCLobby = GameManager.Instance.GoToGCLobby;
            _gotoDragonTitle = GameManager.Instance.GoToDratonTitle;
            _gotoPvpLobby = GameManager.Instance.GoToPvpLobby;
            _gotoPracticeLobby = GameManager.Instance.GoToPracticeLobby;
            // The launch extras run only when none of these nine requests is pending, that is, on
            // a plain arrival at the home screen.
            if (!_gotoInventory && !_gotoStore && !_gotoLevelSelect && !_gotoLobby && !_gotoGCLobby && !_gotoSkill && !_gotoTowerSelect && !_gotoPvpLobby && !_gotoPracticeLobby)
            {
                // Runs only after both tutorial parts are done. The first home entry of a session
                // shows the launch placement once (while NeedShowPlayHaven is set), queues the
                // gift popups and reports achievements. Later entries check the daily bonus and
                // collect Tapjoy points instead.
                if (TutorialManager.Instance.IsTutorialLevelFinish && TutorialManager.Instance.IsTutorialUIFInish)
                {
                    if (GameManager.Instance.FirstEnterMainMenu)
                    {
                        GameManager.Instance.FirstEnterMainMenu = false;
                        if (GameManager.Instance.NeedShowPlayHaven)
                        {
                            GameManager.Instance.NeedShowPlayHaven = false;
                            PluginManager.Instance.ShowPlayHaven_LaunchGame();
                        }

                        CheckGift();

                        if (MissionManager.Instance != null)
                        {
                            MissionManager.Instance.ReportAllReportAchievements();
                        }
                    }
                    else
                    {
                        DailyBonusManager.Instance.CheckDailyBonus();
                        //judge if points awarded
                        Glu.Plugins.AAds.Tapjoy.GetPoints();
                        Glu.Plugins.AAds.Tapjoy.ClearPoints();
                    }
                }
            }
			// Set on every Start that finds a GameManager, whichever launch branch ran above.
			IAPManager._isIapOn = true;
        }

        InitTabs();
		AInAppPurchase.RequestPendingPurchases();
    }
	
	/// <summary>
	/// Starts the gift chain at the first gift; a null or empty list shows nothing. ShowGiftPopup
	/// then shows one gift at a time, and OnGiftOkButtonTapped grants each one in turn until the
	/// list is used up.
	/// </summary>
	public void CheckGift()
    {
        if(GiftManager.Instance.GiftDataList != null && GiftManager.Instance.GiftDataList.Count > 0)
        {
            currentGiftIndex = 0;
            ShowGiftPopup();
        }
    }
	
	private void ShowGiftPopup()
    {
        // Looks up the gift's product id in the item database. The item must exist there, because
        // its picture prefab becomes the popup image.
        GiftData giftData = (GiftData)GiftManager.Instance.GiftDataList[currentGiftIndex];
        ItemData itemData = GameManager.Instance.ItemDatabase[giftData._productID];
        ButtonConfig buttonOkConfig = new ButtonConfig();
        buttonOkConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        buttonOkConfig.script = this;
        // The popup is given this object and the method name as a string, so renaming
        // OnGiftOkButtonTapped would not be caught by the compiler.
        buttonOkConfig._method = "OnGiftOkButtonTapped";
        string message = LanguageTextManager.GetString("IDS_THANK_INTRODUCTION_FANCY_HAT");
        GameObject picPopup = Instantiate(itemData.PicPrefab) as GameObject;
        // For items that have a mask, a mask instance tinted with the item's mask color is
        // parented to the picture, centered on it at -1 on local z.
        if (null != itemData.MaskPrefab)
        {
            GameObject mask = Instantiate(itemData.MaskPrefab) as GameObject;
            mask.GetComponent<PackedSprite>().Color = itemData._maskColor;
            Transform maskTransform = mask.transform;
            maskTransform.parent = picPopup.transform;
            maskTransform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        }
        PopupManager.Instance.ShowPopup(
            message,
            string.Empty,
            string.Empty,
            string.Empty,
            picPopup,
            null,
            buttonOkConfig,
            null,
            null);
    }

    /// <summary>
    /// Grants the gift at currentGiftIndex as a new inventory item with its attribute list, then
    /// either shows the next gift or ends the chain. With two gifts, the first tap adds gift 0 and
    /// the index becomes 1, which is below 2, so the popup closes and gift 1 is shown. The second
    /// tap adds gift 1 and the index becomes 2, equal to the count, so the list is cleared, the
    /// inventory opens and the popup closes.
    /// </summary>
    public void OnGiftOkButtonTapped()
    {
        // Guards against a tap that arrives after the list is used up, so no gift is added past
        // the end.
        if (GiftManager.Instance.GiftDataList.Count > currentGiftIndex)
        {
            GiftData giftData = (GiftData)GiftManager.Instance.GiftDataList[currentGiftIndex];
            ItemData itemData = GameManager.Instance.ItemDatabase[giftData._productID];
            ItemInfo newInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            EquipAttList giftItemAttList = UiUtils.GetAttList(itemData);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, newInfo, giftItemAttList);
            currentGiftIndex++;
        }
        if (currentGiftIndex >= GiftManager.Instance.GiftDataList.Count)
        {
            GiftManager.Instance.ClearData();
            Instance.DoGoToInventory();
            PopupManager.Instance.Close();
        }
        else
        {
            PopupManager.Instance.Close();
            ShowGiftPopup();
        }
    }

    /// <summary>
    /// Tab taps are routed by method name, so OnTabStoreTapped and OnTabInventoryTapped must keep
    /// these exact names.
    /// </summary>
    private void InitTabs()
    {
        _storeTab.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
        _storeTab.scriptWithMethodToInvoke = this;
        _storeTab.methodToInvoke = "OnTabStoreTapped";
        _inventoryTab.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
        _inventoryTab.scriptWithMethodToInvoke = this;
        _inventoryTab.methodToInvoke = "OnTabInventoryTapped";
    }
    /// <summary>
    /// Handles Escape on the home screens. It checks the isShowing flags in a fixed priority and
    /// acts only on the first match, so the order decides which layer closes. The currency shortage
    /// popup comes before a general popup, popups come before the screens beneath them, and the
    /// quit prompt appears only when nothing else matches. Most branches leave clearing the flags
    /// to the handler they call.
    /// </summary>
    void updateInput()
    {
        // The delayed close armed by the lobby branch below. It runs one frame after the Escape
        // that set waitingAFrame, and leaves the tabs alone while PvP is shown.
        if (waitingAFrame)
        {
            waitingAFrame = false;
            isShowingCompare = false;
            if (!isShowingPVP)
            {
                ItemDetailController.Instance.Hide();
                EnableTab(false);
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // After closing the shortage popup, this reopens the screen it came from. The
            // equipment upgrade test is separate from the chain that follows, so both it and one
            // of the later screens can run on the same press.
            if (isShowingHcNotEnough)
            {
                isShowingHcNotEnough = false;
                PopupManager.Instance.Close();
                if (isShowingEquipmentUpgrade)
                {
                    GoToEquipmentUpgrade();
                }
                if (isShowingPackDetails)
                {
                    DoGoToStore();
                }
                else if (isShowingCompare)
                {
                    DoGoToStore();
                }
                else if (isShowingStore)
                {
                    DoGoToStore();
                }
                else if (isShowingInventory)
                {
                    DoGoToInventory();
                }
                else if (isShowingSkills)
                {
                    GoToSkillUpgrade();
                }
                else if (isShowingStageSelect)
                {
                    GoToLevelSelect();
                }
                else if (isShowingTowerSelect)
                {
                    GoToStageSelect();
                }
                else if (isShowingSkills)
                {
                    GoToSkillUpgrade();
                }
                else
                {
                    EnableTab(false);
                }
            }
            else if (GangnumIsShown)
            {
            }
            else if (isShowingIAPPackDetails)
            {
                IAPPackDetailController.Instance.CloseIAPPackDetail();
            }
            else if (isShowingAnyPopUp)
            {
                // Closes both the general popup and the one-time offer popup, since either may be
                // the one showing, then re-enters the store when it is underneath.
                isShowingAnyPopUp = false;
                PopupManager.Instance.Close();
                IapOneTimeRecommendPopupController.Instance.Close();
                if (isShowingStore)
                {
                    GoToStore();
                }
            }
            else if (isShowingMysteryBox)
            {
                // In the mystery box, Escape first closes a compare view. Only when none is open
                // does it leave the box, and only if ignoreBackKey is not set.
                if (isShowingCompare)
                {
                    ItemDetailController.Instance.Hide();
                    isShowingCompare = false;
                }
                else if (!ignoreBackKey)
                {
                    isShowingMysteryBox = false;
                    MBoxUIController.Instance.back();
                }
            }
            else if (isShowingStore && !isShowingCompare &&  !isShowingPackDetails && !isShowingDailyBonus)
            {
                // Clears the currency view flag, then leaves the store through the store's own
                // back handler.
                if (StoreUIController.Instance.isShowingCurreny)
                {
                    StoreUIController.Instance.isShowingCurreny = false;
                }
                StoreUIController.Instance.BackButtonTapped();
            }
            else if (isShowingInventory && !isShowingCompare &&  !isShowingEquipmentUpgrade && !isShowingDailyBonus)
            {
                InventoryController.Instance.BackButtonTapped();
            }
            else if (isShowingSkills)
            {
                SkillUpgradeController.Instance.BackButtonTapped();
            }
            else if (isShowingQuest)
            {
                MissionUIController.Instance.CloseMissionPanel();
            }
            else if (isShowingStageSelect && !isShowingMultiplayLobby)
            {
                // In level select, Escape closes a compare view first. Otherwise it returns to
                // tower select, except while the recommended weapon view is up, when the press
                // does nothing.
                if (isShowingCompare)
                {
                    isShowingCompare = false;
                    ItemDetailController.Instance.Hide();
                }
                else
                {
                    if(isSowingLevelRecommendWeapon)
                    {
                    
                    }
                    else
                    {
                        LevelSelectController.Instance.BackToTowerSelect();
                        isShowingStageSelect = false;
                        // Hides the goVip custom ad placement when leaving level select.
                        AAds.Custom.Hide("goVip");
                    }
                }
            }
            else if (isShowingTowerSelect && !isShowingMultiplayLobby)
            {
                GoToHome();
                isShowingTowerSelect = false;
            }
            else if (isShowingMultiplayLobby)
            {
                // In the multiplayer lobby the flags unwind one layer per press: stage select goes
                // back to tower select, tower select goes home, the room goes back to the lobby,
                // and the lobby goes back to the main menu. A press while compare is up only arms
                // waitingAFrame.
                if (!isShowingCompare)
                {
                    if (isShowingStageSelect)
                    {
                        isShowingStageSelect = false;
                        isShowingTowerSelect = true;
                        LevelSelectController.Instance.BackToTowerSelect();
                    }
                    else if (isShowingTowerSelect && !isShowingMultiplayerRoom)
                    {
                        isShowingTowerSelect = false;
                        isShowingStageSelect = false;
                        StageSelectController.Instance.BackToHome();
                    }
                    else if (isShowingMultiplayerRoom)
                    {
                        isShowingTowerSelect = false;
                        isShowingStageSelect = false;
                        isShowingMultiplayerRoom = false;
                        RoomController.Instance.BackToLobby();
                    }
                    else
                    {
                        isShowingTowerSelect = false;
                        isShowingStageSelect = false;
                        isShowingMultiplayerRoom = false;
                        isShowingMultiplayLobby = false;
                        LobbyController.Instance.BackToMainMenu();
                    }
                }
                else
                {
                    waitingAFrame = true;
                }
            }
            else if (isShowingOptions)
            {
                isShowingOptions = false;
                OptionsController.Instance.BackButtonTapped();
            }
            else if (isShowingEquipmentUpgrade)
            {
                // Equipment upgrade is left through the inventory's back handler, and then the
                // inventory is shown again, which also clears isShowingEquipmentUpgrade.
                InventoryController.Instance.BackButtonTapped();
                DoGoToInventory();
            }
            else if (isShowingCompare)
            {
                // Closes the compare view. Outside PvP it then returns to the inventory, or to the
                // store when the inventory is not showing; under PvP it only closes.
                ItemDetailController.Instance.Hide();
                EnableTab(false);
                isShowingCompare = false;
        		if(!isShowingPVP)
                {
                    if (isShowingInventory)
                    {
                        DoGoToInventory();
                    }
                    else
                    {
                        DoGoToStore();
                    }
                }
            }
            else if (isShowingPackDetails)
            {
                // Closes the pack detail, and returns to the store when the store is underneath.
                ItemPackDetailController.Instance.ClosePackDetail();
                EnableTab(false);
                isShowingPackDetails = false;

                if (isShowingStore)
                {
                    DoGoToStore();
                }
            }
            else if (isShowingDailyBonus)
            {
                // Closes the daily bonus. While its flag is set, the store and inventory branches
                // above skip Escape, so the press reaches this branch.
                isShowingDailyBonus = false;
                DailyBonusUIControler.Instance.CloseDailyBonus();
            }
            else if(isRenownPointsShown)
            {
                // Leaving the renown screen goes home first and then runs the dragon title tip
                // check.
                isRenownPointsShown = false;
                GoToHome();
                MainMenuController.Instance.CheckDragonTitleTip();
            }
            else if (isShowingMessageClose || isShowingPVP || isShowingRewards)
            {
               
            }
            else if (GWalletHelper.IsGWalletDisplayActive())
            {
            }
            else
            {
                // Reached when no branch above matched. The branches just above swallow Escape
                // while a closing message, PvP, rewards or the wallet display is up. This asks
                // before quitting, and sets isShowingAnyPopUp so the next Escape closes the prompt
                // through the popup branch instead of opening a second prompt.
                isShowingAnyPopUp = true;
                ButtonConfig yesButtonConfig = new ButtonConfig();
                yesButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
                yesButtonConfig.script = this;
                // Yes calls DoExit and No calls DoClosePopup, both by method name.
                yesButtonConfig._method = "DoExit";
                ButtonConfig noButtonConfig = new ButtonConfig();
                noButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
                noButtonConfig.script = this;
                noButtonConfig._method = "DoClosePopup";
                PopupManager.Instance.ShowPopup(
                    LanguageTextManager.GetString("IDS_EXIT_TITLE"),
                    LanguageTextManager.GetString("IDS_EXIT_PROMPT"),
                    string.Empty,
                    string.Empty,
                    null,
                    yesButtonConfig,
                    null,
                    noButtonConfig,
                    null);
            }
        }
    }
    /// <summary>
    /// Clears the popup flag as well as closing the popup, so updateInput stops sending Escape to
    /// the popup branch.
    /// </summary>
    void DoClosePopup()
    {
        isShowingAnyPopUp = false;
        PopupManager.Instance.Close();
    }
    /// <summary>
    /// Clears scheduled notifications, adds a local push notification and ends the analytics
    /// session. CoQuit then quits half a second later, so these calls run before the application
    /// closes.
    /// </summary>
    void DoExit()
    {
        ANotificationManager.ClearScheduledNotifications();
        PluginPushNotifications.AddLocalPushNotication();
        Glu.Plugins.AStats.Flurry.EndSession();
        StartCoroutine(CoQuit());
    }
    IEnumerator CoQuit()
    {
        yield return new WaitForSeconds(0.5f);
        Application.Quit();
    }
    /// <summary>
    /// Called back by name from the native exit prompt that Update shows when the player chooses to
    /// stay. It undoes the pause by setting the time scale back to 1.
    /// </summary>
    void resumeGame()
    {
        Time.timeScale = 1;
    }
    // Update is called once per frame
    void Update()
    {
        // Until the UI tutorial is finished, the menu back handling is bypassed. Escape freezes
        // time (unless it is already near zero) and shows the native exit prompt, passing this
        // GameObject's name and resumeGame for the reply.
        if(TutorialManager.Instance.IsTutorialUIFInish)
        {
            updateInput();
        }
        else
        {  
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (Time.timeScale > 0.001f)
                {
                    Time.timeScale = 0;
                }
                Glu.Plugins.AJavaTools.UI.ShowExitPrompt(name, "resumeGame");
            }
        }
        // Pending navigation requests. Only the first set flag in this chain runs in a frame; any
        // other set flags stay set and run on following frames.
        if(_gotoInventory)
        {
            GameManager.Instance.GoToInventory = false;
            _gotoInventory = false;
            InventoryController.Instance.DirectBackToLevelSelect = true;
            DoGoToInventory();
            // When this request arrives during the UI tutorial, the tutorial lock-down starts
            // after the inventory has opened.
            if(TutorialManager.Instance.IsTutorialUI)
            {
                BeginTutorialUI();
            }
        }
        else if(_gotoStore)
        {
            GameManager.Instance.GoToStore = false;
            _gotoStore = false;
            DoGoToStore();
            
            // The one-time IAP offer wins: if it will show, the level-failure offer is dropped for
            // this visit.
            if (IAPManager.Instance.ShouldShowIapOneTimeRecommend())
            {
                GameManager.Instance.NeedTryShowFailRecommendInStore = false;
            }
            
            // Level-failure offer. The armor slot that most needs improving against the selected
            // stage's armor score wins. Only when no slot does (MAX) is a potion offered, health
            // before rage, and only when the held count is under its recommend line. For example,
            // with an hp line of 3 and one hp potion held, the hp offer shows and rage is not
            // checked.
            if (GameManager.Instance.NeedTryShowFailRecommendInStore)
            {
                GameManager.Instance.NeedTryShowFailRecommendInStore = false;
                // Marks the offer funnel as entered. Each buy or cancel handler below reports the
                // exit.
                IntentionManager.Instance.onEnterLevelRecommend();
                string stageId = GameManager.Instance.SelectedStageId;
                LevelRecommendData recData = GameManager.Instance.GetLevelRecommendData(stageId);
                int hpCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
                int ragePotentCount = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1);

                EW_EQUIP_TYPE type = GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recData._armorScore);
                // Maps the chosen slot to that slot's recommended store entry. If the store has no
                // entry, no popup is shown.
                if (type != EW_EQUIP_TYPE.MAX)
                {
                    StoreData data = null;
                    switch (type)
                    {
                        case EW_EQUIP_TYPE.ARM:
                            data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorArm);
                            break;
                        case EW_EQUIP_TYPE.BREAST:
                            data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorBreast);
                            break;
                        case EW_EQUIP_TYPE.HELM:
                            data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorHead);
                            break;
                        case EW_EQUIP_TYPE.LEG:
                            data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorLeg);
                            break;
                        case EW_EQUIP_TYPE.SHOUDER:
                            data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorShoulder);
                            break;
                    }

                    if (data != null)
                    {
                        ButtonConfig cancleConfig = new ButtonConfig();
                        cancleConfig.script = this;
                        // Cancel and buy are wired by method name to ClosePopup and
                        // BuyAndEquipLevelRecommendArmor, so those names must not change.
                        cancleConfig._method = "ClosePopup";
                        cancleConfig._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig buyButtonConfig = new ButtonConfig();
                        buyButtonConfig.script = this;
                        buyButtonConfig._method = "BuyAndEquipLevelRecommendArmor";
                        buyButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_BUY_EQUIP");
                        PopupManager.Instance.ShowLevelRecommendArmor(
                        null,
                        cancleConfig,
                        buyButtonConfig,
                        data);
                    }
                }
                else
                {
                    if (hpCount < GameManager.Instance.LateGameConst.hpPotionRecommendLine)
                    {
                        ButtonConfig cancleConfig = new ButtonConfig();
                        cancleConfig.script = this;
                        cancleConfig._method = "ClosePopup";
                        cancleConfig._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig buyButtonConfig = new ButtonConfig();
                        buyButtonConfig.script = this;
                        buyButtonConfig._method = "BuyRecommendHpPotion";
                        buyButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
                        string id = GameManager.Instance.LateGameConst.hpRecommendStoreId;
                        StoreData data = StoreDataManager.Instance.GetStoreData(id);

                        PopupManager.Instance.ShowLevelRecommendHpPotion(
                        null,
                        cancleConfig,
                        buyButtonConfig,
                        data);
                    }
                    else if (ragePotentCount < GameManager.Instance.LateGameConst.ragePotionRecommendLine)
                    {
                        ButtonConfig cancleConfig = new ButtonConfig();
                        cancleConfig.script = this;
                        cancleConfig._method = "ClosePopup";
                        cancleConfig._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");

                        ButtonConfig buyButtonConfig = new ButtonConfig();
                        buyButtonConfig.script = this;
                        buyButtonConfig._method = "BuyRecommendRagePotion";
                        buyButtonConfig._text = LanguageTextManager.GetString("IDS_BUTTON_BUY");
                        string id = GameManager.Instance.LateGameConst.rageRecommendStoreId;
                        StoreData data = StoreDataManager.Instance.GetStoreData(id);
                        PopupManager.Instance.ShowLevelRecommendRagePotion(
                        null,
                        cancleConfig,
                        buyButtonConfig,
                        data);
                    }
                }
            }
        }
        else if (_gotoGCLobby)
        {
            GameManager.Instance.GoToGCLobby = false;
            _gotoGCLobby = false;
            GoToGCLobby();
        }
        else if (_gotoLevelSelect)
        {
            GameManager.Instance.GoToLevelSelect = false;
            _gotoLevelSelect = false;
            string stageId = GameManager.Instance.SelectedStageId;
            // On a return after the last normal-mode stage, marks the endless-mode unlock message
            // as shown, if it had not been marked before.
            if(!GameManager.Instance.LevelManager.IsEndLessModeUnlockMessageShowed(stageId)
                && GameManager.Instance.LevelManager.IsNormalModeLast(stageId))
            {
                GameManager.Instance.LevelManager.SetEndlessModeUnlockShowed(stageId);
            }
            GoToLevelSelect();
        }
        else if (_gotoLobby)
        {
            GameManager.Instance.GoToLobby = false;
            _gotoLobby = false;
            DoGoToLobby();
        }
        else if (_gotoSkill)
        {
            GameManager.Instance.GoToSkill = false;
            _gotoSkill = false;
            GoToSkillUpgrade();
        }
        else if (_gotoTowerSelect)
        {
            GameManager.Instance.GotoTowerSelect = false;
            _gotoTowerSelect = false;
            GoToSinglePlay();
        }
        else if (_gotoOption)
        {
            GameManager.Instance.GoToOption = false;
            _gotoOption = false;
            GoToOption();
        }
        else if (_gotoDragonTitle)
        {
            GameManager.Instance.GoToDratonTitle = false;
            _gotoDragonTitle = false;
            GoToDragonTitle();
        }
        else if (_gotoPvpLobby)
        {
            GameManager.Instance.GoToPvpLobby = false;
            _gotoPvpLobby = false;
            // A PvP return goes back to the practice lobby when practice was active. Otherwise it
            // goes through the PvP manager's own lobby entry.
            if (PvPManager.Instance.IsPractice)
            {
                GotoPVPLobbyPractice(false);
            }
            else
            {
                PvPManager.Instance.enterPvPLobby();
            }
        }
        else if (_gotoPracticeLobby)
        {
            GameManager.Instance.GoToPracticeLobby = false;
            // Practice lobby request. The local flag is cleared after the call, within the same
            // frame.
            GotoPVPLobbyPractice(false);
            _gotoPracticeLobby = false;
        }
        // Any nonzero invite state is reset to 0 and handled once, after a two-second delay.
        if(GameManager.Instance.GCInviteState!=0)
        {
            GameManager.Instance.GCInviteState = 0;
            StartCoroutine(DelayHandleGCInvite(2.0f));
        }
        
    }

    /// <summary>
    /// Closes the failed level's offer (its cancel) or the message after its buy; the funnel hears
    /// that the offer was left, and whether it was bought.
    /// </summary>
    public void ClosePopup()
    {
        PopupManager.Instance.Close();
        IntentionManager.Instance.onExitLevelRecommend(GameManager.Instance.SelectedStageId);

    }

    /// <summary>
    /// Buys the first item of the rage recommend store entry at its store cost. On success it adds
    /// that entry's item count, shows a success popup wired back to ClosePopup, refreshes store
    /// counts and tracks the spend. On failure, the shortage popup follows the cost: hard currency
    /// if the cost has any hard part, soft otherwise. The funnel exit is reported in both cases.
    /// </summary>
    public void BuyRecommendRagePotion()
    {
        string id = GameManager.Instance.LateGameConst.rageRecommendStoreId;
        StoreData data = StoreDataManager.Instance.GetStoreData(id);

        ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
        Cost cost = UiUtils.GetStoreItemBuyCost(data);

        bool result = GameManager.Instance.PlayerProfile.TryApplyCost(
            cost,
            "Buy Recommended Rage Potion",
            "DEBIT_IN_APP_PURCHASE",
            "Buy Recommended Rage Potion");
        if (result)
        {
            ItemInfo newInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, newInfo, data.Items[0].Count);
            string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string okLable = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(message, okLable, this, "ClosePopup");
            StoreUIController.Instance.RefreshOwnCount();
            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND, " ", PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.rage, cost.HardCurrency);
            IntentionManager.Instance.IsBuyRecommned = true;
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            if (cost.HardCurrency > 0)
            {
                PopupManager.Instance.ShowHcNotEnough();
            }
            else
            {
                PopupManager.Instance.ShowScNotEnough();
            }
        }
        IntentionManager.Instance.onExitLevelRecommend(GameManager.Instance.SelectedStageId);
    }

    public void BuyRecommendHpPotion()
    {
        // Tops the hp potions up to the recommend line, priced per potion for the player's level
        // and checked against the soft currency balance. For example, with a line of 5, two
        // potions held and a price of 40: needCount is 3 and needCost is 120, so a balance of 121
        // buys three potions.
        int count = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0);
        int needCount = GameManager.Instance.LateGameConst.hpPotionRecommendLine - count;
        int currentLevel = GameManager.Instance.PlayerProfile.CurrentLevel;
        int price = PotionManager.Instance.GetHpPotionPrice(currentLevel);
        int needCost = needCount * price;
        int hasScCurrenccy = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;

        // The test is strictly greater, so a balance of exactly needCost is refused.
        if (hasScCurrenccy > needCost)
        {
            string id = GameManager.Instance.LateGameConst.hpRecommendStoreId;
            StoreData data = StoreDataManager.Instance.GetStoreData(id);

            ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
            // Charges needCost, the same amount checked above, and grants the hp recommend entry's
            // first item in needCount units.
            GameManager.Instance.PlayerProfile.TryApplyCost(new Cost(0, needCost), "Buy Recommended Hp Potion", "DEBIT_IN_APP_PURCHASE", "Buy Recommended Hp Potion");
            ItemInfo newInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, newInfo, needCount);

            string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string okLable = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(message, okLable, this, "ClosePopup");
            StoreUIController.Instance.RefreshOwnCount();
            string stageId = GameManager.Instance.SelectedStageId;
            FlurryManager.Instance.SendEvent_BuyRecommendHpPotionInPopup(stageId,currentLevel);
            IntentionManager.Instance.IsBuyRecommned = true;
        }
        else
        {
            PopupManager.Instance.ShowScNotEnough();
        }
        IntentionManager.Instance.onExitLevelRecommend(GameManager.Instance.SelectedStageId);
    }

    /// <summary>
    /// Recomputes the slot from the current profile and the stage's armor score, in the same way
    /// the Update offer chose it. It buys that slot's recommended entry at its store price, adds
    /// the item tagged as coming from the level recommend, and equips it when it is a weapon or
    /// armor. The player model and store values refresh before the success popup. The shortage
    /// popup follows the cost's hard part, as in BuyRecommendRagePotion.
    /// </summary>
    public void BuyAndEquipLevelRecommendArmor()
    {
        string stageId = GameManager.Instance.SelectedStageId;
        LevelRecommendData recData = GameManager.Instance.GetLevelRecommendData(stageId);

        EW_EQUIP_TYPE type = GameManager.Instance.PlayerProfile.GetArmorTypeNeedImproveMost(recData._armorScore);
        StoreData data = null;
        switch (type)
        {
            case EW_EQUIP_TYPE.ARM:
                data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorArm);
                break;
            case EW_EQUIP_TYPE.BREAST:
                data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorBreast);
                break;
            case EW_EQUIP_TYPE.HELM:
                data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorHead);
                break;
            case EW_EQUIP_TYPE.LEG:
                data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorLeg);
                break;
            case EW_EQUIP_TYPE.SHOUDER:
                data = StoreDataManager.Instance.GetStoreData(recData._recommendArmorShoulder);
                break;
        }
        bool result = GameManager.Instance.PlayerProfile.TryApplyCost(
            data.BuyCost,
            "EquipRecommendArmor " + data._displayName,
            "DEBIT_IN_APP_PURCHASE",
            "EquipRecommendArmor " + data._displayName);
        if (result)
        {
            SoundManager.Instance.PlaySoundEffect("ui_equip");
           
            ItemData itemData = GameManager.Instance.ItemDatabase[data._items[0].ItemID];
            ItemInfo newInfo = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();

            EquipAttList attList = UiUtils.GetAttList(itemData);
            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(itemData, newInfo, attList, EquipAttList.eEquipFrom.FromLevelRecommendArmor);
            if (null != itemData)
            {
                ItemData.ItemType itemType = ItemData.GetItemType(itemData);
                if (ItemData.ItemType.Weapon == itemType)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, newInfo);
                }
                else if (ItemData.ItemType.Armor == itemType)
                {
                    GameManager.Instance.PlayerProfile.EquipItem(itemData, newInfo);
                }
                SoundManager.Instance.PlaySoundEffect("ui_equip");
            }
            PlayerSimple.Instance.UpdateEquips();
            StoreUIController.Instance.RefreshBasicValue();
            string message = LanguageTextManager.GetString("IDS_IAP_PURCHASE_HUGE_SUCCESSFUL");
            string okLable = LanguageTextManager.GetString("IDS_BUTTON_OK");
            PopupManager.Instance.ShowGeneralPopup(message, okLable, this, "ClosePopup");
            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_RECOMMEND, itemData._nameId, PluginManager.HcConsumeType2.popup, PluginManager.HcConsumeType3.armor, data.BuyCost.HardCurrency);
            IntentionManager.Instance.IsBuyRecommned = true;
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
            if (data.BuyCost.HardCurrency > 0)
            {
                PopupManager.Instance.ShowHcNotEnough();
            }
            else
            {
                PopupManager.Instance.ShowScNotEnough();
            }
        }
        IntentionManager.Instance.onExitLevelRecommend(GameManager.Instance.SelectedStageId);
    }
    /// <summary>
    /// Switches to multiplayer and the invite connection mode at once. After the delay it only
    /// logs.
    /// </summary>
    IEnumerator DelayHandleGCInvite(float time)
    {
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
        yield return new WaitForSeconds(time);
        Debug.Log("DelayHandleGCInvite:"+time);
    }

    /// <summary>
    /// Both overloads do nothing when no panel manager is set.
    /// </summary>
    void GoToPanel(string name)
    {
        if (null != _panelManager)
        {
            _panelManager.BringIn(name);
        }
    }
    void GoToPanel(int index)
    {
        if (null != _panelManager)
        {
            _panelManager.BringIn(index);
        }
    }

    /// <summary>
    /// Opens the blacksmith panel without changing any isShowing flag.
    /// </summary>
    public void GoToBlackSmith()
    {
        _panelManager.Dismiss();
        _panelManager.BringIn("BlackSmithPanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }
    /// <summary>
    /// Sets isShowingMysteryBox so Escape goes to the mystery box branch, shows the status bar,
    /// opens the box panel and hides the tabs.
    /// </summary>
    public void GoToMBox()
    {
        isShowingMysteryBox = true;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        HomeStatesBarController.Instance.Show(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("MBoxPanel");
        MBoxUIController.Instance.show();
        EnableTab(false);
    }
	
    /// <summary>
    /// Full return to the home screen. It clears the isShowing flags, disconnects, hides stage
    /// select and the menu subpanels, plays the tower camera move backward, and restores single
    /// play with plain Photon mode. It then runs the home checks: Tapjoy points, daily bonus,
    /// missions and the main menu tips.
    /// </summary>
    public void GoToHome()
    {
        isShowingAnyPopUp = false;
        isShowingStore = false;
        isShowingInventory = false;
        isShowingSkills = false;
        isShowingQuest = false;
        isShowingStageSelect = false;
        isShowingTowerSelect = false;
        isShowingMultiplayLobby = false;
        isShowingOptions = false;
        isShowingMysteryBox = false;
        StoreUIController.Instance.isShowingCurreny = false;

        NetworkManager.Instance.IsPVPEnabled = false;
        NetworkManager.Instance.IsShowDisconnectMsg = false;
        NetworkManager.Instance.Disconnect();
        // Offline mode is set only when the connection state already reads Disconnected; otherwise
        // offlineMode is left as it was.
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonNetwork.offlineMode = true;
        }
        
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        StageSelectController.Instance.Show(false);
        EnableTab(false);

        MainMenuController.Instance.hideMultiPanel(true);
        MainMenuController.Instance.hideSinglePanel(true);
        MainMenuController.Instance.hideMissionPanel(true);
        _moveToTowerAnimation.clip = _moveToTowerAnimClip;
        // A negative speed with the time set to the clip's length plays the tower move in reverse
        // from its end, taking the camera back from where GoToStageSelect left it.
        _moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1;
        _moveToTowerAnimation[_moveToTowerAnimClip.name].time =
            _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
        _moveToTowerAnimation.Play();
        _panelManager.Dismiss();
        _panelManager.BringIn("HomePanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        PluginManager.Instance.ShowAd(false);
        //judge if points awarded
        Glu.Plugins.AAds.Tapjoy.GetPoints();
        Glu.Plugins.AAds.Tapjoy.ClearPoints();
        DailyBonusManager.Instance.CheckDailyBonus();
        MissionManager.Instance.CheckMission();
        MainMenuController.Instance.CheckQuestTipState();
        MainMenuController.Instance.CheckNewSkillTip();
        MainMenuController.Instance.CheckICloudButton();
        MainMenuController.Instance.CheckDailyQuest();

        PvPManager.Instance.IsUsingGameCenter = false;
    }

    /// <summary>
    /// Lighter return home. It leaves the isShowing flags, the PvP flag and the connection mode as
    /// they are, and skips the home checks. The camera move runs only when needPlayCameraAni is
    /// true.
    /// </summary>
    public void GoToHome(bool needPlayCameraAni)
    {
        NetworkManager.Instance.Disconnect();
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected)
        {
            PhotonNetwork.offlineMode = true;
        }

        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        StageSelectController.Instance.Show(false);
        if (needPlayCameraAni)
        {
            _moveToTowerAnimation.clip = _moveToTowerAnimClip;
            _moveToTowerAnimation[_moveToTowerAnimClip.name].speed = -1;
            _moveToTowerAnimation[_moveToTowerAnimClip.name].time =
                _moveToTowerAnimation[_moveToTowerAnimClip.name].length;
            _moveToTowerAnimation.Play();
        }
        _panelManager.Dismiss();
        _panelManager.BringIn("HomePanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        PluginManager.Instance.ShowAd(false);
        //judge if points awarded
        Glu.Plugins.AAds.Tapjoy.GetPoints();
        Glu.Plugins.AAds.Tapjoy.ClearPoints();
        PvPManager.Instance.IsUsingGameCenter = false;
    }
    /// <summary>
    /// Opens the inventory with the tabs on. EnableTab selects the store tab, so the inventory tab
    /// is selected afterwards, which leaves the inventory tab as the one selected.
    /// </summary>
    public void DoGoToInventory()
    {
        isShowingEquipmentUpgrade = false;
        isShowingInventory = true;
        // For the "amazon" build type, a banner is shown at x = Screen.width / 1.7, truncated; a
        // width of 1280 gives 752.
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
          AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
        SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
        HomeStatesBarController.Instance.Show(true);
        EnableTab(true);
        _inventoryTab.Value = true;
        InventoryFilterController.Instance.HideFilter();
        // New-item marks are reset only on a later visit with no new items since. The first visit,
        // or a visit after new items arrived, keeps them. Both flags are cleared afterwards.
        if (!_firstGotoInventory && !IsThereNewInInventory)
        {
            InventoryController.Instance.ResetNewInfo();
        }
        IsThereNewInInventory = false;
        _firstGotoInventory = false;
        InventoryController.Instance.SetupList();
        InventoryController.Instance.SetupMoreGamesButton();
        _panelManager.Dismiss();
        _panelManager.BringIn("InventoryPanel");
        // No ads during the tutorial. Otherwise the Gangnam check, the banner ad and the inventory
        // placement run.
        if (TutorialManager.Instance.IsTutorialUI)
        {
            PluginManager.Instance.ShowAd(false);
        }
        else
        {
            CheckGangnamPopup();
            PluginManager.Instance.ShowAd(true);
            PluginManager.Instance.ShowPlayHaven("inventory_open");
        }
    }
    /// <summary>
    /// Public entry that opens the inventory and, while the UI tutorial is unfinished, starts it
    /// and hides the mystery box button.
    /// </summary>
    public void GoToInventory()
    {

        DoGoToInventory();
        if (!TutorialManager.Instance.IsTutorialUIFInish)
        {
            TutorialManager.Instance.IsTutorialUI = true;
            BeginTutorialUI();
            InventoryController.Instance.hideMboxButton(true);
        }
        else
        {
            InventoryController.Instance.hideMboxButton(false);
        }

    }
    /// <summary>
    /// Hides ads and tabs for the weapon upgrade panel; no isShowing flag is set.
    /// </summary>
    public void GoToWeaponUpgrade()
    {
        PluginManager.Instance.ShowAd(false);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("WeaponUpgradePanel");
    }
    /// <summary>
    /// During the UI tutorial, this screen enters the upgrade success step.
    /// </summary>
    public void GoToEquipmentUpgradeSuccess()
    {
        PluginManager.Instance.ShowAd(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("UpgradeSuccessPanel");
        if (TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.EnterTutorialUI("show_upgrade_success_80");
        }
    }
	
	public void GoToWeaponDeconstruct()
    {
        _panelManager.Dismiss();
        _panelManager.BringIn("DeconstructPanel");
    }
	
    /// <summary>
    /// Sets isShowingEquipmentUpgrade so Escape and the shortage popup return here. DoGoToInventory
    /// clears it.
    /// </summary>
    public void GoToEquipmentUpgrade()
    {
        isShowingEquipmentUpgrade = true;
        PluginManager.Instance.ShowAd(false);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("EquipmentUpgradePanel");
    }
    /// <summary>
    /// Starts combat on the first entry of the level table as a single player, not server. The role
    /// flags are set only when a NetworkManager exists, but the state change happens either way.
    /// </summary>
    public void GoToFight()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = true;
                NetworkManager.Instance._isServer = false;
            }
            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }
    /// <summary>
    /// Same as GoToFight but with the second level table entry, so the table must hold at least two
    /// levels.
    /// </summary>
    public void GoToFightStage2()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = true;
                NetworkManager.Instance._isServer = false;
            }
            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[1]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }
    /// <summary>
    /// Resets the Play Games session when it is in use, then opens tower selection.
    /// </summary>
    public void GoToSinglePlay()
    {
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.SinglePlay;
        if (PGSNetworkManager.UsingPGS && PGSNetworkManager.Instance)
        {
            PGSNetworkManager.Instance.Reset();
        }
        GoToStageSelect();     
    }
    public void gotoPvPLobby()
    {
        PvPManager.Instance.IsPractice = false;
        NetworkManager.Instance.IsPVPEnabled = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        // With bundles enabled, version info is checked first and CheckDownloadFinish opens the
        // lobby afterwards. IsPractice and IsPVPEnabled are set above before the check, so the
        // check routes to the right lobby.
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            DoGotoPVPLobby();
        }
    }
    /// <summary>
    /// Needs a chosen server area. Without one, it opens server selection and returns before any
    /// connection. Otherwise it points Photon at the stored server address, goes online, connects
    /// if not yet connected, and shows the PvP screen without waiting for the connection.
    /// </summary>
    public void DoGotoPVPLobby()
    {
        NetworkManager.Instance.TestConnection();
        PluginManager.Instance.ShowAd(false);
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        if(!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            DoGoToServerSelect();
            return;
        }

        PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        NetworkManager.Instance.IsShowDisconnectMsg = true;
        PhotonNetwork.offlineMode = false;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        if (!PhotonNetwork.connected)
        {
            NetworkManager.Instance.ConnectToPhotonCloudServer();
        }       
        
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        PvPUIController.Instance.show();
    }

    /// <summary>
    /// Practice counterpart of gotoPvPLobby. isPopup reaches the practice screen only when no
    /// version check runs; after a check, CheckDownloadFinish passes true.
    /// </summary>
    public void GotoPVPLobbyPractice(bool isPopup)
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        PvPManager.Instance.IsPractice = true;
        NetworkManager.Instance.IsPVPEnabled = true;
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            DoToPVPLobbyPractice(isPopup);
        }     
    }
    public void DoToPVPLobbyPractice(bool isPopup)
    {
        // With Play Games in use, the Photon setup and server selection are skipped. Otherwise the
        // same server-area rule as DoGotoPVPLobby applies.
        if (!PGSNetworkManager.UsingPGS)
        {
            NetworkManager.Instance.TestConnection();
            PluginManager.Instance.ShowAd(false);
            if (!PGSNetworkManager.UsingPGS && !GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
            {
                DoGoToServerSelect();

                return;
            }
            PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();

            PhotonNetwork.offlineMode = false;
            if (!PhotonNetwork.connected)
            {
                NetworkManager.Instance.ConnectToPhotonCloudServer();
            }
        }
        
        NetworkManager.Instance.IsShowDisconnectMsg = true;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();

        //set all component of avatars to false
        SceneManager._instance.HideAll();
        PvPUIController.Instance.showPractice(isPopup);
    }
    /// <summary>
    /// Sets isShowingTowerSelect rather than isShowingStageSelect. Escape leaves this tower view by
    /// going home.
    /// </summary>
    public void GoToStageSelect()
    {
        isShowingTowerSelect = true;
        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(false);
        EnableTab(false);
        StageSelectController.Instance.Show(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("StageSelect");
        PlayerSimple.Instance.Show(true);

        // The scene must contain CameraAnchors/towerSelection with a TowerViewAnimation. Its
        // position is reset before the camera move plays forward.
        GameObject tower = GameObject.Find("CameraAnchors/towerSelection");
        TowerViewAnimation towerAnimation = tower.GetComponent<TowerViewAnimation>();
        towerAnimation.ResetPosition();
        _moveToTowerAnimation.clip = _moveToTowerAnimClip;
        _moveToTowerAnimation[_moveToTowerAnimClip.name].speed =
            _moveToTowerAnimSpeed;
        _moveToTowerAnimation.Play();

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }
    /// <summary>
    /// Like GoToFight but as host: not single player, server role, first level.
    /// </summary>
    public void GoToHost()
    {
        PluginManager.Instance.ShowAd(false);
        
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = false;
                NetworkManager.Instance._isServer = true;
            }
            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }
    /// <summary>
    /// Opens the store with the tabs on and hides a mystery box or PvP screen still showing.
    /// Outside the tutorial, the one-time IAP offer is tried first, and the Gangnam check runs only
    /// if that offer did not show.
    /// </summary>
    public void DoGoToStore()
    {
        isShowingStore = true;
        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            if(AJavaTools.Properties.GetBuildType() == "amazon")
            {
              AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
            }
        }
        SoundManager.Instance.PlaySoundEffect("ui_inventory_tab");
        HomeStatesBarController.Instance.Show(true);
        StoreUIController.Instance.HideFilter();
        StoreUIController.Instance.SetupMoreGamesButton();
        EnableTab(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("StorePanel");

        if(null!=MBoxUIController.Instance&& MBoxUIController.Instance.isShow())
        {
            MBoxUIController.Instance.hide();
        }
        if(null!=PvPUIController.Instance&&PvPUIController.Instance.IsShowing)
        {
            PvPUIController.Instance.hide(false);
        }
        if(TutorialManager.Instance.IsTutorialUI)
        {
            PluginManager.Instance.ShowAd(false);
        }
        else
        {
            if (!IAPManager.Instance.TryShowIapOneTimeRecommend())
            {
                CheckGangnamPopup();
            }
            PluginManager.Instance.ShowAd(true);
        }
        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
        }
    }
    /// <summary>
    /// While the UI tutorial is unfinished, the store entry leads to the inventory, where the
    /// tutorial starts, and the store's mystery box button is hidden.
    /// </summary>
    public void GoToStore()
    {
        if (!TutorialManager.Instance.IsTutorialUIFInish)
        {
            TutorialManager.Instance.IsTutorialUI = true;
            BeginTutorialUI();
            DoGoToInventory();
            StoreUIController.Instance.hideMboxButton(true);
        }
        else
        {
            StoreUIController.Instance.hideMboxButton(false);
            DoGoToStore();            
        }
    }
    /// <summary>
    /// Sets isShowingSkills; on Escape, the skill screen is left through its own back handler.
    /// </summary>
    public void GoToSkillUpgrade()
    {
        isShowingSkills = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(true);
        _panelManager.Dismiss();
        _panelManager.BringIn("SkillUpgradePanel");
    }
    /// <summary>
    /// The unbind button and the uid label and text depend on whether the player has entered PvP.
    /// With PvP they are enabled and show UserID; without it they are disabled, hidden and emptied.
    /// </summary>
    public void GoToOption()
    {
        isShowingOptions = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(false);
        _panelManager.Dismiss();
        OptionsController.Instance.EnableSound();
        OptionsController.Instance.SetupMoreGamesButton();
        _panelManager.BringIn("Options");
        OptionsController.Instance._unbindBtn.controlIsEnabled = PvPManager.Instance.HasEnterPvP;
        OptionsController.Instance._uidText.Hide(!PvPManager.Instance.HasEnterPvP);
        if (PvPManager.Instance.HasEnterPvP)
        {
            OptionsController.Instance._uid.Text = PvPManager.Instance.UserID;
        }
        else
        {
            OptionsController.Instance._uid.Text = string.Empty;
        }
    }
    /// <summary>
    /// Shares the Options panel and its Escape flag with GoToOption.
    /// </summary>
    public void GoToICloud()
    {
        isShowingOptions = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(false);
        _panelManager.Dismiss();
        OptionsController.Instance.EnableICloud();
        _panelManager.BringIn("Options");
    }
    /// <summary>
    /// Starts the tutorial lock-down after 0.1 seconds.
    /// </summary>
    void BeginTutorialUI()
    {
        StartCoroutine(BeginTutorialDelay(0.1f));
    }

    /// <summary>
    /// Turns saving off and disables buying, scrolling, the upgrade buttons, both tabs and all
    /// three back buttons. FinishTutorial turns each of these back on.
    /// </summary>
    IEnumerator BeginTutorialDelay(float time)
    {
        yield return new WaitForSeconds(time);
        GameManager.Instance.DontSave = true;
        InventoryController.Instance.EnterTutorialUpgrade();

        HomeStatesBarController.Instance.DisableBuyButton();
        InventoryController.Instance.TutorialLockScroll();
        StoreUIController.Instance.BeginTutorial();
        EquipmentUpgradeController.Instance.TutorialDisableButton();
        _storeTab.controlIsEnabled = false;
        _inventoryTab.controlIsEnabled = false;
        _inventoryBack.controlIsEnabled = false;
        _storeBack.controlIsEnabled = false;
        _upgradeBack.controlIsEnabled = false;
    }
    /// <summary>
    /// Ends the UI tutorial. Saving resumes first, the tutorial state is marked finished, and the
    /// controls locked in BeginTutorialDelay are enabled again. Completion is then reported to
    /// tracking, to the Tapjoy action named in the build property, and to the tutorial end
    /// placement.
    /// </summary>
    public void FinishTutorial()
    {
        GameManager.Instance.DontSave = false;

        TutorialManager.Instance.ExitTutorialUI("after_buy_110");
        TutorialManager.Instance.IsTutorialUIFInish = true;
        TutorialManager.Instance.IsTutorialUI = false;
        HomeStatesBarController.Instance.EnableBuyButton();
        InventoryController.Instance.TutorialUnlockScroll();
        StoreUIController.Instance.FinishTutorial();
        EquipmentUpgradeController.Instance.TutorialEnableButton();
        _storeTab.controlIsEnabled = true;
        _inventoryTab.controlIsEnabled = true;
        _storeBack.controlIsEnabled = true;
        _inventoryBack.controlIsEnabled = true;
        _upgradeBack.controlIsEnabled = true;

        TutorialManager.Instance.FinishTutorialUI();

        AStats.MobileAppTracking.TrackAction("TUTORIAL_COMPLETED");
        AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));
        PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementTutorialEnd);
    }
    /// <summary>
    /// Joins combat as a client: not single player and not server, on the first level.
    /// </summary>
    public void GoToJoin()
    {
        if (GameManager.Instance)
        {
            if (NetworkManager.Instance)
            {
                GameManager.Instance.IsSinglePlayer = false;
                NetworkManager.Instance._isServer = false;
            }
            GameManager.Instance.SelectedStageId = GameManager.Instance._levelDataBase._dataTable[0]._levelId;
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
        }
    }
    // --------------- begin check update ------------------------
    public void ShowDownloadVersionFail()
    {
        // Replaces the waiting popup with Retry, which calls DoRetry to run the whole check again,
        // and Cancel, which calls DoCancel.
        PopupManager.Instance.Close();
        ButtonConfig retry = new ButtonConfig();
        retry._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
        retry.script = this;
        retry._method = "DoRetry";
        ButtonConfig cancel = new ButtonConfig();
        cancel._text = LanguageTextManager.GetString("IDS_AS_CANCEL_TITLE");
        cancel.script = this;
        cancel._method = "DoCancel";
        PopupManager.Instance.ShowPopup(
			string.Empty,
            LanguageTextManager.GetString("IDS_MULTI_FAILED_CONNECT_NETWORK"),
            string.Empty,
            string.Empty,
            null,
            retry,
            null,
            cancel,
            null);
    }

    public void DoRetry()
    {
        ShowWaitingCheck();
    }

    public void DoCancel()
    {
        PopupManager.Instance.Close();
        // Cancel returns home only for a practice PvP attempt through Game Center. Any other
        // cancel just closes the popup.
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsPVPEnabled && PvPManager.Instance != null && PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)
        {
            GoToHome();
        }
    }

    /// <summary>
    /// Shown when the downloaded version info says a restart is needed. Yes restarts the app; No
    /// only closes the popup.
    /// </summary>
    public void ShowNeedUpdate()
    {
        PopupManager.Instance.Close();
        ButtonConfig yes = new ButtonConfig();
        yes._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
        yes.script = this;
        yes._method = "DoUpdateYes";
        ButtonConfig no = new ButtonConfig();
        no._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
        no.script = this;
        no._method = "DoUpdateNo";
        PopupManager.Instance.ShowPopup(
			string.Empty,
            LanguageTextManager.GetString("IDS_MULTI_NEW_UPDATE"),
            string.Empty,
            string.Empty,
            null,
            yes,
            null,
            no,
            null);
    }

    public void DoUpdateYes()
    {
        PopupManager.Instance.Close();
        AppManager.Instance.Restart();
    }

    public void DoUpdateNo()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// Shows a waiting popup with no buttons, forces a fresh version info download and polls for
    /// its end. Callers set the routing state (connection mode, PvP and practice flags) before
    /// calling, because CheckDownloadFinish reads it only afterwards.
    /// </summary>
    public void ShowWaitingCheck()
    {
        PopupManager.Instance.Close();
        PopupManager.Instance.ShowPopup(
			string.Empty,
            LanguageTextManager.GetString("IDS_MULTI_CHECK_NETWORK"),
            string.Empty,
            string.Empty,
            null,
            null,
            null,
            null,
            null);
        AppManager.Instance.ForceDownloadVersionInfo();
        StartCoroutine(CheckDownloadFinish());
    }

    /// <summary>
    /// Polls once per frame until the download finishes, then acts once and stops. Failure shows
    /// the retry popup, and success with a restart needed shows the update popup. Otherwise, Photon
    /// mode goes to the lobby, the practice lobby or the PvP lobby by the PvP flags, and any other
    /// mode opens the invite lobby as host.
    /// </summary>
    IEnumerator CheckDownloadFinish()
    {
        while (true)
        {
            yield return null;
            if (AppManager.Instance.DownloadVersionInfoFinish)
            {
                if (AppManager.Instance.IsVersionDownloadSuccess())
                {
                    if (AppManager.Instance.RestartNeeded)
                    {
                        ShowNeedUpdate();
                    }
                    else
                    {
                        PopupManager.Instance.Close();
						if(NetworkManager.Instance._multiConnMode==NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
						{
							if (!NetworkManager.Instance.IsPVPEnabled) DoGoToLobby();
                            else if (PvPManager.Instance.IsPractice)
                            {
                                DoToPVPLobbyPractice(true);
                            }
							else DoGotoPVPLobby();
						}
						else
						{
                            NetworkManager.Instance._isGCHost = true;
                            DoToGCLobby();
						}
                    }
                }
                else
                {
                    ShowDownloadVersionFail();
                }
                yield break;
            }
        }
    }
    /// <summary>
    /// Sets plain Photon mode before the check unless Play Games is in use. After a version check,
    /// CheckDownloadFinish then calls DoGoToLobby when PvP is off.
    /// </summary>
    public void GoToLobby()
    {
        if (!PGSNetworkManager.UsingPGS)
        {
            NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
        }
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            DoGoToLobby();
        } 
    }

    private void MultiplayerErrorMessageDone()
    {
        PopupManager.Instance.Close();
    }

    /// <summary>
    /// With Play Games in use on a device that does not support it, only an error popup is shown.
    /// With Play Games supported, its lobby opens directly. Otherwise the Photon path needs a
    /// chosen server area, connects if not connected, and shows the lobby UI here only when already
    /// connected.
    /// </summary>
    public void DoGoToLobby()
    {
        if (PGSNetworkManager.UsingPGS && !Glu.Plugins.ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice())
        {
            ButtonConfig buttonOkConfig = new ButtonConfig();
            buttonOkConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
            buttonOkConfig.script = this;
            buttonOkConfig._method = "MultiplayerErrorMessageDone";
            PopupManager.Instance.ShowPopup(
                string.Empty,
                LanguageTextManager.GetString("IDS_MULTIPLAYER_NOT_SUPPORTED"),
                string.Empty,
                string.Empty,
                null,
                null,
                buttonOkConfig,
                null,
                null);
            return;
        }
        // Set before the remaining branches, so it stays true even when server selection or the
        // pending connection returns early.
        isShowingMultiplayLobby = true;
        AAds.Custom.Hide("goVip");
        if (PGSNetworkManager.UsingPGS)
        {
            GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
            PluginManager.Instance.ShowAd(false);
            HomeStatesBarController.Instance.Show(false);
            PlayerSimple.Instance.Show(true);
            EnableTab(false);
            PGSLobbyController.Instance.Show();
            _panelManager.Dismiss();
            _panelManager.BringIn("PGSLobbyPanel(Clone)");
            RoomController.Instance.Hide();
            return;
        }
        NetworkManager.Instance.TestConnection();
        PluginManager.Instance.ShowAd(false);
        if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            DoGoToServerSelect();

            return;
        }
        PhotonNetwork.PhotonServerSettings.ServerAddress = NetworkManager.Instance.GetStoragedServerAddress();
        NetworkManager.Instance.IsShowDisconnectMsg = true;
        PhotonNetwork.offlineMode = false;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        if (!PhotonNetwork.connected)
        {
            NetworkManager.Instance.ConnectToPhotonCloudServer();
        }
        else
        {
            OnShowLobbyUI();
        }
    }
    /// <summary>
    /// Brings in the lobby panel and lobby controller, and records the lobby visit, a Photon
    /// connection attempt and the going-to-lobby network state.
    /// </summary>
    public void OnShowLobbyUI()
    {
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("LobbyPanel");
        RoomController.Instance.Hide();
        LobbyController.Instance.Show();
        PluginManager.Instance.trackMultiLobby();
        PluginManager.Instance.trackConnectToPhoton("Attempt", string.Empty);
        IntentionManager.Instance.NetState = IntentionManager.NetworkState.goingToLobby;

    }

    /// <summary>
    /// Game Center invite lobby. It switches to multiplayer and invite mode before the version
    /// check, so after a check CheckDownloadFinish takes its non-Photon branch and opens the invite
    /// lobby as host.
    /// </summary>
    public void GoToGCLobby()
    {
        PluginManager.Instance.trackGCLobby();
        NetworkManager.Instance.TestConnection();
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        if (AppManager.Instance != null && AppManager.Instance.BundlesEnabled && !_dontChcekForceUpdate)
        {
            ShowWaitingCheck();
        }
        else
        {
            NetworkManager.Instance._isGCHost = true;
            DoToGCLobby();
        }
    }
    /// <summary>
    /// Connects if needed. The invite lobby UI is shown here only when already connected.
    /// </summary>
    public void DoToGCLobby()
    {
        PopupManager.Instance.Close();
        NetworkManager.Instance.IsShowDisconnectMsg = true;
        PhotonNetwork.offlineMode = false;
        GameManager.Instance.SelectedGameMode = GameManager.GameMode.Multiplay;
        if (!PhotonNetwork.connected)
        {
            NetworkManager.Instance.ConnectToPhotonCloudServer();
        }
        else
        {
            OnShowGCLobbyUI();
        }
    }
    public void OnShowGCLobbyUI()
    {
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("GameCenterLobbyPanel");
        RoomController.Instance.Hide();
        GameCenterLobbyController.Instance.Show();
    }
    /// <summary>
    /// Dismisses the current panel in every case, but brings in the server panel and refreshes its
    /// controller only while no server area is chosen.
    /// </summary>
    public void DoGoToServerSelect()
    {
        PluginManager.Instance.ShowAd(false);
        _panelManager.Dismiss();
        if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
        {
            _panelManager.BringIn("ServerPanel");
            _serverCfgController.Refresh();
        }
    }
    /// <summary>
    /// Moves the flags from stage select to room, so the lobby branch of Escape goes back to the
    /// lobby. It also clears the room and hides its start button.
    /// </summary>
    public void GoToRoom()
    {
        Instance.isShowingStageSelect = false;
        Instance.isShowingMultiplayerRoom = true;
        AAds.Custom.Hide("goVip");
        PluginManager.Instance.ShowAd(false);
        RoomController.Instance.Clear();
        HomeStatesBarController.Instance.Show(false);
        PlayerSimple.Instance.Show(true);
        EnableTab(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("RoomPanel");
        RoomController.Instance._startButton.SetActive(false);
    }
    /// <summary>
    /// Sets isShowingStageSelect, so Escape goes back to tower select. The tower view is hidden and
    /// the level list set up before the panel comes in.
    /// </summary>
    public void GoToLevelSelect()
    {
        isShowingStageSelect = true;
        PluginManager.Instance.ShowAd(false);
        HomeStatesBarController.Instance.Show(true);
        EnableTab(false);
        StageSelectController.Instance.Show(false);
        LevelSelectController.Instance.Setup();
        _panelManager.Dismiss();
        _panelManager.BringIn("LevelSelectPanel");
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
    }
    /// <summary>
    /// The quest panel shows ads and, for the "amazon" build type, the same banner as the
    /// inventory.
    /// </summary>
    public void GoToQuest()
    {
        isShowingQuest = true;
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
              AAds.Amazon.Show((int)(Screen.width / 1.7), 0, 81);
        }
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        PluginManager.Instance.ShowAd(true);
        MissionUIController.Instance.OpenMissionPanel();
        _panelManager.Dismiss();
        _panelManager.BringIn("MissionPanel");
    }
    /// <summary>
    /// Sets isRenownPointsShown so Escape goes home and checks the dragon title tip.
    /// </summary>
    public void GoToDragonTitle()
    {
        isRenownPointsShown = true;
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        HomeStatesBarController.Instance.Show(true);
        PluginManager.Instance.ShowAd(false);
        _panelManager.Dismiss();
        _panelManager.BringIn("DragonTitlePanel");
    }
    /// <summary>
    /// Colors the counter by the weapon and armor count. For example, with a size of 100 and a
    /// yellow line of 80: a count of 85 gets the warning color and the text "85/100", and 100 or
    /// more gets the full color.
    /// </summary>
    public void RefreshInventoryCountText()
    {
        int max = GameManager.Instance.LateGameConst.InventorySize;
        int haveNow = GameManager.Instance.PlayerProfile.PlayerInventory.GetWeaponAndArmorCount();
        int warnning = GameManager.Instance.LateGameConst.InventoryYellowLine;
        if (haveNow >= max)
        {
            _inventoryCountText.Color = _inventoryColorFull;
        }
        else if (haveNow >= warnning)
        {
            _inventoryCountText.Color = _inventoryColorWarnning;
        }
        else
        {
            _inventoryCountText.Color = _inventoryColorSafe;
        }
        _inventoryCountText.Text = haveNow.ToString() + "/" + max.ToString();
    }
    /// <summary>
    /// On: shows and enables both tabs with the store tab selected, and refreshes the counter. Off:
    /// hides and disables both tabs and blanks the counter text.
    /// </summary>
    public void EnableTab(bool enable)
    {
        if(enable)
        {
            _storeTab.controlIsEnabled = true;
            _storeTab.Hide(false);

            _storeTab.Value = true;
            _inventoryTab.controlIsEnabled = true;
            _inventoryTab.Hide(false);
            _inventoryTab.Value = false;

            RefreshInventoryCountText();
            // During the UI tutorial the inventory tab stays visible but cannot be tapped.
            if (!TutorialManager.Instance.IsTutorialUIFInish && TutorialManager.Instance.IsTutorialUI)
                _inventoryTab.controlIsEnabled = false;
        }
        else
        {
            _storeTab.controlIsEnabled = false;
            _storeTab.Hide(true);
            _inventoryTab.controlIsEnabled = false;
            _inventoryTab.Hide(true);
            _inventoryCountText.Text = string.Empty;
        }
    }
    /// <summary>
    /// Switches tabs within the shared panel: only the flags, filters and checks change, and no
    /// panel is brought in. During the tutorial it moves from the store click step to the show
    /// store step and locks the store tab.
    /// </summary>
    public void OnTabStoreTapped()
    {
        isShowingStore = true;
        isShowingInventory = false;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        InventoryFilterController.Instance.HideFilter();
        StoreUIController.Instance.HideFilter();
        StoreUIController.Instance.SetupMoreGamesButton();
        if ((!TutorialManager.Instance.IsTutorialUI) && (!IAPManager.Instance.TryShowIapOneTimeRecommend()))
        {
            CheckGangnamPopup();
        }
        if(TutorialManager.Instance.IsTutorialUI)
        {
            TutorialManager.Instance.ExitTutorialUI("click_store_90");
            TutorialManager.Instance.EnterTutorialUI("show_store_100");
            Instance._storeTab.controlIsEnabled = false;
        }
        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            PluginManager.Instance.ShowPlayHaven(PluginManager.Instance._PlayHavenPlacementStoreLaunch);
        }
    }
    /// <summary>
    /// Uses the same new-mark rule as DoGoToInventory, then runs the Gangnam check and the
    /// inventory placement without testing the tutorial state.
    /// </summary>
    public void OnTabInventoryTapped()
    {
        isShowingInventory = true;
        isShowingStore = false;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        StoreUIController.Instance.HideFilter();
        InventoryFilterController.Instance.HideFilter();
        if (!_firstGotoInventory && !IsThereNewInInventory)
        {
            InventoryController.Instance.ResetNewInfo();
        }
        IsThereNewInInventory = false;
        _firstGotoInventory = false;
        InventoryController.Instance.SetupList();
        InventoryController.Instance.SetupMoreGamesButton();
        CheckGangnamPopup();
        PluginManager.Instance.ShowPlayHaven("inventory_open");
    }
    /// <summary>
    /// Shows GangnamPopupController only when all five conditions hold: the equipment is not owned,
    /// both tutorials are done, HavePopupGuangnum is false and the config switch is on. The wallet
    /// ad, custom ads and, for the "amazon" build type, the Amazon banner are hidden before it
    /// shows.
    /// </summary>
    public void CheckGangnamPopup()
    {
        if (!GameManager.Instance.IsOwnGangumEquipment()
            && TutorialManager.Instance.IsTutorialLevelFinish
            && TutorialManager.Instance.IsTutorialUIFInish
            && !GameManager.Instance.PlayerProfile.HavePopupGuangnum
            && GameManager.Instance.LateGameConst.isGangnamPopupOn)
        {
            GWalletHelper.HideAd();
            AAds.Custom.HideAll();
            if(AJavaTools.Properties.GetBuildType() == "amazon")
            {
                AAds.Amazon.Hide();
            }
            GangnamPopupController.Instance.Show();
        }
    }
}
