using UnityEngine;

/// <summary>
/// The invitation lobby (NetworkManager's GC_INVITE_PHOTON_MODE): the player hosts a closed room,
/// which friends reach only by an invitation, not from the room list. This build has no
/// invitation service, so the lobby offers hosting and a way back home.
/// </summary>
public class GameCenterLobbyController : MonoBehaviour
{
	static GameCenterLobbyController _instance;

	public SpriteText _message;

	public UIButton _createButton;

	public UIButton _backButton;

	public static GameCenterLobbyController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		UiUtils.Wire(_createButton, this, "OnCreateRoom", "IDS_CREATE_ROOM");
		UiUtils.Wire(_backButton, this, "OnBack", "IDS_BUTTON_BACK");
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Show()
	{
		_message.Text = LanguageTextManager.GetString("IDS_INVITE_LOBBY_TIPS");
	}

	/// <summary>
	/// A host picks its server region first; ServerCfgController.OnOK then comes back to
	/// DoToCreateGCRoom.
	/// </summary>
	void OnCreateRoom()
	{
		if (!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected)
		{
			HomeUIController.Instance.DoGoToServerSelect();
			return;
		}
		DoToCreateGCRoom();
	}

	/// <summary>
	/// Hosting starts with the level: the tower and level select follow, and the level picked
	/// there creates the closed room (NetworkManager.LaunchServer in invitation mode).
	/// </summary>
	public void DoToCreateGCRoom()
	{
		NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE;
		NetworkManager.Instance._isGCHost = true;
		HomeUIController.Instance.GoToStageSelect();
	}

	void OnBack()
	{
		HomeUIController.Instance.GoToHome();
	}
}
