/*
 * Drives the PvP leaderboard panel. Awake sets the localized labels, wires buttons and tabs by
 * method name, and builds MAX_NUMBER rank rows stacked below the player's own row. show opens the
 * panel on this week's tab, asks PvPManager for ranking names behind a loading popup, and fills
 * rows from PvPManager.Scores for the current page. Update closes that popup once _gcUI reports
 * loading finished. A vertical swipe over the list starts in onMoveOnRank and ends on release in
 * Update, stepping the page and the slide bar; the last-week tab shows only its top MAX_NUMBER
 * scores and cannot page.
 */
using UnityEngine;

public class PvPRankController : MonoBehaviour, CountDownCallBack
{
    /// <summary>
    /// Rows per page and the size of _itemControllers; Awake also reads this many entries from
    /// _nameMats, so that array must hold at least MAX_NUMBER materials.
    /// </summary>
    const int MAX_NUMBER = 10;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no panel exists.
    /// </summary>
    private static PvPRankController _instance;

    public static PvPRankController Instance
    {
        get
        {
            return _instance;
        }
    }

    public UIPanel _panel;
    public UIPageScrollList _rewardList;
    public GameObject _listItemPrefab;
    public UIButton _back;

    public SpriteText _title;
    public Transform _rankAnchor;
    public SpriteText _rankText;
    public SpriteText _nameText;
    public SpriteText _scoreText;
    public GameObject _itemPrefab;
    public Material[] _nameMats;

    public PvPRankItemController _selfController;

    public UIPanelTab _thisWeekTab;
    public UIPanelTab _lastWeekTab;

    public SpriteText _thisWeekText;
    public SpriteText _lastWeekText;

    public SpriteText _rewardText;
    public Transform _iconAnchor;

    public TimerController _timer;
    public SpriteText _timerTitle;
    public SpriteText _endText;
    public SlideBar _slideBar;

    public UIButton _listBtn;
    public UIButton _detailBtn;


    public SpriteText _top1Hc;
    public SpriteText _top1Sc;

    public GCUI _gcUI;

    /// <summary>
    /// Which tab is active: the tab handlers return early when their tab is already current, and
    /// changePage ignores swipes unless this is true.
    /// </summary>
    private bool _isThisWeek = true;

    private bool _isShow;

    public float _padding = 1f;
    /// <summary>
    /// Zero-based page into PvPManager.Scores; show does not reset it, so reopening the panel keeps
    /// the previous page.
    /// </summary>
    private int _page;

    private PvPRankItemController[] _itemControllers;

    /// <summary>
    /// Holds the press position from onMoveOnRank, then Update overwrites it with the swipe delta.
    /// </summary>
    private Vector2 _startPos;
    private bool _isPressed;
    /// <summary>
    /// True from a name request until _gcUI.IsFinishLoading; swipes are ignored while it is set.
    /// </summary>
    private bool _isLoading = false;

    void Awake()
    {
        _instance = this;
        _back.scriptWithMethodToInvoke = this;
        _back.methodToInvoke = "hide";

        _title.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK");
        _rankText.Text = LanguageTextManager.GetString("IDS_PVP_RANKING");
        _nameText.Text = LanguageTextManager.GetString("IDS_PVP_NAME");
        _scoreText.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK_POINTS");

        _thisWeekText.Text = LanguageTextManager.GetString("IDS_PVP_THIS_WEEK");
        _lastWeekText.Text = LanguageTextManager.GetString("IDS_PVP_LAST_WEEK");

        _rewardText.Text = LanguageTextManager.GetString("IDS_PVP_TOP_REWARD");

        _timerTitle.Text = LanguageTextManager.GetString("IDS_PVP_RESET_TIME");
        _endText.Text = LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END");

        _thisWeekTab.scriptWithMethodToInvoke = this;
        _lastWeekTab.scriptWithMethodToInvoke = this;

        _thisWeekTab.methodToInvoke = "clickThisWeek";
        _lastWeekTab.methodToInvoke = "clickLastWeek";

        _listBtn.scriptWithMethodToInvoke = this;
        _listBtn.methodToInvoke = "onMoveOnRank";

        _detailBtn.scriptWithMethodToInvoke = this;
        _detailBtn.methodToInvoke = "onDetail";

        _itemControllers = new PvPRankItemController[MAX_NUMBER];

        Vector3 rowPos = new Vector3(0f, 0f, 0f);
        // The first row starts one self-row height plus _padding below the self row, and each
        // later row steps down by its own height plus _padding; e.g. a self row at y=0 with height
        // 10 and padding 1 puts rows at -11, -22, -33.
        rowPos.y = _selfController.transform.localPosition.y - _selfController.getHeight() - _padding;
        rowPos.x = _selfController.transform.localPosition.x;

        for (int i = 0; i < MAX_NUMBER; i++)
        {
            GameObject go = Instantiate(_itemPrefab) as GameObject;
            go.transform.parent = _rankAnchor;

            PvPRankItemController row = go.GetComponent<PvPRankItemController>();
            _itemControllers[i] = row;
            row.setPosition(rowPos);
            // Each row position gets its own name material, by index.
            row.setMaterial(_nameMats[i]);
            rowPos.y -= row.getHeight() + _padding;
        }

        _slideBar.Value = 0f;

        // The first-place pack's prices are shown as the top reward amounts.
        StoreData top1 = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_1");
        _top1Hc.Text = "" + top1.IapCost._hcCount;
        _top1Sc.Text = "" + top1.IapCost._scCount;
    }

    void Start()
    {
        // The count is the number of reward entries minus one, because fillData(IUIListObject,
        // int) maps list index i to reward index i+1, so reward entry 0 is not listed here.
        _rewardList.Init(PvPManager.Instance._dataList._rewardData.Length - 1, _listItemPrefab);
        _rewardList.EventFillData += fillData;
        _rewardList.EventFreeData += freeData;
    }

    void onDetail()
    {
        // Resolves the top reward's store entry and item, then its type and attribute list, which
        // both the detail view and its score need.
        StoreData data = StoreDataManager.Instance.GetStoreData(PvPManager.Instance.TopRewardItem);
        ItemData item = GameManager.Instance.ItemDatabase[data._id];
        EW_STORE_ITEM_TYPE itemType = MBoxManager.Instance.GetStoreItemType(data, item);
        EquipAttList att = MBoxManager.Instance.GetAttList(item, itemType);

        ItemDetailController.Instance.ShowDetail(data, item, att, MBoxManager.Instance.GetStoreItemScore(att, item), ItemDetailController.ItemDetailMode.MODE_PVP_RANK, false);
    }

    void fillData(IUIListObject itemObject, int itemIndex)
    {
        PvPRankRewardItem item = itemObject.gameObject.GetComponent<PvPRankRewardItem>();
        item.setRewardData(itemIndex + 1);
    }

    void freeData(IUIListObject itemObject, int itemIndex)
    {

    }

    void clickThisWeek()
    {
        if (_isThisWeek)
        {
            return;
        }

        // Switching back shows the slide bar, timer and self row again and requests the current
        // page.
        _slideBar.show(true);

        _isThisWeek = true;
        _endText.Hide(true);
        _timer.hide(false);
        _selfController.gameObject.SetActive(true);
        requestGCName();
    }

    void clickLastWeek()
    {
        if (!_isThisWeek)
        {
            return;
        }

        // Last week hides the timer and self row, shows the end text and loads last week's top
        // list.
        _slideBar.show(false);

        _isThisWeek = false;
        _endText.Hide(false);
        _timer.hide(true);
        _selfController.gameObject.SetActive(false);
        requestLastGCName();
    }

    void setIcon()
    {

        // Earlier "icon" and "mask" children are removed first so repeated show calls do not stack
        // copies; detaching takes them off the anchor at once, since Destroy only completes at the
        // end of the frame.
        Transform icon = _iconAnchor.Find("icon");
        if (null != icon)
        {
            icon.parent = null;
            Destroy(icon.gameObject);
        }

        Transform mask = _iconAnchor.Find("mask");
        if (null != mask)
        {
            mask.parent = null;
            Destroy(mask.gameObject);
        }

        StoreData data = StoreDataManager.Instance.GetStoreData(PvPManager.Instance.TopRewardItem);

        GameObject go = Instantiate(data.StoreIcon) as GameObject;
        go.name = "icon";
        go.transform.parent = _iconAnchor;
        go.transform.localPosition = new Vector3(0f, 0f, -1f);
        go.transform.localScale = new Vector3(1f, 1f, 1f);

        ItemData itemData = GameManager.Instance.ItemDatabase[PvPManager.Instance.TopRewardItem];
        GameObject goMask = Instantiate(itemData.MaskPrefab) as GameObject;
        goMask.name = "mask";
        goMask.transform.parent = _iconAnchor;
        // The mask is placed 0.1 further along -z than the icon so the two do not share a depth.
        goMask.transform.localPosition = new Vector3(0f, 0f, -1.1f);
        goMask.GetComponent<PackedSprite>().Color = itemData._maskColor;
        goMask.transform.localScale = new Vector3(1f, 1f, 1f);

    }

    void Update()
    {

        // On release with one touch, _startPos becomes the delta from the press position. A zero x
        // becomes 0.1 to avoid dividing by zero, and only a slope dy/|dx| beyond ±1.7 counts as a
        // vertical swipe: upward goes to the next page, downward to the previous. E.g. delta (20,
        // 50) gives 2.5, so the next page; delta (40, 50) gives 1.25, so no change.
        if (!_isLoading && _isPressed && Input.GetMouseButtonUp(0))
        {
            if (Input.touchCount == 1)
            {
                _startPos.x = Input.touches[0].position.x - _startPos.x;
                _startPos.y = Input.touches[0].position.y - _startPos.y;
            }

            if (_startPos.x == 0)
            {
                _startPos.x = 0.1f;
            }

            _startPos.x = Mathf.Abs(_startPos.x);

            if (_startPos.y / _startPos.x > 1.7)
            {
                changePage(true);
            }
            else if (_startPos.y / _startPos.x < -1.7)
            {
                changePage(false);
            }

            _isPressed = false;
        }

        // Closes the loading popup opened by requestGCName or requestLastGCName once the ranking
        // load reports finished.
        if (_isLoading && _gcUI.IsFinishLoading)
        {
            _isLoading = false;

            PopupManager.Instance.Close();
        }

        // Escape closes the panel only while the leaderboard is flagged as shown and the compare
        // view is not.
        if (Input.GetKeyUp(KeyCode.Escape) && HomeUIController.Instance && HomeUIController.Instance.isShowingLeaderBoards && !HomeUIController.Instance.isShowingCompare)
        {
            hide();
        }
    }

    void onMoveOnRank()
    {
        // Pressing the list records where the touch started; Update completes the swipe.
        if (Input.touchCount == 1)
        {
            _startPos.x = Input.touches[0].position.x;
            _startPos.y = Input.touches[0].position.y;
        }

        _isPressed = true;
    }

    void OnDestroy()
    {
        _instance = null;
        _rewardList.EventFillData -= fillData;
        _rewardList.EventFreeData -= freeData;
    }

    public bool isShow()
    {
        return _isShow;
    }

    /// <summary>
    /// When the countdown runs out, the end text replaces the timer.
    /// </summary>
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        _timer.hide(true);
        _endText.Hide(false);
    }

    /// <summary>
    /// rewardNumber is not read; the list length comes from PvPManager.
    /// </summary>
    public void show(int rewardNumber)
    {
        _isShow = true;
        // The list length is the smaller of RankRewardNumber - 1 and the reward entries minus one,
        // matching the +1 offset in fillData(IUIListObject, int).
        _rewardList.ResetListCount(Mathf.Min(PvPManager.Instance.RankRewardNumber - 1, PvPManager.Instance._dataList._rewardData.Length - 1));

        _panel.BringIn();

        requestGCName();

        // The last-week tab is offered only when last week's scores exist.
        _lastWeekTab.gameObject.SetActive(PvPManager.Instance.LastWeekScores != null);

        // Opens on this week, as clickThisWeek leaves it, whichever tab it was closed on.
        _isThisWeek = true;
        _thisWeekTab.Value = true;
        _lastWeekTab.Value = false;
        _slideBar.show(true);
        _timer.hide(false);

        _endText.Hide(true);
        _selfController.gameObject.SetActive(true);
        fillSelfData();
        setIcon();

        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingLeaderBoards = true;
        }
    }

    void fillSelfData()
    {
        // PvPManager.Rank is zero-based; the row shows it one-based.
        _selfController.setRank(PvPManager.Instance.Rank + 1);
        _selfController.setScore(PvPManager.Instance.Score);
    }

    void changePage(bool isAdd)
    {
        // Paging works only on this week. The last page is ceil(Scores.Length / MAX_NUMBER) - 1,
        // so 25 scores give pages 0 to 2 and slide bar values 0, 0.5 and 1.
        if (!_isThisWeek)
        {
            return;
        }

        if (isAdd)
        {
            if (_page == Mathf.CeilToInt(PvPManager.Instance.Scores.Length / (float)MAX_NUMBER) - 1)
            {
                return;
            }

            _page++;
        }
        else
        {
            if (_page == 0)
            {
                return;
            }

            _page--;
        }

        _slideBar.Value = _page / (Mathf.Ceil(PvPManager.Instance.Scores.Length / (float)MAX_NUMBER) - 1);

        PvPManager.Instance.requestGCName(_page, MAX_NUMBER);
        fillData();
    }

    /// <summary>
    /// Shows Scores from _page * MAX_NUMBER onward in rows 0 upward, clamped to the array end, and
    /// hides the rows left over; e.g. 25 scores on page 2 put indices 20 to 24 in rows 0 to 4 as
    /// ranks #21 to #25 and hide rows 5 to 9.
    /// </summary>
    public void fillData()
    {
        int start = _page * MAX_NUMBER;
        int end = start + MAX_NUMBER;
        if (end > PvPManager.Instance.Scores.Length)
        {
            end = PvPManager.Instance.Scores.Length;
        }

        int itemIndex = 0;

        while (start < end)
        {
            _itemControllers[itemIndex].gameObject.SetActive(true);
            _itemControllers[itemIndex].setScore(PvPManager.Instance.Scores[start]);
            _itemControllers[itemIndex].setRank(start + 1, true);

            start++;
            itemIndex++;
        }

        for (; itemIndex < MAX_NUMBER; itemIndex++)
        {
            _itemControllers[itemIndex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Last week always starts at rank 1 and fills at most MAX_NUMBER rows; LastWeekScores must be
    /// non-null, which show ensures by hiding the tab otherwise.
    /// </summary>
    public void fillLastWeekData()
    {
        int count = MAX_NUMBER;
        if (count > PvPManager.Instance.LastWeekScores.Length)
        {
            count = PvPManager.Instance.LastWeekScores.Length;
        }

        int itemIndex = 0;
        for (; itemIndex < count; itemIndex++)
        {
            _itemControllers[itemIndex].gameObject.SetActive(true);
            _itemControllers[itemIndex].setScore(PvPManager.Instance.LastWeekScores[itemIndex]);
            _itemControllers[itemIndex].setRank(itemIndex + 1, true);
        }

        for (; itemIndex < MAX_NUMBER; itemIndex++)
        {
            _itemControllers[itemIndex].gameObject.SetActive(false);
        }
    }

    void requestGCName()
    {
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
        // Rows are filled at once from whatever Scores holds; _isLoading keeps the popup up until
        // _gcUI finishes.
        PvPManager.Instance.requestGCName(_page, MAX_NUMBER);

        _isLoading = true;
        fillData();
    }

    void requestLastGCName()
    {
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
        PvPManager.Instance.requestLastGCName();

        _isLoading = true;
        fillLastWeekData();
    }

    public void hide()
    {

        // Clearing the flag stops Update's Escape check from acting; the status bar is shown
        // again.
        HomeUIController.Instance.isShowingLeaderBoards = false;

        _isShow = false;
        _panel.Dismiss();
        HomeStatesBarController.Instance.Show(true);
    }
}
