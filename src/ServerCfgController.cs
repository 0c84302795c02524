/*
 * Lets the player choose a Photon server from the configured list and then continues to the
 * matching lobby. Awake builds one toggle button per PHOTON_SERVER_ADDRESS entry, labeled from
 * PHOTON_SERVER_NAME_IDS at the same index. Refresh marks the saved choice and any maintenance
 * notice. Tapping a button switches Photon's server address and stores its index in the player
 * profile. OnOK then routes by connection mode, or goes back home if the chosen server is under
 * maintenance.
 */
using UnityEngine;

public class ServerCfgController : MonoBehaviour {

	/// <summary>
	/// These values are the state indices passed to SetToggleState: 0 is on and 1 is off.
	/// </summary>
	public enum TOGGLE_STATE
	{
		ON = 0,
		OFF,
	}
	
	public SpriteText _message;
	public SpriteText _title;
	private UIStateToggleBtn[] _serverBtn;
	private SpriteText[] _onLineText;
	public UIButton _okButton;
	private UIScrollList _serverBtnlist;
	
	public GameObject _serverBtnPrefab;
	
	public string CurrentServerText
	{
		get{
			// Throws if the saved ServerAreaId is outside the button array; Refresh resets an
			// out-of-range id to 0.
			int index = GameManager.Instance.PlayerProfile.ServerAreaId;
			return _serverBtn[index].Text;
		}
	}
	
	// Use this for initialization
	void Awake() {
		
		_serverBtnlist = this.gameObject.GetComponentInChildren<UIScrollList>();
		if(_okButton != null)
		{
			_okButton.Text = LanguageTextManager.GetString("IDS_BUTTON_OK");
			_okButton.scriptWithMethodToInvoke = this;
			_okButton.methodToInvoke = "OnOK";
		}
		
		// The buttons are spread across the list's visible width minus 50 units.
		float spreadWidth = _serverBtnlist.viewableArea.x - 50f;
					
		//生成按钮数据
		_serverBtnlist.ClearList(true);
		int serverNum = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS.Length;
		_serverBtn = new UIStateToggleBtn[serverNum];
		
		_onLineText = new SpriteText[serverNum];
		float toggleWidth = 0.0f;
		for( int i = 0; i < serverNum; ++i) {
			GameObject button = Instantiate(_serverBtnPrefab) as GameObject;
			_serverBtn[i] = button.GetComponentInChildren<UIStateToggleBtn>();
			
			SpriteText[] labels = button.GetComponentsInChildren<SpriteText>();
			foreach(SpriteText label in labels)
			{
				if(label.gameObject.name == "onLine")
				{
					_onLineText[i] = label;
				}
			}
			
			
			_serverBtn[i].Text = LanguageTextManager.GetString(GameManager.Instance.LateGameConst.PHOTON_SERVER_NAME_IDS[i]);
			
			toggleWidth = _serverBtn[i].width;
			
			//根据自身参数，确定显示效果，如果只有一个服务器，这里不起任何效果
			if(serverNum > 1)
			{
				// This gap makes the buttons fill the width evenly. For example, a spread of 450
				// with 3 buttons of width 100 gives (450 - 300) / 2 = 75. It is skipped for a
				// single button, where the divisor would be zero.
				_serverBtnlist.itemSpacing =  (spreadWidth - serverNum*toggleWidth)/(serverNum - 1);
			}
			
			_serverBtnlist.AddItem(button);
		}
		_serverBtnlist.SetupCameraAndSizes();
		
		for(int i = 0; i < _serverBtn.Length; i++)
		{
			_serverBtn[i].AddInputDelegate(OnSelectServer);
		}
		
		
		_title.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT");
		_message.Text = LanguageTextManager.GetString("IDS_SERVER_SELECT_TIPS");
		Refresh();	//设置自动选择，如果用户没有选择过，那么选择第一个
	}
	
	void OnDestroy()
	{
		_serverBtnlist = null;
		_serverBtn = null;
		
	}

	
	//按照当前状态刷新显示
	public void Refresh() {
		
		
		float toggleWidth = 0.0f;
		float spreadWidth = _serverBtnlist.viewableArea.x - 50f;
		string onLineStatus = string.Empty;
		// The saved status string holds one character per server, where '1' means online and any
		// other character shows the maintenance notice. It must be at least as long as the button
		// list.
		if(PlayerPrefs.HasKey("isServerOnLine")) {
			onLineStatus = PlayerPrefs.GetString("isServerOnLine");
		}
		
		for(int i = 0; i < _serverBtn.Length; i++)
		{
			_serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);
			toggleWidth = _serverBtn[i].width;
			
			if(!string.IsNullOrEmpty(onLineStatus))
			{
				_onLineText[i].Text = onLineStatus[i] == '1' ? 
										string.Empty : 
										LanguageTextManager.GetString("IDS_SERVER_IN_MAINTENANCE");
			}
			else
			{
				_onLineText[i].Text = string.Empty;
			}
			
			if(_serverBtn.Length > 1)
			{
				_serverBtnlist.itemSpacing =  (spreadWidth - _serverBtn.Length * toggleWidth)/(_serverBtn.Length - 1);
			}
		}
		
		// With no earlier choice, or with a saved index past the end of the list, server 0 is
		// switched on and saved.
		if(!GameManager.Instance.PlayerProfile.ServerAreaHaveSelected) //用户没有选择过
		{
			//默认选择第一个
			_serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
			GameManager.Instance.PlayerProfile.ServerAreaId = 0;
		}
		else	//被选择过
		{
			int index = GameManager.Instance.PlayerProfile.ServerAreaId;
			if(index < _serverBtn.Length)
			{
				_serverBtn[index].SetToggleState((int)TOGGLE_STATE.ON);
			}
			else
			{
				_serverBtn[0].SetToggleState((int)TOGGLE_STATE.ON);
				GameManager.Instance.PlayerProfile.ServerAreaId = 0;
			}
		}
		
	}
	/// <summary>
	/// 无用
	/// </summary>
	public void Hide() {
		
	}
	
	//重新检查并创建连接
	void OnOK() {
		
		GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;
		
		
		// A non-empty online label means the chosen server is under maintenance, so the player
		// goes home instead of to a lobby; the choice is still marked as selected.
		if( !string.IsNullOrEmpty(_onLineText[GameManager.Instance.PlayerProfile.ServerAreaId].Text) )
		{
			HomeUIController.Instance.GoToHome();
			return;	
		}
			
		
		// PvP is checked before the connection mode. Pure Photon mode goes to the normal lobby,
		// and any other mode goes to Game Center room creation.
		if(NetworkManager.Instance.IsPVPEnabled)
		{
			if(PvPManager.Instance.IsPractice)
			{
				HomeUIController.Instance.GotoPVPLobbyPractice(true);
			}
			else
			{
				HomeUIController.Instance.gotoPvPLobby();
			}
		}
		else if(NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE)
		{
			HomeUIController.Instance.GoToLobby();
		}
		else
		{
			GameCenterLobbyController.Instance.DoToCreateGCRoom();
		}
		
		
	}
	
	
	//然后直接跳转到创建多玩家房间游戏的界面
	void GoToCreateRoom(){
		Hide();
		RoomController.Instance.Clear();
	}
	
	public void OnSelectServer(ref POINTER_INFO ptr)
	{
		// Acts on release only. The tapped button's index selects an entry in
		// PHOTON_SERVER_ADDRESS, which becomes Photon's configured server address.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE)
		{
			UIStateToggleBtn tapped = (UIStateToggleBtn)ptr.targetObj;
			
			tapped.SetToggleState((int)TOGGLE_STATE.OFF);
			for(int i = 0; i < _serverBtn.Length; i++)
			{
				
				if(_serverBtn[i] != tapped)
				{
					_serverBtn[i].SetToggleState((int)TOGGLE_STATE.OFF);
				}
				else
				{
					SoundManager.Instance.PlaySoundEffect("ui_button_normal01"); 
					
					PhotonNetwork.PhotonServerSettings.ServerAddress = GameManager.Instance.LateGameConst.PHOTON_SERVER_ADDRESS[i];
					
					if(ConsoleManager.Instance)
						ConsoleManager.Instance.OutputToConsole("Switch ServerAddress to [" + PhotonNetwork.PhotonServerSettings.ServerAddress + "]",EW_OUTPUT_TYPE.NETWORK);
					
					// Saving the index and the selected flag here lets Refresh switch this button
					// back on later.
					GameManager.Instance.PlayerProfile.ServerAreaId = i;
					GameManager.Instance.PlayerProfile.ServerAreaHaveSelected = true;
					
				}

			}
			
			
		}
	}

}
