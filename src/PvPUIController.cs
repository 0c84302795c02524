/*
 * Runs the PvP lobby screen. It shows the player's rank, win rate, power and battle energy, starts
 * and cancels match searches, and reacts to network events. show or showPractice brings in the
 * panel and calls reset, which binds the start button to onStart. onStart asks PGSNetworkManager
 * for a room and rebinds the same button to onCancel. The public join, error, failure and leave
 * handlers update the button and state text, and onLeaveRoom schedules showStartBtn to restore the
 * idle lobby. The flags _isSearching, _isInRoom and _hasStart decide what buttons do, and
 * NetworkManager.NID is set before a level starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvPUIController : MonoBehaviour, CountDownCallBack
{	
	public UIButton _startBtn;
	public SpriteText _rankText;
	public SpriteText _rankNum;
	public SpriteText _powerText;
	public SpriteText _winText;
	
	public SpriteText _powerNum;
	public SpriteText _practicePowerNum;
	public SpriteText _winNum;
	
	public SpriteText _startBtnText;
	public UIButton _backBtn;
	public SpriteText _title;
	
	public UIButton _rankBtn;
	public UIPanel _panel;
	public SpriteText _stateText;
	public PackedSprite _bg;
	public TimerController _timer;
	
	public UIButton _addPower;
	public SpriteText _addPowerText;
	
	public UIButton _changeMode;
	public SpriteText _changeModeText;
	
	public SpriteText _energyText;
	/// <summary>
	/// One UIMove per energy slot. setEnergyPrograss plays slots below PvPManager.LeftTimes with
	/// false and the rest with true.
	/// </summary>
	public UIMove[] _energys;
	public SpriteText _maxText;
	
	public SpriteText _practiceDes;
	public SpriteText _scoreNum;

	public UIButton _rewardBtn;
	public SpriteBase _rewardSign;
	
	/// <summary>
	/// Set by hide(true) so that Update clears HomeUIController.isShowingPVP one frame later
	/// instead of during the hide call.
	/// </summary>
	private bool waitAFrame;
	/// <summary>
	/// Guards onLeaveRoom so that at most one showStartBtn coroutine is pending; showStartBtn and
	/// hide(true) clear it again.
	/// </summary>
	private bool onceIsEnough;
	
	public GCUI _gcUI;
	
	public UIButton _gcButton;
	
	public SpriteText _playerCountOnline;
	
	[HideInInspector]
	public bool _needToCheckEnergy = true;
	
	public GameObject _lobbyObj;
	public GameObject _practiceObj;
	
	/// <summary>
	/// Assigned in Awake and nulled in OnDestroy, so Instance is null before the component wakes or
	/// after it is destroyed.
	/// </summary>
	private static PvPUIController _instance;
	public static PvPUIController Instance {get{return _instance;}}
	private RoomInfo _selectedRoom;
	
	private List<RoomInfo> _rooms = new List<RoomInfo>();
	private bool _isInRoom;
	private bool _hasStart;
	private bool _isShowing;
	
	/// <summary>
	/// Seconds searchRoom waits between polls of the Photon room list.
	/// </summary>
	private float _searchWaitTime = 0.5f;
	private bool _isSearching;
	public bool IsSearching {get{return _isSearching;}}
	public bool _isShowReward;
	/// <summary>
	/// Remaining poll count for searchRoom, whose loop runs while it is zero or more; onStart sets
	/// it to 0, so a search would poll once, drop to -1 and stop.
	/// </summary>
	private int _searchTime;
	
	public bool IsInRoom {get{return _isInRoom;}}
	public bool IsShowing {get{return _isShowing;}}
	
	void Awake()
	{
		_instance = this;
		
		_rankText.Text = LanguageTextManager.GetString("IDS_PVP_PERSONAL_RANK");
		_powerText.Text = LanguageTextManager.GetString("IDS_PERSONAL_POWER_POINTS");
		_winText.Text = LanguageTextManager.GetString("IDS_PVP_WINNING_RATE");
		
		_energyText.Text = LanguageTextManager.GetString("IDS_PVP_BATTLE_ENERGY");
		_maxText.Text = LanguageTextManager.GetString("IDS_MAX");
		_addPowerText.Text = LanguageTextManager.GetString("IDS_PVP_ADD_ENERGY");
		
		_rewardBtn.scriptWithMethodToInvoke = this;
		_rewardBtn.methodToInvoke = "openReward";
		
		_rankBtn.scriptWithMethodToInvoke = this;
		_rankBtn.methodToInvoke = "onCheckRank";
		_backBtn.scriptWithMethodToInvoke = this;
		_backBtn.methodToInvoke = "hide";
		// No method is bound here; reset binds "onStart", and onStart, onJoinRoom and
		// onJoinRoomPGS switch it to "onCancel".
		_startBtn.scriptWithMethodToInvoke = this;
		_addPower.scriptWithMethodToInvoke = this;
		_addPower.methodToInvoke = "addPower";
		
		_changeMode.scriptWithMethodToInvoke = this;
		_changeMode.methodToInvoke = "changeMode";
		
		_gcButton.scriptWithMethodToInvoke = this;
		_gcButton.methodToInvoke = "onClickGC";
		
		_changeModeText.Text = LanguageTextManager.GetString("IDS_PVP_ONE_ON_ONE");
		
		// GetComponentsInChildren searches at any depth but by default returns only active
		// objects, so every active object named gcButton or playerCount under this one is switched
		// off.
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			if(t.name == "gcButton" || t.name == "playerCount")
			{
				if(t.gameObject && t.gameObject.activeSelf)
				{
					t.gameObject.SetActive(false);
				}
			}
		}
	}
	
	private void changeMode()
	{
	}
	
	//GC
	private void onClickGC()
	{
		if(_isSearching)
			return;
		
		StartCoroutine("doStartGC");
	}
	
	/// <summary>
	/// Suppresses the disconnect message before disconnecting, and puts Photon into offline mode if
	/// the connection is already down. hide(false) closes the lobby without GoToHome, so waitAFrame
	/// stays unset before the Game Center lobby opens.
	/// </summary>
	private IEnumerator doStartGC()
	{
		NetworkManager.Instance.IsShowDisconnectMsg = false;
		NetworkManager.Instance.Disconnect();
		if(PhotonNetwork.connectionState == ConnectionState.Disconnected)
		{
			PhotonNetwork.offlineMode = true;
		}
		yield return new WaitForSeconds(0.3f);
		
		PvPManager.Instance.IsUsingGameCenter = true;
		hide(false);
		
		yield return new WaitForSeconds(0.3f);
		
		HomeUIController.Instance.GoToGCLobby();
	}
	
	private void Start()
	{	
		PvPManager.Instance.PvPGameMode = PvPManager.PVP_GameMode.PVP_1VS1;
	}
	
	private void openReward()
	{
		PvPRewardListController.Instance.show();
	}
	
	private void addPower()
	{
		addPower(false);
	}
	
	/// <summary>
	/// Ignored while a search runs. The Yes and No buttons invoke doAddPower and closePopup by
	/// method name, so renaming either method silently breaks the popup. The gold cost is formatted
	/// into the localized message, and a title appears only when onStart calls this because energy
	/// ran out.
	/// </summary>
	private void addPower( bool hasTitle)
	{
		if(_isSearching)
			return;
		
		ButtonConfig yesButton = new ButtonConfig();
		yesButton._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
		yesButton.script = this;
		yesButton._method = "doAddPower";
		
		ButtonConfig noButton = new ButtonConfig();
		noButton._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
		noButton.script = this;
		noButton._method = "closePopup";
		
		
		string message = LanguageTextManager.GetString("IDS_PVP_ADD_ENERGY_POPUP_ANDROID");
		int goldPrice = PvPManager.Instance.getAddPowerCost();
		message = string.Format(message, goldPrice);
		
		PopupManager.Instance.ShowPopup(hasTitle ? LanguageTextManager.GetString("IDS_PVP_NO_ENERGY") : string.Empty, message, string.Empty, string.Empty, null, yesButton, null, noButton, null);
	}
	
	private void doAddPower()
	{
		PopupManager.Instance.Close();
		PvPManager.Instance.addPower();
	}
	
	/// <summary>
	/// Example: with five slots and LeftTimes 3, slots 0–2 play with false and slots 3–4 with true.
	/// The add-energy button is enabled and the max label hidden unless energy is full.
	/// </summary>
	public void setEnergyPrograss()
	{
		for(int i=0; i < _energys.Length; i++)
		{
			if(i < PvPManager.Instance.LeftTimes)
			{
				_energys[i].play(0, false);
			}
			else
			{
				_energys[i].play(0, true);
			}
		}
		
		if(PvPManager.Instance.LeftTimes != PvPManager.Instance.MaxTimes)
		{
			_addPower.controlIsEnabled = true;
		}
		else
		{
			_addPower.controlIsEnabled = false;
		}
		
		_maxText.gameObject.SetActive(PvPManager.Instance.LeftTimes == PvPManager.Instance.MaxTimes);
	}
	
	/// <summary>
	/// The timer reports elapsed time; PvPManager converts it into recovered energy before the
	/// slots are redrawn.
	/// </summary>
	public void onCountDownTimeUp(TimerController sender, int passTime)
	{
		PvPManager.Instance.recoverPower(passTime);
		setEnergyPrograss();
	}
	
	private void onCheckRank()
	{
		if(PvPRankController.Instance.isShow()) {
			return;
		}
		
		PvPManager.Instance.requestRank();
	}
	
	private void closePopup()
	{
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// When the ranking period is closed, only a tournament-ended popup is shown and the rank view
	/// is not opened.
	/// </summary>
	public void onReceiveRank(bool isRankClose)
	{
		if(isRankClose) {
			PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_TOURNAMENT_END"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
			return;
		}
		
		HomeStatesBarController.Instance.Show(false);
		PvPRankController.Instance.show(PvPManager.Instance.RankRewardNumber);
	}
	
	public void preShow()
	{
	}
	
	private IEnumerator timeOutPvPLobby()
	{
		yield return new WaitForSeconds(20);
		
		NetworkManager.Instance.Disconnect();
	}
	
	/// <summary>
	/// reset runs first so the stat fields below overwrite its defaults. The start button stays
	/// disabled with a connecting message until waitForRoom re-enables it 0.5 s later.
	/// </summary>
	public void show()
	{
		_isSearching = false;
		_isShowing = true;
		HomeStatesBarController.Instance.EnableBuyButton();
		_panel.BringIn();
		reset();

		_gcUI.GCIds = new string[]{HttpManager.Instance.GCID};
		_gcUI.load();
		
		_startBtn.controlIsEnabled = false;
		_stateText.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY_CONNECTING");
		
		_scoreNum.Text = PvPManager.Instance.Score + string.Empty;
		
		// Rank is zero-based: a Rank of 0 shows "# 1", and any negative value shows "--".
		if(PvPManager.Instance.Rank < 0)
		{
			_rankNum.Text = "--";
		}
		else
		{
			_rankNum.Text = "# " + (PvPManager.Instance.Rank+1);
		}
		
		// Example: 7 wins in 9 battles gives 77.8, shown as "78%"; with no battles the division is
		// skipped and 0% is shown.
		float rate = 0;
		if(PvPManager.Instance.PvPTimes > 0)
		{
			rate = ((float)PvPManager.Instance.WinTimes / (float)PvPManager.Instance.PvPTimes) * 100;
		}
		_winNum.Text = Mathf.RoundToInt(rate) + "%";
		
		_powerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
		_practicePowerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
		
		setEnergyPrograss();
		
		StartCoroutine(waitForRoom());
		
		HomeStatesBarController.Instance.Show(true);
		
		// The daily score popup is shown once and then its PvPManager flag is cleared, so
		// reopening the lobby does not repeat it.
		onSetDaily();
		//test if show score popup
		if(PvPManager.Instance.ShouldShowScorePopup) {
			PopupManager.Instance.ShowGeneralPopup(LanguageTextManager.GetString("IDS_PVP_DAILY_REWARD_POPUP"), LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "closePopup");
			PvPManager.Instance.ShouldShowScorePopup = false;
		}
		
		if(this._isShowReward) {
			PvPRewardPanelControl.Instance.show();
			this._isShowReward = false;
		}

		if(HomeUIController.Instance) {
			HomeUIController.Instance.isShowingPVP = true;
		}
	}
	
	/// <summary>
	/// Unlike show, this leaves the start button enabled from reset and fills only the practice
	/// power score. The hint text depends on whether the profile is valid and whether a Game Center
	/// ID exists. The hint popup appears only when isPopup is true and PracticePopupTime is 0;
	/// showStartBtn passes false, so a restore never repeats it.
	/// </summary>
	public void showPractice(bool isPopup)
	{
		_isSearching = false;
		HomeStatesBarController.Instance.EnableBuyButton();
		_isShowing = true;
		PvPManager.Instance.checkPowerScore();
		
		_panel.BringIn();
		
		reset();
		
		_lobbyObj.SetActive(false);
		_practiceObj.SetActive(true);
		
		StartCoroutine(waitForRoom());
		
		HomeStatesBarController.Instance.Show(true);
		
		_title.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
		
		_practicePowerNum.Text = PvPManager.Instance.PowerScore + string.Empty;
		
		if(GameManager.Instance.PlayerProfile.IsValid) {
			if(HttpManager.Instance.GCID == null || HttpManager.Instance.GCID.Length == 0) {
				if(HomeUIController.Instance) {
					HomeUIController.Instance.isShowingPVP = true;
				}
					
				_practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_NOGC_ANDROID");

				if(isPopup && PvPManager.Instance.PracticePopupTime == 0) {
					if(HomeUIController.Instance) {
						HomeUIController.Instance.isShowingMessageClose = true;
					}
					PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_NOGC_ANDROID"));
				}
			}
			else {
				if(HomeUIController.Instance) {
					HomeUIController.Instance.isShowingPVP = true;
				}

				_practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC_ANDROID");
				
				if(isPopup && PvPManager.Instance.PracticePopupTime == 0) {
					if(HomeUIController.Instance) {
						HomeUIController.Instance.isShowingMessageClose = true;
					}
					PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_GC_ANDROID"));
				}
			}
		}
		else {
			_practiceDes.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_JB");
		}
	}

	public void onSetDaily()
	{
		PvPRewardListController.Instance.setup();
	}
	
	/// <summary>
	/// Only waits a fixed 0.5 s before enabling the start button; it does not inspect any room.
	/// </summary>
	private IEnumerator waitForRoom()
	{
		yield return new WaitForSeconds(0.5f);
		
		_startBtn.controlIsEnabled = true;
		_stateText.Text = string.Empty;
	}
	
	public void hide()
	{
		hide(true);
	}
	
	/// <summary>
	/// Does nothing while the rank view is open. Otherwise it dismisses the panel, drops cached
	/// rooms and runs onCancel to leave any room. Only the back-home path resets onceIsEnough and
	/// schedules the one-frame clear of isShowingPVP.
	/// </summary>
	public void hide(bool isBackHome)
	{
		if(PvPRankController.Instance.isShow()) {
			return;
		}
		
		Logger.log(LOG_TYPE.Normal, "onCancel()");
		_isShowing = false;
		_panel.Dismiss();
		_rooms.Clear();
		
		onCancel();
		
		if(isBackHome)
		{
			onceIsEnough = false;
			waitAFrame = true;
			HomeUIController.Instance.GoToHome();
		}
	}
	
	/// <summary>
	/// Practice mode skips the energy check. With zero or fewer battles left, the titled add-energy
	/// popup replaces the search.
	/// </summary>
	private void onStart()
	{
		if(PvPRankController.Instance.isShow()) {
			return;
		}
		
		if(!PvPManager.Instance.IsPractice && PvPManager.Instance.LeftTimes <= 0)
		{
			addPower( true );
			
			return;
		}
		
		// Started by name because onCancel, onJoinRoom and onJoinRoomFailed stop it by name; a
		// string StopCoroutine only stops coroutines started with the string form. If nothing
		// stops it, the network is disconnected after 20 s.
		StartCoroutine("timeOutPvPLobby");
		
		HomeStatesBarController.Instance.DisableBuyButton();
		
		_isSearching = true;
		_stateText.Text = LanguageTextManager.GetString("IDS_PVP_CONNECTING");
		_rooms.Clear();
		_searchTime = 0;
		PvPManager.Instance.ResetOtherData();
		_rankBtn.controlIsEnabled = false;
		_rewardBtn.controlIsEnabled = false;
		
		_backBtn.Hide(true);
		
		_startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
		// From here the start button cancels instead of starting, until reset or a restore rebinds
		// it.
		_startBtn.methodToInvoke = "onCancel";
		
		HomeUIController.Instance.isShowingCancel = true;
		
		GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
		
		// Resets the PGS session before asking it to create a room, so state from an earlier
		// attempt is cleared first.
		PGSNetworkManager.Instance.Reset();
		PGSNetworkManager.Instance.CreateRoomForPvP();
	}
	
	/// <summary>
	/// A cheat flag makes this host a server at once. Otherwise each poll keeps rooms sized for
	/// PvPManager.PlayerCount that still have space and whose PvPID differs from the local Game
	/// Center ID, and stamps the local scores on them.
	/// </summary>
	private IEnumerator searchRoom()
	{		
		if(CheatManager._isForceToCreateRoom)
		{
			GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
			NetworkManager.Instance.LaunchServer();			
			yield break;
		}
		
		while(_searchTime >= 0)
		{
			RoomInfo[] rooms = PhotonNetwork.GetRoomList();
			foreach(RoomInfo room in rooms)
			{
				if(room.maxPlayers == PvPManager.Instance.PlayerCount && room.playerCount < room.maxPlayers)
				{
					room.setPvPID(NetworkManager.RoomCustomPropertiesType.PVPID.ToString());
					if(room.PvPID != HttpManager.Instance.GCID) {
						room.setScore(NetworkManager.RoomCustomPropertiesType.PVPSCORE.ToString(), PvPManager.Instance.Score);
						room.setPowerScore(NetworkManager.RoomCustomPropertiesType.PVPPOWERSCORE.ToString(), PvPManager.Instance.PowerScore);
						
						_rooms.Add(room);
					}
				}
			}
			
			RoomInfo target = null;
			if(_rooms.Count > 0)
			{
				// getSearchRoom returns how many leading rooms of _rooms to draw from. A result of
				// 0 widens the draw to every room unless the search-again cheat is set.
				// Random.Range with ints excludes its upper bound, so a len of 3 picks index 0, 1
				// or 2.
				int len = PvPManager.Instance.getSearchRoom(_rooms);
				if(len == 0 && !CheatManager._isSeachAgain)
				{
					len = _rooms.Count;
				}
				if(len > 0)
				{
					target = _rooms[UnityEngine.Random.Range(0, len)];
					
					NetworkManager.Instance.JoinRoom(target.name, string.Empty);
					
					_rooms.Clear();
				}
			}
			
			if(target == null)
			{
				_searchTime--;
				yield return new WaitForSeconds(_searchWaitTime);
			}
			else
			{
				yield break;
			}
			
			_rooms.Clear();
		}
		
		if(PvPManager.Instance.IsPractice && _rooms.Count > 0 )
		{
			NetworkManager.Instance.JoinRoom(_rooms[0].name, string.Empty);
		}
		else
		{
			// No room was joined within the poll budget, so this client hosts a server for the PvP
			// level instead.
			GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
			NetworkManager.Instance.LaunchServer();
		}
	}
	
	/// <summary>
	/// Escape cancels an active search first. Otherwise it closes the lobby only when the back
	/// button is visible and no message, leaderboard or reward overlay is flagged as open.
	/// </summary>
	void Update()
	{
		if(waitAFrame)
		{
			waitAFrame = false;
			HomeUIController.Instance.isShowingPVP = false;
		}

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if(HomeUIController.Instance.isShowingCancel == true) {
				onCancel();
			}
			else if (!_backBtn.IsHidden() && HomeUIController.Instance && HomeUIController.Instance.isShowingPVP == true
				     && HomeUIController.Instance.isShowingMessageClose == false && HomeUIController.Instance.isShowingLeaderBoards == false
				     && HomeUIController.Instance.isShowingRewards == false)
			{
				hide();
			}
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Orders players by ascending Photon ID so that every peer sorts the player list the same way.
	/// </summary>
	private int CompareIndices(PhotonPlayer p1, PhotonPlayer p2)
	{
		return p1.ID - p2.ID;
	}
	
	/// <summary>
	/// NID is assigned before the room is closed and hidden, so no further player can join and
	/// shift the ordering.
	/// </summary>
	private void startLevel()
	{
		setNID();
		
		SoundManager.Instance.PlaySoundEffect("ui_button_fight");
		PhotonNetwork.room.open = false;
		PhotonNetwork.room.visible = false;
		
		_hasStart = true;
		_startBtn.controlIsEnabled = false;
	}
	
	/// <summary>
	/// isShowingCancel is cleared even when the rank view blocks the rest of the cancel. Disabling
	/// the start button is what lets onLeaveRoom schedule the restore.
	/// </summary>
	private void onCancel()
	{
		HomeUIController.Instance.isShowingCancel = false;
		
		if(PvPRankController.Instance.isShow()) {
			return;
		}
		
		Logger.log(LOG_TYPE.Normal, "onCancel()");
		NetworkManager.Instance.LeaveRoom();
		PGSNetworkManager.Instance.Reset();
		
		_startBtn.controlIsEnabled = false;
		_stateText.Text = string.Empty;
		StopCoroutine("timeOutPvPLobby");
	}
	
	/// <summary>
	/// Photon: once the PvP room is full, its host closes it and starts the match on every peer.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		// _hasStart keeps the host from starting the level a second time if more players connect
		// after the room fills.
		if (_isInRoom && !_hasStart && NetworkManager.Instance._isServer && PhotonNetwork.playerList.Length >= PvPManager.Instance.PlayerCount)
		{
			startLevel();
			NetworkManager.Instance.StartLevel();
		}
	}

	public void onCreatedRoom()
	{
		_stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
	}
	
	/// <summary>
	/// Restores the idle lobby: start bound to onStart, all buttons enabled, back button visible,
	/// and lobby or practice content and title chosen by PvPManager.IsPractice.
	/// </summary>
	private void reset()
	{
		_startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_BATTLE_START");
		_stateText.Text = string.Empty;
		_startBtn.methodToInvoke = "onStart";
		
		_isInRoom = false;
		_hasStart = false;
		_startBtn.controlIsEnabled = true;
		_rankBtn.controlIsEnabled = true;
		_rewardBtn.controlIsEnabled = true;
		_backBtn.Hide(false);
		
		_lobbyObj.SetActive(!PvPManager.Instance.IsPractice);
		_practiceObj.SetActive(PvPManager.Instance.IsPractice);
		
		_changeMode.gameObject.SetActive(false);
		
		if(PvPManager.Instance.IsPractice)
		{
			_title.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
		}
		else
		{
			_title.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
		}
		
		onSetDaily();
		
	}
	
	/// <summary>
	/// Ignored when PvP is disabled or when practice runs through Game Center. Otherwise it stops
	/// NetworkManager's timeout coroutine by name, disconnects, and restores the idle lobby only if
	/// the screen is showing.
	/// </summary>
	public void onError()
	{
		if(NetworkManager.Instance.IsPVPEnabled == false) {
			return;
		}
		
		if(PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)
		{
			return;
		}
		
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
		NetworkManager.Instance.Disconnect();
		if(IsShowing)
		{
			reset();
		}
	}
	
	/// <summary>
	/// Stops the lobby timeout and turns the start button into a cancel button. A client sets its
	/// NID now; the host sets its NID in startLevel once the room fills.
	/// </summary>
	public void onJoinRoom()
	{
		if(NetworkManager.Instance.IsPVPEnabled == false) {
			return;
		}
		
		StopCoroutine("timeOutPvPLobby");
		
		_stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
		_startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
		_startBtn.methodToInvoke = "onCancel";
		_startBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		_isInRoom = true;
		
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");

		if(!NetworkManager.Instance._isServer) {
			setNID();
		}
	}
	
	//GC
	public void onJoinRoomPGS()
	{
		Logger.log(LOG_TYPE.Normal, "onJoinRoomPGS()");
		if(NetworkManager.Instance.IsPVPEnabled == false) {
			Logger.log(LOG_TYPE.Normal, "onJoinRoomPGS() bailing out as its not PVP.");
			return;
		}
		
		StopCoroutine("timeOutPvPLobby");
		
		_stateText.Text = LanguageTextManager.GetString("IDS_PVP_SEARCHING");
		_startBtnText.Text = LanguageTextManager.GetString("IDS_PVP_CANCEL");
		_startBtn.methodToInvoke = "onCancel";
		
		_isInRoom = true;
		
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
		
		setNID_PGS();
	}
	
	/// <summary>
	/// Re-derives NID from PGS creator status right before NetworkManager starts the level, then
	/// blocks the start button.
	/// </summary>
	public void startPvPLevel()
	{
		Logger.log(LOG_TYPE.Normal, "startPvPLevel()");
		
		setNID_PGS();
		
		SoundManager.Instance.PlaySoundEffect("ui_button_fight");
		
		NetworkManager.Instance.StartLevel();
		
		_hasStart = true;
		_startBtn.controlIsEnabled = false;
	}
	
	//GC
	public void setNID_PGS()
	{
		Logger.log(LOG_TYPE.Normal, "setNID_PGS() going to be " + 
		           (PGSNetworkManager.Instance.LocalParticipant.IsRoomCreator ? 0 : 1));
		NetworkManager.Instance.NID = PGSNetworkManager.Instance.LocalParticipant.IsRoomCreator ? 0 : 1;
	}
	
	/// <summary>
	/// Example: player IDs 5, 2 and 9 with the local player at 9 sort to 2, 5, 9, giving NID 2.
	/// Each peer sorts the same list, so NIDs match across peers.
	/// </summary>
	private void setNID()
	{
		PhotonPlayer[] players = PhotonNetwork.playerList;
		List<PhotonPlayer> sortedPlayers = new List<PhotonPlayer>();
		for(int i = 0; i < players.Length; i++)
		{
			sortedPlayers.Add(players[i]);
		}
		
		// to ensure it values are in sorted order
		if(sortedPlayers.Count > 0)
		{
			sortedPlayers.Sort(CompareIndices);
		}
		
		for (int i = 0; i < sortedPlayers.Count; i++)
		{
			PhotonPlayer p = sortedPlayers[i];
			
			if (p.isLocal)
			{
				NetworkManager.Instance.NID = i;
				break;
			}
		}
	}
	
	/// <summary>
	/// Unless PvP is off or practice runs through Game Center, a failed join stops the lobby
	/// timeout and falls back to hosting a server for the PvP level.
	/// </summary>
	public void onJoinRoomFailed()
	{
		if(NetworkManager.Instance.IsPVPEnabled == false || (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)) {
			return;
		}
		
		StopCoroutine("timeOutPvPLobby");
		
		GameManager.Instance.SelectedStageId = PvPManager.Instance.getLevelId();
		NetworkManager.Instance.LaunchServer();
	}
	
	public void onConnectedToServer()
	{
		if(NetworkManager.Instance.IsPVPEnabled == false) {
			return;
		}
	}
	
	public void onLeaveRoom()
	{
		if(NetworkManager.Instance.IsPVPEnabled == false) {
			return;
		}
		Logger.log(LOG_TYPE.Normal, "onLeaveRoom");
		
		// Runs only after a cancel or a stop, when the start button is disabled. onceIsEnough
		// stops repeated leave events from stacking restore coroutines until the restore has run.
		if(!_startBtn.controlIsEnabled && !onceIsEnough)
		{
			StartCoroutine(showStartBtn(2f));
			onceIsEnough = true;
		}
	}
	
	/// <summary>
	/// Runs two seconds after a leave. It stops NetworkManager's timeout, restores the idle lobby,
	/// and clears both the search flag and onceIsEnough. Practice mode is then redrawn without the
	/// hint popup.
	/// </summary>
	private IEnumerator showStartBtn(float time)
	{
		yield return new WaitForSeconds(time);
		NetworkManager.Instance.StopCoroutine("DoCheckingTimeOut");
		reset();
		_isSearching = false;
		onceIsEnough = false;
		HomeStatesBarController.Instance.EnableBuyButton();
		
		if(PvPManager.Instance.IsPractice)
		{
			showPractice(false);
		}
	}
}
