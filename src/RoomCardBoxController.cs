/*
 * Fills one lobby room card from a Photon RoomInfo and joins that room when the card's button is
 * pressed. SetupRoomCard reads the room's custom properties, keeps the room name and GUID in
 * fields, and shows the tower, stage, host level and member count. Its return value reports
 * whether the room counts as joinable. OnJoin later uses the stored name and GUID, so
 * SetupRoomCard has to run before the button is pressed.
 */
using UnityEngine;

public class RoomCardBoxController : MonoBehaviour {
	
	/// <summary>
	/// Room name from the last SetupRoomCard call; OnJoin passes it to JoinRoom.
	/// </summary>
	private string _roomID;
	public SpriteText _roomName;
	public SpriteText _levelName;
	public SpriteText _stageName;
	public SpriteText _membersInfo;
	public UIButton _joinButton;
	public SpriteText _playerLevelText;
	public Transform _titleIconAnchor;
	
	/// <summary>
	/// Set from the GUID custom property. If a later room has no GUID key, it keeps the value from
	/// an earlier SetupRoomCard call.
	/// </summary>
	private string guid;
	
	bool _isLocked = false;
	public bool IsLocked
	{
		get{ return _isLocked;}
		set{ _isLocked = value;}
	}
	
	/// <summary>
	/// Clears the labels so the card shows no text until SetupRoomCard fills it; the join button
	/// label comes from the localized IDS_JOIN string.
	/// </summary>
	private void Awake()
	{
		_joinButton.Text = LanguageTextManager.GetString("IDS_JOIN");
		_roomName.Text = string.Empty;
		_stageName.Text = string.Empty;
		_levelName.Text = string.Empty;
		_membersInfo.Text = string.Empty;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Returns false when the room was built with a different Photon flag, when its level can't be
	/// resolved, when its tower or level is still locked for this player, or when it is full;
	/// otherwise true. Labels and the title icon written before an early return stay as they are.
	/// </summary>
	public bool SetupRoomCard(RoomInfo roomInfo)
	{
		_roomID = roomInfo.name;
		_roomName.Text = NetworkManager.Instance.GetPlayerNameFull(roomInfo.name);
	
		NetworkManager.RoomCustomPropertiesType type = NetworkManager.RoomCustomPropertiesType.INVALID;
		string levelName = string.Empty;
		string playerLV = string.Empty;
		
		// Each key is matched by name against the RoomCustomPropertiesType enum, and its value is
		// then read as a string and handled by the switch below.
		foreach(string key in roomInfo.customProperties.Keys)
		{
			if(key == NetworkManager.RoomCustomPropertiesType.LevelID.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.LevelID;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.PLAYER_LV.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.PLAYER_LV;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.GUID.ToString())
			{
				type =  NetworkManager.RoomCustomPropertiesType.GUID;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.PHOTON_FLG.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.PHOTON_FLG;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.Title.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.Title;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.PVPSCORE.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.PVPSCORE;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.PVPPOWERSCORE.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.PVPPOWERSCORE;
			}
			else if(key == NetworkManager.RoomCustomPropertiesType.PVPID.ToString())
			{
				type = NetworkManager.RoomCustomPropertiesType.PVPID;
			}
			
			string value = roomInfo.customProperties[key].ToString();
			switch (type)
			{
			case NetworkManager.RoomCustomPropertiesType.LevelID:
				levelName = value;
				break;
			case NetworkManager.RoomCustomPropertiesType.PLAYER_LV:
				playerLV = value;
				break;
			case NetworkManager.RoomCustomPropertiesType.GUID:
				guid = value;
				break;
			case NetworkManager.RoomCustomPropertiesType.PHOTON_FLG:
				// The flag is compared as text, so the stored value must equal
				// IsPhotonEnabled.ToString(), for example "True"; any other string rejects the
				// room.
				if(value.CompareTo(NetworkManager.Instance.IsPhotonEnabled.ToString()) != 0)
				{
					return false;
				}
				break;
			case NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS:
				break;
			case NetworkManager.RoomCustomPropertiesType.Title:
				DragonTitleData titleData = GameManager.Instance.GetDragonTitleData(value);	
				// Any earlier icon under the anchor is removed before the new one is added, so
				// refilling the card doesn't stack icons.
				Transform oldIcon = _titleIconAnchor.Find( "icon");
				if(null != oldIcon)
				{
					Destroy(oldIcon.gameObject);
				}
				GameObject icon = Instantiate(titleData.PicPrefab) as GameObject;
				icon.name = "icon";
				icon.transform.parent = _titleIconAnchor;	
				// The icon sits at the anchor's origin, offset by -1 on z, and is scaled to 70% in
				// x and y.
				icon.transform.localPosition = new Vector3(0f,0f,-1f);
				icon.transform.localScale = new Vector3(0.7f,0.7f,1f);
				break;
			}
			
		}
		
		
		LevelData levelData = null;
		
		// levelName stays empty when the room has no LevelID key, and it is passed to this lookup
		// as it is.
		if(!GameManager.Instance.ResolveLevelData(levelName, out levelData))
		{
			return false;
		}
		

		bool towerIsUnLocked = GameManager.Instance.PlayerProfile.IsTowerUnLocked(levelData._towerId);
		bool levelIsUnLocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(levelData._levelId);

				if(!towerIsUnLocked || !levelIsUnLocked)
				{
					return false;
				}
				
		
		string tower = null;
		string stage = null;
		string description = null;
		

		GameManager.Instance.ResolveLevelInfo(levelName, out tower, out stage, out description);
		_levelName.Text = tower;
		_stageName.Text = stage;
		_playerLevelText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL"), playerLV);
		// Shown as count/max, so 3 of 4 players gives "3/4". A full room still gets all its labels
		// filled before the method returns false.
		_membersInfo.Text = roomInfo.playerCount + "/" + roomInfo.maxPlayers;
		if(roomInfo.playerCount == roomInfo.maxPlayers)
		{
			return false;	
		}
		else
			return true;

	}
	
	/// <summary>
	/// Switches the network manager to pure Photon mode before joining, using the name and GUID
	/// kept by the last SetupRoomCard.
	/// </summary>
	public void OnJoin()
	{
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		NetworkManager.Instance.JoinRoom(_roomID, guid);
	}
	
	private void OnEnable()
	{
	}
}
