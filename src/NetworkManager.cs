/*
 * Runs the game's multiplayer session from one scene-wide component. It connects to Photon,
 * creates, joins and leaves rooms, broadcasts the level start and spawns networked copies of
 * players and enemies. Unity's built-in networking and Play Game Services packets serve as
 * alternate transports, chosen through IsPhotonEnabled and PGSNetworkManager.UsingPGS. Public
 * calls such as ConnectToPhotonCloudServer, LaunchServer and JoinRoom start an operation, and most
 * of them also start a DoCheckingTimeOut coroutine by name. The matching Photon callbacks stop
 * that coroutine, update _isServer and _isMultiplayerEnabled, and send the player to the lobby,
 * room or home screen. Error popups hold a button that calls back into this component by method
 * name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity and Photon call the On... message methods below by name, so renaming one detaches it from
/// its networking event without any compile error.
/// </summary>
public class NetworkManager : MonoBehaviour {
	private const int CONNECT_COUNT_ALLOWED = 32;
	public const string LEVEL_ID = "Level_ID";
	
	/// <summary>
	/// PURE_PHOTON_MODE adds the device level to the connection version and returns players to the
	/// normal room lobby on failure. GC_INVITE_PHOTON_MODE creates rooms with the flag after the
	/// name set to false, uses the plain live version string and returns players to the invite
	/// lobby.
	/// </summary>
	public enum MULTI_CONNECTION_MODE{
		PURE_PHOTON_MODE,
		GC_INVITE_PHOTON_MODE,
	}
	
	/// <summary>
	/// Awake resets this to PURE_PHOTON_MODE, so a value set in the inspector does not survive
	/// startup.
	/// </summary>
	public MULTI_CONNECTION_MODE _multiConnMode = MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
	
	public bool _isGCHost = false;
	
	private string _matchClientAlias = null;
	public string MatchClientAlias{
		get{ return _matchClientAlias; }
		set{ _matchClientAlias = value; }
	}
	public static bool IsMasterClient {
		get {
			// Play Game Services rooms read the participant's room-creator flag, Photon rooms the
			// master client.
			return PGSNetworkManager.UsingPGS ? PGSNetworkManager.Instance.LocalParticipant.IsRoomCreator : PhotonNetwork.isMasterClient;
		}
	}

	private static NetworkManager _instance = null;
	public static NetworkManager Instance {
		get {
			// Searches the scene only while the cache is empty and returns null when no
			// NetworkManager exists; callers in this class dereference the result without a check.
			if( _instance == null ) {
				_instance = GameObject.FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
			}
			return _instance;
		}
	}
	
	private bool _isMultiplayerEnabled = false;
	/// <summary>
	/// Under Play Game Services the getter returns false whatever the field holds. Most handlers in
	/// this class write _isMultiplayerEnabled directly and so bypass this property.
	/// </summary>
	public bool IsMultiplayerEnabled{
		get{
			if(PGSNetworkManager.UsingPGS)
			{
				return false;
			}
			return _isMultiplayerEnabled;
		}
		set{ 
			_isMultiplayerEnabled = value; 
		}
	}

	/// <summary>
	/// Member names, turned into strings with ToString, are the keys of the Photon player custom
	/// properties; SetPlayerInfo writes Level, Title and PVPSCORE.
	/// </summary>
	public enum PlayerCustomPropertiesType
	{
		Level,
		Attack,
		Defense,
		Title,
		PVPSCORE,
		INVALID
	}

	/// <summary>
	/// Member names are the room property keys. SetRoomInfo fills seven of them (LevelID,
	/// PLAYER_LV, Title, GUID, PVPSCORE, PVPPOWERSCORE, PVPID), and LaunchServer lists the same
	/// seven in the lobby.
	/// </summary>
	public enum RoomCustomPropertiesType
	{
		LevelID,
		PLAYER_LV,
		Title,
		GUID,
		PVPSCORE,
		PVPPOWERSCORE,
		PVPID,
		//---spec---
		PHOTON_FLG,
		CONNECT_STATUS,
		INVALID
	}

	/// <summary>
	/// Set when the host-left popup appears. While it is set, Escape runs OnHandleDisconnected,
	/// which clears it again.
	/// </summary>
	public bool isDisconnectedShown = false;

	public GameObject _networkSyncComponentPrefab = null;
	public GameObject NetworkSyncComponentPrefab
	{
		get{
			return _networkSyncComponentPrefab;
		}
	}

	public bool _isRealiableEnabled;
	/// <summary>
	/// True while this client owns the room. OnCreatedRoom sets it, and so does a PvP master-client
	/// takeover; each connect, join, leave and failure path clears it.
	/// </summary>
	public bool _isServer;

	public bool _useNat;
	
	public bool _isShowDebugInfo;
	/// <summary>
	/// Gates the co-op disconnect popups in OnDisconnectedFromServer and OnDisconnectedFromPhoton.
	/// It is cleared once a popup has been handled, or after a connect failure has already shown
	/// its own message, so a later disconnect callback does not add a second popup.
	/// </summary>
	bool _isShowDisconnectMsg = true;
	public bool IsShowDisconnectMsg{
		get{
			return _isShowDisconnectMsg;
		}set{
			_isShowDisconnectMsg = value;
		}
	}
	/// <summary>
	/// True for a client that joined a room without being master, or that has entered a level. It
	/// hides the lobby room list in the debug overlay and turns on the delay lines there.
	/// </summary>
	bool _isConnected = false;
	/// <summary>
	/// timer, probingPublicIP and doneTesting carry the NAT test's state from one DoTestConnection
	/// pass to the next.
	/// </summary>
	float timer = 0.0F;
	bool probingPublicIP = false;
	bool doneTesting = false;
	public ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	/// <summary>
	/// Limit in seconds for DoConnectToServer's wait on a pending disconnect and for
	/// DoCheckingTimeOut. MATCHING doubles it, so the default 25 becomes 50.
	/// </summary>
	public float CONNECTING_TIME_OUT = 25;
	/// <summary>
	/// Seconds counter shared by both connection coroutines. DoConnectToServer adds 0.2 per poll,
	/// and DoCheckingTimeOut zeroes it on start and then adds Time.deltaTime each frame, so only
	/// one of them can be counting at a time.
	/// </summary>
	float timeElapsedConnecting = 0;
	bool _isPVPEnabled = false;
	/// <summary>
	/// Under Play Game Services both get and set go to PGSNetworkManager; the local field matters
	/// only for Photon and Unity-networking sessions.
	/// </summary>
	public bool IsPVPEnabled{
		get{ 
			if(PGSNetworkManager.UsingPGS)
			{
				return PGSNetworkManager.Instance.IsPVPEnabled;
			}
			return _isPVPEnabled; 
		}
		set{ 
			if(PGSNetworkManager.UsingPGS)
			{
				PGSNetworkManager.Instance.IsPVPEnabled = value;
			}
			else
			{
				_isPVPEnabled = value; 
			}
		}
	}

	PhotonView _photonView;

	/// <summary>
	/// Holds the prefix taken from the last stage id in OnRPCNetworkLoadedLevel; it is only logged
	/// here.
	/// </summary>
	int lastLevelPrefix;

	//--for debug string 1--
	string testStatus = "Testing network connection capabilities.";
	string testMessage = "Test in progress";
	string shouldEnableNatMessage = string.Empty;
	/// <summary>
	/// Listen port for Unity networking in LaunchServer; it also appears in the NAT test message.
	/// </summary>
	private int PORT = 25000;
	//--------end---------

	GUIStyle myStyle = new GUIStyle();
	GUIStyle myStyleLabel = new GUIStyle();

	/// <summary>
	/// IsPhotonEnabled is assigned through its setter, so networkView is disabled from the start
	/// and Photon is the active RPC path.
	/// </summary>
	private void Awake() {
		IsPVPEnabled = false;
		IsPhotonEnabled = true;
		
		// Each client gives this view the same fixed ID 1. The RPCs that StartLevel and
		// BindNetworkComponent send from one client then land on the NetworkManager of the others.
		PhotonView.viewID=new PhotonViewID(1,null);
		_isMultiplayerEnabled = false;

		myStyle.fontSize = 50;   
		myStyle.normal.textColor = Color.white;
		myStyle.border = new RectOffset(0,10,0,10);
		
		myStyleLabel.fontSize = 18;
		myStyleLabel.normal.textColor = Color.white;
		
		_multiConnMode = MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		
		// Applies the configured room-list limit through the lobby filter before any connection is
		// made.
		if( GameManager.Instance.LateGameConst.IsMaxRoomListLimited )
		{
			PhotonNetwork.SetLobbyFilter(GameManager.Instance.LateGameConst.MAX_ROOM_LIST, null);
		}

		// Every Unity log message now passes through LogCallback, which turns one NAT punchthrough
		// error into an OnFailedToConnect call.
		Application.RegisterLogCallback(LogCallback);
	}

	private void Start() {
		// Photon starts offline; the real connection is made later by DoConnectToServer through
		// PhotonNetwork.Connect.
		PhotonNetwork.offlineMode = true;
		TestConnection();
	}

	/// <summary>
	/// Clears NID, drops the Photon connection and empties the cache, so the next Instance access
	/// searches the scene again instead of returning this destroyed object.
	/// </summary>
	private void OnDestroy() {
		NID = 0;
		PhotonNetwork.Disconnect();
		_instance = null;
	}

	public PhotonView PhotonView{
		get{
			if( _photonView == null ) {
				_photonView = GetComponent<PhotonView>();
			}
			return _photonView;
		}
	}

	bool _isPhotonEnabled = true;
	/// <summary>
	/// Under Play Game Services the getter returns false, which sends BindNetworkComponent and
	/// TransferDataEnabled down their Unity-networking branches. The setter keeps networkView
	/// enabled exactly when Photon is off, so only one of the two RPC components is active at a
	/// time.
	/// </summary>
	public bool IsPhotonEnabled{
		get {
			if(PGSNetworkManager.UsingPGS)
			{
				return !PGSNetworkManager.UsingPGS;
			}
			return _isPhotonEnabled; 
		}
		set { 
			_isPhotonEnabled = value; 
			if( _isPhotonEnabled ) {
				networkView.enabled = false;
			} else {
				networkView.enabled = true;
			}
		}
	}

	/// <summary>
	/// Delays are held in seconds. OnGUI multiplies them by 1000 and truncates, so 0.0347 is shown
	/// as "34 ms".
	/// </summary>
	double _delayTimeRPC = 0;
	public double DelayTimeRPC{
		get{ return _delayTimeRPC;}
		set{ _delayTimeRPC = value;}
	}

	double _delayTime;
	public double DelayTime{
		get{ return _delayTime;}
		set{ _delayTime = value;}
	}

	public int PlayerCountOnline{
		get{
			return PhotonNetwork.countOfPlayers;
		}
	}

	
	/// <summary>
	/// Assigns a random guest name the first time it is read while Photon has none. Random.Range
	/// with ints excludes the upper bound, so with MAX_GUEST_NAME_COUNT = 100 the name is a number
	/// from "1" to "99". LaunchServer also uses this value as the room name.
	/// </summary>
	public string NickName{
		get{
			if( string.IsNullOrEmpty(PhotonNetwork.playerName) ) {
				int max = GameManager.Instance.LateGameConst.MAX_GUEST_NAME_COUNT;
				int rnd = UnityEngine.Random.Range(1, max);
				return PhotonNetwork.playerName = rnd.ToString();
			} else {				
				return PhotonNetwork.playerName;
			}
		}
	}
	
	/// <summary>
	/// Draws a new guest name and repeats the draw until it differs from the previous one. A host
	/// that disconnected therefore creates its next room under a new name.
	/// </summary>
	public void ResetNickname(){
		Logger.log(LOG_TYPE.PvP, "ResetNickname");
		string oldNickname = PhotonNetwork.playerName;
		int max = GameManager.Instance.LateGameConst.MAX_GUEST_NAME_COUNT;
		PhotonNetwork.playerName = UnityEngine.Random.Range(1, max).ToString();
		//avoid duplicate name
		if(PhotonNetwork.playerName == oldNickname)
		{
			ResetNickname();
		}
	}

	/// <summary>
	/// The localized prefix string is used as a format template, so it must contain {0} for the
	/// name to appear.
	/// </summary>
	public string NickNameFull{
		get{
			return string.Format( LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), NickName);
		}
	}

	/// <summary>
	/// Shown in the debug overlay; OnDestroy resets it to 0.
	/// </summary>
	int _NID = 0;
	public int NID{
		get{
			return _NID;
		}
		set{
			_NID = value;
		}
	}
	
	/// <summary>
	/// Set by OnRPCNetworkLoadedLevel to the number of players present when the level started.
	/// </summary>
	int _playerCountStartLevel = 0;
	public int PlayerCountStartLevel{
		get{
			return _playerCountStartLevel;
		}
	}
	
	/// <summary>
	/// Photon's player list includes the local player, so a two-player room gives 2.
	/// </summary>
	public int PlayerCounts{
		get{
			return PhotonNetwork.playerList.Length;
		}
	}

	//--Debug Window--
	private Vector2 scrollPos = Vector2.zero;
	/// <summary>
	/// Reused buffers. SetRoomInfo rebuilds _roomInfo and LaunchServer passes it to CreateRoom;
	/// SetPlayerInfo rebuilds _playerInfo and sends it as player properties.
	/// </summary>
	Hashtable _roomInfo = new Hashtable();
	Hashtable _playerInfo = new Hashtable();
	/// <summary>
	/// Senders of the load-finished RPCs since the last level start. OnRPCNetworkLoadedLevel clears
	/// both lists, and a Photon leaver is removed from the Photon list.
	/// </summary>
	List<NetworkPlayer> _loadLevelSuccessPlayerList_Unity = new List<NetworkPlayer>();
	public List<NetworkPlayer> LoadLevelSuccessPlayerList_Unity{
		get { return _loadLevelSuccessPlayerList_Unity; }
	}

	List<PhotonPlayer> _loadLevelSuccessPlayerList = new List<PhotonPlayer>();
	public List<PhotonPlayer> LoadLevelSuccessPlayerList
	{
		get { return _loadLevelSuccessPlayerList; }
	}

	/// <summary>
	/// Draws two optional layers each frame. One is a region picker on the home screen while
	/// _isSelectedServerRegion is false. The other, only while _isShowDebugInfo is set, is a lobby
	/// room list plus a connection status label at the bottom-left of the screen.
	/// </summary>
	public void OnGUI(){
		int halfWidth = Screen.width/2;
		int halfHeight = Screen.height/2;

		//--force select server--
		if( !_isSelectedServerRegion && GameManager.Instance.CurrentState == GameManager.State.HOME ){
			GUILayout.Label("Please select server region first ----------- !");
			if(GUI.Button(new Rect(halfWidth -100-250, halfHeight-50,200, 100), "Server US")){
				print("Select Server : " + EW_CONST.PHOTON_SERVER_US);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_US;
				_isSelectedServerRegion = true;
			}else if(GUI.Button(new Rect(halfWidth -100, halfHeight-50,200, 100), "Server EU")){
				print("Select Server : " + EW_CONST.PHOTON_SERVER_EU);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_EU;
				_isSelectedServerRegion = true;
			}else if(GUI.Button(new Rect(halfWidth -100+250, halfHeight-50,200, 100), "Server ASIA")){
				print("Select Server : " + EW_CONST.PHOTON_SERVER_ASIA);
				PhotonNetwork.PhotonServerSettings.ServerAddress = EW_CONST.PHOTON_SERVER_ASIA;
				_isSelectedServerRegion = true;
			}
		}
		if( !_isShowDebugInfo ) {
			return;
		}
		
		// The JOIN buttons call PhotonNetwork.JoinRoom directly, so they skip JoinRoom's player
		// properties, popup and timeout.
		if ( !_isConnected ) {
			GUILayout.BeginArea(new Rect((Screen.width-400)/2,(Screen.height-300)/2,400,300));
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			foreach( RoomInfo room in PhotonNetwork.GetRoomList() ){
				GUILayout.BeginHorizontal();
				GUILayout.Label(room.name+" "+room.playerCount+"/"+room.maxPlayers);
				if( GUILayout.Button("JOIN") ){
					PhotonNetwork.JoinRoom(room.name);
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndScrollView();
			GUILayout.EndArea();
			
			if ( _isServer && PhotonNetwork.playerList.Length > 1 ) {
				if (GUI.Button(new Rect(halfWidth -100, halfHeight-50,200, 100), "Start")) {
					print("You clicked the Host button!");
				}
			}
		}
		
		string connectStatus = string.Empty;
		if( CombatController.Instance && !_isServer ) {
			connectStatus = "finding host...";
		}
		// A Joined state replaces, rather than extends, the "finding host" text. The player count
		// minus one is the number of remote players, so the ping line appears once at least one
		// other player is in the room.
		if (PhotonNetwork.connectionStateDetailed == PeerState.Joined) {
			connectStatus = "Connection status: Server!";
			connectStatus += "\nConnection: " + (PhotonNetwork.playerList.Length-1);
			if (PhotonNetwork.playerList.Length-1 >= 1)
				connectStatus += "\n\nPing to first player: " + PhotonNetwork.GetPing();
			connectStatus += "\nPlayerID = " + NID;
		} else if (PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToMaster) {
			connectStatus = "Connection status: Client!\nWaiting for start...\n";
			connectStatus += "\nPing to server: " + PhotonNetwork.GetPing();
			connectStatus += "\nPlayerID = " + NID;
		}
		
		if( IsPhotonEnabled ) connectStatus += "\nGet Photon Ping: " + PhotonNetwork.GetPing();
		
		//--package RTT / other Ping--
		if(_isConnected){
			string delayTimeRPC = ((int)(_delayTimeRPC*1000)).ToString();
			string delayTime = ((int)(_delayTime*1000)).ToString();
			// The Unity ping lines need Unity networking to be active and at least one open
			// connection, because they read connections[0].
			if(!IsPhotonEnabled && Network.connections.Length > 0)
				connectStatus += "\nGet Network Last Ping: "+Network.GetLastPing(Network.connections[0])
						+" , Avg Ping : "+Network.GetAveragePing(Network.connections[0]);
			connectStatus += "\nnetwork package [RPC delay]= "+delayTimeRPC+" ms\n[sync delay]= "+delayTime+" ms";
		}
		connectStatus += "\nnetwork type = "+connectionTestResult;

		GUILayout.BeginArea(new Rect(0,halfHeight*2-120, 500, 100),string.Empty);
		GUILayout.Label(connectStatus,myStyleLabel);
		GUILayout.EndArea();
		//--------------end-------------
	}
	
	public string GetPlayerNameFull( string playerName ){
		return string.Format( LanguageTextManager.GetString("IDS_MULTI_USERNAME_PREFIX"), playerName);
	}

	public void OnNetworkStart(){
		_isShowDebugInfo = true;
	}
	
	/// <summary>
	/// Clear must come first because Hashtable.Add throws on a key that already exists. Level and
	/// PvP score are sent as strings.
	/// </summary>
	private void SetPlayerInfo(){
		_playerInfo.Clear();
		
		_playerInfo.Add(PlayerCustomPropertiesType.Level.ToString(), GameManager.Instance.PlayerProfile.CurrentLevel.ToString());
		_playerInfo.Add(PlayerCustomPropertiesType.Title.ToString(), GameManager.Instance.GetCurrentTitleData()._id);
		_playerInfo.Add(PlayerCustomPropertiesType.PVPSCORE.ToString(), PvPManager.Instance.Score.ToString());
		
		PhotonNetwork.player.SetCustomProperties(_playerInfo);
	}
	
	/// <summary>
	/// Uses indexer assignment, so repeated calls overwrite the keys instead of failing. PLAYER_LV
	/// is stored without ToString while the PvP scores are strings, so readers of these properties
	/// must expect those types.
	/// </summary>
	private void SetRoomInfo(){
		_roomInfo.Clear();
		
		_roomInfo[RoomCustomPropertiesType.LevelID.ToString()] = GameManager.Instance.SelectedStageId;
		//--GUID for NAT--
		string guid = Network.player.guid;
		_roomInfo[RoomCustomPropertiesType.PLAYER_LV.ToString()] = GameManager.Instance.PlayerProfile.CurrentLevel;
		_roomInfo[RoomCustomPropertiesType.Title.ToString()] = GameManager.Instance.GetCurrentTitleData()._id;
		
		//--PVP--
		_roomInfo[RoomCustomPropertiesType.PVPSCORE.ToString()] = PvPManager.Instance.Score.ToString();
		_roomInfo[RoomCustomPropertiesType.PVPPOWERSCORE.ToString()] = PvPManager.Instance.PowerScore.ToString();
		
		//--3 custom properties for authority
		_roomInfo[RoomCustomPropertiesType.PVPID.ToString()] = HttpManager.Instance.GCID;
		_roomInfo[RoomCustomPropertiesType.GUID.ToString()] = guid;
	}

	/// <summary>
	/// Photon callback after LaunchServer's room creation succeeds. It marks this client as the
	/// server, rebuilds _roomInfo, and notifies the PvP UI, if present, and IntentionManager.
	/// </summary>
	private void OnCreatedRoom() {
		string guid = "None";
		if( _useNat ) {
			guid = Network.player.guid;
			Logger.log(LOG_TYPE.NetworkDebug, "==> GUID is " + guid + ". Use this on clients to connect with NAT punchthrough.");
			Logger.log(LOG_TYPE.NetworkDebug, "==> Local IP/port is " + Network.player.ipAddress + "/" + Network.player.port + ". Use this on clients to connect directly.");
		}
		SetRoomInfo();
		
		_isServer = true;
		
		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onCreatedRoom();
		}
		IntentionManager.Instance.onCreateRoom();
	}

	/// <summary>
	/// Disconnect records here whether this client was the server before clearing _isServer;
	/// OnDisconnectedFromPhoton reads it to decide on a new nickname.
	/// </summary>
	bool wasRoomMaster = false;
	
	/// <summary>
	/// Input is ignored until a PopupManager exists, because OnHandleDisconnected closes popups
	/// through PopupManager.Instance.
	/// </summary>
	void Update(){
		if (!PopupManager.Instance){
			return;
		}
		UpdateInput();
	}
	
	void UpdateInput(){
		// Escape acts only while the host-left popup is flagged; in other states the key does
		// nothing here.
		if(Input.GetKeyUp(KeyCode.Escape)){
			if(isDisconnectedShown){
				OnHandleDisconnected();
			}
		}
	}

	/// <summary>
	/// Any remote player joining turns multiplayer on for this client.
	/// </summary>
	private void OnPhotonPlayerConnected(PhotonPlayer player) {
		_isMultiplayerEnabled = true;
	}
	
	private void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		Logger.log(LOG_TYPE.PvP, "OnPhotonPlayerDisconnected");
		LoadLevelSuccessPlayerList.Remove(player);
		Logger.log(LOG_TYPE.NetworkDebug, "Clean up after player "+ player);
		
		// Buffered RPCs and network objects of the leaver are removed by hand. JoinRoom switches
		// off Photon's automatic cleanup of player objects, so without these calls they would stay
		// in the scene.
		PhotonNetwork.RemoveRPCs( player );
		PhotonNetwork.DestroyPlayerObjects( player );
		
		//--new : destroy all other players by tag--
		GameObject[] go_players = GameObject.FindGameObjectsWithTag("Player");
		foreach(GameObject go_player in go_players){
			PlayerWarrior pw = go_player.GetComponent<PlayerWarrior>();
			if(pw && ! pw.IsMine){ //netsync only one player in pvp
				BufferEffect.StopAllBuffer(pw);
				GameManager.Instance.DestoryObject( go_player );
			}
		}
		
		// The block ends by clearing IsMultiplayerEnabled, so a later disconnect callback finds it
		// false and runs only the cleanup above. The early returns for states outside combat leave
		// it set.
		if( GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay
			&& IsMultiplayerEnabled){	//just check double
			if(!IsPVPEnabled){
				// In co-op, actor ID 1 is treated as the host. Its leaving shows a blocking popup
				// whose Close button runs OnHandleDisconnected; any other leaver only produces an
				// in-combat message.
				if(player.ID==1){
					string msg = LanguageTextManager.GetString("IDS_POPUP_DISCONNECTED_WITH_HOST");
					ButtonConfig btConfig = new ButtonConfig();
					btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(msg, btConfig);
					isDisconnectedShown = true;
					IntentionManager.Instance.onOtherQuit(true);
				}else{
					if( GameManager.Instance.CurrentState != GameManager.State.COMBAT ){
						return;
					}
					string who = string.Empty;
					if( !IsPVPEnabled ){
						who = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
					} else {
						who = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
					}
					string msg = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), who);
					MessageController.Instance.AddMessage(msg, MessageController.Instance.SHOW_INTERVAL, true);
					IntentionManager.Instance.onOtherQuit(false);
				}
			}else{
				if( GameManager.Instance.CurrentState != GameManager.State.COMBAT ){
					return;
				}
				// If the remaining PvP player has become master client, it takes over the server
				// role.
				if(IsMasterClient && !_isServer)
				{
					Logger.log(LOG_TYPE.PvP, "self set to masterclient.");
					_isServer = true;
				}
				// Before the first round (not fighting, round 0) the match is dropped with a
				// disconnect popup. Otherwise the remaining player sees the lost-player text and a
				// second message, and PvPManager.OnOtherDisconnected runs.
				if( ! PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound == 0) {
					string disconnectedMsg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
					
					ButtonConfig btConfig = new ButtonConfig();
					btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(disconnectedMsg, btConfig);
					PvPManager.Instance.CurRound = 0;
					
					return;
				}
				string who = string.Empty;
				if( ! IsPVPEnabled ){
					who = LanguageTextManager.GetString("IDS_YOUR_FRIEND");
				} else {
					who = LanguageTextManager.GetString("IDS_YOUR_OPPONENT");
				}
				string msg = string.Format(LanguageTextManager.GetString("IDS_LOST_PLAYER"), who);
				MessageController.Instance.AddMessage(msg, MessageController.Instance.SHOW_INTERVAL, true);
				MessageController.Instance.AddMessage(LanguageTextManager.GetString("IDS_PVPSUMMWIN_INGAME"));
				PvPManager.Instance.OnOtherDisconnected();
				PvPManager.Instance.CurRound = 0;
				IntentionManager.Instance.onOtherQuit(false);
			}
			this.IsMultiplayerEnabled = false;
		}
	}
	
	/// <summary>
	/// Closes the state popup and restores normal time, undoing a pause set with Time.timeScale.
	/// </summary>
	private void ResumeAfterLostPlayer(){
		StateMessagePopupManager.Instance.Close();
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Close-button target for create, join and leave timeouts. It stops any timeout coroutine,
	/// suppresses further disconnect popups and resets the PvP UI. It leaves the multiplayer
	/// screens only when Photon is no longer connected, going to the invite lobby if
	/// GameCenterMultiplayerManager reports a connection and home otherwise.
	/// </summary>
	private void OnHandleClose(){
		StopCoroutine("DoCheckingTimeOut");
		_isShowDisconnectMsg = false;
		StateMessagePopupManager.Instance.Close();		
		PopupManager.Instance.Close();
		
		PvPUIController.Instance.onError();
		
		if( !PhotonNetwork.connected ) {
			if(GameCenterMultiplayerManager.IsConnneted)
			{
				HomeUIController.Instance.DoToGCLobby();
			}
			else
			{
				HomeUIController.Instance.GoToHome();
			}
		}
	}

	/// <summary>
	/// Close-button target for disconnect and connect-timeout popups. In combat, PvP returns to the
	/// practice, invite or PvP lobby, and co-op either leaves the summary screen or ends the
	/// mission as failed. On the home screen, a PvP session that is still connected outside the
	/// invite mode only resets its panel.
	/// </summary>
	private void OnHandleDisconnected()
	{
		StopCoroutine("DoCheckingTimeOut");
		_isShowDisconnectMsg = false;
		isDisconnectedShown = false;
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		if( GameManager.Instance.CurrentState == GameManager.State.COMBAT ){
			if( IsPVPEnabled ){
				if(PvPManager.Instance.IsPractice){
					if(PvPManager.Instance.IsUsingGameCenter){
						CombatController.Instance.BackToGCLobby();
						return;
					}else{
						CombatController.Instance.BackToPracticeLobby();
					}
				}else{
					CombatController.Instance.BackToPvpLobby();
				}
			}else{
				if(MultiSummaryController.Instance.IsShowing){
					if(GameCenterMultiplayerManager.IsConnneted)
					{
						HomeUIController.Instance.DoToGCLobby();
					}
					else
					{
						HomeUIController.Instance.GoToHome();
					}
				}else{
					CombatController.Instance.MissionFinished( false );
				}
			}
		}else if( GameManager.Instance.CurrentState == GameManager.State.HOME ){
			if( IsPVPEnabled && PhotonNetwork.connected && 
			   !PvPManager.Instance.IsUsingGameCenter) {
				
				PvPUIController.Instance.onError();
			} else {
				if(GameCenterMultiplayerManager.IsConnneted)
				{
					HomeUIController.Instance.DoToGCLobby();
				}
				else
				{
					PvPUIController.Instance.hide(false);
					HomeUIController.Instance.GoToHome();
				}
			}
		}
	}

	/// <summary>
	/// Stops a LEAVING_ROOM timeout started by LeaveRoom.
	/// </summary>
	private void OnLeftRoom() {
		StopCoroutine("DoCheckingTimeOut");
		if(StateMessagePopupManager.Instance)
			StateMessagePopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Photon callback for both joiner and creator. It stops the create or join timeout, sends the
	/// player properties, and routes 1-vs-1 PvP to its panel and every other mode to the room
	/// screen.
	/// </summary>
	private void OnJoinedRoom() {
		StopCoroutine("DoCheckingTimeOut");
		StateMessagePopupManager.Instance.Close();
		
		_isMultiplayerEnabled = true;
		
		Logger.log(LOG_TYPE.NetworkDebug, "Connected to server");
		
		SetPlayerInfo();
		// The prefix is reset here; OnRPCNetworkLoadedLevel sets the real value when a level
		// starts.
		PhotonNetwork.SetLevelPrefix(-1); //reset
		
		if(IsPVPEnabled){
			if(PvPUIController.Instance != null)
			{
				// 1-vs-1 PvP (random matchmaking) stays on the PvP panel; other modes open the room screen.
				if(PvPManager.Instance.PvPGameMode == PvPManager.PVP_GameMode.PVP_1VS1){
					PvPUIController.Instance.onJoinRoom();
				}else{
					PvPUIController.Instance._panel.Dismiss();
					HomeUIController.Instance.GoToRoom();
					RoomController.Instance.Show();
				}
			}
		}else{
			HomeUIController.Instance.GoToRoom();
			RoomController.Instance.Show();
		}
		IntentionManager.Instance.onJoinRoom();
		
		// Only a non-master client counts as connected here; the room owner becomes connected when
		// the level loads in OnNetworkLoadedLevel.
		if( ! IsMasterClient ) {
			_isConnected = true;
		}
	}
	
	/// <summary>
	/// Unity-networking disconnect; it is ignored under Play Game Services. In multiplayer mode it
	/// shows one popup, unless IsShowDisconnectMsg has already been cleared.
	/// </summary>
	private void OnDisconnectedFromServer(NetworkDisconnection info) {
		if(PGSNetworkManager.UsingPGS)
		{
			return;
		}
		_isMultiplayerEnabled = false;
		if(GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay){
			if(!IsShowDisconnectMsg){
				return;
			}
			if(StateMessagePopupManager.Instance)
				StateMessagePopupManager.Instance.Close();
			if(IsShowDisconnectMsg){
				string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
				ButtonConfig btConfig = new ButtonConfig();
				btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
				btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
				GameManager.Instance.ShowStateMessagePopup(msg, btConfig);
			}
			if (PvPUIController.Instance != null)
			{
				PvPUIController.Instance.onError();
			}
		}
	}

	/// <summary>
	/// This NAT failure is detected from the error log text. The prefix is matched with ordinal
	/// comparison and passed on as NATPunchthroughFailed.
	/// </summary>
	private void LogCallback(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error && condition.StartsWith("Receiving NAT punchthrough attempt from target", StringComparison.Ordinal))
		{
			OnFailedToConnect(NetworkConnectionError.NATPunchthroughFailed);
		}
	}
	
	/// <summary>
	/// Falls back to Photon by writing the field directly, which bypasses the property setter and
	/// leaves networkView.enabled unchanged.
	/// </summary>
	private void OnFailedToConnect(NetworkConnectionError error) {
		
		_isPhotonEnabled = true;
		Logger.log(LOG_TYPE.NetworkDebug, "Could not connect to server: " + error);
	}
	
	/// <summary>
	/// Clears the server and multiplayer flags and shows a popup whose button calls PopupManager's
	/// Close by name. It then notifies the PvP UI and IntentionManager.
	/// </summary>
	private void OnPhotonCreateRoomFailed() {
		_isServer = false;
		_isMultiplayerEnabled = false;
		
		//---message only ,no event---
		string msg = LanguageTextManager.GetString("IDS_MULTI_FAILED_CREATE_GAME");
		string buttonName = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		PopupManager.Instance.ShowGeneralPopup(msg, buttonName,
			PopupManager.Instance, "Close");	
		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		IntentionManager.Instance.onCreateRoomFail();
	}

	/// <summary>
	/// Returns at once when Photon is not the active transport, which includes every Play Game
	/// Services session. In PvP the popup appears during a round in progress (fighting, round above
	/// 0) or before any round (not fighting, round 0), but not in the mixed states.
	/// </summary>
	private void OnDisconnectedFromPhoton() {
		if(!Instance.IsPhotonEnabled){
			return;
		}
		Logger.log(LOG_TYPE.PvP, "OnDisconnectedFromPhoton");
		_isMultiplayerEnabled = false;

		if( GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay ){
			if(Instance.IsPVPEnabled){
				if(StateMessagePopupManager.Instance)
					StateMessagePopupManager.Instance.Close();
				if((PvPManager.Instance.IsPvPFighting && PvPManager.Instance.CurRound > 0)
					|| (!PvPManager.Instance.IsPvPFighting) && PvPManager.Instance.CurRound == 0) {
				
					string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
						
					ButtonConfig btConfig = new ButtonConfig();
					btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(msg, btConfig);
				}
				
				if (PvPUIController.Instance != null)
				{
					PvPUIController.Instance.onError();
				}
				
				// A client that hosted gets a new guest name. LaunchServer names rooms after
				// NickName, so its next room has a different name. wasRoomMaster covers the case
				// where Disconnect had already cleared _isServer.
				if(wasRoomMaster || _isServer)
				{
					ResetNickname();
					_isServer = false;
				}
				
				PvPManager.Instance.CurRound = 0;
				PvPManager.Instance.OnSelfDisconnected();
			}else{
				
				if(!IsShowDisconnectMsg){
					return;
				}
				if(StateMessagePopupManager.Instance)
					StateMessagePopupManager.Instance.Close();
				if(IsShowDisconnectMsg){
					string msg = LanguageTextManager.GetString("IDS_MULTI_DISCONNECTED_FROM_SERVER");
					ButtonConfig btConfig = new ButtonConfig();
					btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
					btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
					GameManager.Instance.ShowStateMessagePopup(msg, btConfig);
				}
				if (PvPUIController.Instance != null)
				{
					PvPUIController.Instance.onError();
				}
			}
		}
		// Reached unless one of the early returns above was taken.
		IntentionManager.Instance.onDisconnect();
	}
	
	/// <summary>
	/// Stops the connect coroutine and its counter, clears the session flags, and clears
	/// IsShowDisconnectMsg so a following disconnect callback does not add its own popup. It then
	/// shows a cannot-connect popup whose Close button runs OnHandleDisconnected.
	/// </summary>
	private void OnFailedToConnectToPhoton() {
		StopCoroutine("DoConnectToServer");
		timeElapsedConnecting = 0;
		StateMessagePopupManager.Instance.Close();
		_isServer = false;
		_isMultiplayerEnabled = false;
		ButtonConfig btConfigRetry = new ButtonConfig();
		btConfigRetry._text = LanguageTextManager.GetString("IDS_MULTI_RETRY");
		btConfigRetry.script = this; 	btConfigRetry._method = "Retry";
		
		ButtonConfig btConfig = new ButtonConfig();
		btConfig._text = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		btConfig.script = this; 	btConfig._method = "OnHandleDisconnected";
		
		IsShowDisconnectMsg = false;
		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		IntentionManager.Instance.onDisconnect();

		
		GameManager.Instance.ShowStateMessagePopup(LanguageTextManager.GetString("IDS_MULTI_CANNOT_CONNECT_TO_SERVER"),
			btConfig);
	}
	
	/// <summary>
	/// Co-op goes back to the room lobby, or to the invite lobby in GC_INVITE_PHOTON_MODE. PvP
	/// shows a popup only for Game Center practice; other PvP modes rely on onJoinRoomFailed.
	/// </summary>
	private void OnPhotonJoinRoomFailed() {
		StopCoroutine("DoCheckingTimeOut");
		StateMessagePopupManager.Instance.Close();
		string msg = LanguageTextManager.GetString("IDS_MULTI_FAILED_JOIN_GAME");
		string buttonName = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		if(!IsPVPEnabled){
			if (_multiConnMode != MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
				PopupManager.Instance.ShowGeneralPopup(msg, buttonName,
					RoomController.Instance, "BackToLobby");
			}else{
				PopupManager.Instance.ShowGeneralPopup(msg, buttonName,
					HomeUIController.Instance, "DoToGCLobby");
			}
		}else if(PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter){
			PopupManager.Instance.ShowGeneralPopup(msg, buttonName,
					HomeUIController.Instance, "DoToGCLobby");
		}

		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onJoinRoomFailed();
		}
		IntentionManager.Instance.onJoinRoomFail();
	}
	
	/// <summary>
	/// Shows a popup whose button calls RoomController's BackToLobby by name, then reports the
	/// failure to IntentionManager.
	/// </summary>
	private void OnPhotonRandomJoinFailed() {
		StateMessagePopupManager.Instance.Close();
		//---message only ,no event---
		string msg = LanguageTextManager.GetString("IDS_MULTI_FAILED_QUICK_JOIN_GAME");
		string buttonName = LanguageTextManager.GetString("IDS_BUTTON_CLOSE");
		PopupManager.Instance.ShowGeneralPopup(msg, buttonName,
			RoomController.Instance, "BackToLobby");
		IntentionManager.Instance.onJoinRoomFail();
	}

	private void CancelReconnect() {
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		LobbyController.Instance.BackToMainMenu();
	}
	
	///GROUP PLAY CONTROLLER///
	public void LaunchServer(){
		if(!IsPhotonEnabled){
			// With Unity networking active, NAT punchthrough is used when the machine has no
			// public address, and the server accepts 2 connections on PORT.
			_useNat = !Network.HavePublicAddress();
			Logger.log(LOG_TYPE.NetworkDebug, "Try to Start Server" + _useNat);
			Network.maxConnections = 2;
			Network.InitializeServer(2, PORT, _useNat);
		}

		SetRoomInfo();
		// The array is sized from _roomInfo, which SetRoomInfo fills with exactly seven keys, so
		// indices 0 to 6 are all assigned below. A new room property needs both a key in
		// SetRoomInfo and a slot here.
		String[] roomPropsInLobby = new String[_roomInfo.Count]; // room properties to be exposed in the lobby

		roomPropsInLobby[0] = RoomCustomPropertiesType.LevelID.ToString();
		roomPropsInLobby[1] = RoomCustomPropertiesType.PLAYER_LV.ToString();
		roomPropsInLobby[2] = RoomCustomPropertiesType.Title.ToString();
		
		roomPropsInLobby[4] = RoomCustomPropertiesType.PVPSCORE.ToString();
		roomPropsInLobby[5] = RoomCustomPropertiesType.PVPPOWERSCORE.ToString();
		
		//--3 custom properties for authority
		roomPropsInLobby[6] = RoomCustomPropertiesType.PVPID.ToString();
		//--GUID for NAT--
		roomPropsInLobby[3] = RoomCustomPropertiesType.GUID.ToString();

		bool isOpen = true;
		// In invite mode the flag passed right after the room name is false; in pure Photon mode
		// it is true.
		if (_multiConnMode == MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			isOpen = false;
		}

		PhotonNetwork.CreateRoom( NickName, isOpen, true, IsPVPEnabled ? PvPManager.Instance.PlayerCount : 2, _roomInfo, roomPropsInLobby);
		IntentionManager.Instance.NetState = IntentionManager.NetworkState.creatingRoom;
		// The creating-room popup is shown for co-op and Game Center practice only; other PvP
		// modes show progress on their own panel.
		if(!IsPVPEnabled|| (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)){
			string msg = LanguageTextManager.GetString("IDS_MASSAGE_CREATING_ROOM");
			GameManager.Instance.ShowStateMessagePopup( msg );
		}
		StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.CREATEING_ROOM);
	}
	
	/// <summary>
	/// Records whether this client hosted before clearing _isServer; OnDisconnectedFromPhoton
	/// relies on that order.
	/// </summary>
	public void Disconnect(){
		if(_isServer){
			wasRoomMaster = true;
		}else{
			wasRoomMaster = false;
		}
		_isServer = false;
		_isMultiplayerEnabled = false;
		PhotonNetwork.Disconnect();
	}
	
	/// <summary>
	/// A LEAVING_ROOM timeout starts only while the PvP UI is in a room or searching. OnLeftRoom
	/// stops it when the leave completes.
	/// </summary>
	public void LeaveRoom(){
		_isServer = false;
		_isMultiplayerEnabled = false;
		PhotonNetwork.LeaveRoom();
		if(PvPUIController.Instance){
			if(PvPUIController.Instance.IsInRoom
				|| PvPUIController.Instance.IsSearching){
				StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.LEAVING_ROOM);
			}
		}
	}

	/// <summary>
	/// guid is used only to connect over Unity networking. Turning off Photon's automatic cleanup
	/// makes OnPhotonPlayerDisconnected responsible for removing a leaver's objects.
	/// </summary>
	public void JoinRoom(string roomName, string guid){
		Logger.log(LOG_TYPE.NetworkDebug, "Join Room = " + roomName + ", guid = " + guid);
		PhotonNetwork.autoCleanUpPlayerObjects = false;
		_isServer = false;
		_isMultiplayerEnabled = false;
		if( ! IsPhotonEnabled ) {
			Network.Connect(guid);
		}
		// Set before joining, the player info goes with the join: a PvP host starts the match as
		// soon as the joiner arrives and reads its score then.
		SetPlayerInfo();
		PhotonNetwork.JoinRoom(roomName);
		// The joining popup replaces any open general popup and is shown for co-op and Game Center
		// practice only.
		if(!IsPVPEnabled|| (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)){
			PopupManager.Instance.Close();
			string msg = LanguageTextManager.GetString("IDS_JOINING_ROOM");
			GameManager.Instance.ShowStateMessagePopup( msg );
		}
		StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.JOINING_ROOM);
		IntentionManager.Instance.NetState = IntentionManager.NetworkState.joiningRoom;
	}

	/// <summary>
	/// Picks a room uniformly from the lobby list; the int Range excludes its upper bound, so 3
	/// rooms give an index from 0 to 2. An empty list returns silently, after the flags are already
	/// cleared and without any failure callback.
	/// </summary>
	public void JoinRandomRoom(){
		_isServer = false;
		_isMultiplayerEnabled = false;
		var rooms = LobbyController.Instance._roomCardListController.RoomsInfo;
		if (rooms.Count <= 0)
			return;
		int roomRandom = UnityEngine.Random.Range(0, rooms.Count);
		JoinRoom(rooms[roomRandom].name, "");
		IntentionManager.Instance.NetState = IntentionManager.NetworkState.joiningRoom;
	}
	
	/// <summary>
	/// Button target from a failure popup: it closes both popup layers and reconnects to the
	/// address in PhotonServerSettings.
	/// </summary>
	private void Retry() {
		StateMessagePopupManager.Instance.Close();
		PopupManager.Instance.Close();
		ConnectToPhotonCloudServer();
		string nickName = NetworkManager.Instance.NickName;
		Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + nickName);
	}
	/// <summary>
	/// The button calls invokeMethodName on this component, so the name must match a method of
	/// NetworkManager such as OnHandleDisconnected or OnHandleClose.
	/// </summary>
	public void PopUpErrorMessage(string errMsg, string buttonName, string invokeMethodName)
	{
		ButtonConfig btConfig = new ButtonConfig();
		btConfig._text = buttonName;
		btConfig.script = this; 	btConfig._method = invokeMethodName;
		GameManager.Instance.ShowStateMessagePopup(errMsg, btConfig);
	}

	/// <summary>
	/// Starts as true, so the region picker in OnGUI stays hidden unless something sets this to
	/// false.
	/// </summary>
	bool _isSelectedServerRegion = true;
	/// <summary>
	/// Waits for a pending disconnect to finish, then connects with a version string built from
	/// build type, connection mode and PvP state, and hands over to a CONNECTING_TO_SERVER timeout.
	/// </summary>
	IEnumerator DoConnectToServer(string serverAddress) {
		if (PhotonNetwork.connectionState == ConnectionState.Disconnecting) {
			if(!IsPVPEnabled|| (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)){
				PopupManager.Instance.Close();
				string msg = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
				GameManager.Instance.ShowStateMessagePopup(msg);
				timeElapsedConnecting = 0;
			}
		}
		// Polls every 0.2 s, so the default 25-second limit allows about 125 polls before giving
		// up.
		while (PhotonNetwork.connectionState == ConnectionState.Disconnecting) {
			ConsoleManager.Instance.OutputToConsole("Connecting time elapsed = " + timeElapsedConnecting, EW_OUTPUT_TYPE.NETWORK);
			// The timeout popup appears only when the home UI is showing PvP; otherwise the wait
			// just ends after notifying IntentionManager.
			if (timeElapsedConnecting > CONNECTING_TIME_OUT) {
				PopupManager.Instance.Close();
				if (HomeUIController.Instance
					&& HomeUIController.Instance.isShowingPVP)
				{
					PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"),
						LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
				}
				timeElapsedConnecting = 0;
				IntentionManager.Instance.onTimeOut();
				yield break;
			}
			yield return new WaitForSeconds(0.2f);
			timeElapsedConnecting += 0.2f;
		}
		// A connection is started only from the Disconnected state; in Connecting or Connected the
		// coroutine ends without starting a timeout.
		if( PhotonNetwork.connectionState == ConnectionState.Disconnected) {
			if(!PhotonNetwork.connected) {
				string gameVersion = string.Empty;
				int port = PhotonNetwork.PhotonServerSettings.ServerPort;
				string appID = PhotonNetwork.PhotonServerSettings.AppID;
				// Photon matches players only within the same game version, so these strings keep
				// stage builds, device levels, PvP and practice players in separate pools.
				if (AppManager._isStageBuild)
				{
					gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_STAGE;
					if (IsPVPEnabled) {
						gameVersion += "_pvp_mode" + (PvPManager.Instance.IsPractice ? "_practice": string.Empty);
					}
				}
				else if (_multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
				{
					// For example, a live build with DeviceLevel 2 in PvP practice connects with
					// the live constant followed by "_2_pvp_mode_practice".
					gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE + "_" + GameManager.Instance.DeviceLevel;
					if (IsPVPEnabled) {
						gameVersion += "_pvp_mode" + (PvPManager.Instance.IsPractice ? "_practice": string.Empty);
					}
				}
				else
				{
					gameVersion = EW_CONST.PHOTON_CONNECT_VERSION_LIVE;
				}
				Logger.log(LOG_TYPE.NetworkDebug, "serverAddress = " + serverAddress);
				PhotonNetwork.Connect(serverAddress, 
				                      port, 
				                      appID, 
				                      gameVersion);
				
				string nickName = NetworkManager.Instance.NickName;
				Logger.log(LOG_TYPE.NetworkDebug, "nickname = " + nickName);
				StartCoroutine("DoCheckingTimeOut", EW2_TimeOutType.CONNECTING_TO_SERVER);
			}
		}
	}

	/// <summary>
	/// Shows a connecting popup for co-op and Game Center practice, then counts frame time up to
	/// the limit. Connects end early on success, while create, join and matching timeouts end only
	/// when a callback stops the coroutine by name. At the limit it reports the error and may show
	/// a timeout popup.
	/// </summary>
	public IEnumerator DoCheckingTimeOut(EW2_TimeOutType type) {
		timeElapsedConnecting = 0;
		
		StateMessagePopupManager.Instance.Close();
		if(!IsPVPEnabled|| (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)){
			string msg = LanguageTextManager.GetString("IDS_MULTI_CONNECTING");
			GameManager.Instance.ShowStateMessagePopup(msg);
		}
		float timeOut = CONNECTING_TIME_OUT;
		if (type == EW2_TimeOutType.MATCHING)
		{
			timeOut = timeOut * 2;
		}
		// The counter is compared with <=, so the loop runs until the elapsed time exceeds the
		// limit, for example just past 25 s.
		while (timeElapsedConnecting <= timeOut) {
			timeElapsedConnecting += Time.deltaTime;
			switch (type)
			{
			case EW2_TimeOutType.CONNECTING_TO_SERVER:
				// Success ends the coroutine: pure Photon co-op opens the lobby, pure Photon PvP
				// stays on its panel, and invite mode opens the invite lobby.
				if (PhotonNetwork.connectionState == ConnectionState.Connected) {
					StateMessagePopupManager.Instance.Close(); // for failure message
					if( _multiConnMode == MULTI_CONNECTION_MODE.PURE_PHOTON_MODE ){
						if(!IsPVPEnabled){
							HomeUIController.Instance.OnShowLobbyUI();
						}
					}else{
						HomeUIController.Instance.OnShowGCLobbyUI();
					}
					IntentionManager.Instance.onConnectToPhotonSuccess();
					
					yield break;
				}
				break;
			// These types never end early here; OnJoinedRoom, OnPhotonJoinRoomFailed or a
			// StopCoroutine by name must stop them, or they run into the timeout path.
			case EW2_TimeOutType.CREATEING_ROOM:
			case EW2_TimeOutType.JOINING_ROOM:
			case EW2_TimeOutType.MATCHING:
				break;
			case EW2_TimeOutType.LEAVING_ROOM:
				// In PvP, each frame until the coroutine is stopped, this closes the state popup
				// and, on the home screen, calls onLeaveRoom again.
				if(IsPVPEnabled){
					StateMessagePopupManager.Instance.Close();
					if(GameManager.Instance.CurrentState == GameManager.State.HOME){
						PvPUIController.Instance.onLeaveRoom();
					}
				}
				break;
			}
			yield return null;
		}
		// Timeout path: the counter is reset and the PvP UI and IntentionManager are told,
		// whatever the type.
		timeElapsedConnecting = 0;
		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onError();
		}
		IntentionManager.Instance.onTimeOut();
		StateMessagePopupManager.Instance.Close();	
		
		if(!IsPVPEnabled|| (PvPManager.Instance.IsPractice && PvPManager.Instance.IsUsingGameCenter)){
			if (HomeUIController.Instance
				&& HomeUIController.Instance.isShowingPVP)
			{
				// Room timeouts close through OnHandleClose, which stays connected, while connect
				// and matching timeouts close through OnHandleDisconnected.
				if (type == EW2_TimeOutType.CREATEING_ROOM
					|| type == EW2_TimeOutType.JOINING_ROOM
					|| type == EW2_TimeOutType.LEAVING_ROOM)
				{
					PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"),
						LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleClose");
				}
				else {
					PopUpErrorMessage(LanguageTextManager.GetString("IDS_CONNECTING_TIME_OUT"),
						LanguageTextManager.GetString("IDS_BUTTON_CLOSE"), "OnHandleDisconnected");
				}
			}
		}
	}
	
	/// <summary>
	/// Uses the saved area index into the PvP or co-op address list; without a saved choice it
	/// takes entry 0 of the co-op list, even in PvP.
	/// </summary>
	public string GetStoragedServerAddress(){
		if(GameManager.Instance.PlayerProfile.ServerAreaHaveSelected){
			int area = GameManager.Instance.PlayerProfile.ServerAreaId;
			if( IsPVPEnabled ){
				return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS_PVP[area];
			}else{
				return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[area];
			}
		}else{
			return GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[0];
		}
	}
	/// <summary>
	/// Uses whatever address PhotonServerSettings holds, including one chosen with the region
	/// buttons in OnGUI.
	/// </summary>
	public void ConnectToPhotonCloudServer(){
		string serverAddress = PhotonNetwork.PhotonServerSettings.ServerAddress;
		ConnectToPhotonCloudServer(serverAddress);
	}
	
	/// <summary>
	/// Clears the session flags before the coroutine starts; it is started by name so it can be
	/// stopped by name in OnFailedToConnectToPhoton.
	/// </summary>
	public void ConnectToPhotonCloudServer(string serverAddress){
		_isServer = false;
		_isMultiplayerEnabled = false;
		StartCoroutine("DoConnectToServer", serverAddress);
	}

	/// <summary>
	/// Chooses the bullet seed on this client and sends it with the stage id to every player, this
	/// one included, so all clients load the same stage with the same seed.
	/// </summary>
	public void StartLevel() {
		// Start Level
		CombatController.BULLET_RANDOM_SEED = Time.realtimeSinceStartup;
		if(PGSNetworkManager.UsingPGS)
		{
			Zenmetor.Plugins.ASocial.Packet loadLevelPacket = 
				Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(
					Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
					"PGSNetworkManager_GO",
					GetType().FullName,
					PGSNetworkManager.Method_Names.OnNetworkLoadedLevel.ToString(),
					GameManager.Instance.SelectedStageId,
					CombatController.BULLET_RANDOM_SEED);
			
			loadLevelPacket.SendPacket(true);
			// The Play Game Services path sends the packet and then runs the handler locally as
			// well.
			PGSNetworkManager.Instance.OnNetworkLoadedLevel(loadLevelPacket);
		}
		else
		{
			if (Instance.IsPhotonEnabled)
			{
				// AllBuffered runs the RPC here too and replays it to players who join later.
				Instance.PhotonView.RPC("OnRPCNetworkLoadedLevel", PhotonTargets.AllBuffered, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
			}
			else
			{
				Instance.networkView.RPC("OnRPCNetworkLoadedLevel", RPCMode.AllBuffered, GameManager.Instance.SelectedStageId, CombatController.BULLET_RANDOM_SEED);
			}
		}
	}
	
	/// <summary>
	/// Every client runs this to start the level. The stage id is split on '_' and its fourth part
	/// must be an integer: "x_y_z_12" gives prefix 12, while "x_y" or "x_y_z_a" is logged and
	/// ignored before any state changes.
	/// </summary>
	[RPC]
	private void OnRPCNetworkLoadedLevel(string stageID, float bullet_random_seed){
		int levelPrefix = 0;
		
		char splitChar = '_';
		string[] stageIdParts = string.IsNullOrEmpty(stageID) ? new string[0] : stageID.Split(splitChar);
		if (stageIdParts.Length <= 3 || !int.TryParse(stageIdParts[3], out levelPrefix)) {
			Logger.log(LOG_TYPE.NetworkDebug, "Ignoring level load with malformed stage id: " + stageID);
			return;
		}
		
		// Start Level
		LoadLevelSuccessPlayerList_Unity.Clear();
		LoadLevelSuccessPlayerList.Clear();
		// Unity networking counts only remote connections, so one connected client gives 1 + 1 = 2
		// players.
		if( Instance._isPhotonEnabled ){
			_playerCountStartLevel = PhotonNetwork.playerList.Length;
		}else{
			_playerCountStartLevel = Network.connections.Length + 1;//Unity include Host(+1)
		}
		
		GameManager.Instance.SelectedStageId = stageID;
		CombatController.BULLET_RANDOM_SEED = bullet_random_seed;
		
		Logger.log(LOG_TYPE.NetworkDebug, "Loading level " + stageIdParts[1] + " with prefix " + levelPrefix);
		lastLevelPrefix = levelPrefix;
		Logger.log(LOG_TYPE.NetworkDebug, "lastLevelPrefix = " + lastLevelPrefix);

		// With IsTransferDataInLoading, message handling and sending pause around the prefix
		// change and resume before the level starts. Otherwise the coroutine turns them off one
		// frame after the switch to combat and leaves them off.
		if( GameManager.Instance.LateGameConst.IsTransferDataInLoading ) {
			TransferDataEnabled(false);
		}

		PhotonNetwork.SetLevelPrefix(levelPrefix);
		
		if( GameManager.Instance.LateGameConst.IsTransferDataInLoading ) {
			TransferDataEnabled(true);
			
			OnNetworkLoadedLevel();
		}
		else {
			StartCoroutine("OnNetworkLoadedLevelCoroutine");
		}
	}
	
	/// <summary>
	/// Enters combat, or reenters it with the extra flag when already in combat, and hides the
	/// debug overlay.
	/// </summary>
	void OnNetworkLoadedLevel(){	//for unity use in direct
		_isShowDebugInfo = false;
		_isConnected = true;
		if( GameManager.Instance.CurrentState != GameManager.State.COMBAT ) {
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		} else {
			GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
		}
	}
	
	/// <summary>
	/// Same state change as OnNetworkLoadedLevel, followed one frame later by turning off data
	/// transfer; this method does not turn it back on.
	/// </summary>
	IEnumerator OnNetworkLoadedLevelCoroutine() {
		_isShowDebugInfo = false;
		_isConnected = true;
		if( GameManager.Instance.CurrentState != GameManager.State.COMBAT ) {
			GameManager.Instance.GotoState(GameManager.State.COMBAT);
		} else {
			GameManager.Instance.GotoState(GameManager.State.COMBAT, true);
		}
		
		yield return null;
		if( ! GameManager.Instance.LateGameConst.IsTransferDataInLoading ) {
			TransferDataEnabled(false);
		}
	}
	
	/// <summary>
	/// Adds the sender to the Photon success list whatever isSuccess holds; a sender who calls
	/// twice is listed twice.
	/// </summary>
	[RPC]
	private void OnRPCLoadLevelFinish(bool isSuccess, PhotonMessageInfo info){
		LoadLevelSuccessPlayerList.Add(info.sender);
	}
	//---unity---
	[RPC]
	private void OnRPCLoadLevelFinishUnity(bool isSuccess, NetworkMessageInfo info){
		LoadLevelSuccessPlayerList_Unity.Add(info.sender);
	}
	
	/// <summary>
	/// Builds the local copy of an object spawned by another client's BindNetworkComponent. A
	/// player prefab name creates a player, any other name takes an enemy from the pool, and the
	/// copy is bound to the sender's three Photon view IDs.
	/// </summary>
	[RPC]
	private void OnRPCNetworkInstanceObjectByPhoton(PhotonViewID reliable_ID, PhotonViewID UnReliable_ID, PhotonViewID RPC_ID, string prefabName, Vector3 position, Quaternion rotation, PhotonMessageInfo info) {
		GameObject spawnPrefab = null;
		GameObject resultObject = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				// A match at index 1 uses PlayerPrefab; a match at any other index uses
				// PlayerDualPrefab.
				if (i == 1) {	spawnPrefab = CombatController.Instance.PlayerPrefab;
				}else { 		spawnPrefab = CombatController.Instance.PlayerDualPrefab;}
				resultObject = GameManager.Instance.InstanceObjectLocal(spawnPrefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		if (!isPlayer)
		{
			bool destroyedByOther = false;
			spawnPrefab = CombatController.Instance.GetEnemyPrefabByName(prefabName,out destroyedByOther);
			resultObject = GameObjectPool.Instance.AcquireLocal(spawnPrefab, position, rotation);
		}
		
		IObjectEW ew = resultObject.GetComponent<IObjectEW>();
		GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
		NetworkComponentController syncComponent = go.GetComponent<NetworkComponentController>();
		
		// The Unity sync component is switched off, so only the Photon views carry this object's
		// state.
		syncComponent._networkSyncCom.gameObject.SetActive(false);
		syncComponent.BindNetworkViewByPhoton(ew, reliable_ID, UnReliable_ID, RPC_ID);
		
		if(ew.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY){
			if (CombatController.Instance.IsArenaLevel())
			{
				ew.transform.localScale *= CombatController.EnemyCommonScaleFactor;
			}
			CombatController.Instance.Enemys.Add((ActionController)ew);
		}
	}
	
	/// <summary>
	/// Play Game Services counterpart of the spawn handlers: it copies the sender's owner, tag and
	/// guid onto the new sync component and registers the object in GUIDToActionControllerMap. A
	/// repeated guid replaces the earlier entry.
	/// </summary>
	public void OnNetworkInstanceObject(string prefabName, string ownerID, string tag, string guid, Vector3 position, Quaternion rotation)
	{
		GameObject spawnPrefab = null;
		GameObject resultObject = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				if (i == 1) { spawnPrefab = CombatController.Instance.PlayerPrefab;} else { spawnPrefab = CombatController.Instance.PlayerDualPrefab;}
				resultObject = GameManager.Instance.InstanceObjectLocal(spawnPrefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		if (!isPlayer)
		{
			bool destroyedByOther = false;
			spawnPrefab = CombatController.Instance.GetEnemyPrefabByName(prefabName,out destroyedByOther);
			resultObject = GameObjectPool.Instance.AcquireLocal(spawnPrefab, position, rotation);
		}
		
		IObjectEW ew = resultObject.GetComponent<IObjectEW>();
		GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
		NetworkComponentController syncComponent = go.GetComponent<NetworkComponentController>();
		
		//--set tag--
		syncComponent.ownerID = ownerID;
		syncComponent.tag = tag;
		syncComponent.guid = guid;
		
		syncComponent._networkSyncCom.gameObject.SetActive(true);
		syncComponent.BindNetworkViewByUnity(ew, new NetworkViewID(),new NetworkViewID(), new NetworkViewID());
		if(ew.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY){
			if (CombatController.Instance.IsArenaLevel())
			{
				ew.transform.localScale *= CombatController.EnemyCommonScaleFactor;
			}
			CombatController.Instance.Enemys.Add((ActionController)ew);
		}
		ActionController ac = (ActionController)ew;
		if(ac == null)
		{
			Logger.logError(LOG_TYPE.Normal, "OnNetworkInstanceObject AC is NULL!!");
		}
		PGSNetworkManager.Instance.GUIDToActionControllerMap[ac.Networkcontroller.guid] = ac;
	}
	
	[RPC]
	private void OnRPCNetworkInstanceObjectByUnity(NetworkViewID reliable_ID, NetworkViewID UnReliable_ID, NetworkViewID RPC_ID, string prefabName, Vector3 position, Quaternion rotation, NetworkMessageInfo info) {
		GameObject spawnPrefab = null;
		GameObject resultObject = null;
		bool isPlayer = false;
		for (int i = 0; i < CombatController.Instance._playerPrefabNames.Length; i++)
		{
			if (prefabName.Equals(CombatController.Instance._playerPrefabNames[i]))
			{
				if (i == 1) {	spawnPrefab = CombatController.Instance.PlayerPrefab;
				}else { 		spawnPrefab = CombatController.Instance.PlayerDualPrefab;}
				resultObject = GameManager.Instance.InstanceObjectLocal(spawnPrefab, position, rotation);
				isPlayer = true;
				break;
			}
		}
		if (!isPlayer)
		{
			bool destroyedByOther = false;
			spawnPrefab = CombatController.Instance.GetEnemyPrefabByName(prefabName,out destroyedByOther);
			resultObject = GameObjectPool.Instance.AcquireLocal(spawnPrefab, position, rotation, destroyedByOther);
		}
		
		IObjectEW ew = resultObject.GetComponent<IObjectEW>();
		GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
		NetworkComponentController syncComponent = go.GetComponent<NetworkComponentController>();
		syncComponent._networkSyncCom.gameObject.SetActive(true);
		
		syncComponent.BindNetworkViewByUnity(ew, reliable_ID, UnReliable_ID, RPC_ID);
		if(ew.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY){
			CombatController.Instance.Enemys.Add((ActionController)ew);
		}
	}

	public void TestConnection() {
	}
	
	/// <summary>
	/// Runs Unity's connection test and decides _useNat. States that do not set doneTesting cause
	/// another pass after 0.2 s, which runs as a nested coroutine.
	/// </summary>
	public IEnumerator DoTestConnection(){
		// Start/Poll the connection test and react to the results accordingly
		connectionTestResult = Network.TestConnection();
		switch (connectionTestResult)
		{
		case ConnectionTesterStatus.Error: 
			testMessage = "Problem determining NAT capabilities";
			doneTesting = true;
			break;
			
		case ConnectionTesterStatus.Undetermined: 
			testMessage = "Undetermined NAT capabilities";
			doneTesting = false;
			break;
			
		case ConnectionTesterStatus.PublicIPIsConnectable: //public IP can receive connection from anyone
			testMessage = "Directly connectable public IP address.";
			_useNat = false;
			doneTesting = true;
			break;
			
			//probe other IP can receive your connection or not
		case ConnectionTesterStatus.PublicIPPortBlocked:  
			testMessage = "Non-connectable public IP address (port " +
				PORT+
					" blocked), running a server is impossible.";
			_useNat = false;
			// is no usable Public IP Address available may be we can try configure the Firewall.
			if (!probingPublicIP)
			{
				// On the first blocked-port result the test switches to the NAT test and opens a
				// 10-second window. A later pass after that window, still blocked, enables NAT and
				// finishes.
				connectionTestResult = Network.TestConnectionNAT();
				probingPublicIP = true;
				testStatus = "Testing if blocked public IP can be circumvented";
				timer = Time.time + 10;
			}
			else if (Time.time > timer)
			{
				probingPublicIP = false;		// reset
				_useNat = true;
				doneTesting = true;
			}
			break;
			
		// Neither this case nor the default sets doneTesting, so the test keeps polling with
		// whatever value it already has.
		case ConnectionTesterStatus.PublicIPNoServerStarted:
			testMessage = "Public IP address but server not initialized, " +
				"it must be started to check server accessibility. Restart " +
					"connection test when ready.";
			break;
			
		case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			testMessage = "Limited NAT punchthrough capabilities. Cannot " +
				"connect to all types of NAT servers. Running a server " +
					"is ill advised as not everyone can connect.";
			_useNat = true;
			doneTesting = true;
			break;
			
		case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			testMessage = "Limited NAT punchthrough capabilities. Cannot " +
				"connect to all types of NAT servers. Running a server " +
					"is ill advised as not everyone can connect.";
			_useNat = true;
			doneTesting = true;
			break;

		case ConnectionTesterStatus.NATpunchthroughFullCone:
		case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
			testMessage = "NAT punchthrough capable. Can connect to all " +
				"servers and receive connections from all clients. Enabling " +
					"NAT punchthrough functionality.";
			_useNat = true;
			doneTesting = true;
			break;
			
		default: 
			testMessage = "Error in test routine, got " + connectionTestResult;
			break;
		}
		
		if (doneTesting)
		{
			Debug.Log("_useNat = " + _useNat);
			if (_useNat){
				shouldEnableNatMessage = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
			}
			else{
				shouldEnableNatMessage = "NAT punchthrough not needed";
			}
			
			testStatus = "Done testing";
			print(testMessage);
			
			print (testMessage);
			print (shouldEnableNatMessage);
			print (testStatus);
		}
		else
		{
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(DoTestConnection());
		}
	}
	
	/// <summary>
	/// Returns false only for port-restricted NAT with symmetric NAT, in either order, and for
	/// symmetric NAT on both sides.
	/// </summary>
	public bool CanConnectTo(ConnectionTesterStatus type1, ConnectionTesterStatus type2) {
		// Port restricted NAT to symmetric NAT will fail.
		if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
			return false;
		
		// Symmetric NAT to port restricted NAT will fail.
		if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted)
			return false;
		
		// Symmetric NAT on both sides will fail.
		if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric && type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
			return false;
		
		// In other cases connection is possible. we ignore most of non-documented state.
		return true;
	}
	
	/// <summary>
	/// Joins the room named by the roomName field.
	/// </summary>
	public void TryConnect(string guid) {
		Logger.log(LOG_TYPE.NetworkDebug, "Try to Connect Server2");
		PhotonNetwork.JoinRoom(roomName);
	}

	string roomName = "myRoom";
	/// <summary>
	/// Unity networking callback after LaunchServer's InitializeServer succeeds; it writes the GUID
	/// and addresses to the log and the console.
	/// </summary>
	private void OnServerInitialized() {
		Debug.Log ("OnServerInitialized ...... _useNat = " + _useNat);
		string status = "==> GUID is "+Network.player.guid+". Use this on clients to connect with NAT punchthrough.";
		status += "\n==> Local IP/port is "+Network.player.ipAddress+"/"+Network.player.port;
		status += "\n==> external IP/port is "+Network.player.externalIP+"/"+Network.player.externalPort+". Use this on clients to connect directly.";
		
		Debug.Log(status);
		ConsoleManager.Instance.OutputToConsole(status, EW_OUTPUT_TYPE.NETWORK);
	}
	
	/// <summary>
	/// Unity networking callback on the client after Network.Connect succeeds; it enables
	/// multiplayer and reports success like a Photon connection.
	/// </summary>
	private void OnConnectedToServer() {		
		_isMultiplayerEnabled = true;
		
		ConsoleManager.Instance.OutputToConsole("Connected to server", EW_OUTPUT_TYPE.NETWORK);
		if (PvPUIController.Instance != null)
		{
			PvPUIController.Instance.onConnectedToServer();
		}
		
		IntentionManager.Instance.onConnectToPhotonSuccess();
	}
	//Unity _GROUP::Instance objects into network system
	public void BindNetworkComponent(GameObject observer, string observerPrefabName, Vector3 position, Quaternion rotation){
		// Registers a locally spawned object with the active transport and tells the other clients
		// to build a copy. Photon reuses the sync component's view IDs, or allocates three new
		// ones when any view lacks an owner, and sends them to the others. Unity networking
		// allocates IDs, while Play Game Services leaves them default and sends a packet with
		// owner, tag and guid.
		if(IsPhotonEnabled ){
			IObjectEW ew = observer.GetComponent<IObjectEW>();
			PhotonViewID reliableViewID = null;
			PhotonViewID unreliableViewID = null;
			PhotonViewID rpcViewID = null;
			if( ew.Networkcontroller == null ) {
				GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
				NetworkComponentController syncComponent = go.GetComponent<NetworkComponentController>();
				syncComponent._networkSyncCom.gameObject.SetActive(false);
				// If any of the three views has no owner, all three get fresh IDs, so the
				// reliable, unreliable and RPC views are never partly reused.
				if (syncComponent._thisPhotonViewUnreliable.owner == null || syncComponent._thisPhotonViewReliable.owner == null || syncComponent._thisPhotonViewRPC.owner == null) {
					reliableViewID = PhotonNetwork.AllocateViewID();
					unreliableViewID = PhotonNetwork.AllocateViewID();
					rpcViewID = PhotonNetwork.AllocateViewID();
				} else {
					reliableViewID = syncComponent._thisPhotonViewReliable.viewID;
					unreliableViewID = syncComponent._thisPhotonViewUnreliable.viewID;
					rpcViewID = syncComponent._thisPhotonViewRPC.viewID;
				}
				syncComponent.BindNetworkViewByPhoton(ew, reliableViewID, unreliableViewID, rpcViewID);
			}else{
				ew.Networkcontroller._networkSyncCom.gameObject.SetActive(false);
				if ( ew.Networkcontroller._thisPhotonViewUnreliable.owner == null || ew.Networkcontroller._thisPhotonViewReliable.owner == null || ew.Networkcontroller._thisPhotonViewRPC.owner == null) {
					reliableViewID = PhotonNetwork.AllocateViewID();
					unreliableViewID = PhotonNetwork.AllocateViewID();
					rpcViewID = PhotonNetwork.AllocateViewID();
				} else {
					reliableViewID = ew.Networkcontroller._thisPhotonViewReliable.viewID;
					unreliableViewID = ew.Networkcontroller._thisPhotonViewUnreliable.viewID;
					rpcViewID = ew.Networkcontroller._thisPhotonViewRPC.viewID;
				}
				ew.Networkcontroller.BindNetworkViewByPhoton(ew, reliableViewID, unreliableViewID, rpcViewID);
			}
			
			// The view IDs allocated or reused above go to the other clients, which bind their
			// copy to the same views in OnRPCNetworkInstanceObjectByPhoton.
			Instance.PhotonView.RPC("OnRPCNetworkInstanceObjectByPhoton", PhotonTargets.Others, reliableViewID, unreliableViewID, rpcViewID, observerPrefabName, position, rotation);
		} else {
			NetworkViewID reliableViewID = new NetworkViewID();
			NetworkViewID unreliableViewID = new NetworkViewID();
			NetworkViewID rpcViewID = new NetworkViewID();
			// Play Game Services does not use Unity view IDs, so they stay default-constructed.
			if( !PGSNetworkManager.UsingPGS )
			{
				reliableViewID = Network.AllocateViewID();
				unreliableViewID = Network.AllocateViewID();
				rpcViewID = Network.AllocateViewID();
			}
			IObjectEW ew = observer.GetComponent<IObjectEW>();
			
			if(ew.Networkcontroller == null){
				GameObject go = GameObjectPool.Instance.AcquireLocal(NetworkSyncComponentPrefab, Vector3.zero, Quaternion.identity);
				NetworkComponentController syncComponent = go.GetComponent<NetworkComponentController>();
				
				
				if(PGSNetworkManager.UsingPGS)
				{
					//--set base info--
					syncComponent.ownerID = PGSNetworkManager.Instance.LocalParticipant.ParticipantID;
					// Play Game Services identifies objects by owner, tag and guid;
					// OnNetworkInstanceObject on the receiving side copies these values.
					syncComponent.tag = PGSNetworkManager.Instance.GetNewGameObjectTag(syncComponent.name);
					syncComponent.guid = PGSNetworkManager.GetNewGUID();
				}
				
				syncComponent._photonSyncCom.gameObject.SetActive(false);
				syncComponent.BindNetworkViewByUnity(ew, reliableViewID, unreliableViewID, rpcViewID);
			}else{
				ew.Networkcontroller._photonSyncCom.gameObject.SetActive(false);
				ew.Networkcontroller.BindNetworkViewByUnity(ew, reliableViewID, unreliableViewID, rpcViewID);
			}
			if(PGSNetworkManager.UsingPGS)
			{
				// The packet reads owner, tag and guid through ew.Networkcontroller, so the bind
				// calls above must leave the controller attached to ew.
				Zenmetor.Plugins.ASocial.Packet playerInstantiatePacket = 
					Zenmetor.Plugins.ASocial.Packet.BuildPacketToWrite(
						Zenmetor.Plugins.ASocial.PlayGameServices.ParticipantID,
						gameObject.name,
						typeof(NetworkManager).FullName,
						"OnNetworkInstanceObject",
						observerPrefabName,
						ew.Networkcontroller.ownerID,
						ew.Networkcontroller.tag,
						ew.Networkcontroller.guid,
						position,
						rotation);
				playerInstantiatePacket.SendPacket(true);
				
				var actionController = (ActionController)ew;
				if(actionController == null)
				{
					Logger.logError(LOG_TYPE.Normal, "OnNetworkInstanceObject AC is NULL!!");
				}
				PGSNetworkManager.Instance.GUIDToActionControllerMap[actionController.Networkcontroller.guid] = actionController;
			}
			else
			{
				Instance.networkView.RPC("OnRPCNetworkInstanceObjectByUnity", RPCMode.Others, reliableViewID, unreliableViewID, rpcViewID, observerPrefabName, position, rotation);
			}
		}
	}
	
	/// <summary>
	/// Pauses or resumes both incoming message handling and sending on group 0 for the active
	/// transport; OnRPCNetworkLoadedLevel calls it around a level switch.
	/// </summary>
	public void TransferDataEnabled(bool isEnable) {
		if (IsPhotonEnabled) {
			PhotonNetwork.isMessageQueueRunning = isEnable;
			PhotonNetwork.SetSendingEnabled(0, isEnable);
		} else {
			Network.isMessageQueueRunning = isEnable;
			Network.SetSendingEnabled(0, isEnable);			
		}
	}
}
