/*
 * Tracks player intent for analytics. It follows a small connection state machine from lobby to
 * game and snapshots combat values so that mission, arena, currency and purchase events can be
 * reported through PluginManager. External callers drive it through write-only properties and the
 * on… event methods, reaching it via the Instance published in Awake. The goingToLobby,
 * joiningRoom and creatingRoom states are entered only through the NetState setter. The event
 * methods then advance them to inLobby, inRoom and inGame, while disconnects and timeouts reset
 * any state to none. onEnterCombat must run before onExitCombat, because the exit compares against
 * values stored at entry.
 */
using UnityEngine;
using System;
using Zenmetor.Events;
using Zenmetor.Data;

public class IntentionManager : MonoBehaviour
{

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before the component wakes and
	/// after it is destroyed.
	/// </summary>
	private static IntentionManager _instance = null;
	public static IntentionManager Instance {
		get {
			return _instance;
		}
	}
	
    public enum NetworkState {
        none,
        goingToLobby,
        inLobby,
        creatingRoom,
        inRoom,
        joiningRoom,
        inGame
    }

    /// <summary>
    /// Reset by onEnterLevelRecommend and set through IsBuyRecommned; onExitLevelRecommend reports
    /// a missed purchase while it is still false.
    /// </summary>
    private bool _isBuyRecommend;

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Soft-currency balance at combat start, kept so onExitCombat can work out what the mission
    /// earned.
    /// </summary>
    private int _startCombatSc;
    private bool _isInGame;
    private string _weaponWhenCombat;
    private bool _isCombatFinish;
    private bool _isTimeUp;
    private bool _isArena;

    private NetworkState _networkState;

    public NetworkState NetState{ 
        set { _networkState = value; }
    }
    
    //arena stat
    public bool IsArena {
        set { _isArena = value; }
    }

    //arena stat
    public bool IsTimeUp {
        set { _isTimeUp = value; }
    }

    public bool isCombatFinish {
        set { _isCombatFinish = value; }
    }

    public bool IsBuyRecommned {
        set { _isBuyRecommend = value; }
    }

    //game start/camp
    public void onExitLevelRecommend(string id) {
        if(!_isBuyRecommend) {
            PluginManager.Instance.trackNotBuyRecommend(id);
        }
    }
    
    public void onEnterLevelRecommend() {
        _isBuyRecommend = false;
    }

    public void onEnterCombat() {
        // Cleared on entry, so a combat counts as finished only if isCombatFinish is set to true
        // before onExitCombat runs.
        _isCombatFinish = false;
        _startCombatSc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency;
        _weaponWhenCombat = GameManager.Instance.PlayerProfile.getEquipmentWeaponId();
        PluginManager.Instance.trackStartMission(_weaponWhenCombat);

        if (_isArena) {
            bool isMulti = GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay;
            PluginManager.Instance.trackArenaStart(isMulti);
        }

        // Only a session already in a room moves to inGame and counts as a room success; other
        // states are left unchanged.
        if (_networkState == NetworkState.inRoom) {
            _networkState = NetworkState.inGame;
            PluginManager.Instance.trackRoomSuccess();
        }
    }

    public void onExitCombat() {
        if(_isCombatFinish) {
            PluginManager.Instance.trackFinishMission(_weaponWhenCombat);
            // The post-mission call is skipped in split screen, in multiplayer, and whenever the
            // selected tower id contains any of the three listed substrings. Otherwise the
            // normalised stage id is passed with a _complete suffix, or _fail in the branch below.
            if(!AirPlayManager.Instance.SplitScreenEnabled &&
                GameManager.Instance.SelectedGameMode != GameManager.GameMode.Multiplay &&
                !GameManager.Instance.SelectedTowerId.Contains("tower_02") && 
                !GameManager.Instance.SelectedTowerId.Contains("dungeon_01") && 
                !GameManager.Instance.SelectedTowerId.Contains("dungeon_02")){
                string levelTemplateId = LevelManager.changeToNormalLevel(GameManager.Instance.SelectedStageId);
                PluginManager.Instance.ShowPlayHaven(levelTemplateId+"_complete");
            }
        } else {
            PluginManager.Instance.trackFailMission(_weaponWhenCombat);
            if(!AirPlayManager.Instance.SplitScreenEnabled &&
                GameManager.Instance.SelectedGameMode != GameManager.GameMode.Multiplay &&
                !GameManager.Instance.SelectedTowerId.Contains("tower_02") && 
                !GameManager.Instance.SelectedTowerId.Contains("dungeon_01") && 
                !GameManager.Instance.SelectedTowerId.Contains("dungeon_02")){
                string levelTemplateId = LevelManager.changeToNormalLevel(GameManager.Instance.SelectedStageId);
                PluginManager.Instance.ShowPlayHaven(levelTemplateId+"_fail");
            }
        }
        // For example, 500 at entry and 650 at exit reports a gain of 150; an equal or lower
        // balance reports nothing.
        int outputSc = GameManager.Instance.PlayerProfile.CurrentSoftCurrency - _startCombatSc;
        if(outputSc > 0) {
            PluginManager.Instance.trackGainSc("Mission", outputSc);
        }

        if (_isArena)
        {
            bool isMulti = GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay;
            if (_isCombatFinish)
            {
                PluginManager.Instance.trackArenaFinish(isMulti);
            }
            else
            {
                // The second argument is true when the arena was lost for a reason other than time
                // running out.
                PluginManager.Instance.trackArenaFail(isMulti,!_isTimeUp);
            }
        }

        // A multiplayer game that reaches combat exit counts as an in-game success and closes the
        // session.
        if (_networkState == NetworkState.inGame)
        {
            PluginManager.Instance.trackInGameSuccess();            
            _networkState = NetworkState.none;
        }
    }
    
    /// <summary>
    /// Remembers whether the purchase flow opened from inside a game; endIapFlow reports whatever
    /// value was stored last.
    /// </summary>
    public void startIapFlow(bool isInGame) {
        _isInGame = isInGame;
    }
    
    public void endIapFlow() {
        PluginManager.Instance.trackExitIap(_isInGame);
    }
    
    void Awake() {
        _instance = this;
    }

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

    public void onDisconnect() {
        // Reports the failure that matches the stage reached, with inLobby counting as a lobby
        // drop. The state then resets to none in every case, including states that report nothing.
        switch (_networkState) {
            case NetworkState.goingToLobby:
                PluginManager.Instance.trackConnectToPhoton("Fail", "Failed_To_Connect");
                break;
            case NetworkState.creatingRoom :
                PluginManager.Instance.trackLobbyFail("Lobby_Create_Fail", "Disconnected_From_Photon");
                break;
            case NetworkState.inLobby :
                PluginManager.Instance.trackLobbyFail("Lobby_Drop", "Disconnected_From_Photon");
                break;
            case NetworkState.joiningRoom :
                PluginManager.Instance.trackLobbyFail("Lobby_Join_Fail", "Disconnected_From_Photon");
                break;
            case NetworkState.inRoom :
                PluginManager.Instance.trackRoomFail("Disconnected_From_Photon");
                break;
            case NetworkState.inGame :
                PluginManager.Instance.trackInGameFail("In_Game_Drop", "Disconnected_From_Photon");
                break;
            default:
                break;
        }
        _networkState = NetworkState.none;
    }

    //going to lobby
    public void onConnectToPhotonSuccess() {
        // Ignored unless a connection attempt was under way.
        if (_networkState == NetworkState.goingToLobby) {
            _networkState = NetworkState.inLobby;
            PluginManager.Instance.trackConnectToPhoton("Succeed", string.Empty);
        }
    }

    public void onTimeOut() {
        // Only the connecting, joining and creating states report a timeout; inRoom, inGame and
        // the rest are reset without a report.
        switch (_networkState) {
            case NetworkState.goingToLobby:
                PluginManager.Instance.trackConnectToPhoton("Fail", "Time_Out");
                break;
            case NetworkState.joiningRoom:
                PluginManager.Instance.trackLobbyFail("Lobby_Join_Fail", "Time_out");
                break;
            case NetworkState.creatingRoom:
                PluginManager.Instance.trackLobbyFail("Lobby_Create_Fail", "Time_out");
                break;
            default:
                break;
        }
        _networkState = NetworkState.none;
    }

    public void onOtherQuit(bool isOtherHost) {
        // If the other player was host, the game counts as a success and is closed. Otherwise a
        // failure is reported but the state stays inGame, so a later onExitCombat also reports
        // success.
        if (_networkState == NetworkState.inGame) {
            if (isOtherHost) {
                PluginManager.Instance.trackInGameSuccess();
                _networkState = NetworkState.none;
            } else {
                PluginManager.Instance.trackInGameFail("In_Game_Drop_Other", "Player_Disconnected_From_Photon");
            }
        }
    }

    public void onJoinRoom() {
        if (_networkState == NetworkState.joiningRoom) {
            _networkState = NetworkState.inRoom;
            // The argument is true for joining a room, matching the false passed when creating
            // one.
            PluginManager.Instance.trackLobbySuccess(true);
        }
    }

    public void onJoinRoomFail() {
        // Unlike onDisconnect and onTimeOut, the join and create failure handlers keep the current
        // state, so a retry from joiningRoom or creatingRoom can still succeed.
        if (_networkState == NetworkState.joiningRoom) {
            PluginManager.Instance.trackLobbyFail("Lobby_Join_Fail", "Join_Room_Failed");
        }
    }
    
    public void onCreateRoom() {
        if (_networkState == NetworkState.creatingRoom) {
            _networkState = NetworkState.inRoom;
            PluginManager.Instance.trackLobbySuccess(false);
        }
    }

    public void onCreateRoomFail() {
        if (_networkState == NetworkState.creatingRoom) {
            PluginManager.Instance.trackLobbyFail("Lobby_Create_Fail", "Create_Room_Failed");
        }
    }

}
