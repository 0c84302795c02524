/*
 * Runs the PvP rewards panel with two claims: a daily reward that unlocks once DailyPvPTime
 * reaches DailyRewardTimes, and a total-matches reward claimed through a server request. setup
 * recomputes the progress, button states and next threshold from PvPManager and the player
 * profile. It also shows the reward sign on PvPUIController while either button is enabled. The
 * daily claim is granted locally, while the total claim waits for onGetPvPTimeReward.
 */
using UnityEngine;

public class PvPRewardListController : MonoBehaviour
{
    private static PvPRewardListController _instance = null;
    public static PvPRewardListController Instance
    {
        get
        {
            return _instance;
        }
    }

    public UIButton _dailyRewardBtn;
    public UIButton _totalTimeRewardBtn;
    public SpriteText _dailyRewardNumber;
    public SpriteText _dailyRewardProcess;
    public UIProgressBar _processBar;
    public SpriteText _totalNum;
    public SpriteText _nextNumber;
    public SpriteText _totalRewardNum;
    public SpriteText _nextRewardNum;
    public GameObject _nextObj;
    public UIButton _back;
    public UIPanel _panel;

    void Awake()
    {
        _instance = this;
        _dailyRewardBtn.scriptWithMethodToInvoke = this;
        _totalTimeRewardBtn.scriptWithMethodToInvoke = this;

        _dailyRewardBtn.methodToInvoke = "getDailyReward";
        _totalTimeRewardBtn.methodToInvoke = "getTotalTimeReward";

        _back.scriptWithMethodToInvoke = this;
        _back.methodToInvoke = "hide";
    }

    void Start()
    {

    }

    /// <summary>
    /// Set by hide so that isShowingRewards stays true for the rest of that frame and is cleared on
    /// the next Update.
    /// </summary>
    private bool waitAFrame = false;
    void Update()
    {
        if (HomeUIController.Instance)
        {
            if (waitAFrame)
            {
                waitAFrame = false;
                HomeUIController.Instance.isShowingRewards = false;
            }

            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (HomeUIController.Instance.isShowingRewards)
                {
                    hide();
                }
            }
        }
    }

    void getDailyReward()
    {
        // The claim is marked and saved, and the button disabled, before anything else; the reward
        // sign then stays only if the total-matches button is still enabled.
        GameManager.Instance.PlayerProfile.HasGetPvPDailyReward = true;
        GWalletHelper.AddCurrency(PvPManager.Instance.DailyReward, "CREDIT_IN_GAME_AWARD", "PvP Daily Reward");
        GameManager.Instance.Save();
        PopupManager.Instance.ShowHcScPopup(PvPManager.Instance.DailyReward, 0, _dailyRewardBtn.transform.position);
        _dailyRewardBtn.controlIsEnabled = false;
        PluginManager.Instance.trackGainHc("HC_GAME", PvPManager.Instance.DailyReward);
        PvPUIController.Instance._rewardSign.Hide(!_totalTimeRewardBtn.controlIsEnabled);
    }

    void getTotalTimeReward()
    {
        // The grant happens in onGetPvPTimeReward when the request answers, and that method closes
        // the popup opened here.
        HttpManager.Instance.requestPvPTimesReward();
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_CONNECTING"));
    }

    public void onGetPvPTimeReward(bool isOk)
    {
        // On failure nothing is granted, but setup still refreshes the panel.
        PopupManager.Instance.Close();

        if (isOk)
        {
            GWalletHelper.AddCurrency(PvPManager.Instance.CurrentPvPTimesReward, "CREDIT_IN_GAME_AWARD", "PvP Time Reward");
            GameManager.Instance.PlayerProfile.HasGetPvPTimeReward = true;
            GameManager.Instance.Save();
            PopupManager.Instance.ShowHcScPopup(PvPManager.Instance.CurrentPvPTimesReward, 0, _totalTimeRewardBtn.transform.position);
            PluginManager.Instance.trackGainHc("HC_GAME", PvPManager.Instance.CurrentPvPTimesReward);
        }

        setup();
    }

    public void show()
    {
        if (HomeUIController.Instance)
        {
            HomeUIController.Instance.isShowingRewards = true;
        }
        HomeStatesBarController.Instance.Show(false);
        _panel.BringIn();
    }

    public void hide()
    {
        waitAFrame = true;
        HomeStatesBarController.Instance.Show(true);
        _panel.Dismiss();
    }


    public void reset()
    {
        // Starts from both buttons disabled and the next-reward row shown; setup then enables
        // whatever applies.
        _dailyRewardBtn.controlIsEnabled = false;
        _totalTimeRewardBtn.controlIsEnabled = false;
        _dailyRewardNumber.Text = PvPManager.Instance.DailyReward + "";
        _nextObj.SetActive(true);
    }

    public void setup()
    {
        reset();
        // Progress is capped at DailyRewardTimes, e.g. 7 plays with 5 required shows "5/5" and a
        // full bar. Once claimed, the button stays disabled from reset.
        int dailyTimes = GameManager.Instance.PlayerProfile.DailyPvPTime > PvPManager.Instance.DailyRewardTimes ? PvPManager.Instance.DailyRewardTimes : GameManager.Instance.PlayerProfile.DailyPvPTime;
        int dailyTimesTotal = PvPManager.Instance.DailyRewardTimes;
        _dailyRewardProcess.Text = dailyTimes + "/" + dailyTimesTotal;
        _processBar.Value = dailyTimes / (float)dailyTimesTotal;
        if (!GameManager.Instance.PlayerProfile.HasGetPvPDailyReward)
        {
            if (dailyTimes >= dailyTimesTotal)
            {
                _dailyRewardBtn.controlIsEnabled = true;
            }
            else
            {
                _dailyRewardBtn.controlIsEnabled = false;
            }
        }

        _totalRewardNum.Text = PvPManager.Instance.CurrentPvPTimesReward + "";
        _totalNum.Text = PvPManager.Instance.PvPTimes + "";


        // The total button is enabled only when a nonzero reward exists and has not been claimed.
        if (PvPManager.Instance.CurrentPvPTimesReward == 0)
        {
            _totalTimeRewardBtn.controlIsEnabled = false;
        }
        else if (!GameManager.Instance.PlayerProfile.HasGetPvPTimeReward)
        {
            _totalTimeRewardBtn.controlIsEnabled = true;
        }
        else
        {
            _totalTimeRewardBtn.controlIsEnabled = false;
        }

        // The next-threshold row is hidden when no further reward exists.
        if (PvPManager.Instance.NextPvPTimesReward > 0)
        {
            _nextRewardNum.Text = PvPManager.Instance.NextPvPTimesReward + "";
            _nextNumber.Text = PvPManager.Instance.NextPvPTimeLevel + "";
        }
        else
        {
            _nextObj.SetActive(false);
        }

        PvPUIController.Instance._rewardSign.Hide(!_dailyRewardBtn.controlIsEnabled && !_totalTimeRewardBtn.controlIsEnabled);
    }
}
