/*
 * Drives the multiplayer room screen. It shows the room name, level and waiting status, leaves the
 * room for the right lobby, and starts the level. Show reads room data from one of two back ends:
 * Play Game Services when PGSNetworkManager.UsingPGS is set, and otherwise Photon's current room,
 * with a Game Center invite variant for the title. BackToLobby and StartLevel branch the same way.
 * Other code reaches the screen through the cached Instance property, and Clear resets the labels
 * and player list between rooms.
 */
using UnityEngine;
using System.Collections;

public class RoomController : MonoBehaviour {
	
	public PlayerCardListController _playerListController;	//玩家名片列表控制器(设置对象为可继承的，避免固定)
	public SpriteText _roomNameText;	//房间标题
	public SpriteText _levelNameText;	//关卡标题
	public SpriteText _stageNameText;	//阶段标题
	public GameObject _gcRoomNameText;	//GAME CENTER FIX
	//标注，这些里面由用户是否需要我们在rezHandler有相应的处理
	public GameObject _startButton;	//开始按键
	public SpriteText _startButtonText;	//text
	public SpriteText _waitingText;	//text
	public PackedSprite _infoBG;
	public PackedSprite _infoLine;

	/// <summary>
	/// Cached scene instance. OnDestroy clears it, so the next Instance call searches the scene
	/// again.
	/// </summary>
	private static RoomController _instance = null;

	public static RoomController Instance
	{
		get
		{
			// The !_instance test catches a destroyed Unity object, which is not null in C# but
			// compares as false. The lookup then runs again and can return null if no
			// RoomController is in the scene.
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(RoomController)) as RoomController;
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}


	// Use this for initialization
	void Start () {
		_startButtonText.Text = LanguageTextManager.GetString("IDS_START");
		_waitingText.Text = string.Empty;
	}
	/// <summary>
	/// 不打算手动关闭房间界面控制器，而是由更上层控制器做
	/// </summary>
	public void Clear()
	{
		_roomNameText.Text = string.Empty;
		_levelNameText.Text = string.Empty;
		_stageNameText.Text = string.Empty;
		_waitingText.Text = string.Empty;
		// Resets the labels and player list data only; it doesn't hide the screen.
		_playerListController.ResetData();
	}
	/// <summary>
	/// 未必执行到这里，要看房间创建者描述
	/// </summary>
	public void Show() {
		// The info background and line are shown first, and the Photon PvP branch below hides them
		// again.
		_infoBG.renderer.enabled = true;
		_infoLine.renderer.enabled = true;
		_playerListController.Show();


		if(PGSNetworkManager.UsingPGS) {
			if(_gcRoomNameText!=null) {
				_gcRoomNameText.renderer.enabled = false;
			}

			// The title uses the display name of the participant flagged as creator. If no
			// participant is flagged, the title keeps its previous text.
			foreach(Zenmetor.Plugins.ASocial.PlayGameServices.Participant player in Zenmetor.Plugins.ASocial.PlayGameServices.Participants) {
				if(player.IsRoomCreator) {
					_roomNameText.Text = string.Format( LanguageTextManager.GetString("IDS_ROOM"),
					                                   player.DisplayName);
				}
			}

			Zenmetor.Plugins.ASocial.PlayGameServices.Participant local = PGSNetworkManager.Instance.LocalParticipant;
			if(!local.IsRoomCreator) {
				_waitingText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
			}

			// Only the LevelID key is used; every other key sets type to INVALID and is ignored.
			NetworkManager.RoomCustomPropertiesType type = NetworkManager.RoomCustomPropertiesType.INVALID;
				
			System.Collections.Hashtable roomProperties = PGSNetworkManager.Instance.RoomInfo;
			string levelName = string.Empty;
			
			foreach(string key in roomProperties.Keys)
			{
				if(key == NetworkManager.RoomCustomPropertiesType.LevelID.ToString())
				{
					type = NetworkManager.RoomCustomPropertiesType.LevelID;
				}
				else
				{
					type = NetworkManager.RoomCustomPropertiesType.INVALID;
				}
				
				string value = roomProperties[key].ToString();
				switch (type)
				{
				case NetworkManager.RoomCustomPropertiesType.LevelID:
					levelName = value;
					break;
				default:
					break;
				}
			}
			
			string towerName = null;
			string stageName = null;
			string levelDescription = null;
			
			// If the level can't be resolved, BackToLobby runs, but this method continues and
			// still writes whatever tower and stage names were returned.
			if(!GameManager.Instance.ResolveLevelInfo(levelName, out towerName, out stageName, out levelDescription))
			{
				Logger.logError(LOG_TYPE.Normal, "Dont have that level = " + levelName);
				BackToLobby();
			}
			
			_levelNameText.Text = towerName;
			_stageNameText.Text = stageName;
		}
		else {
			RoomInfo room = PhotonNetwork.room;
			// A Game Center invite room takes its title from a Game Center alias: the host uses
			// its own playerAlias and a client uses the stored MatchClientAlias. Both titles go to
			// the GC text object at scale 0.8.
			if(NetworkManager.Instance != null && NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE ){
				//GameCenter
				if(_gcRoomNameText!=null) {
					_gcRoomNameText.renderer.enabled = true;
				}


				string roomName = string.Empty;
				if(NetworkManager.Instance._isGCHost == true)
				{
					roomName = string.Format( LanguageTextManager.GetString("IDS_ROOM"),
					                         GameCenterBinding.playerAlias() );
					SetGCRoomNameText(roomName, 0.8f);
				}
				else
				{
					roomName = string.Format( LanguageTextManager.GetString("IDS_ROOM"),
					                         NetworkManager.Instance.MatchClientAlias );
					SetGCRoomNameText(roomName, 0.8f);
				}
				
			}
			else{
				if(_gcRoomNameText!=null) {
					_gcRoomNameText.renderer.enabled = false;
				}
				// An ordinary Photon room takes its title from the room name through
				// GetPlayerNameFull, the same text the lobby card shows.
				_roomNameText.Text = string.Format( LanguageTextManager.GetString("IDS_ROOM"),
				                                   NetworkManager.Instance.GetPlayerNameFull(room.name)); 
			}
			
			string levelName = string.Empty;
			
			// Stops at the first LevelID key. If there is none, levelName stays empty and is
			// passed to ResolveLevelInfo as it is.
			foreach(string key in room.customProperties.Keys)
			{
				if(key == NetworkManager.RoomCustomPropertiesType.LevelID.ToString())
				{
					levelName = room.customProperties[key].ToString();
					break;
				}
			}
			
			
			string towerName = null;
			string stageName = null;
			string levelDescription = null;
			
			if(!GameManager.Instance.ResolveLevelInfo(levelName, out towerName, out stageName, out levelDescription))
			{
				Logger.logError(LOG_TYPE.Normal, "Dont have that level = " + levelName);
				BackToLobby();
			}
			
			// PvP rooms show no tower or stage; the info background and line are hidden instead.
			if(!NetworkManager.Instance.IsPVPEnabled)
			{
				_levelNameText.Text = towerName;
				_stageNameText.Text = stageName;
			}
			else
			{
				_infoBG.renderer.enabled = false;
				_infoLine.renderer.enabled = false;
			}
			
			
			// Only the Photon master client gets no waiting text; every other client is told to
			// wait for the host.
			if( !NetworkManager.IsMasterClient ) {
				_waitingText.Text = LanguageTextManager.GetString("IDS_MULTI_WAIT_HOST");
			}
		}
	}
	/// <summary>
	/// 这将关闭整个房间界面
	/// </summary>
	public void Hide() {
		_playerListController.Hide();
	}
	
	public void BackToLobby() {
		// The menu flags are reset on both paths before leaving.
		HomeUIController.Instance.isShowingMultiplayerRoom = false;
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		
		// The PGS path resets the PGS manager and returns to the normal lobby. It does not call
		// LeaveRoom and does not change the network state.
		if(PGSNetworkManager.UsingPGS) {
			PGSNetworkManager.Instance.Reset();
			PopupManager.Instance.Close();
			HomeUIController.Instance.DoGoToLobby();
			
			return;
		}
		_playerListController.Hide();
		
		PopupManager.Instance.Close();
		NetworkManager.Instance.LeaveRoom();
		
		IntentionManager.Instance.NetState = IntentionManager.NetworkState.none;
		PluginManager.Instance.trackBackRoom();
		
		
		// PvP goes to the PvP lobby in either connection mode. PvE goes to the Game Center lobby
		// for invite rooms and to the normal lobby otherwise.
		if(NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
		{
			if(!NetworkManager.Instance.IsPVPEnabled)
				HomeUIController.Instance.DoGoToLobby();
			else
				HomeUIController.Instance.DoGotoPVPLobby();
				
		}
		else
		{
			if(!NetworkManager.Instance.IsPVPEnabled)
				HomeUIController.Instance.DoToGCLobby();
			else
				HomeUIController.Instance.DoGotoPVPLobby();
		}
	}
	/// <summary>
	/// 固定完毕了，不必修改开始关卡请求
	/// </summary>
	void StartLevel()
	{
		if(PGSNetworkManager.UsingPGS) {
			SoundManager.Instance.PlaySoundEffect("ui_button_fight");
			
			NetworkManager.Instance.StartLevel();
			
			return;
		}
		
		SoundManager.Instance.PlaySoundEffect("ui_button_fight");
		
		// The Photon room is closed and hidden before the level starts, so nobody else can join it
		// and it drops out of other players' room lists.
		PhotonNetwork.room.open = false;
		PhotonNetwork.room.visible = false;
		
		NetworkManager.Instance.StartLevel();
	
		
	}
	
	public void SetGCRoomNameText(string roomName, float scale){
	}
}
