/*
 * Runs a mystery-box screen: it shows a scrolling list of store entries, charges hard currency to
 * open one reward or MAX_REWARD rewards, and plays an animation of list scroll, shine, flash and
 * flying cards before the player claims or gives up. Start wires the buttons, and show resets the
 * screen to idle. onOpen and onOpenAll pay the cost, call startRoll(true), stretch the list, fetch
 * reward indexes from MBoxManager and start a coroutine that chains startShine, startFlash and
 * startFly. The result is either claimed automatically or left to the claim and give-up buttons,
 * and both paths end in onAgain, which returns to idle through startRoll(false) and startReset.
 * The members share the state in _rewardIndexs, _rewardCount, _scrollPointer, _cost and _isBlock,
 * and the player profile's half-price flags and give-up counters decide both the next price and
 * which ending is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MBoxUIController : MonoBehaviour
{    
    /// <summary>
    /// Sets the length of _rewardIndexs and the reward count of an open-all, so _rewardSlot needs
    /// at least this many entries.
    /// </summary>
    private const int MAX_REWARD = 3;
    /// <summary>
    /// These values are stored in _from and read by back() to pick the screen to return to; any
    /// other value falls through to home.
    /// </summary>
    public const int FROM_MAIN_MENU = 0; 
    public const int FROM_STORE = 1; 
    public const int FROM_INVEN = 2;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before Awake and after
    /// destruction.
    /// </summary>
    private static MBoxUIController _instance;

    public UIPageScrollList _rewardList;

    public UIPanel _panel;

    public SpriteText _title;
    public SpriteText _des;

    public SpriteText _lowerDes;

    /// <summary>
    /// Targets for the flying cards; startFly sends reward i to _rewardSlot[i].
    /// </summary>
    public Transform[] _rewardSlot;

    public SpriteBase _closeBox;

    public SpriteBase _openBox;

    public UIButton _openBtn;
    public UIButton _openAllBtn;

    public SpriteText _openText;
    public SpriteText _openAllText;

    public SpriteText _costText;
    public SpriteText _costAllText;

    public Transform _shine;

    public ParticleSystem _flash;

    public Transform _shineStop;

    public SpriteText _waitingText;

    public Transform _rewardAnchor;

    public UIButton _back;

    public UIButton _againBtn;
    public SpriteText _againText;

    public GameObject _flyItemCardPrefab;

    public GameObject _listItemPrefab;

    public UIButton _giveupBtn;
    public UIButton _getRewardBtn;
    public SpriteText _giveupText;
    public SpriteText _getRewardText;

    public SpriteText _openOffText;
    public SpriteText _open5OffText;

    public SpriteBase _openOffBg;
    public SpriteBase _open5OffBg;
    public Promotion _mboxPromotion;
    private bool _isShow = false;

    /// <summary>
    /// Rows shown at the top of the list; list indexes at or past its Count are mapped by fillData
    /// into _randomList.
    /// </summary>
    private List<StoreData> _dataList;
    /// <summary>
    /// The reward pool; every entry of _rewardIndexs is an index into this list.
    /// </summary>
    private List<StoreData> _randomList;

    /// <summary>
    /// onOpen writes only element 0, while onOpenAll replaces the whole array with what
    /// getOpenAllRewards returns.
    /// </summary>
    private int[] _rewardIndexs = new int[MAX_REWARD];
    private float _shineSpeed;
    private bool _isShining = false;
    private float _oldShineX;
    /// <summary>
    /// Either 1 or MAX_REWARD; it selects the half-price flag, the counter and the receiveReward
    /// overload, and sets how many cards fly.
    /// </summary>
    private int _rewardCount;

    public float _openScrollTime = 5f;
    public float _openAllScrollTime = 3f;
    public float _shineTime = 1f;
    public float _flyTime = 2f;
    public float _flashTime = 0.5f;
    public float _finishTime = 2f;

    private List<MBoxFlyCardController> _flyCardList;
    /// <summary>
    /// Counts the scroll stops started so far; startShine reads _rewardIndexs[_scrollPointer - 1],
    /// so it must be at least 1 before any shine.
    /// </summary>
    private int _scrollPointer = 0;
    public SpriteBase[] _yellowLines;
    public SpriteBase[] _shines;
    public SpriteBase _arrowYellow;
    public SpriteBase _arrowBlue;

    public UIMove _itemsUI;

    /// <summary>
    /// Blocks onOpen and onOpenAll; startRoll sets it in both directions, and only show and
    /// startReset clear it.
    /// </summary>
    private bool _isBlock = false;

    public float _minPlayStep = 0.2f;
    /// <summary>
    /// Starts at 0, so the first list sound plays once _minPlayStep seconds of real time have
    /// passed since startup.
    /// </summary>
    private float _lastPlayTime;

    private int _from;

    public MBoxFlyCardController[] _tipItems;

    /// <summary>
    /// The price read when a box is opened, reused by the tracking calls after a claim or give-up.
    /// </summary>
    private int _cost;

    public static MBoxUIController Instance
    {
        get
        {
            return _instance;
        }
    }

    public int From
    {
        get { return _from; }
        set { _from = value; }
    }
    
    /// <summary>
    /// Records the shine's starting x and picks a speed that carries it to 0.1 short of _shineStop
    /// within _shineTime; for example, a start of 0, a stop of 10 and a time of 1 give 9.9 units
    /// per second. It then fills each tip item from MBoxManager.getTipItems(), which needs at least
    /// _tipItems.Length entries.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        _oldShineX = _shine.localPosition.x;
        _shineSpeed = (_shineStop.localPosition.x - _shine.localPosition.x - 0.1f) / _shineTime;

        for (int i = 0; i < _tipItems.Length; i++) 
        {
            StoreData data = MBoxManager.Instance.getTipItems()[i];
            GameObject mask = null;
            GameObject icon = Instantiate(data.StoreIcon) as GameObject;
            Color maskColor = Color.white;
            // Only the first item of each entry sets the amount and the database lookup.
            _tipItems[i].setAmount(data.Items[0].Count, false);
            ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
            // Items without a MaskPrefab keep a null mask and a white mask color.
            if (itemData.MaskPrefab != null) 
            {
                mask = Instantiate(itemData.MaskPrefab) as GameObject;
                maskColor = itemData._maskColor;
            }
            _tipItems[i].setIcon(icon, mask, maskColor);
            _tipItems[i].Data = data;
        }
    }
    
    private void Start()
    {
        // Must run before createList, which sizes the list from _dataList.Count.
        _dataList = MBoxManager.Instance.StoreList;
        _randomList = MBoxManager.Instance.RandomList;

        // Buttons call handlers by name, so each methodToInvoke string must match a method of this
        // class.
        _back.scriptWithMethodToInvoke = this;
        _back.methodToInvoke = "back";

        createList();
        
        _title.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");

        _openText.Text = LanguageTextManager.GetString("IDS_MBOX_OPEN1");
        _openAllText.Text = LanguageTextManager.GetString("IDS_MBOX_OPEN5");
        _des.Text = LanguageTextManager.GetString("IDS_MBOX_DESCRIPTION");

        _openAllBtn.scriptWithMethodToInvoke = this;
        _openBtn.scriptWithMethodToInvoke = this;
        _openAllBtn.methodToInvoke = "onOpenAll";
        _openBtn.methodToInvoke = "onOpen";
        _againBtn.methodToInvoke = "onAgain";
        _againBtn.scriptWithMethodToInvoke = this;
        // The continue button stays hidden until an open finishes with an automatic claim.
        _againBtn.Hide(true);
        _againText.Hide(true);
        _againText.Text = LanguageTextManager.GetString("IDS_BUTTON_CONTINUE");
        _waitingText.Text = LanguageTextManager.GetString("IDS_MBOX_WAITING");

        // Slot 0 holds the single-open price and slot 1 the open-all price; onOpen and onOpenAll
        // read the same slots through getCurrentInt, and show and startRoll later overwrite them
        // with halved values when a half flag is set.
        _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
        _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1);
        
        _getRewardBtn.scriptWithMethodToInvoke = this;
        _getRewardBtn.methodToInvoke = "onGetReward";
        _giveupBtn.scriptWithMethodToInvoke = this;
        _giveupBtn.methodToInvoke = "onGiveUp";
        _getRewardText.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD");

        _openOffText.Text = LanguageTextManager.GetString("IDS_MBOX_OFF");
        _open5OffText.Text = LanguageTextManager.GetString("IDS_MBOX_OFF");
        
    }
    
    private void OnDestroy()
    {
        _dataList.Clear();
        _dataList = null;
        _randomList.Clear();
        _randomList = null;

        _instance = null;

        // Handlers are removed before the events are nulled and the list is cleared, so the list
        // cannot call back into this destroyed object.
        _rewardList.EventFillData -= fillData;
        _rewardList.EventFreeData -= freeData;
        _rewardList.EventPlaySound -= playListSound;

        _rewardList.EventFillData = null;
        _rewardList.EventFreeData = null;
        _rewardList.EventPlaySound = null;

        _rewardList.ClearList(true);
        _rewardList = null;

        _back.scriptWithMethodToInvoke = null;
        _openBtn.scriptWithMethodToInvoke = null;
        _openAllBtn.scriptWithMethodToInvoke = null;
        _againBtn.scriptWithMethodToInvoke = null;
    }

    /// <summary>
    /// Looks up the entry's first item, derives its store type, attribute list and score through
    /// MBoxManager, and opens the detail view in MBOX mode.
    /// </summary>
    public void onClickTipItem(StoreData data) 
    {
        ItemData item = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];
        EW_STORE_ITEM_TYPE itemType = MBoxManager.Instance.GetStoreItemType(data, item);
        EquipAttList att = MBoxManager.Instance.GetAttList(item, itemType);
        ItemDetailController.Instance.ShowDetail(data, item, att, MBoxManager.Instance.GetStoreItemScore(att, item), ItemDetailController.ItemDetailMode.MODE_MBOX, false);
    }

    /// <summary>
    /// While _isShining is set, moves the shine right by _shineSpeed times the frame time;
    /// startShine resets it to _oldShineX, and stopShine snaps it to _shineStop.
    /// </summary>
    private void Update()
    {
        if(_isShining)
        {
            float moveStep = _shineSpeed*Time.deltaTime;
            _shine.localPosition = new Vector3(_shine.localPosition.x + moveStep, _shine.localPosition.y, _shine.localPosition.z);
        }
    }

    /// <summary>
    /// Throttles list-scroll clicks to one per _minPlayStep seconds of real time, which time scale
    /// does not affect. With 0.2, calls at 1.00, 1.15 and 1.25 play at 1.00 and 1.25, because 1.15
    /// is only 0.15 after the last sound.
    /// </summary>
    private void playListSound()
    {
        float currentTime = Time.realtimeSinceStartup;
        float playStep = currentTime - _lastPlayTime;

        if (playStep < _minPlayStep)
        {
            return;
        }

        _lastPlayTime = currentTime;
        SoundManager.Instance.PlaySoundEffect("ui_inventory_click");
    }

    /// <summary>
    /// Declining the rewards makes the next open of the same kind half price and raises that kind's
    /// give-up counter. Once the counter reaches MBoxHalfMaxTime, the animation coroutines claim
    /// automatically instead of offering this choice. No reward is received here.
    /// </summary>
    private void onGiveUp() 
    {
        string action = string.Empty;
        if (_rewardCount == 1)
        {
            GameManager.Instance.PlayerProfile.IsMBoxHalf = true;
            GameManager.Instance.PlayerProfile.MBoxHalfTime++;
            action = "Mbox_Give_Up_1";
        }
        else
        {
            GameManager.Instance.PlayerProfile.IsMBox5Half = true;
            GameManager.Instance.PlayerProfile.MBox5HalfTime++;
            action = "Mbox_Give_Up_3";
        }
        
        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);
        _giveupBtn.Hide(true);
        _giveupText.Hide(true);
        // onAgain returns the screen to idle before the profile is saved.
        onAgain();
        GameManager.Instance.Save();

        // Reward ids come from MBoxManager.Instance.RandomList, the same list Start stored in
        // _randomList.
        string[] items = new string[_rewardCount];
        for (int i = 0; i < _rewardCount; ++i)
        {
            items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
        }
        PluginManager.Instance.trackMBox(action, _cost, items);
    }

    private void onGetReward() 
    {
        // The reward is granted before the UI resets.
        getReward();
        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);
        _giveupBtn.Hide(true);
        _giveupText.Hide(true);
        onAgain();
        string[] items = new string[_rewardCount];
        for (int i = 0; i < _rewardCount; ++i)
        {
            items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
        }
        PluginManager.Instance.trackMBox("Mbox_Claim", _cost, items);
    }

    /// <summary>
    /// A single open passes only index 0, and an open-all passes the whole array. Claiming resets
    /// that kind's give-up counter and half flag, so the next open of that kind is full price, and
    /// then the profile is saved.
    /// </summary>
    private void getReward()
    {
        if (_rewardCount == 1)
        {
            MBoxManager.Instance.receiveReward(_rewardIndexs[0]);
            GameManager.Instance.PlayerProfile.MBoxHalfTime = 0;
            GameManager.Instance.PlayerProfile.IsMBoxHalf = false;
        }
        else
        {
            MBoxManager.Instance.receiveReward(_rewardIndexs);
            GameManager.Instance.PlayerProfile.MBox5HalfTime = 0;
            GameManager.Instance.PlayerProfile.IsMBox5Half = false;
        }
        
        GameManager.Instance.Save();   
    }

    private void createList()
    {
        // The list starts with exactly _dataList.Count rows; opens stretch it and startRoll(false)
        // shrinks it back.
        _rewardList.Init(_dataList.Count, _listItemPrefab);
        _rewardList.EventFillData += fillData;
        _rewardList.EventFreeData += freeData;
        _rewardList.EventPlaySound += playListSound;

        if (_rewardList.slider != null)
        {
            // A zero size factor makes the slider knob's collider zero-sized.
            _rewardList.slider.knobColliderSizeFactor = new Vector2(0, 0);
        }
    }


    public bool isShow()
    {
        return _isShow;
    }

    /// <summary>
    /// Resets every control to the idle state and sets each price, halved when its half flag is
    /// set; integer division makes a cost of 25 become 12.
    /// </summary>
    public void show()
    {
        _isShow = true;
        
        // Unlocks the status bar refresh, which startRoll(true) locks during a roll.
        HomeStatesBarController.Instance.IsLockRefresh = false;
        
        _panel.BringIn();
        _rewardList.ResetListCount(_dataList.Count);
        _rewardList._isAutoScrollOffset = false;
        _rewardList.ScrollToItemIndex(0, 0f);
        _rewardList.IsReachHead = true;
        _rewardList.IsUseSound = false;
        _openBox.Hide(true);
        _closeBox.Hide(false);
        _againBtn.Hide(true);
        _againText.Hide(true);
        // This is one of only two places that clear _isBlock; without it, a screen hidden mid-roll
        // would reopen unable to start an open.
        _isBlock = false;
        _arrowBlue.Hide(false);
        _arrowYellow.Hide(true);
        _rewardList.collider.enabled = true;
        _waitingText.Hide(true);
        _getRewardBtn.Hide(true);
        _getRewardText.Hide(true);
        _giveupBtn.Hide(true);
        _giveupText.Hide(true);
        _itemsUI.play(0, false, true);
        _des.Hide(false);
        _lowerDes.Hide(true);

        if (GameManager.Instance.PlayerProfile.IsMBoxHalf)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost/2, 0);
            _openOffBg.Hide(false);
            _openOffText.Hide(false); 
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
            _openOffBg.Hide(true);
            _openOffText.Hide(true);
        }

        if (GameManager.Instance.PlayerProfile.IsMBox5Half)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost/2, 1);
            _open5OffText.Hide(false);
            _open5OffBg.Hide(false);
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1);
            _open5OffText.Hide(true);
            _open5OffBg.Hide(true);
        }

        foreach (SpriteBase line in _yellowLines)
        {
            line.Hide(true);
        }
        foreach (SpriteBase shine in _shines)
        {
            shine.Hide(true);
        }
    }

    /// <summary>
    /// Hides the screen, routes by _from and then resets _from, so the next entry without a source
    /// returns to home.
    /// </summary>
    public void back()
    {
        HomeUIController.Instance.isShowingMysteryBox = false;

        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        HomeStatesBarController.Instance.Show(false);

        hide();

        if (_from == FROM_INVEN)
        {
            HomeUIController.Instance.GoToInventory();
        }
        else if (_from == FROM_STORE)
        {
            HomeUIController.Instance.GoToStore();
        }
        else
        {
            HomeUIController.Instance.GoToHome();
        }

        _from = FROM_MAIN_MENU;
    }

    public void hide()
    {
        SoundManager.Instance.PlaySoundEffect("ui_button_back");
        // Restores the idle controls and destroys any flying cards before the panel is dismissed;
        // this also sets _isBlock, which show clears.
        startRoll(false);

        _isShow = false;
        _panel.Dismiss();

        HomeStatesBarController.Instance.IsLockRefresh = false;
    }

    /// <summary>
    /// Rows below _dataList.Count show _dataList, and rows past it cycle through _randomList by
    /// repeated subtraction. For example, with 10 data rows and 4 random ones, row 17 becomes 7,
    /// then 3, and shows _randomList[3].
    /// </summary>
    private void fillData(IUIListObject itemObject, int itemIndex)
    {
        MBoxItemController row = itemObject.gameObject.GetComponent<MBoxItemController>();
        if (row != null)
        {
            int realDataindex = itemIndex;
            if (realDataindex >= _dataList.Count)
            {
                realDataindex = realDataindex - _dataList.Count;
                while (realDataindex >= _randomList.Count)
                {
                    realDataindex = realDataindex - _randomList.Count;
                }
                row.fillData(_randomList[realDataindex]);
            }
            else
            {
                row.fillData(_dataList[realDataindex]);
            }    
        }     
    }
    private void freeData(IUIListObject itemObject, int itemIndex)
    {
        MBoxItemController row = itemObject.gameObject.GetComponent<MBoxItemController>();
        if (row != null)
        {
            row.freeData();
        }
    }

    /// <summary>
    /// Switches between the rolling UI (true) and the idle UI (false). Both directions disable the
    /// list collider and set _isBlock; the unblock comes later in show or startReset. Discount
    /// badges reappear only when idle and their half flag is set. Stopping also destroys the flying
    /// cards and shrinks the list back to _dataList.Count at the top.
    /// </summary>
    private void startRoll(bool isStart)
    {
        HomeUIController.Instance.ignoreBackKey = isStart;
        _back.Hide(isStart);
        _openBtn.Hide(isStart);
        _openAllBtn.Hide(isStart);
        _openAllText.Hide(isStart);
        _openText.Hide(isStart);
        _costText.Hide(isStart);
        _costAllText.Hide(isStart);

        _openBox.Hide(true);
        _closeBox.Hide(false);
        _rewardList.collider.enabled = false;
        _isBlock = true;
        // Auto scroll offset and scroll sound are turned on only while rolling.
        _rewardList._isAutoScrollOffset = isStart;
        _arrowBlue.Hide(isStart);
        _arrowYellow.Hide(!isStart);
        _waitingText.Hide(!isStart);
        _rewardList.IsUseSound = isStart;
        _openOffBg.Hide(true);
        _openOffText.Hide(true); 
        
        _itemsUI.play(isStart? 1 : 0, false);

        _des.Hide(isStart);
        _lowerDes.Hide(true);

        if (GameManager.Instance.PlayerProfile.IsMBoxHalf)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost / 2, 0);

            if (!isStart)
            {
                _openOffBg.Hide(false);
                _openOffText.Hide(false);    
            }
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenCost, 0);
        }

        _open5OffText.Hide(true);
        _open5OffBg.Hide(true);
        if (GameManager.Instance.PlayerProfile.IsMBox5Half)
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost/2, 1);

            if (!isStart)
            {
                _open5OffText.Hide(false);
                _open5OffBg.Hide(false);
            }
        }
        else
        {
            _mboxPromotion.setOriginalInt(GameManager.Instance.LateGameConst.MBoxOpenAllCost, 1);
        }

        // The refresh lock is set only here; startRoll(false) does not release it. Release happens
        // after startFly in the animation coroutines, or in show and hide.
        if(isStart)
        {
            HomeStatesBarController.Instance.DisableBuyButton();

            HomeStatesBarController.Instance.IsLockRefresh = true;
        }
        else
        {
            HomeStatesBarController.Instance.EnableBuyButton();
        }

        foreach (SpriteBase line in _yellowLines)
        {
            line.Hide(!isStart);
        }
        foreach (SpriteBase shine in _shines)
        {
            shine.Hide(true);
        }

        if (!isStart)
        {
            if (_flyCardList != null)
            {
                foreach (MBoxFlyCardController card in _flyCardList)
                {
                    // Unity's Destroy is deferred to the end of the frame, so detaching first
                    // takes the cards out of _openBox's hierarchy at once.
                    card.transform.parent = null;
                    Destroy(card.gameObject);
                }
                _flyCardList = null;
            }
            _rewardList.ResetListCount(_dataList.Count);
            _rewardList.ScrollToItemIndex(0, 0f);
        }           

        // Every list item must carry an MBoxItemController; selections are cleared and the item
        // buttons are disabled while rolling.
        for (int i = 0; i < _rewardList.Count; ++i)
        {
            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setNotSelect();

            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().disableButton(isStart);
        }
        
    }

    /// <summary>
    /// Ignored while blocked or while _itemsUI is animating. The price comes from promotion slot 0,
    /// possibly halved, and the currency is checked before it is subtracted.
    /// </summary>
    private void onOpen()
    {
        if (_isBlock || _itemsUI.IsPlaying) return;

        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        _cost = _mboxPromotion.getCurrentInt(0);
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= _cost)
        {
            GWalletHelper.SubtractCurrency(_cost, "DEBIT_IN_APP_PURCHASE", "MBox Open Cost");
            startRoll(true);

            // Extra rows are 1.5 times the random pool, truncated; a pool of 8 adds 12 rows and a
            // pool of 5 adds 7.
            int fakeCount = (int)(_randomList.Count * 1.5f);
            _rewardList.ResetListCount(_dataList.Count + fakeCount);

            _rewardIndexs[0] = MBoxManager.Instance.getOpenReward();

            // Set to 1 directly because startShine reads the entry before the pointer.
            _scrollPointer = 1;
            // Row _dataList.Count + reward shows _randomList[reward], so the target is two rows
            // before the reward's row. For example, 10 data rows and reward 5 aim at row 13. The
            // scroll takes one second less than the wait in startOpenAnim.
            _rewardList.ScrollToItemIndex(_dataList.Count * 1 + _rewardIndexs[0] - 2, _openScrollTime - 1f);

            _rewardCount = 1;
            StartCoroutine(startOpenAnim());

            PluginManager.Instance.trackMBox("Mbox_Open_1", _cost, null);
        }
        else
        {
            PopupManager.Instance.ShowHcNotEnough();
        }
    }

    /// <summary>
    /// Returns to idle and then scrolls to the top; input stays blocked until startReset finishes.
    /// </summary>
    private void onAgain()
    {
        SoundManager.Instance.PlaySoundEffect("ui_inventory_open");
        _againBtn.Hide(true);
        _againText.Hide(true);
        startRoll(false);
        StartCoroutine(startReset());
    }
    
    private void onOpenAll()
    {
        if (_isBlock || _itemsUI.IsPlaying) return;
        
        SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
        _cost = _mboxPromotion.getCurrentInt(1);
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= _cost)
        {
            GWalletHelper.SubtractCurrency(_cost, "DEBIT_IN_APP_PURCHASE", "MBox Open Cost");
            startRoll(true);

            // The pool is added MAX_REWARD times plus half a pool, truncated; a pool of 8 adds 24
            // + 4 = 28 rows. That leaves room for the last stop: with 10 data rows and reward 7 at
            // pass 2, the target is 10 + 16 + 5 = 31, below 38 rows.
            int fakeCount = (int)(_randomList.Count * 1 * MAX_REWARD + _randomList.Count * 0.5f);
            _rewardList.ResetListCount(_dataList.Count + fakeCount);
            _rewardIndexs = MBoxManager.Instance.getOpenAllRewards(MAX_REWARD);
            _rewardCount = MAX_REWARD;

            // Starts at 0 because startOpenAllAnim increments the pointer before each shine.
            _scrollPointer = 0;
            StartCoroutine(startOpenAllAnim());

            PluginManager.Instance.trackMBox("Mbox_Open_3", _cost, null);
        }
        else
        {
            PopupManager.Instance.ShowHcNotEnough();
        }
    }

    /// <summary>
    /// Scrolls back to the top over 0.5 seconds and only then restores the list collider and clears
    /// _isBlock.
    /// </summary>
    private IEnumerator startReset()
    {
        _rewardList.ScrollToItemIndex(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        _rewardList.collider.enabled = true;
        _isBlock = false;
    }

    /// <summary>
    /// Waits the full scroll time, which is one second longer than the scroll itself, then runs
    /// shine, flash and fly in sequence. After _finishTime, a give-up counter at MBoxHalfMaxTime
    /// forces an automatic claim with a continue button; otherwise the claim and give-up buttons
    /// are offered.
    /// </summary>
    private IEnumerator startOpenAnim()
    {
        yield return new WaitForSeconds(_openScrollTime);

        yield return StartCoroutine(startShine());

        yield return StartCoroutine(startFlash());

        yield return StartCoroutine(startFly());

        HomeStatesBarController.Instance.IsLockRefresh = false;

        yield return new WaitForSeconds(_finishTime);

        if (GameManager.Instance.PlayerProfile.MBoxHalfTime >= GameManager.Instance.LateGameConst.MBoxHalfMaxTime)
        {
            _againBtn.Hide(false);
            // Clearing the flag here and again inside getReward leaves the next single open at
            // full price.
            GameManager.Instance.PlayerProfile.IsMBoxHalf = false;
            getReward();
            _lowerDes.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD_INFO");
            _lowerDes.Hide(false);
            _againText.Hide(false);
            string[] items = new string[_rewardCount];
            for (int i = 0; i < _rewardCount; ++i)
            {
                items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
            }
            PluginManager.Instance.trackMBox("Mbox_Continue", _cost, items);
        }
        else
        {
            _giveupBtn.Hide(false);
            _getRewardBtn.Hide(false);
            _giveupText.Hide(false);
            _getRewardText.Hide(false);
            // The amount shown is half of the base single cost, even when the current open was
            // already discounted.
            _lowerDes.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_INFO_ANDROID"), GameManager.Instance.LateGameConst.MBoxOpenCost / 2);
            _lowerDes.Hide(false);
            _giveupText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_ANDROID"), GameManager.Instance.LateGameConst.MBoxOpenCost / 2);
        }

        _waitingText.Hide(true);
    }

    /// <summary>
    /// Makes MAX_REWARD scroll stops, each followed by a shine and a 0.5 second pause, then one
    /// flash and one fly of all the cards. The claim or give-up ending matches startOpenAnim but
    /// uses the open-all counter, flag and cost.
    /// </summary>
    private IEnumerator startOpenAllAnim()
    {
        while (_scrollPointer < MAX_REWARD)
        {
            // Clears the previous stop's highlight and shine overlays before the next scroll.
            foreach (SpriteBase shine in _shines)
            {
                shine.Hide(true);
            }
            for (int i = 0; i < _rewardList.Count; ++i)
            {
                _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setNotSelect();
            }

            // Pass k, counting from 0, aims at _dataList.Count + _randomList.Count*k + reward - 2,
            // so each stop lands one pass of the random rows further down the stretched list, on a
            // row that shows the reward. The pointer is increased before startShine, which reads
            // the entry at _scrollPointer - 1.
            _rewardList.ScrollToItemIndex(_dataList.Count + _randomList.Count * 1 * _scrollPointer + _rewardIndexs[_scrollPointer] - 2, _openAllScrollTime - 1f);
            _scrollPointer++;
            yield return new WaitForSeconds(_openAllScrollTime);
            yield return StartCoroutine(startShine());
            // Snaps the shine to its end and stops the Update sweep between stops.
            stopShine();
            yield return new WaitForSeconds(0.5f);
        }

        yield return StartCoroutine(startFlash());

        yield return StartCoroutine(startFly());

        HomeStatesBarController.Instance.IsLockRefresh = false;

        yield return new WaitForSeconds(_finishTime);

        // Uses the open-all give-up counter against the same MBoxHalfMaxTime limit as single
        // opens.
        if (GameManager.Instance.PlayerProfile.MBox5HalfTime >= GameManager.Instance.LateGameConst.MBoxHalfMaxTime)
        {
            _againBtn.Hide(false);
            _againText.Hide(false);
            GameManager.Instance.PlayerProfile.IsMBox5Half = false;
            getReward();
            _lowerDes.Text = LanguageTextManager.GetString("IDS_MBOX_GET_REWARD_INFO");
            _lowerDes.Hide(false);
            string[] items = new string[_rewardCount];
            for (int i = 0; i < _rewardCount; ++i)
            {
                items[i] = MBoxManager.Instance.RandomList[_rewardIndexs[i]].Id;
            }
            PluginManager.Instance.trackMBox("Mbox_Continue", _cost, items);
        }
        else
        {
            _giveupBtn.Hide(false);
            _getRewardBtn.Hide(false);
            _giveupText.Hide(false);
            _getRewardText.Hide(false);
            // Shows half of the base open-all cost, even when this open was already discounted.
            _lowerDes.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_INFO_ANDROID"), GameManager.Instance.LateGameConst.MBoxOpenAllCost / 2);
            _lowerDes.Hide(false);
            _giveupText.Text = string.Format(LanguageTextManager.GetString("IDS_MBOX_GIVE_UP_ANDROID"), GameManager.Instance.LateGameConst.MBoxOpenAllCost / 2);
        }

        _waitingText.Hide(true);
    }

    /// <summary>
    /// Stops the Update sweep and puts the shine at its end x.
    /// </summary>
    private void stopShine()
    {
        _isShining = false;
        _shine.localPosition = new Vector3(_shineStop.localPosition.x, _shine.localPosition.y, _shine.localPosition.z);
    }

    /// <summary>
    /// Shows the shine overlays, restarts the sweep from the starting x and passes the current
    /// reward's data to every list item's setSelect, then holds for _shineTime.
    /// </summary>
    private IEnumerator startShine()
    {
        SoundManager.Instance.PlaySoundEffect("ui_upgrade_s");
        foreach (SpriteBase shine in _shines)
        {
            shine.Hide(false);
        }
        _shine.localPosition = new Vector3(_oldShineX, _shine.localPosition.y, _shine.localPosition.z);
        _isShining = true;

        for (int i = 0; i < _rewardList.Count; ++i )
        {
            _rewardList.GetItem(i).gameObject.GetComponent<MBoxItemController>().setSelect(_randomList[_rewardIndexs[_scrollPointer - 1]]);
        }

        yield return new WaitForSeconds(_shineTime);
    }

    /// <summary>
    /// Stops the shine sweep and plays the flash particles for _flashTime.
    /// </summary>
    private IEnumerator startFlash()
    {
        SoundManager.Instance.PlaySoundEffect("ui_summary_bonus");
        stopShine();
        _flash.Play();
        yield return new WaitForSeconds(_flashTime);
    }

    /// <summary>
    /// Swaps the closed box for the open one, stops the flash and launches one card per reward
    /// toward its slot. The new card list is what startRoll(false) later destroys.
    /// </summary>
    private IEnumerator startFly()
    {
        SoundManager.Instance.PlaySoundEffect("item_loot");
        _openBox.Hide(false);
        _closeBox.Hide(true);
        _flash.Stop();
        _flyCardList = new List<MBoxFlyCardController>();
        for (int i = 0; i < _rewardCount; ++i)
        {
            setCard(_randomList[_rewardIndexs[i]], _rewardSlot[i]);
        }
        yield return new WaitForSeconds(_flyTime);
    }

    /// <summary>
    /// Builds one flying card from the entry's first item. Non-IAP entries look up the item
    /// database, and only armor and equipment get a detail view and Data. IAP entries show the
    /// hard-currency count when it is positive, otherwise the soft-currency count.
    /// </summary>
    private void setCard(StoreData data, Transform target)
    {
        GameObject cardObject = Instantiate(_flyItemCardPrefab) as GameObject;

        MBoxFlyCardController flyCard = cardObject.GetComponent<MBoxFlyCardController>();

        if (flyCard != null)
        {
            GameObject mask = null;
            GameObject icon = Instantiate(data.StoreIcon) as GameObject;
            Color maskColor = Color.white;


            flyCard.setAmount(data.Items[0].Count, false);
            flyCard.setDetialShow(false);

            if (!data._isIap)
            {
                ItemData itemData = GameManager.Instance.ItemDatabase[data.Items[0].ItemID];

                EW_STORE_ITEM_TYPE itemType = MBoxManager.Instance.GetStoreItemType(data, itemData);
                if (itemType == EW_STORE_ITEM_TYPE.STORE_ITEM_ARMOR || itemType == EW_STORE_ITEM_TYPE.STORE_ITEM_EQUIP)
                {
                    flyCard.setDetialShow(true);
                    flyCard.Data = data;
                }
                if (itemData.MaskPrefab != null)
                {
                    mask = Instantiate(itemData.MaskPrefab) as GameObject;
                    maskColor = itemData._maskColor;
                }
            }
            else
			{
                flyCard.setAmount(data.IapCost._hcCount > 0 ? data.IapCost._hcCount : data.IapCost._scCount, true);
            }
            
            flyCard.setIcon(icon, mask, maskColor);
            flyCard.Target = target;
            flyCard.fly(_flyTime);

            // Parenting to the open box at local z -1 places the card just in front of it, and
            // adding it to _flyCardList lets startRoll(false) destroy it later.
            flyCard.transform.parent = _openBox.transform;
            flyCard.transform.localPosition = new Vector3(0f, 0f, -1f);

            _flyCardList.Add(flyCard);
        }
    }
}
