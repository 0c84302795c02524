/*
 * Runs the PvP mode as a scene singleton: account binding and player info, energy (`_leftTimes`),
 * matchmaking, rounds, settlement, rank lists and rewards. `enterPvPLobby` either opens the lobby
 * at once or starts server requests and sets `_isGoToLobby`. The `onRev`/`onRec` reply handlers
 * then fill the counters and move `_state`, and `Update` opens the lobby once `_state` reaches
 * `E_OK`. In a match, `startBattle` reads the opponent's score from Photon properties and sends a
 * token request priced at a loss. `StartRound`, `onCountDownTimeUp`, `nextRound` and `OnRoundOver`
 * count rounds until `Settle` computes the rank change and reports it. Repeating work (daily
 * reset, score claim, rank refresh, rank season) runs through `TimerManager` IDs dispatched in
 * `onTimeUp`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


/// <summary>
/// Manages the PvP mode: account binding, matchmaking, rounds, settlement, ranking and rewards.
/// </summary>
public class PvPManager : MonoBehaviour ,TimerCallBack, CountDownCallBack
{
	//#1# constant settings
	public const int WIN_POINT = 2;
	public const int DRAW_POINT = 1;
	public const int LOSE_POINT = 0;
	
	//#2#private timer ID
	private const int DAILY_END_ID = 1;
	/// <summary>
	/// Timer IDs passed to TimerManager.register/registerReal. onTimeUp tells callbacks apart only
	/// by these values, so each must stay distinct.
	/// </summary>
	private const int NEXT_SCORE_ID = 2;
	private const int NEXT_RANK_ID = 4;
	private const int PVP_RANK_ID = 5;
	
	//#3# constant value
	private const int MAX_RANK_TIME = 300;
	private const float TIME_OUT = 30f;
	/// <summary>
	/// Soft-currency bonuses that Settle grants for a ranked match. The opponent's share is only
	/// recorded in otherScBonus. scBonus_Lose also serves in computeScore as the rank-score floor
	/// below which a loss costs just 1 point.
	/// </summary>
	private const int scBonus_Win = 300;
	private const int scBonus_Lose = 100;
	private const int scBonus_Draw = 70;
	/// <summary>
	/// Smaller soft-currency bonuses used by Settle in practice matches, where no rank score or
	/// energy changes.
	/// </summary>
	private const int scBonusPractice_Win = 15;
	private const int scBonusPractice_Lose = 5;
	private const int scBonusPractice_Draw = 10;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null while no PvPManager is alive.
	/// </summary>
	private static PvPManager _instance;
	
	//#4# reward
	private int _rankRewardNumber;
	private int _currentPoint;
	private string _playerID;
	private bool _isPractice;
	private bool _isPvPFighting;
	private bool _lock;
	/// <summary>
	/// The rank change computeScore gives for a loss at the moment the battle starts. Settle later
	/// sends reward minus this value, so the report carries only the difference from the loss
	/// already quoted.
	/// </summary>
	private int _preLoseScore;
	/// <summary>
	/// Marks a lobby entry that waits on server replies. Update opens the lobby when this is set
	/// and _state is E_OK; onError clears it when the info or bind request fails.
	/// </summary>
	private bool _isGoToLobby;
	private PVP_GameMode _pvpGameMode;
	private int _nextRecoverPowerTime;
	private int _nextReceiveScoreTime;
	private bool _showScorePopup;
	/// <summary>
	/// Starts at -1 so the first read of PracticePopupTime yields 0.
	/// </summary>
	private int _practicePopupTime = -1;
	private string _userID = string.Empty;
	private bool _needRequestRank = true;
	private int _playerCount = 2;
	/// <summary>
	/// Remaining energy. It is -1 until a server reply such as onRevBindMac supplies "power".
	/// </summary>
	private int _leftTimes = -1;
	private string _tokenInRank = string.Empty;
	private int _powerScore = 100;
	/// <summary>
	/// Whether the daily score may be claimed. Cleared by onReciveScore and set again when the
	/// NEXT_SCORE_ID timer fires.
	/// </summary>
	private bool _canGetDaillyScore = true;
	public PvPDataList _dataList;
	private int _winTimes;
	private int _loseTimes;
	private int _drawTimes;
	public int orgnScore = 0;
	private int _score;
	private int _rank;
	private int[] _scores;
	private int[] _lastWeekScores;
	private string[] _ids;
	private string[] _lastIds;
	private string _topRewardItem;
	private int _topRewardMax;
	private int _topRewardMin;
	private int _topRewardRate;
	private int _topRateReward;
	private int _rankLength;
	private PvPState _state;
	private string _token;
	private TimerSpan _powerSpan;
	private int _otherRankScore;
	private string _otherNickname;
	private int _otherPowerScore;
	private int _otherOrgnScore;
	private int _selfScore;
	/// <summary>
	/// Index into _dataList._pvpTimes of the highest match-count milestone reached, or -1 below the
	/// first one. initPvPTimesIndex recomputes it.
	/// </summary>
	private int _currentPvPTimeIndex;
	private bool _isUsingGameCenter;
    public int roundWinTimes = 0;
    public int roundLoseTimes = 0;
    public int roundDrawTimes = 0;
    private int _addPowerCost;
    private bool _isRankClose = false;
	public int scBonus = 0;
	public int otherScBonus = 0;
	public bool shortRound = false;
	public bool infiniteMode = false;
	
	/// <summary>
	/// The outcome of the round that just ended. OnRoundOver reads it to draw the round sign and
	/// count wins, losses and draws.
	/// </summary>
	public Result curRoundResult;
	private int _currentRound = 0;
	public TimerController timerPVP;

    public int PracticePopupTime
    {
        // Each read advances the counter and wraps after 5. Starting from -1, successive reads
        // return 0,1,2,3,4,5,0,…
        get
        {
            _practicePopupTime++;
            if (_practicePopupTime > 5)
                _practicePopupTime = 0;

            return _practicePopupTime;
        }
    }

    public bool IsPvPFighting
    {
        get
        {
            return _isPvPFighting;
        }
    }

    public string UserID
    {
        get
        {
            return _userID;
        }
    }

    public bool HasEnterPvP
    {
        get
        {
            // True only after a server reply has put the manager into E_OK. During the energy
            // check (E_CHECK_ENERGY) it is false again.
            return _state == PvPState.E_OK;
        }
    }

    public int RankRewardNumber
    {
        get
        {
            return _rankRewardNumber;
        }
    }

    public bool IsPractice
    {
        get { return _isPractice; }
        set { _isPractice = value; }
    }

    public PvPManager.PVP_GameMode PvPGameMode
    {
        get { return _pvpGameMode; }
        set { _pvpGameMode = value; }
    }

    public string TokenInRank
    {
        get
        {
            return _tokenInRank;
        }
    }

    public bool ShouldShowScorePopup
    {
        get { return _showScorePopup; }
        set { _showScorePopup = value; }
    }

    public int PlayerCount
    {
        get { return _playerCount; }
        set { _playerCount = value; }
    }

    public int LeftTimes
    {
        get { return _leftTimes; }
    }

    public int MaxTimes
    {
        get { return _dataList._maxPower; }
    }

    public static PvPManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public int PvPTimes
    {
        get
        {
            // Total ranked matches played. It drives the milestone index and UsePowerScoreForPvP,
            // which matches new players by power.
            return _drawTimes + _winTimes + _loseTimes;
        }
    }

    public int Score
    {
        get { return _score; }
        set { _score = value; }
    }

    public int[] Scores
    {
        get
        {
            return _scores;
        }
    }

    public int[] LastWeekScores
    {
        get
        {
            return _lastWeekScores;
        }
    }

    public string TopRewardItem
    {
        get { return _topRewardItem; }
    }

    public int RankLength
    {
        get
        {
            return _rankLength;
        }
    }

    public int OtherRankScore
    {
        get
        {
            return _otherRankScore;
        }
        set
        {
            _otherRankScore = value;
        }
    }

    public string OtherNickname
    {
        get 
        { 
            return _otherNickname; 
        }
        set 
        {
            _otherNickname = value; 
        }
    }

    public int OtherPowerScore
    {
        get
        {
            return _otherPowerScore;
        }
        set
        {
            _otherPowerScore = value;
        }
    }

    public int OtherOrgnScore
    {
        get
        {
            return _otherOrgnScore;
        }
        set
        {
            _otherOrgnScore = value;
        }
    }

    public int Rank
    {
        get
        {
            return _rank;
        }
    }

    public int WinTimes
    {
        get
        {
            return _winTimes;
        }
    }

    public int PowerScore
    {
        get { return _powerScore; }
    }

    public int RankScore
    {
        get { return _selfScore; }
    }

    public void setScore(int score)
    {
        _score = score;
    }

    public void setPowerScore(int powerScore)
    {
        _powerScore = powerScore;
    }

    public void addPowerScore(int score)
    {
        _powerScore += score;
    }

    public int DailyRewardTimes
    {
        get
        {
            return _dataList._dailyTimes;
        }
    }

    public int DailyReward
    {
        get
        {
            return _dataList._dailyReward;
        }
    }

    public int NextPvPTimeLevel
    {
        get
        {
            // Returns -1 when the last milestone is reached. Example: with three thresholds and
            // index 2 it returns -1; with index -1 it returns the first threshold.
            if (_currentPvPTimeIndex >= _dataList._pvpTimes.Length - 1)
                return -1;
            else
                return _dataList._pvpTimes[_currentPvPTimeIndex + 1];
        }
    }

    public int CurrentPvPTimesReward
    {
        get
        {
            // No milestone reached gives 0. Otherwise the reward is read at the same index as the
            // threshold.
            if (_currentPvPTimeIndex < 0)
                return 0;

            return _dataList._pvpTimeRewards[_currentPvPTimeIndex];
        }
    }

    public int NextPvPTimesReward
    {
        get
        {
            // Checks the bound against _pvpTimes but indexes _pvpTimeRewards, so both config
            // arrays are expected to have the same length.
            if (_currentPvPTimeIndex >= _dataList._pvpTimes.Length - 1)
                return -1;
            else
                return _dataList._pvpTimeRewards[_currentPvPTimeIndex + 1];
        }
    }

    void Awake()
    {
        // Whichever PvPManager wakes last becomes the shared Instance.
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
        // Undoes the subscription made in Start and drops every timer registered with this object,
        // so onTimeUp cannot reach a destroyed manager.
        HttpManager.Instance.onError -= onError;
        if (TimerManager.Instance != null)
        {
            TimerManager.Instance.removeAllOfOne(this);
        }
    }

    // Use this for initialization
    void Start()
    {
        HttpManager.Instance.onError += onError;
    }

    public bool IsUsingGameCenter
    {
        get
        {
            return _isUsingGameCenter;
        }
        set
        {
            _isUsingGameCenter = value;
        }
    }

    public void unInit()
    {
        // Returns to the uninitialised state and clears the shown UID and stored GCID. The next
        // enterPvPLobby therefore runs init again.
        _state = PvPState.E_NO_INIT;
        OptionsController.Instance._unbindBtn.controlIsEnabled = false;
        OptionsController.Instance._uidText.Hide(true);
        OptionsController.Instance._uid.Text = string.Empty;
        HttpManager.Instance.GCID = string.Empty;
    }

    private void init()
    {        
        // Shows a waiting popup and asks the server whether the device is bound. _state stays
        // E_NO_INIT until a reply handler such as onRevBindMac sets E_OK.
        PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
        _state = PvPState.E_NO_INIT;
		HttpManager.Instance.requestIsBindID();
	}

	// Update is called once per frame
	void Update () {		
        // Polled every frame because _state changes in asynchronous HTTP replies. Clearing
        // _isGoToLobby first makes the lobby open only once per entry.
        if (_isGoToLobby && _state == PvPState.E_OK)
        {
            _isGoToLobby = false;
            PopupManager.Instance.Close();
            HomeUIController.Instance.gotoPvPLobby();
            HttpManager.Instance.requestRecevieScore();
        }
    }

    public void requestRank()
    {
        // Throttles rank requests. After one request, cached lists are reused until the
        // NEXT_RANK_ID timer (MAX_RANK_TIME, 300) sets _needRequestRank again.
        if (_needRequestRank)
        {
            HttpManager.Instance.requestRank();
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_RANK"));
            _needRequestRank = false;
            TimerManager.Instance.register(MAX_RANK_TIME, this, NEXT_RANK_ID, false);
        }
        else
        {
            // Fire notify and pretends that it already request the data                       
            PvPUIController.Instance.onReceiveRank(_ids == null);
        }
    }

    public void startBattle()
    {
        // Guards against starting twice. _isPvPFighting stays true until Settle clears it.
        if (_isPvPFighting)
            return;
        
        _isPvPFighting = true;

		// Takes the PVPSCORE custom property of the remote player. With more than one remote
		// player, the last one in playerList wins.
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
		{
			if (!player.isLocal)
				_otherRankScore = Convert.ToInt32(player.customProperties[NetworkManager.PlayerCustomPropertiesType.PVPSCORE.ToString()]);
		}

		// Ranked only: the token request carries the rank change for a loss, worked out before the
		// fight. Example: a quoted loss of -51 and a later win worth 153 make Settle report 153 -
		// (-51) = 204.
		if(!IsPractice){
			int reward = 0; int otherReward = 0;
			computeScore(Result.E_LOSE, out reward, out otherReward);
			_preLoseScore = reward;

			// Cleared here and filled by onRevToken. While it stays empty, Settle computes no rank
			// reward.
			_tokenInRank = string.Empty;
			HttpManager.Instance.requestToken(false, reward);
		}

        PluginManager.Instance.trackStartPvP();
    }

    public Result matchResult
    {
        get
        {
            // Draw rounds do not count; equal win and loss counts give a draw. Example: one win,
            // one loss and one draw yields E_DRAW.
            if (roundWinTimes > roundLoseTimes)
                return Result.E_WIN;
            if (roundWinTimes < roundLoseTimes)
                return Result.E_LOSE;
            return Result.E_DRAW;
        }
    }

    public string MatchReultString
    {
        get
        {
            if (roundWinTimes > roundLoseTimes)
                return "win";
            if (roundWinTimes < roundLoseTimes)
                return "lose";
            return "draw";
        }
    }

    public void showPopup()
    {
        // Chooses the message text from _state. The OK button names its handler as the string
        // "onClosePopup", so a rename must change that string too.
        PopupManager.Instance.Close();

        string id = null;
        if (_state == PvPState.E_NO_GAME_CENTER)
        {
            id = "IDS_PLAYER_NAME_GC_LOGIN_ANDROID";
        }
        else if(_state == PvPState.E_GAME_CENTER_USED)
        {
            id = "IDS_PLAYER_NAME_GC_USED_ANDROID";
        }

        ButtonConfig btnConfig = new ButtonConfig();
        btnConfig._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
        btnConfig.script = this;
        btnConfig._method = "onClosePopup";
        PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString(id), string.Empty, string.Empty, null, null, btnConfig, null, null);
    }

    private void onClosePopup()
    {
        PopupManager.Instance.Close();
    }

    public PvPRewardData getPvPRewardData(int index)
    {
        // Indexes the reward config directly with the caller's index.
        return _dataList._rewardData[index];
    }

    public void onTimeUp(int id, float passTime)
    {
        // Dispatches on the timer ID given at registration.
        if (id == NEXT_SCORE_ID)
        {
            _canGetDaillyScore = true;
        }
        else if (id == DAILY_END_ID)
        {            
            onDailyEnd();
            // Moves the stored day end forward by 86400 seconds, saves, and registers the same
            // timer again, which makes the daily reset repeat.
            GameManager.Instance.PlayerProfile.TodayEndTime += (int)TimeSpan.FromDays(1).TotalSeconds;
            GameManager.Instance.Save();
            TimerManager.Instance.register((float)TimeSpan.FromDays(1).TotalSeconds, this, DAILY_END_ID, false);
        }
        else if (id == NEXT_RANK_ID)
        {            
            _needRequestRank = true;
        }
        else if (id == PVP_RANK_ID)
        {
            // Each firing flips between open and closed rank season. A new remaining time is
            // requested only when no main menu exists.
            _isRankClose = !_isRankClose;
            if (MainMenuController.Instance == null)
            {
                requestRankTime();
            }
        }
    }

    private void onDailyEnd()
    {
        // Set back to 0
        GameManager.Instance.PlayerProfile.DailyPvPTime = 0;
        // Clears the per-day counters and reward flags in the profile. It runs at each daily
        // boundary, from onTimeUp or onRevBindMac.
        GameManager.Instance.PlayerProfile.HasGetPvPTimeReward = false;
        GameManager.Instance.PlayerProfile.AddPowerTimes = 0;
        GameManager.Instance.PlayerProfile.HasGetPvPDailyReward = false;
    }

    public void recoverPower(int passTime)
    {
        // passTime is elapsed time in the same unit as _powerRecoverTime. Whole periods add energy
        // and the leftover shortens the next countdown. Example: period 600, passTime 1300 gives
        // +2 and leftover 100, then +1 for this tick; the timer restarts at 500.
        if (passTime > 0)
        {
            // Compute
            _leftTimes += passTime / _dataList._powerRecoverTime;
            passTime = passTime % _dataList._powerRecoverTime;
        }

        _leftTimes += 1;
        // Energy is capped at the configured maximum, and the countdown is hidden once full.
        if (_leftTimes >= _dataList._maxPower)
        {
            _leftTimes = _dataList._maxPower;
            PvPUIController.Instance._timer.hide(true);
        }
        else
        {
            PvPUIController.Instance._timer.startTimer(_dataList._powerRecoverTime - passTime);
        }
    }

    public string getLevelId()
    {        
        // Random.Range with ints excludes the upper bound, so any configured level can be chosen
        // and none out of range.
        PvPData data = _dataList._levels[UnityEngine.Random.Range(0, _dataList._levels.Length)];
        return data._levelID;
    }

    public int GetLevelsCount()
    {
        return _dataList._levels.Length;
    }

    public int GetIndexOfSelectedLevel(string id)
    {
        int i = 0;
        // Linear search by level ID. An unknown ID is logged and returns -1.
        foreach (PvPData data in _dataList._levels)
        {
            if (id == data._levelID)
            {
                return i;
            }
            i++;
        }
        Logger.logError(LOG_TYPE.Normal, "GetIndexOfSelectedLevel(): DID NOT FIND DATA for " + id);
        return -1;
    }

    public PvPData getPvPData(string id)
    {
        // Returns null and logs when the ID is not configured.
        foreach (PvPData data in _dataList._levels)
        {
            if (id == data._levelID)
            {
                return data;
            }
        }
        Logger.logError(LOG_TYPE.Normal, "getPvPData():DID NOT FIND DATA for " + id);
        return null;         
    }

    public bool UsePowerScoreForPvP()
    {
        // For the first five ranked matches, in practice, or with the cheat flag, matchmaking
        // compares power scores instead of rank scores.
        return PvPTimes <= 5 || CheatManager._isPvPUsePowerToSearch || IsPractice;
    }

    public int getSearchRoom(List<RoomInfo> rooms) 
    {
        // Sorts rooms ascending by the chosen key, so the rooms that qualify form a prefix. The
        // return value is the length of that prefix.
        bool usePowerScore = UsePowerScoreForPvP();
        if (usePowerScore)
        {
            rooms.Sort(comparePower);
        }
        else
        {
            rooms.Sort(compare);
        }
        
		// Tries successively wider tiers. _matchPercent and _matchStep must be at least as long as
		// _matchOffset.
		for(int j = 0; j < _dataList._matchOffset.Length; j++){
			int i = 0;
	        // Power threshold for this tier. Example: power 200 and percent 0.2 give 40; with
	        // offset 50, rooms up to power 90 count.
	        int percent = (int) (_powerScore * _dataList._matchPercent[j]);
	        foreach (RoomInfo room in rooms)
	        {
                if (usePowerScore)
                {
                    int diff = room.PowerScore - _dataList._matchOffset[j];
                    if (diff > percent)
                        break;
                }
                else
                {
                    if (room.Score > _dataList._matchStep[j])
                        break;
                }

                i++;
	        }	        
			// Returns the first tier with any match. Without the _isSeachAgain cheat flag, it
			// returns after the first tier even when the count is 0.
			if(i > 0 || !CheatManager._isSeachAgain) return i;
		}
		return 0;
    }

    private int compare(RoomInfo r1, RoomInfo r2)
    {
        // Ascending order by rank score through plain subtraction.
        return (r1.Score - r2.Score);
    }

    private int comparePower(RoomInfo r1, RoomInfo r2)
    {
        return (r1.PowerScore - r2.PowerScore);
    }

    public int getNextRoundTime()
    {
        return GameManager.Instance.LateGameConst.PVPMessageShowTime;
    }

    public void checkPowerScore()
    {
        // Power score = atk/5 + perfection + level*5 + skillLevels/400*perfection, truncated.
        // Example: atk 500, perfection 20, level 10, skills 800 give 100+20+50+40 = 210.
        int perfectionLevel=0;
        int atk=0;

        GameManager.Instance.PlayerProfile.getEquippedItemScore(out perfectionLevel,out atk);
        _powerScore = (int) (atk/5.0f + perfectionLevel + GameManager.Instance.PlayerProfile.CurrentLevel*5 
            + GameManager.Instance.PlayerProfile.getAllSkillLevel() / 400.0f * perfectionLevel);        
    }

	public void enterPvPLobby(){
		// Makes sure a device ID exists before any PvP request; the literal "GetOpenUDID" is
		// treated like a missing one.
		if(string.IsNullOrEmpty(GameManager.Instance.PlayerProfile.OpenUDID) || GameManager.Instance.PlayerProfile.OpenUDID.Equals("GetOpenUDID")){
			GameManager.Instance.PlayerProfile.OpenUDID=GetUserInfo.GetOpenUDID();
			GameManager.Instance.Save();
		}
		checkPowerScore();

		PvPUIController.Instance.preShow();
		// Ready state: claims the daily score if allowed. When the UI asks for an energy check,
		// _state becomes E_CHECK_ENERGY and the lobby waits for onRecGetEnergyInfo and Update.
		if(_state == PvPState.E_OK){
			if(_canGetDaillyScore)
				HttpManager.Instance.requestRecevieScore();

			if(PvPUIController.Instance._needToCheckEnergy){
				_isGoToLobby = true;
				_state = PvPState.E_CHECK_ENERGY;
				PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
				HttpManager.Instance.requestEnergyInfo();
			} else {
				HomeUIController.Instance.gotoPvPLobby();
			}
		} else {
			// Not ready: the lobby opens later through Update, once init's request chain reaches
			// E_OK.
			_isGoToLobby = true;
			// If it's not init, init PvP users
			init();
		}
	}

	private void requestBind(){
		// Invoked by name from the Yes button built in onRevIsBind. Without a GCID, the player
		// sees the login message instead.
		string gcid = HttpManager.Instance.GCID;
		if(string.IsNullOrEmpty(gcid)){
            _state = PvPState.E_NO_GAME_CENTER;
			showPopup();
		}else {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_GET_PLAYER_INFO"));
			HttpManager.Instance.requestBindID();
		}
	}

    public void onRevIsBind(HttpMeta hm)
    {
       // A "bind" key in the reply means the player must confirm binding; Yes calls requestBind
       // and No calls closePopup, both by name. Any other reply is handled as player info.
       if(hm.hasKey("bind")){
            ButtonConfig yesButton = new ButtonConfig();
            yesButton.script = this;
            yesButton._method = "requestBind";
            yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
            ButtonConfig noButton = new ButtonConfig();
            noButton.script = this;
            noButton._method = "closePopup";
            noButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
            PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_PLAYER_NAME_GC_CONFIRM_ANDROID"), 
                string.Empty, string.Empty, null, yesButton, null , noButton, null);
		}else {
			onRevBindMac(hm);
		}
	}

    private void onError(string method, HttpManager.HttpError error)
    {
        // Only failures of the info and bind requests during a lobby entry reset state. A later
        // enterPvPLobby then runs init again instead of Update opening the lobby.
        if (method == "get_info" || method == "bind_mac")
        {
            if (_isGoToLobby)
            {
                _state = PvPState.E_NO_INIT;
                _isGoToLobby = false;
            }
        }
    }

	private void closePopup(){
		PopupManager.Instance.Close();
	}

	public EquipAttList GetAttList(ItemData data)
	{
		// Builds the attribute list a rewarded item gets: minimum base attack for weapons or base
		// defence for armour, plus up to three extra attributes. IDs that are null or "0" are
		// skipped, and other item types give an empty list.
		EquipAttList att = ScriptableObject.CreateInstance<EquipAttList>();
		att.name = "CreateAttForPurchaseStoreItem";

		ItemData.ItemType type = ItemData.GetItemType(data);
		switch (type)
		{
		case ItemData.ItemType.Weapon:			
			WeaponData dt_weapon = (WeaponData)data;
			int addedPhysicalDamage = dt_weapon._basicAttMin;			
			att.AddParam(EW_HIT_PARAMS.PHYSICAL_DAMAGE, addedPhysicalDamage, true);

			if (dt_weapon._attrId1 != null && dt_weapon._attrId1 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_weapon._attrId1);
				att.AddParam(param, dt_weapon._attrMin1, true);
			}

			if (dt_weapon._attrId2 != null && dt_weapon._attrId2 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_weapon._attrId2);
				att.AddParam(param, dt_weapon._attrMin2, true);
			}

			if (dt_weapon._attrId3 != null && dt_weapon._attrId3 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_weapon._attrId3);
				att.AddParam(param, dt_weapon._attrMin3, true);
			}
			
			break;

		case ItemData.ItemType.Armor:			
			ArmorData dt_armor = (ArmorData)data;			
			int addedPhysicalResist = dt_armor._basicDefMin;			
			att.AddParam(EW_HIT_PARAMS.PHYSICAL_RESIST, addedPhysicalResist, true);

			
			if (dt_armor._attrId1 != null && dt_armor._attrId1 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_armor._attrId1);
				att.AddParam(param, dt_armor._attrMin1, true);
			}

			if (dt_armor._attrId2 != null && dt_armor._attrId2 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_armor._attrId2);
				att.AddParam(param, dt_armor._attrMin2, true);
			}

			if (dt_armor._attrId3 != null && dt_armor._attrId3 != "0")
			{
				EW_HIT_PARAMS param = CraftManager.ParseAttribute(dt_armor._attrId3);
				att.AddParam(param, dt_armor._attrMin3, true);
			}			
			break;
		default:						
			break;
		}

		return att;
	}

    public void onRevBindMac(HttpMeta hm)
    {
        // A "bind" key here means the account is already bound elsewhere. The popup shows that and
        // the GCID is cleared.
        if (hm.hasKey("bind"))
        {
            _state = PvPState.E_GAME_CENTER_USED;
            showPopup();
            HttpManager.Instance.GCID = string.Empty;
        }
        else
        {
            _winTimes = hm.getInt("win");
            _loseTimes = hm.getInt("lose");
            _drawTimes = hm.getInt("draw");
            _score = hm.getInt("scores");
            _rank = hm.getInt("rank");
            _leftTimes = hm.getInt("power");
            _userID = hm.getString("uid");
            HttpManager.Instance.GCID = hm.getString("gc_id");

            // Must follow the win/lose/draw assignments above, because the index is derived from
            // PvPTimes.
            initPvPTimesIndex();

            Hashtable awards = hm.getHashTable("award");
            int todayEnd = hm.getInt("today_remain_time");

            // This is to reset the server time
            int day_end = hm.getInt("daily_time");
            if (day_end > GameManager.Instance.PlayerProfile.TodayEndTime)
            {
                GameManager.Instance.PlayerProfile.TodayEndTime = day_end;
                onDailyEnd();
            }

            // Fires at the end of the current day; onTimeUp then keeps re-registering it every 24
            // hours.
            TimerManager.Instance.register(todayEnd, this, DAILY_END_ID, false);
            // If there are awards
            if (awards.ContainsKey("hc_num"))
            {
                int reward_hc = hm.getInt("hc_num", awards);    // Get times                
                if (reward_hc > 0)
                {
                    int reward_sc = hm.getInt("sc_num", awards);
                    GWalletHelper.AddCurrency(reward_hc, "CREDIT_IN_GAME_AWARD", "PVP Reward");
                    GameManager.Instance.PlayerProfile.AddSoftCurrency(reward_sc);
					PvPRewardPanelControl.Instance.setHC(reward_hc);
					PvPRewardPanelControl.Instance.setSC(reward_sc);
                    PvPRewardPanelControl.Instance.setRank(_rank);

                    if (awards.ContainsKey("equipment_id"))
                    {
                        string id = hm.getString("equipment_id", awards);
                        if (!string.IsNullOrEmpty(id))
                        {
                            ItemData data = GameManager.Instance.ItemDatabase[id];
                            ItemInfo info = GameManager.Instance.PlayerProfile.PlayerInventory.CreateItemInfo();
                            EquipAttList att = GetAttList(data);

                            GameManager.Instance.PlayerProfile.PlayerInventory.AddItem(data, info, att, 1);
                        }
						PvPRewardPanelControl.Instance.setIcon(id);
                    }
					else{
						PvPRewardPanelControl.Instance.setIcon(string.Empty);
					}

					PvPUIController.Instance._isShowReward = true;
                }
            }

            int rank_time = hm.getInt("pvp_remain_time");
            PvPRankController.Instance._timer.startTimer(rank_time);

            _nextRecoverPowerTime = hm.getInt("remain_recover_time");

            _state = PvPState.E_OK;
            PvPUIController.Instance._needToCheckEnergy = false;

            // Without this key, the earlier stored time decides whether the daily score can be
            // claimed.
            if (hm.hasKey("remain_receive_time"))
            {
                _nextReceiveScoreTime = hm.getInt("remain_receive_time");
                TimerManager.Instance.register(_nextReceiveScoreTime, this, NEXT_SCORE_ID, false);
            }
            _canGetDaillyScore = _nextReceiveScoreTime <= 0;

            // The recovery countdown runs only while energy is below the maximum.
            if (_leftTimes < _dataList._maxPower)
            {
                PvPUIController.Instance._timer.hide(false);
                PvPUIController.Instance._timer.startTimer(_nextRecoverPowerTime);
            }
            else
            {
                PvPUIController.Instance._timer.hide(true);
            }

            // An error flag leaves the fields above written but replaces E_OK with
            // E_SERVER_FAILED, so Update does not open the lobby.
            if (hm.isError())
            {
                _state = PvPState.E_SERVER_FAILED;
                return;
            }
        }
    }

    private void initPvPTimesIndex()
    {
        // Expects ascending thresholds and stores the index of the last one reached. Example:
        // thresholds [10,50,100] with 30 matches give 0, with 5 give -1, and with 120 give 2.
        int pvp_times = PvPTimes;
        for (int i = 0; i < _dataList._pvpTimes.Length; i++)
        {
            if (pvp_times < _dataList._pvpTimes[i])
            {
                _currentPvPTimeIndex = i - 1;
                return;
            }
        }
        _currentPvPTimeIndex = _dataList._pvpTimes.Length - 1;
    }

    public void onRevToken(HttpMeta hm)
    {
        // Handles both token requests. "power" == "1" marks the energy purchase from addPower,
        // whose token buys energy. Otherwise it is the battle token from startBattle, carrying
        // current energy and the rank token "t".
        _token = hm.getString("hash_key");

        if (hm.getString("power") == "1")
        {
            if (hm.isError())
                PopupManager.Instance.Close();
            else
                HttpManager.Instance.requestAddPower(_token);
        }
        else
        {
            _leftTimes = hm.getInt("energy");
            _tokenInRank = hm.getString("t");
        }
    }

    public void onRevRequestAddPower(HttpMeta hm)
    {
        // rc "1" means the purchase went through. Hard currency is charged at the cost cached by
        // getAddPowerCost, energy is refilled, and the purchase count is tracked before it is
        // incremented.
        PopupManager.Instance.Close();

        if (hm.getString("rc") == "1")
        {
            GWalletHelper.SubtractCurrency(_addPowerCost, "DEBIT_IN_APP_PURCHASE", "Power Recover Cost");
            _leftTimes = _dataList._maxPower;
            PvPUIController.Instance._timer.stop();
            PvPUIController.Instance._timer.hide(true);
			PvPUIController.Instance.setEnergyPrograss();

			PluginManager.Instance.trackPvPBuyEnergy(GameManager.Instance.PlayerProfile.AddPowerTimes);
			GameManager.Instance.PlayerProfile.AddPowerTimes++;
			GameManager.Instance.Save();
        }        
    }

    public void onRecGetEnergyInfo(HttpMeta hm)
    {
        // Reply to the energy check started in enterPvPLobby. A clean success sets E_OK so Update
        // opens the lobby. rc "1" with an error flag leaves E_CHECK_ENERGY, and any other rc sets
        // E_SERVER_FAILED.
        PopupManager.Instance.Close();

        if (hm.getString("rc") == "1")
        {
            _leftTimes = hm.getInt("power");
            _nextRecoverPowerTime = hm.getInt("remain_receive_time");            

            int rank_time = hm.getInt("pvp_remain_time");
            PvPRankController.Instance._timer.startTimer(rank_time);

            if (_leftTimes < _dataList._maxPower)
            {
                PvPUIController.Instance._timer.hide(false);
                PvPUIController.Instance._timer.startTimer(_nextRecoverPowerTime);
            }
            else
            {
                PvPUIController.Instance._timer.hide(true);
            }

            if (!hm.isError())
            {
                PvPUIController.Instance._needToCheckEnergy = false;
                _state = PvPState.E_OK;
            }
        }
        else
        {
            _state = PvPState.E_SERVER_FAILED;
        }
    }

    public void onRevGetPvPTimesReward(HttpMeta hm)
    {
        // Refreshes the match counters from the server before the reward list is told the result.
        PopupManager.Instance.Close();

        if (hm.getString("rc") == "1")
        {
            _winTimes = hm.getInt("win");
            _drawTimes = hm.getInt("draw");
            _loseTimes = hm.getInt("lose");

            PvPRewardListController.Instance.onGetPvPTimeReward(true);
        }
        else
        {
            PvPRewardListController.Instance.onGetPvPTimeReward(false);
        }
    }

    public int getAddPowerCost()
    {
        // Caches the configured cost, because onRevRequestAddPower charges _addPowerCost after the
        // server confirms.
        _addPowerCost = _dataList._powerRecoverCost;
        return _addPowerCost;
    }

    public void addPower()
    {
        // Does nothing at full energy. Hard currency is checked before any server request.
        if (_leftTimes >= Instance.MaxTimes)
        {
            return;
        }
        getAddPowerCost();
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency < _addPowerCost)
        {
            PopupManager.Instance.ShowHcNotEnough();
        }
        else
        {
            PopupManager.Instance.ShowTextPopup(LanguageTextManager.GetString("IDS_PVP_CONNECTING"));
            HttpManager.Instance.requestToken(true, 0);
        }
    }

    public void onRevSettle(HttpMeta hm)
    {
        // rc "2" brings server values for energy and score. They overwrite the ones Settle changed
        // locally.
        if (hm.hasKey("rc") && hm.getString("rc") == "2")
        {
            _leftTimes = hm.getInt("power");
            _score = hm.getInt("scores");
			if(PvPUIController.Instance != null)
            	PvPUIController.Instance.setEnergyPrograss();
        }
    }

    public void onRevUnbind(HttpMeta hm)
    {
        // On success, unInit clears the binding so the next lobby entry starts over. Any other rc
        // shows the different-ID message.
        PopupManager.Instance.Close();

        string rc = hm.getString("rc");
        if (rc == "1")
        {
            if (HomeUIController.Instance)
            {
                HomeUIController.Instance.isShowingMessageClose = true;
            }

            Instance.unInit();
            PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_GC_UNBIND_SUCCESS"));
        }
        else 
        {
            PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_UNLOCK_GC_DIFF_ID"));
        }
    }

    public void onReciveScore(HttpMeta hm)
    {
        // Cleared before the reply is read, so a failed claim is not retried until the
        // NEXT_SCORE_ID timer sets it again.
        _canGetDaillyScore = false;
        string rc = hm.getString("rc");
        
        if (!hm.isError())
        {
            if (rc == "1")
            {
                // Adds the daily 50 points locally. The popup shows now if the PvP UI is visible;
                // otherwise _showScorePopup defers it.
                _score += 50;
                if (PvPUIController.Instance != null && PvPUIController.Instance.IsShowing)
                {
                    PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_DAILY_REWARD_POPUP"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
                    PvPUIController.Instance._scoreNum.Text = _score + string.Empty;
                }
                else
                {
                    _showScorePopup = true;
                }
            }
            else if (rc != "3")
            {
                // Any rc other than "1" or "3" brings the time left before the next claim, which
                // is scheduled through NEXT_SCORE_ID.
                _nextReceiveScoreTime = hm.getInt("remain_receive_time");
                TimerManager.Instance.register(_nextReceiveScoreTime, this, NEXT_SCORE_ID, false);
            }
        }
    }

    public void requestRankTime()
    {
        HttpManager.Instance.requestRankTime();
    }

    public bool IsRankClose
    {
        get
        {
            return _isRankClose;
        }
    }

    public void onRevRankTime(HttpMeta hm)
    {
        // A remaining time of 0 means the ranking season is closed, and the wait until the next
        // cycle is used instead. When the real-time timer fires, onTimeUp flips _isRankClose.
        int rankTime = hm.getInt("pvp_remain_time");

        if (rankTime == 0)
        {
            _isRankClose = true;
            rankTime = hm.getInt("next_cycle_remain_time");
        }


        TimerManager.Instance.registerReal(rankTime, this, PVP_RANK_ID, false);

        if (MainMenuController.Instance != null)
        {
            MainMenuController.Instance._pvpTimer.startTimer(rankTime);
            MainMenuController.Instance.setTimerText();
        }
    }

    public void onRevRank(HttpMeta hm)
    {
        // A reply without "rank" is passed on as "no data".
        if (!hm.hasKey("rank"))
        {
            PvPUIController.Instance.onReceiveRank(true);
            return;
        }

        ArrayList ranks = hm.getArray("rank");
        ArrayList lastRanks = hm.getArray("last_rank");

        if (hm.isError())
            return;

        // Arrays are sized from the server lists on every reply and replace the earlier cache.
        _ids = new string[ranks.Count];
        _scores = new int[ranks.Count];

        _lastIds = new string[lastRanks.Count];
        _lastWeekScores = new int[lastRanks.Count];

        Hashtable own = hm.getHashTable("own");
        if (hm.isError())
            return;

        Hashtable awards = hm.getHashTable("award");
        _topRewardMax = hm.getInt("max_award", awards);
        _topRewardMin = hm.getInt("min_award", awards);
        _topRewardItem = hm.getString("equipment_id", awards);
        _rankLength = hm.getInt("total_user");
        _rankRewardNumber = hm.getInt("award_rank", awards);

        int i = 0;        
        // The player's own score and rank come from the "own" table; rank is read as a double and
        // truncated.
        _score = hm.getInt("scores", own);
        _rank = (int)hm.getDouble("rank", own);
        try
        {
            // Each entry is an [id, score] pair. Scores go through double, so numeric values of
            // any type convert. A malformed entry lands in the catch below, which sets
            // E_SERVER_FAILED and reports a server error.
            foreach (var unit in ranks)
            {
                ArrayList entry = (ArrayList)unit;
                _ids[i] = entry[0].ToString();
                _scores[i] = (int)Convert.ToDouble(entry[1]);
                i++;
            }

            // An empty last-week list is stored as null, which requestLastGCName passes on as is.
            if (lastRanks.Count == 0)
            {
                _lastIds = null;
                _lastWeekScores = null;
            }
            else
            {
                i = 0;
                foreach (var unit in lastRanks)
                {
                    ArrayList entry = (ArrayList)unit;
                    _lastIds[i] = entry[0].ToString();
                    _lastWeekScores[i] = (int)Convert.ToDouble(entry[1]);
                    i++;
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            _state = PvPState.E_SERVER_FAILED;
            HttpManager.Instance.reportError(HttpManager.HttpError.server_error);
            return;
        }

        if (!hm.isError())
        {
            PvPUIController.Instance.onReceiveRank(false);
        }
    }

    public string getRewardText1()
    {
        // Fills the top-reward text with the max and min awards from the last onRevRank.
        return String.Format(LanguageTextManager.GetString("IDS_PVP_TOP_REWARD_100"), _topRewardMax, _topRewardMin);
    }

    public string getRewardText2()
    {
        return String.Format(LanguageTextManager.GetString("IDS_PVP_TOP_REWARD_30"), _topRateReward);
    }

    public void requestGCName(int page, int max)
    {
        // Copies one page of cached rank IDs and clips it to the list end. Example: page 2, max
        // 10, 25 IDs give start 20, end 25 and 5 IDs. _ids must already be loaded by onRevRank.
        int start = page * max;
        int end = start + max;
        int size = _ids.Length;

        if (end > size)
            end = size;

        string[] ids = new string[end - start];        
        int index = 0;
        while (start < end)
        {
            ids[index] = _ids[start];
            start++;
            index++;
        }

        PvPRankController.Instance._gcUI.GCIds = ids;
        PvPRankController.Instance._gcUI.load();
    }

    public void requestLastGCName()
    {
        // Loads names for last week's list.
        PvPRankController.Instance._gcUI.GCIds = _lastIds;
        PvPRankController.Instance._gcUI.load();
    }

    //Round Control
    public int CurRound
    {
        // Assigning the round also refreshes the HUD round label.
        get
        {
            return _currentRound;
        }
        set
        {
			_currentRound = value;
            setRoundText();
        }
    }


    private void ResetSelfData()
    {
        // Clears this match's round tallies and soft-currency bonus before the first round.
        roundWinTimes = 0;
        roundLoseTimes = 0;
        roundDrawTimes = 0;
		scBonus = 0;
    }

    public void ResetOtherData()
    {
        // Clears the opponent data copied from the network.
        _otherPowerScore = 0;
        _otherRankScore = 0;
        _otherNickname = string.Empty;
    }

    public void StartRound()
    {
        // Runs only in multiplayer mode with PvP enabled.
        if (NetworkManager.Instance.IsPVPEnabled && PGSNetworkManager.Instance.IsMultiplayerMode)
        {

			Logger.log (LOG_TYPE.PvP, "StartRound");
            ResetSelfData();

            CombatController.Instance.SetNextPVPFightState();

            // Binds the round countdown to the HUD label and routes its expiry to
            // onCountDownTimeUp.
            timerPVP._text = HUD.Instance._pvpRoundTimerText;
            timerPVP._customFormat = "{0}";
			timerPVP._format = TimerController.TimeFormat.min_second;
            timerPVP.ConnectCallbackScript(PvPManager.Instance);

			int roundTime = (int)getPvPData(GameManager.Instance.SelectedStageId)._roundTime;
			// shortRound overrides the configured round time with 20.
			if(shortRound)
				roundTime = 20;
            // Only the master client runs the countdown; other clients just show the starting
            // value.
            if (NetworkManager.IsMasterClient)
            {
                timerPVP.startTimer(roundTime);
            }
            else
            {
                timerPVP.curTime = roundTime;
            }
            _currentRound = 1;
            setRoundText();
        }
    }

    public void OnRoundOver()
    {
		// The round sign is drawn before the tallies change.
		setRoundResult((int)PvPManager.Instance.curRoundResult);
        if (curRoundResult == Result.E_WIN)
        {
            roundWinTimes++;
        }
        else if (curRoundResult == Result.E_DRAW)
        {
            roundDrawTimes++;
        }
        else
        {
            roundLoseTimes++;
        }
		Logger.log (LOG_TYPE.PvP, "cur result: "+curRoundResult+" win: "+roundWinTimes+" lose: "+roundLoseTimes +" draw: "+roundDrawTimes+" total: "+CombatController.Instance.CurPvpRound);

		int total = getPvPData(GameManager.Instance.SelectedStageId)._roundNumber;

		if(!infiniteMode){
	        // Best-of rule: settle when either side holds a majority of the configured rounds or
	        // the round limit is reached. Example: total 3 ends at 2 wins or 2 losses.
	        // infiniteMode never settles here.
	        if (roundWinTimes >= (total+1)/2 || roundLoseTimes >= (total+1)/2 || CombatController.Instance.CurPvpRound >= total)
	        {
	            Settle();
	        }
		}
		foreach (ActionController controller in CombatController.Instance.PlayerControllers)
        {
            BufferEffect.StopAllBuffer(controller);
            // Returns the local player's live controllers to idle. A controller in an end pose
            // goes idle at once; any other waits for its current animation to change.
            if (controller.IsMine && controller.CurrentState != EW_STATE_LIST.STATE_MOVEAWAY && controller.CurrentState != EW_STATE_LIST.STATE_DIE)
			{
				if(controller.CurrentState == EW_STATE_LIST.STATE_PVP_DRAW ||
                   controller.CurrentState == EW_STATE_LIST.STATE_PVP_WIN ||
                   controller.CurrentState == EW_STATE_LIST.STATE_PVP_LOSE){
					controller.SetNextState(EW_STATE_LIST.STATE_IDLE);
				} else {
					StartCoroutine(WaitForSetToIdle(controller));
				}
			}
        }
        DotManager.Instance.RemoveAllDot();
    }

    IEnumerator WaitForSetToIdle(ActionController controller)
    {
		// Polls each frame until the animator leaves the state that was playing when the coroutine
		// started.
		string curStateName = controller.AniViewer.CurrentAniState.name;
		while(controller.AniViewer.CurrentAniState.name == curStateName){
			yield return null;
		}
		controller.SetNextState(EW_STATE_LIST.STATE_IDLE);
    }

    public void StartNextRound()
    {
        Logger.log(LOG_TYPE.PvP, "enter start next round");
        // Hands the round change to CombatController, which drives the rest of the transition.
        CombatController.Instance.onNextRound();
    }

    public IEnumerator nextRound(float sec)
    {
		// Timeline between rounds: end of frame, the given delay, respawn, 2 more seconds, then
		// the fight state and a fresh countdown set up as in StartRound.
		Logger.log (LOG_TYPE.PvP, "nextRound");
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(sec);

        CombatController.Instance.PVP_PlayerRespawn();
        yield return new WaitForSeconds(2);

        Logger.log(LOG_TYPE.PvP, "start next round SetNextPVPFightState");
        CombatController.Instance.SetNextPVPFightState();

        timerPVP._text = HUD.Instance._pvpRoundTimerText;
        timerPVP._customFormat = "{0}";
		timerPVP._format = TimerController.TimeFormat.min_second;
        timerPVP.ConnectCallbackScript(PvPManager.Instance);

		int roundTime = (int)getPvPData(GameManager.Instance.SelectedStageId)._roundTime;
		if(shortRound)
			roundTime = 20;
        if (NetworkManager.IsMasterClient)
        {
            timerPVP.startTimer(roundTime);
        }
        else
        {
            timerPVP.curTime = roundTime;
        }

        _currentRound++;
        setRoundText();
    }

    private void setRoundText()
    {
        // Skips the HUD update when no CombatController exists.
        string roundFormat = LanguageTextManager.GetString("IDS_PVP_SUMMARY_ROUND");
		if(CombatController.Instance){
        	CombatController.Instance._hud._pvpRoundText.Text = String.Format(roundFormat,_currentRound);
		}
        
    }
	public void setRoundResult(int result){
		// Packs round and outcome into one index: (round-1)*3 plus 0 for a win, 1 for a draw and 2
		// for a loss. The outcomes are mapped explicitly, not by enum value. Example: a loss in
		// round 2 gives 5.
		int roundResult = (_currentRound-1) * 3;
		if(result != (int)Result.E_WIN){
			if(result == (int)Result.E_LOSE){
				roundResult += 2;
			} else if(result == (int)Result.E_DRAW){
				roundResult += 1;
			}
		}
		CombatController.Instance._hud.ShowRoundSigns (_currentRound, roundResult);
	}

	public void onCountDownTimeUp(TimerController sender, int passTime)
    {
		// Only the round countdown counts. Its expiry ends the round and starts the next.
		if (sender == timerPVP) {
			CombatController.Instance.roundTimeUp();
			StartNextRound ();
		}
    }

    public void startRankTimer()
    {
        // The value returned by removing the pending PVP_RANK_ID real-time event becomes the
        // main-menu countdown start.
        float time = TimerManager.Instance.removeEventReal(this, PVP_RANK_ID);
        MainMenuController.Instance._pvpTimer.startTimer((int)time);
    }

    public void OnSelfDisconnected()
    {
		// The drop is tracked even when settlement is skipped.
		if(_isPvPFighting)
			PluginManager.Instance.trackPvPDrop();

        // _lock stops a second disconnect callback from settling while one is already running. The
        // player is recorded as losing 0-2.
        if (!_isPvPFighting || _lock)
        {
            return;
        }
        _lock = true;
        roundLoseTimes = 2;
        roundWinTimes = 0;
        roundDrawTimes = 0;
        Settle();
        _lock = false;
    }

    public void OnOtherDisconnected()
    {
        // Records a 2-0 win and stops the countdown and input before settling. The mission is then
        // closed after 3 seconds.
        if (!_isPvPFighting || _lock)
        {
            return;
        }
        _lock = true;

        if (timerPVP != null)
        {
            timerPVP.stop();
        }
        CombatController.Instance.PlayerAcceptInput = false;
        roundWinTimes = 2;
        roundLoseTimes = 0;
        roundDrawTimes = 0;
        Settle();
        StartCoroutine(CombatController.Instance.WaitForMissionFinish(3f));
        _lock = false;
    }

    private void computeScore(Result result, out int finalScore, out int otherFinalScore)
    {
        // Rank change for a decided match; a draw leaves both at 0. The score gap is clamped to
        // ±500 and mapped as 51 - gap/10 into 1..101, so beating a stronger player earns more and
        // losing to one costs less.
        finalScore = 0;
        otherFinalScore = 0;
        if (result != Result.E_DRAW)
        {
            if (result == Result.E_LOSE)
            {
                // Example: self 600, other 400 gives gap -200 and 71. The player, above 500, loses
                // (int)(1.5*71) = 106; the opponent, under 500, gains 3*71 = 213. Below 100 the
                // player loses only 1.
                float diff = _otherRankScore - _score;
                diff = Mathf.Min(500f, diff);
                diff = Mathf.Max(-500f, diff);
                diff = 51.0f-(diff/10);
                finalScore = -(int)diff;
                if (_score < scBonus_Lose)
                    finalScore = -1;
                else if(_score > 500)
                    finalScore = -(int)(1.5 * diff);

                otherFinalScore = (int)diff;
                if (OtherRankScore < 500)
                    otherFinalScore = (int)(3.0f * diff);
            }
            else
            {
                // Example: self 400, other 600 gives gap -200 and 71. The player, under 500, gains
                // 213; the opponent, above 500, loses 106.
                float diff = _score - _otherRankScore;
                diff = Mathf.Min(500f, diff);
                diff = Mathf.Max(-500f, diff);
                diff = 51.0f-(diff/10);
                finalScore = (int)diff;
                if (_score < 500)
                    finalScore = (int)(3.0f * diff);
                otherFinalScore = -(int)diff;
                if (OtherRankScore < scBonus_Lose)
                    otherFinalScore = -1;
                else if(OtherRankScore > 500)
                    otherFinalScore = -(int)(1.5 * diff);
            }
        }
    }

    public void Settle()
    {
		// Runs once per match: _isPvPFighting is cleared on both exit paths, so a later call
		// returns early.
		if(!_isPvPFighting)
			return;

        if (NetworkManager.IsMasterClient)
        {
            NetworkManager.Instance.ResetNickname();
        }
        _currentRound = 0;
		// Practice pays only fixed soft currency. It touches no rank score, energy or server
		// settlement.
		if (IsPractice) {
			if (matchResult == Result.E_WIN) {
				scBonus = scBonusPractice_Win;
				otherScBonus = scBonusPractice_Lose;
			} else if (matchResult == Result.E_DRAW) {
				scBonus = scBonusPractice_Draw;
				otherScBonus = scBonusPractice_Draw;
			} else if (matchResult == Result.E_LOSE) {
				scBonus = scBonusPractice_Lose;
				otherScBonus = scBonusPractice_Win;
			}
			GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
			GameManager.Instance.Save();

			_isPvPFighting = false;
			PluginManager.Instance.trackPvPEnd(matchResult, true);
			return;
		}

		// Keeps the pre-match scores for the summary logs below.
		orgnScore = _score;
		OtherOrgnScore = OtherRankScore;
        if (matchResult == Result.E_WIN)
        {
			scBonus = scBonus_Win;
			otherScBonus = scBonus_Lose;
            _winTimes++;
        }
        else if (matchResult == Result.E_DRAW)
        {
			scBonus = scBonus_Draw;
			otherScBonus = scBonus_Draw;
            _drawTimes++;
        }
        else if (matchResult == Result.E_LOSE)
        {
			scBonus = scBonus_Lose;
			otherScBonus = scBonus_Win;
            _loseTimes++;
        }

		GameManager.Instance.PlayerProfile.AddSoftCurrency(scBonus);
		GameManager.Instance.Save();

        int reward = 0;
        int otherReward = 0;
		// Without a rank token from onRevToken, the rank reward stays 0.
		if(_tokenInRank != string.Empty){
			computeScore(matchResult, out reward, out otherReward);
		}
        _score += reward;
		_selfScore = _score;
        _otherRankScore += otherReward;        
        // One energy point per ranked match. The recovery countdown starts only when energy drops
        // from full to max-1, because below that it is already running.
        _leftTimes--;   // Since the use of power             
        if (_leftTimes == _dataList._maxPower - 1 && PvPUIController.Instance != null)
        {
            // start recover the power
            PvPUIController.Instance._timer.startTimer(_dataList._powerRecoverTime);
            PvPUIController.Instance._timer.hide(false);
        }

        // Sends the result with reward minus the loss quoted in startBattle, along with the battle
        // token.
        HttpManager.Instance.requestSettle((int)matchResult, reward - _preLoseScore, _token);
        _isPvPFighting = false;
        // The match counters changed above, so the milestone index is recomputed.
        initPvPTimesIndex();
		GameManager.Instance.PlayerProfile.DailyPvPTime++;
		GameManager.Instance.Save();
		// it's for pvp kills leaderboard
		string leaderboardID = LeaderboardIdManager.Instance.GetLeaderboardGameCenterId("EW2_PVP_KILL");
		if(!string.IsNullOrEmpty(leaderboardID)){
            // Reports the stored kill count to the platform leaderboard when an ID is configured;
            // the callback only logs the outcome.
            Social.ReportScore(GameManager.Instance.PlayerProfile.PvPKillCount, leaderboardID,
                (bool success) =>
                {
                    UnityEngine.Debug.Log(success ? "Reported score successfully" : "Failed to report score");
                });
		}
        if (PvPUIController.Instance != null)
            PvPUIController.Instance.setEnergyPrograss();

		PluginManager.Instance.trackPvPTime(PvPTimes); // PVP Counts
		PluginManager.Instance.trackPvPDailyTimes(GameManager.Instance.PlayerProfile.DailyPvPTime); // PVP daily Counts
		PluginManager.Instance.trackPvPEnd(matchResult, false); // pvp's result

		Logger.log (LOG_TYPE.PvP, "my score: "+_score+" - "+orgnScore+" = "+(_score - orgnScore));
		Logger.log (LOG_TYPE.PvP, "other score: "+_otherRankScore+" - "+_otherOrgnScore+" = "+(_otherRankScore - _otherOrgnScore));
    }

    public enum PvPState
    {
        /// <summary>
        /// E_OK means player info is loaded and the lobby may open. E_CHECK_ENERGY is the wait for
        /// the energy reply during lobby entry.
        /// </summary>
        E_NO_INIT,
        E_NO_GAME_CENTER,
        E_GAME_CENTER_USED,
        E_OK,
        E_SERVER_FAILED,
        E_CHECK_ENERGY,
    }

    public enum PVP_GameMode
    {
        PVP_1VS1,
        PVP_DEATHMARCH,
    }

	public enum Result
    {
        /// <summary>
        /// The integer values of these members go into requestSettle.
        /// </summary>
        E_LOSE,
        E_DRAW,
        E_WIN,
    }

}
