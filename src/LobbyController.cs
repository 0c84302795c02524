using UnityEngine;

/// <summary>
/// The co-op lobby: the rooms the player can join (RoomCardListController, a card each, or a
/// message when there is none), and buttons to host a room (a level is picked first), to join a
/// listed room at random, and to go back home.
/// </summary>
public class LobbyController : MonoBehaviour
{
	static LobbyController _instance;

	public RoomCardListController _roomCardListController;

	public SpriteText _title;

	public SpriteText _message;

	public UIButton _createButton;

	public UIButton _quickJoinButton;

	public UIButton _backButton;

	public static LobbyController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		UiUtils.Wire(_createButton, this, "OnCreateRoom", "IDS_CREATE_ROOM");
		UiUtils.Wire(_quickJoinButton, this, "OnQuickJoin", "IDS_QUICK_JOIN");
		UiUtils.Wire(_backButton, this, "BackToMainMenu", "IDS_BUTTON_BACK");
		// The card prefab is a template, kept out of sight; each card's join button joins its room.
		GameObject cardPrefab = _roomCardListController._roomCardBoxPrefab;
		cardPrefab.SetActive(false);
		RoomCardBoxController card = cardPrefab.GetComponent<RoomCardBoxController>();
		card._joinButton.scriptWithMethodToInvoke = card;
		card._joinButton.methodToInvoke = "OnJoin";
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Fills the lobby and starts listing the rooms, again every LOBBY_REFEASH_INTERVAL seconds
	/// and at each room list the server sends.
	/// </summary>
	public void Show()
	{
		_title.Text = LanguageTextManager.GetString("IDS_LOBBY_TITLE");
		_message.Text = string.Empty;
		_roomCardListController.StartUpdateRoomList();
	}

	/// <summary>
	/// Hosting starts with the level: the tower and level select follow, and the level picked
	/// there creates the room (NetworkManager.LaunchServer).
	/// </summary>
	void OnCreateRoom()
	{
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		_roomCardListController.StopUpdateRoomList();
		HomeUIController.Instance.GoToStageSelect();
	}

	/// <summary>
	/// Joins one of the listed rooms at random; with none listed nothing happens.
	/// </summary>
	void OnQuickJoin()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;
		NetworkManager.Instance.JoinRandomRoom();
	}

	/// <summary>
	/// Stops the room list and goes home, which leaves the server.
	/// </summary>
	public void BackToMainMenu()
	{
		_roomCardListController.StopUpdateRoomList();
		HomeUIController.Instance.GoToHome();
	}
}
