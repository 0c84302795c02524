using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 主選單和進入關卡時Mission的UI控制器
/// </summary>
public class MissionUIController : MonoBehaviour
{
    public GameObject _itemPrefab;          // 顯示Mission內容的物件Prefab
    public UIButton _btnBack;               // 關閉Mission頁面的按鈕
    public SpriteText _countText;           // 數量相關文字
    public SpriteText _titleText;            // 標題文字
    public UIPageScrollList _list;          // 清單
    public UIPanel _panel;                  // Bubble區域大小設定用

    private bool _showing;                  // 控制器在打開的狀態
    public bool Showing
    {
        get { return _showing; }
    }

    private List<MissionData> _missionItemList;          // 儲存目前Mission各種狀況

    private static MissionUIController _instance = null;
    public static MissionUIController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MissionUIController)) as MissionUIController;
            }
            return _instance;
        }
    }

    bool _isRepaint;    //是否需要刷新任務卡
    /// <summary>
    /// 初始化設定
    /// </summary>
    void Awake()
    {
        _instance = this;

        if (_btnBack != null)
        {
            _btnBack.scriptWithMethodToInvoke = this;
            _btnBack.methodToInvoke = "CloseMissionPanel";
        }
    }

    /// <summary>
    /// 銷毀Script時,一併清除的資料
    /// </summary>
    void OnDestroy()
    {
        _instance = null;

        _list.EventFillData -= FillCardData;
        _list.EventFreeData -= FreeCardData;

        _list.EventFillData = null;
        _list.EventFreeData = null;
    }

    /// <summary>
    /// 開始時生成UI物件
    /// </summary>
    void Start()
    {
        _titleText.Text = LanguageTextManager.GetString("IDS_QUEST");
        // Mission Manager數值初始化
        _missionItemList = new List<MissionData>();
        sortMission();

        CreateMissionList();
    }

    void Init()
    {
    }


    /// <summary>
    /// 把未完成和已完成的任務加入列表中
    /// </summary>
    void sortMission()
    {
        _missionItemList.Clear();

        List<MissionData> unfinishedList = new List<MissionData>();
        List<MissionData> rewardedList = new List<MissionData>();

        //daily mission 
        List<MissionData> dailyMissionList = MissionManager.Instance.getDailyMissionList();

        foreach (MissionData data in dailyMissionList)
        {
            _missionItemList.Add(data);
        }

        foreach (MissionDataBase database in MissionManager.Instance.Databases)
        {
            // 利用database中的currentMissionId設定currentMissionData
            database.setCurrentMission();

            // 讀Mission
            MissionData data = database.getCurrentMission();

            if (GameManager.Instance.PlayerProfile.MissionIsFinished(data.Id))
            {
                if (GameManager.Instance.PlayerProfile.MissionHasGetReward(data.Id))
                {
                    rewardedList.Add(data);
                }
                else
                {
                    _missionItemList.Add(data);
                }
            }
            else
            {
                unfinishedList.Add(data);
            }
        }

        foreach (MissionData data in unfinishedList)
        {
            _missionItemList.Add(data);
        }

        foreach (MissionData data in rewardedList)
        {
            _missionItemList.Add(data);
        }
    }

    /// <summary>
    /// 生成任務列表(參考GameCardSelectUI.cs)
    /// </summary>
    void CreateMissionList()
    {
        _list.Init(_missionItemList.Count, _itemPrefab);

        // 綁定事件
        // 任務圖片刷新
        _list.EventFillData = FillCardData;
        // 任務圖片移除
        _list.EventFreeData = FreeCardData;

        if (_list.slider != null)
        {
            // 把滑動條Knobs 縮小化
            _list.slider.knobColliderSizeFactor = Vector2.zero;
        }
    }

    /// <summary>
    /// 填入卡片的資料
    /// </summary>
    /// <param name="itemObject"></param>
    /// <param name="itemIndex"></param>
    void FillCardData(IUIListObject itemObject, int itemIndex)
    {
        // 取出任務卡
        ItemMissionCardController item = itemObject.gameObject.GetComponent<ItemMissionCardController>();
        
        if (item != null)
        {
            item.FillData(_missionItemList[itemIndex]);
        }
    }

    /// <summary>
    /// 移除卡片的資料
    /// </summary>
    /// <param name="itemObject"></param>
    /// <param name="itemIndex"></param>
    void FreeCardData(IUIListObject itemObject, int itemIndex)
    {
        // 取出任務卡
        ItemMissionCardController item = itemObject.gameObject.GetComponent<ItemMissionCardController>();

        if (item != null)
        {
            item.FreeData();
        }
    }

    /// <summary>
    /// 打開Mission面板
    /// </summary>
    public void OpenMissionPanel()
    {
        _showing = true;
        sortMission();
        _list.ScrollToItemIndex(0, 0f);
        _list.IsReachHead = true;
        _isRepaint = true;
        _isUpdateTimer = true;
        HomeStatesBarController.Instance.Show(true);
    }

    void Update()
    {
        if (_showing)
        {
            if (!_list.IsReachHead && _isRepaint)
            {
                _isRepaint = false;
                UpdateMissionCard(true);
            }
        }
    }

    public MissionData updateCardAfterGetReward(MissionData data)
    {
        for (int i = 0, count = _missionItemList.Count; i < count; i++)
        {
            if (data == _missionItemList[i])
            {
                _missionItemList[i] = MissionManager.Instance.changeCurrentMissiont(data);
                return _missionItemList[i];
            }
        }

        return null;
    }
    /// <summary>
    /// 關閉Mission面板
    /// </summary>
    public void CloseMissionPanel()
    {
        HomeUIController.Instance.isShowingQuest = false;

        //google添加隐藏原生api
        GWalletHelper.HideAd();
#if UNITY_ANDROID
        if(AJavaTools.Properties.GetBuildType() == "amazon")
        {
            AAds.Amazon.Hide();
        }
#endif
        _showing = false;
        HomeUIController.Instance.GoToHome();

        // 任務列表關閉後，所有new的任務轉入normal狀態
        MissionManager.Instance.SetAllMissionIsNotNew();
        MainMenuController.Instance.CheckQuestTipState();
        HomeStatesBarController.Instance.Show(false);
    }

    /// <summary>
    /// 刷新列表
    /// </summary>
    public void UpdateMissionCard()
    {
        UpdateMissionCard(false);
    }

    /// <summary>
    /// 刷新任務Mission卡片
    /// </summary>
    /// <param name="isFillData"></param>
    public void UpdateMissionCard(bool isFillData)
    {
        for (int i = 0; i < _list.Count; i++)
        {
            GameObject card = _list.GetItem(i).gameObject;
            ItemMissionCardController cardController = card.GetComponent<ItemMissionCardController>();

            if (isFillData)
            {
                cardController.FillData(_missionItemList[i]);
            }
        }

        int finishCount = MissionManager.Instance.GetFinishedMissionCount();
        int missionCount = MissionManager.Instance.getMissionCount();
        _countText.Text = "(" + finishCount.ToString() + "/" + missionCount.ToString() + ")";

    }
    bool _isUpdateTimer = true;

    public bool IsUpdateTimer
    {
        get { return _isUpdateTimer; }
        set { _isUpdateTimer = value; }
    }
}
