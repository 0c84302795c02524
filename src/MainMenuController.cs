/*
 * Drives the home-screen main menu: it localises and wires the menu buttons, shows quest, skill,
 * title and promotion badges, and counts down the daily mission timer. Awake builds the two
 * PromotionUI groups and works out the panel slide speed, Start registers those groups and wires
 * every button, and OnDestroy unregisters them again. The story, battle and quest buttons open
 * sub-panels; opening one slides its transform from the single panel's start x to the stop x, and
 * Update moves it each frame. When PGSNetworkManager.UsingPGS is set, Start also loads the
 * ASocial.PlayGameServices sign-in, sign-out and panel objects. Those objects stay in step through
 * the sign-in callbacks.
 */
using UnityEngine;
using LitJson;
using Zenmetor.Plugins;

public class MainMenuController : MonoBehaviour, CountDownCallBack
{
	#region singleton
	private static MainMenuController _instance = null;
	/// <summary>
	/// Falls back to a scene search only while _instance is null; Awake sets it and OnDestroy
	/// clears it, so the search only runs before Awake or after destruction.
	/// </summary>
	public static MainMenuController Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(MainMenuController)) as MainMenuController;
			}
			return _instance;
		}
	}
	#endregion

	#region Variables
    public GameObject _btnQuestExclamationGreen;
    public GameObject _btnQuestExclamationYellow;
	/// <summary>
	/// Looked up in Awake from the two exclamation GameObjects; CheckQuestTipState shows at most
	/// one of them.
	/// </summary>
	private PackedSprite _exclamationGreen;
    private PackedSprite _exclamationYellow;
    public PackedSprite _newQuestFlag;
    public PackedSprite _newRewanBtnFlag;
    public PackedSprite _rewardQuestFlag;
    public SpriteText _singlePlayerText;
    public SpriteText _multiPlayerText;
    public SpriteText _shopText;
    public SpriteText _inventoryText;
    public SpriteText _skillText;
    public SpriteText _questText;
    public TimerController _pvpTimer;
    public SpriteText _pvpTimerText;
    public SpriteText _missionText;
    public SpriteText _rewanText;
    public UIButton _missionBtn;
    public UIButton _rewanBtn;
    public SpriteBase _newSkillAlertIcon;
    public PackedSprite _gamecenterIcon;
    public PackedSprite _singleGameCenterIcon;
    public UIButton _iCloudButton;
    public UIStateToggleBtn _storyBtn;
    public UIStateToggleBtn _multiplayerBtn;
    public UIStateToggleBtn _questBtn;
    public UIButton _multiBtnLobby;
    public UIButton _multiBtnGameCenter;
    public UIButton _singleLobby;
    public UIButton _singleGameCenter;
    public UIButton _singlePlayerBtn;
    public PackedSprite _singlePlayerDoubleCoinBG;
    public PackedSprite _multiPlayerDoubleCoinBG;
    public PackedSprite _singlePlayerDoubleXpBG;
    public PackedSprite _multiPlayerDoubleXpBG;
    public PackedSprite _singlePlayerDoubleCoinFlash;
    public PackedSprite _multiPlayerDoubleCoinFlash;
    public PackedSprite _singlePlayerDoubleXpFlash;
    public PackedSprite _multiPlayerDoubleXpFlash;
	public SpriteText _singlePlayerDoubleCoinText;
	public SpriteText _multiPlayerDoubleCoinText;
	public SpriteText _singlePlayerDoubleXpText;
	public SpriteText _multiPlayerDoubleXpText;

    public UIButton _dragonTitleButton;
    public SpriteText _dragonTitleButtonText;
    public PackedSprite _dragonTitleNewIcon;
		
	public SpriteBase _dailyMissionTip;
    public SpriteBase _dailyMissionFlash;
	public SpriteText _dailyMissionText;
	
	public Transform _singleTrans;
	public Transform _multiTrans;
	public Transform _missionTrans;
	public Transform _stopTrans;
	/// <summary>
	/// Seconds a sub-panel takes to slide from the single panel's start x to _stopTrans; Awake
	/// divides the distance by it to get _speed, so it must not be zero.
	/// </summary>
	public float _showPanelTime = 0.5f;
	
	/// <summary>
	/// Each PromotionUI groups the single- and multiplayer flags and texts of one promotion kind,
	/// so PromotionManager can show or hide them together.
	/// </summary>
	private PromotionUI _xpPromotion;
	private PromotionUI _coinPromotion;
    /// <summary>
    /// Fraction of a second left before _dailyCountSeconds drops by one; Update refills it by whole
    /// seconds.
    /// </summary>
    private float _dailyCountDownTimer = 1;
    private int _dailyCountSeconds = 0;
    private string _countDownStr;
    /// <summary>
    /// The Play services objects below stay null unless PGSNetworkManager.UsingPGS held during
    /// Start.
    /// </summary>
    private GameObject gPlusPanel = null;
    private bool gPlusPanelShowing = false;
    /// <summary>
    /// The sign-in/out button inside gPlusPanel, whose text flips between the sign-in and sign-out
    /// strings; googlePlusSigInBtn and googlePlusSignOutBtn are the two options-bar buttons, and
    /// only one of them is visible at a time.
    /// </summary>
    private UIButton realSignInBtn = null;
	private UIButton googlePlusSigInBtn = null;
    private UIButton googlePlusSignOutBtn = null;
	
	/// <summary>
	/// Slide state: _oldX is the start x, _speed the signed units per second, _selectTrans the
	/// panel currently moving (null when none), _lastTime the real time of the previous frame.
	/// </summary>
	private float _oldX = 0.0f;
	private float _speed = 0.0f;
	private Transform _selectTrans = null;
	private float _lastTime = 0.0f;
	#endregion
	
	private void Awake()
    {
		// Set before anything else so other scripts reach this object through Instance without the
		// scene search.
		_instance = this;
        _exclamationGreen = _btnQuestExclamationGreen.GetComponent<PackedSprite>();
        _exclamationYellow = _btnQuestExclamationYellow.GetComponent<PackedSprite>();
		
		// to check promotion
		_xpPromotion = new PromotionUI();
		// Each flag and text is added once here; Start hands the group to PromotionManager and
		// OnDestroy takes it back.
		_xpPromotion.addFlag(_singlePlayerDoubleXpFlash);
		_xpPromotion.addFlag(_singlePlayerDoubleXpBG);
		_xpPromotion.addText(_singlePlayerDoubleXpText);
		_xpPromotion.addFlag(_multiPlayerDoubleXpBG);
		_xpPromotion.addFlag(_multiPlayerDoubleXpFlash);
		_xpPromotion.addText(_multiPlayerDoubleXpText);
		
		_coinPromotion = new PromotionUI();
		_coinPromotion.addFlag(_singlePlayerDoubleCoinFlash);
		_coinPromotion.addFlag(_singlePlayerDoubleCoinBG);
		_coinPromotion.addText(_singlePlayerDoubleCoinText);
		_coinPromotion.addFlag(_multiPlayerDoubleCoinBG);
		_coinPromotion.addFlag(_multiPlayerDoubleCoinFlash);
		_coinPromotion.addText(_multiPlayerDoubleCoinText);

        // Speed is signed: with start x 200, stop x 0 and 0.5 s, _speed is -400 units per second.
        _oldX = _singleTrans.localPosition.x;
        float distance = _stopTrans.localPosition.x - _oldX;
		_speed = distance / _showPanelTime;
        
        //set default pvp lobby timer text
        _pvpTimerText.Text = "--:--:--";
	}
	
    /// <summary>
    /// Timer callback: resets the lobby timer text to the placeholder and asks PvPManager for a
    /// fresh rank time.
    /// </summary>
    public void onCountDownTimeUp(TimerController sender, int passTime)
    {
        _pvpTimerText.Text = "--:--:--";
		PvPManager.Instance.requestRankTime();
    }
	
	private void OnDestroy()
	{		
		// Unregistering here pairs with the addUI calls in Start, so PromotionManager keeps no
		// groups from a destroyed menu.
		StopAllCoroutines();
		
        _instance = null;
		
		PromotionManager.Instance.XPPromotion.removeUI(_xpPromotion);
		PromotionManager.Instance.CoinPromotion.removeUI(_coinPromotion);
	}
	
	void Start()
   {
       // Registration happens in Start rather than Awake, so the PromotionManager singleton is
       // fetched only after all objects have run Awake.
       PvPManager.Instance.startRankTimer();
		
		//to check promotion
		PromotionManager.Instance.XPPromotion.addUI(_xpPromotion);
		PromotionManager.Instance.CoinPromotion.addUI(_coinPromotion);
		
		_dailyMissionText.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
		_dragonTitleButtonText.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");
		
        // The +0.1 stops float truncation from losing a point: a ratio of 1.5 gives 150.1, cast to
        // 150, text " x150%"; a ratio stored a hair under 1.1 still yields 110.
        string ratioText = " x" + (int)(PromotionManager.Instance.CoinPromotion._ratio * 100 + 0.1) + "%";
		_singlePlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_NAME_COINS_PROMOTION") + ratioText;
		_multiPlayerDoubleCoinText.Text = LanguageTextManager.GetString("IDS_NAME_COINS_PROMOTION") + ratioText;
		
		ratioText = " x" + (int)(PromotionManager.Instance.XPPromotion._ratio * 100 + 0.1) + "%";
		_singlePlayerDoubleXpText.Text = LanguageTextManager.GetString("IDS_EXP") + ratioText;
		_multiPlayerDoubleXpText.Text = LanguageTextManager.GetString("IDS_EXP") + ratioText;

		_singlePlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_STORY");
		_multiPlayerText.Text = LanguageTextManager.GetString("IDS_BUTTON_BATTLE");
		_shopText.Text = LanguageTextManager.GetString("IDS_BUTTON_SHOP");
		_inventoryText.Text = LanguageTextManager.GetString("IDS_BUTTON_INVENTORY");
		_skillText.Text = LanguageTextManager.GetString("IDS_SKILL");
		_questText.Text = LanguageTextManager.GetString("IDS_QUEST");
	    _missionText.Text = LanguageTextManager.GetString("IDS_QUEST");
        _rewanText.Text = LanguageTextManager.GetString("IDS_DRAGON_POINT_TITLE");
	    // Buttons call their handler by name on the given script, so every methodToInvoke string
	    // must match a method here or on HomeUIController; renaming one of them silently breaks
	    // its button.
	    _missionBtn.scriptWithMethodToInvoke = HomeUIController.Instance;
	    _missionBtn.methodToInvoke = "GoToQuest";
	    _rewanBtn.scriptWithMethodToInvoke = this;
	    _rewanBtn.methodToInvoke = "GoToDragonTitle";
        _iCloudButton.scriptWithMethodToInvoke = this;
        _iCloudButton.methodToInvoke = "GoToiCloud";
        _dragonTitleButton.scriptWithMethodToInvoke = HomeUIController.Instance;
        _dragonTitleButton.methodToInvoke = "GoToMBox";

	    _multiplayerBtn.scriptWithMethodToInvoke = this;
	    _multiplayerBtn.methodToInvoke = "OnClick_PVP";
		// Toggle state 1 is the closed look for the story, battle and quest buttons;
		// hideMultiPanel, hideSinglePanel and hideMissionPanel set 1 when hiding and 0 when
		// showing.
		_multiplayerBtn.SetToggleState(1);
        _questBtn.scriptWithMethodToInvoke = this;
        _questBtn.methodToInvoke = "onClickQuest";
        _questBtn.SetToggleState(1);
		// Hidden at start; onClickQuest and hideMissionPanel read _rewanBtn.IsHidden() as the
		// open/closed state of the whole quest panel.
		_rewanBtn.Hide(true);
		

	    _storyBtn.scriptWithMethodToInvoke = this;
	    _storyBtn.methodToInvoke = "OnClick_Story";
		_storyBtn.SetToggleState(1);
		

		_multiBtnLobby.Text = LanguageTextManager.GetString("IDS_PVP_LOBBY");
		_multiBtnLobby.scriptWithMethodToInvoke = this;
		_multiBtnLobby.methodToInvoke = "gotoPvPLobby";
		// All sub-panel buttons start hidden; OnClick_PVP, OnClick_Story and onClickQuest reveal
		// them.
		_multiBtnLobby.Hide(true);
		

		_multiBtnGameCenter.Text = LanguageTextManager.GetString("IDS_PVP_PRACTICE_LOBBY");
		_multiBtnGameCenter.scriptWithMethodToInvoke = this;
		_multiBtnGameCenter.methodToInvoke = "gotoPvPGameCenter";
		_multiBtnGameCenter.Hide(true);
		

		_singlePlayerBtn.Text = LanguageTextManager.GetString("IDS_BUTTON_SINGLE_PLAY");
		_singlePlayerBtn.scriptWithMethodToInvoke = HomeUIController.Instance;
		_singlePlayerBtn.methodToInvoke = "GoToSinglePlay";
		_singlePlayerBtn.Hide(true);
		

		_singleLobby.Text = LanguageTextManager.GetString("IDS_BUTTON_MULTI_PLAY");
		_singleLobby.scriptWithMethodToInvoke = this;
        _singleLobby.methodToInvoke = "OnClick_Multiplayer_Android";
		_singleLobby.Hide(true);

		
		_singleGameCenter.Text = LanguageTextManager.GetString("IDS_GAMECENTER_ANDROID");
		_singleGameCenter.scriptWithMethodToInvoke = HomeUIController.Instance;
		_singleGameCenter.methodToInvoke = "GoToGCLobby";
		_singleGameCenter.Hide(true);

        _singleGameCenterIcon.Hide(true);
        _gamecenterIcon.Hide(true);

        if (PGSNetworkManager.UsingPGS)
        {
            // Takes the second child of this object as the parent of the options buttons, looks up
            // "OptionButton" under it, and places the new buttons 135 units to its right.
            Transform optionsParent = this.gameObject.transform.GetChild(1);

            GameObject options = optionsParent.gameObject.transform.Find("OptionButton").gameObject;
            GameObject googlePlusBtn = GetButtonGO("gPlusSignOutBtn");
			googlePlusSignOutBtn = googlePlusBtn.GetComponent<UIButton>();
			googlePlusSignOutBtn.scriptWithMethodToInvoke = this;
            // The sign-in and sign-out buttons share one position; ToggleButtonVisibility keeps
            // just one of them active, so they never overlap on screen.
            googlePlusBtn.transform.parent = optionsParent;
            googlePlusBtn.transform.position = new Vector3(options.transform.position.x+135, options.transform.position.y, options.transform.position.z);

			googlePlusBtn = GetButtonGO("gPlusSignInBtn");
			googlePlusSigInBtn = googlePlusBtn.GetComponent<UIButton>();
			googlePlusSigInBtn.scriptWithMethodToInvoke = this;
			googlePlusBtn.transform.parent = optionsParent;
			googlePlusBtn.transform.position = new Vector3(options.transform.position.x+135, options.transform.position.y, options.transform.position.z);

            gPlusPanel = GetButtonGO("gPlusPanel");
            // The panel opens 30 units left of and 82 units above the shared sign-in/out button
            // position and stays inactive until ShowGPlusPanel toggles it.
            gPlusPanel.transform.position = new Vector3(googlePlusBtn.transform.position.x-30, googlePlusBtn.transform.position.y + 82, googlePlusBtn.transform.position.z);
			gPlusPanel.SetActive (false);
			gPlusPanel.transform.parent = optionsParent;

			// For the three panel buttons only the target script is set here; each keeps the
			// method name it was loaded with.
			UIButton btn;
			btn = gPlusPanel.transform.Find("launchLeaderboardsBtn").GetComponent<UIButton>();
			btn.scriptWithMethodToInvoke = this;
			btn.Text = LanguageTextManager.GetString("IDS_LEADERBOARDS");
			
			btn = gPlusPanel.transform.Find("launchAchievementsBtn").GetComponent<UIButton>();
			btn.scriptWithMethodToInvoke = this;
			btn.Text = LanguageTextManager.GetString("IDS_ACHIEVEMENTS");

			btn = gPlusPanel.transform.Find("SignInBtn").GetComponent<UIButton>();
			btn.scriptWithMethodToInvoke = this;
			if(ASocial.PlayGameServices.IsSignedIn) {
				btn.Text = LanguageTextManager.GetString("IDS_SIGN_OUT");
				
				GameObject signOutBtnLabelGO = googlePlusSignOutBtn.gameObject.transform.FindChild("label").gameObject;
				if (signOutBtnLabelGO != null)
				{
					SpriteText signOutLabelSpriteText  = signOutBtnLabelGO.GetComponent<SpriteText>();

                    if (!string.IsNullOrEmpty(ASocial.PlayGameServices.GetDisplayName()))
                    {
						signOutLabelSpriteText.Text = "[" + ASocial.PlayGameServices.GetDisplayName () + "]";
                    }
                    else
                    {
                        signOutLabelSpriteText.Text = LanguageTextManager.GetString("IDS_DISPLAY_NAME");
                    }

					// Puts the label's centre at button x + label width/2 + button width/2 + 10;
					// with button x 100, width 40 and label width 60 that is 160, so a centred
					// label starts 10 units right of the button edge.
					signOutLabelSpriteText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x+signOutLabelSpriteText.GetWidth(signOutLabelSpriteText.Text)/2+googlePlusSigInBtn.width/2+10, 
                                                                                 signOutBtnLabelGO.transform.position.y, 
                                                                                 signOutBtnLabelGO.transform.position.z);
				}				
			}
			else {
				btn.Text = LanguageTextManager.GetString("IDS_SIGN_IN");

				GameObject signInBtnLabelGO = googlePlusSigInBtn.gameObject.transform.FindChild("label").gameObject;
				if (signInBtnLabelGO != null)
				{
					SpriteText signInLabelSpriteText  = signInBtnLabelGO.GetComponent<SpriteText>();
					signInLabelSpriteText.Text = "["+LanguageTextManager.GetString("IDS_SIGN_IN")+"]";

					// Same placement as the sign-out label but with no 10-unit gap, so the label
					// begins right at the button's right edge.
					signInLabelSpriteText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x+signInLabelSpriteText.GetWidth(signInLabelSpriteText.Text)/2+googlePlusSigInBtn.width/2, 
                                                                                 signInBtnLabelGO.transform.position.y, 
                                                                                 signInBtnLabelGO.transform.position.z);
				}				
			}
			realSignInBtn = btn;
			
			// Unsupported devices hide both options-bar buttons; otherwise the current sign-in
			// state picks which one shows.
			if(!ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice()) {
				ToggleButtonVisibility(googlePlusSigInBtn, false);
				ToggleButtonVisibility(googlePlusSignOutBtn, false);
			}
			else if (ASocial.PlayGameServices.IsSignedIn) {
				ToggleButtonVisibility(googlePlusSigInBtn, false);
				ToggleButtonVisibility(googlePlusSignOutBtn, true);
			}
			else {
				ToggleButtonVisibility(googlePlusSigInBtn, true);
				ToggleButtonVisibility(googlePlusSignOutBtn, false);
			}
        }

	    // Missions are refreshed and checked before the quest badge and daily timer read them.
	    MissionManager.Instance.setAllCurrentMission();
	    MissionManager.Instance.CheckMission();
		CheckQuestTipState();
		CheckNewSkillTip();
		CheckDailyQuest();
	    CheckICloudButton();
        CheckDragonTitleTip();

        // Seeds the real-time clock so the first Update sees a small delta instead of the whole
        // time since startup.
        _lastTime = Time.realtimeSinceStartup;
	}

    /// <summary>
    /// Hides every quest badge first, then shows one set: new-mission badges win over reward badges
    /// when both apply. Nothing changes when MissionManager has no instance.
    /// </summary>
    public void CheckQuestTipState()
    {
        if (MissionManager.Instance != null)
        {
	        _exclamationGreen.Hide(true);
	        _exclamationYellow.Hide(true);
	        _newQuestFlag.Hide(true);
	        _rewardQuestFlag.Hide(true);

            if (MissionManager.Instance.HasNewMission())
            {
				_exclamationGreen.Hide(false);
				_newQuestFlag.Hide(false);
            }
            else if (MissionManager.Instance.HasCanGetRewardMission())
            { 
				_exclamationYellow.Hide(false);
				_rewardQuestFlag.Hide(false);
            }
        }
    }
	
	/// <summary>
	/// Toggle: if the quest panel is open it closes; otherwise it opens and slides in from the
	/// start x.
	/// </summary>
	private void onClickQuest()
	{
		bool bToHide = !_rewanBtn.IsHidden();
		_questBtn.SetState(bToHide ? 1 : 0);
		hideMissionPanel(bToHide);
		if(!bToHide)
		{
			startShowPanel(_missionTrans);
		}
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
	}
	
    /// <summary>
    /// Reloads the remaining daily mission seconds and restarts the one-second tick so Update
    /// counts from the new value.
    /// </summary>
    public void CheckDailyQuest()
    {
        if (MissionManager.Instance != null)
        {
	        bool allDailyClaimed = !MissionManager.Instance.hasDailyQuest();

 	        _dailyCountSeconds = MissionManager.Instance.getDailyMissionTime();
			_dailyCountDownTimer = 1;
	        convertToTimerString(_dailyCountSeconds);
        }
    }
	
	public void setTimerText()
	{
        // Picks the tournament-start text while PvPManager reports the rank closed, otherwise the
        // lobby text.
        _dailyMissionText.Text = LanguageTextManager.GetString(PvPManager.Instance.IsRankClose ? "IDS_PVP_TOURNAMENT_START" : "IDS_PVP_LOBBY");
	}
	
    public void CheckNewSkillTip()
    {
         if (GameManager.Instance.IsShowNewSkillUpgradeTip())
         {
             _newSkillAlertIcon.Hide(false);
         }
         else
         {
             _newSkillAlertIcon.Hide(true);
         }
    }

    public void CheckDragonTitleTip()
    {
        if (GameManager.Instance.IsAnyTitleUnAwarded())
        {
            _dragonTitleNewIcon.Hide(false);
            _newRewanBtnFlag.Hide(false);
		} 
		else
		{
            _dragonTitleNewIcon.Hide(true);
            _newRewanBtnFlag.Hide(true);
		}
    }
	
	public void GoToiCloud()
	{
		HomeUIController.Instance.GoToICloud();
	}
    public void GoToDragonTitle()
    {
        HomeUIController.Instance.GoToDragonTitle();
    }
    /// <summary>
    /// When the platform lacks iCloud support the button is both disabled and hidden, so it cannot
    /// be pressed.
    /// </summary>
    public void CheckICloudButton()
    {
        if (PluginICloud.IsSystemSupport)
        {
            _iCloudButton.controlIsEnabled = true;
            _iCloudButton.Hide(false);
            
        }
        else
        {
            _iCloudButton.controlIsEnabled = false;
            _iCloudButton.Hide(true);
        }
    }
	
	private void Update()
    {
        // Uses real time, so the countdown keeps pace even when Time.timeScale is changed.
        float dtTime = Time.realtimeSinceStartup - _lastTime;
        _lastTime = Time.realtimeSinceStartup;
		
		_dailyCountDownTimer -= dtTime;
		if (_dailyCountDownTimer <= 0)
        {
			// Catches up whole seconds after a long frame: a 2.3 s stall takes the timer from 1 to
			// -1.3, the loop runs twice to 0.7, and two seconds come off the count.
			while(_dailyCountDownTimer <= 0) {
				_dailyCountDownTimer++;
				_dailyCountSeconds--;
			}
			// When the count reaches zero, MissionManager gets a refresh check and supplies a new
			// total before the text is rebuilt.
			if(_dailyCountSeconds <= 0) {
				MissionManager.Instance.checkRefreash();
				_dailyCountSeconds = MissionManager.Instance.getDailyMissionTime();
			}
	        convertToTimerString(_dailyCountSeconds);
	    }
        if (_selectTrans != null)
        {
            Vector3 newPos = new Vector3(_selectTrans.localPosition.x, _selectTrans.localPosition.y, _selectTrans.localPosition.z);
            // Arrival test is x at or below the stop x, which fits a slide toward smaller x; the
            // panel is snapped exactly onto the stop x and the slide ends.
            if (newPos.x <= _stopTrans.localPosition.x )
            {
				newPos.x = _stopTrans.localPosition.x;
				_selectTrans.localPosition = newPos;
				_selectTrans = null;
            }
            else
            {
                // Moves by _speed times the scaled frame delta, so at 60 fps and -400 units per
                // second each frame moves about 6.7 units.
                newPos.x += _speed * Time.deltaTime;
				_selectTrans.localPosition = newPos;
            }
        }
    }
    /// <summary>
    /// Formats hours and minutes only; 3725 seconds gives 1 hour, 125 left, 2 minutes, "01:02". The
    /// leftover seconds are dropped, and the string is cached for getCountDownStr.
    /// </summary>
    private string convertToTimerString(int seconds)
    {
        int hours = seconds / ( 3600);
        seconds = seconds % (3600);
        int minutes = seconds / 60;
        _countDownStr = string.Format("{0:D2}:{1:D2}", hours, minutes);
        return _countDownStr;
    }
    public int getCountDownSecond()
    {
        return _dailyCountSeconds;
    }

    public string getCountDownStr()
    {
        return _countDownStr;
    }

    public void OnClick_Multiplayer()
    {
       HomeUIController.Instance.GoToLobby();
    }

    /// <summary>
    /// Enters the lobby only when sign-in checks pass and the player is already signed in; a fresh
    /// prompt alone does not enter.
    /// </summary>
    private void OnClick_Multiplayer_Android()
    {
		if(!AttemptSignIn()) {
			return;
		}

		if (ASocial.PlayGameServices.IsSignedIn) {
	       HomeUIController.Instance.GoToLobby();
		}
    }

	/// <summary>
	/// Hides or shows the two battle buttons together and sets the battle toggle to match.
	/// </summary>
	public void hideMultiPanel(bool isHide)
	{
		_multiBtnLobby.Hide(isHide);
		_multiplayerBtn.SetToggleState(isHide?1:0);
		_multiBtnGameCenter.Hide(isHide);
	}
	
	public void hideSinglePanel(bool isHide)
	{
		_singleLobby.Hide(isHide);
		_singlePlayerBtn.Hide(isHide);
		_storyBtn.SetToggleState(isHide?1:0);
	}
	
	/// <summary>
	/// The early return when already in the requested state keeps the ±500 z shifts paired, so the
	/// mission transform never drifts by repeated hides or shows.
	/// </summary>
	public void hideMissionPanel(bool isHide)
	{
		if(_rewanBtn.IsHidden() == isHide)
		{
			return;
		}
		_rewanBtn.Hide(isHide);
		_missionBtn.Hide(isHide);
		_questBtn.SetToggleState(isHide?1:0);
		
		_missionTrans.Translate(0,0,isHide?-500:500);
	}
	
	/// <summary>
	/// Puts the panel at the start x, keeping y and z, and hands it to Update for the slide.
	/// </summary>
	private void startShowPanel(Transform trans)
	{
		Vector3 newPos = new Vector3(_oldX, trans.localPosition.y, trans.localPosition.z);
		trans.localPosition = newPos;
		_selectTrans = trans;
	}
	
	private void CloseErrorMessage()
	{
		PopupManager.Instance.Close();
	}
	
	/// <summary>
	/// Story and battle panels exclude each other: opening battle always closes the story panel,
	/// and pressing it flags PvP as enabled.
	/// </summary>
	public void OnClick_PVP()
	{
		bool bToHide = !_multiBtnLobby.IsHidden();
		_multiplayerBtn.SetState(bToHide?1:0);
		hideMultiPanel(bToHide);
		if(!bToHide)
		{
			startShowPanel(_multiTrans);
		}
		hideSinglePanel(true);
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		
		//to enable PvP
		NetworkManager.Instance.IsPVPEnabled = true;
	}

    /// <summary>
    /// No network or no Play services support shows an OK popup and returns false. Otherwise a
    /// player not yet signed in gets the sign-in prompt, and the result is the sign-in state right
    /// after that call.
    /// </summary>
    private bool AttemptSignIn()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ButtonConfig button = new ButtonConfig();
            button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
            button.script = this;
            button._method = "CloseErrorMessage";
            PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET_ANDROID"), string.Empty, string.Empty, null, null, button, null, null);  
            return false;
        }

		if(!ASocial.PlayGameServices.IsPlayServicesSupportedOnDevice()) {
			ButtonConfig button = new ButtonConfig ();
			button._text = LanguageTextManager.GetString ("IDS_BUTTON_OK");
			button.script = this;
			button._method = "CloseErrorMessage";
			PopupManager.Instance.ShowPopup (string.Empty, LanguageTextManager.GetString ("IDS_G_SI_REQUIRED"), string.Empty, string.Empty, null, null, button, null, null);  
			return false;
		}

		if (!ASocial.PlayGameServices.IsSignedIn) {
			 ASocial.PlayGameServices.DisplaySignInPrompt();
		}
		return ASocial.PlayGameServices.IsSignedIn;
    }

   public void gotoPvPLobby()
   {
		if(!AttemptSignIn()) {
			return;
		}

		PluginManager.Instance.trackPressPvP(false);
	
	    // A missing key counts as online; a stored value other than 1 blocks entry with the
	    // server-down message.
	    if(PlayerPrefs.HasKey("isPvPServerOnLine") && PlayerPrefs.GetInt("isPvPServerOnLine") != 1)
	    {
	        PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_SERVER_DOWN")); 
			return;
	    }
	
	    // An invalid player profile also blocks entry, before PvPManager is asked to enter the
	    // lobby.
	    if (!GameManager.Instance.PlayerProfile.IsValid)
	    {
	         PopupManager.Instance.showMessClosePopup(LanguageTextManager.GetString("IDS_PVP_PRACTICE_HINT_JB"));
			 return;
	    }
	    
		PvPManager.Instance.enterPvPLobby();
   }
	
	public void gotoPvPGameCenter()
	{
		if(!AttemptSignIn()) {
			return;
		}

		// true marks the practice path here; gotoPvPLobby passes false.
		PluginManager.Instance.trackPressPvP(true);
		HomeUIController.Instance.GotoPVPLobbyPractice(true);
	}

    /// <summary>
    /// Mirror of OnClick_PVP: opens or closes the story panel, always closes the battle panel, and
    /// flags PvP as disabled.
    /// </summary>
    public void OnClick_Story()
    {
		bool bToHide = !_singleLobby.IsHidden();
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		_storyBtn.SetState(bToHide?1:0);
		hideSinglePanel(bToHide);
		if(!bToHide)
		{
			startShowPanel(_singleTrans);
		}
		hideMultiPanel(true);

        //to disable PvP
        NetworkManager.Instance.IsPVPEnabled = false;
    }

	private GameObject GetButtonGO(string prefabName)
	{
		// Loads the named resource and makes a new instance each call; a name that does not
		// resolve to a GameObject yields null.
		return Instantiate (Resources.Load(prefabName)) as GameObject;
	}

	/// <summary>
	/// Sets both the UI hidden flag and the GameObject's active state, so a hidden button also
	/// stops running.
	/// </summary>
	private void ToggleButtonVisibility(UIButton button, bool visible)
	{		
		button.Hide(!visible);
		button.gameObject.SetActive(visible);
	}

    private void googlePlus_SignOut()
    {
        Debug.Log("googlePlus_SignOut");

		ASocial.PlayGameServices.SignOut();
		
		// After signing out, the sign-in button returns with its bracketed label placed at the
		// button's right edge, as in Start.
		ToggleButtonVisibility(googlePlusSigInBtn, true);
		ToggleButtonVisibility(googlePlusSignOutBtn, false);

        GameObject signInBtnLabelGO = googlePlusSigInBtn.gameObject.transform.FindChild("label").gameObject;
        if (signInBtnLabelGO != null)
        {
            SpriteText signInLabelSpriteText = signInBtnLabelGO.GetComponent<SpriteText>();
            signInLabelSpriteText.Text = "[" + LanguageTextManager.GetString("IDS_SIGN_IN") + "]";

            signInLabelSpriteText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + signInLabelSpriteText.GetWidth(signInLabelSpriteText.Text) / 2 + googlePlusSigInBtn.width / 2,
                                                                         signInBtnLabelGO.transform.position.y,
                                                                         signInBtnLabelGO.transform.position.z);
        }			
	}

    /// <summary>
    /// Acts as a toggle: a signed-in player is signed out and the panel button text reverts.
    /// Otherwise sign-in starts, and the options button stays disabled until onGPlusSignInSuccess
    /// or onGPlusSignInFailed re-enables it.
    /// </summary>
    private void googlePlus_SignIn()
    {
        Debug.Log("googlePlus_SignIn");

        if(ASocial.PlayGameServices.IsSignedIn) {
			googlePlus_SignOut();
            realSignInBtn.Text = LanguageTextManager.GetString("IDS_SIGN_IN");
		}
		else {
			ASocial.PlayGameServices.SignIn();
			googlePlusSigInBtn.enabled = false;

		}
    }

	/// <summary>
	/// Clears HomeUIController's popup flag set in ShowGPlusPanel before closing, so other popups
	/// are not blocked.
	/// </summary>
	public void ClosePopup()
	{
		HomeUIController.Instance.isShowingAnyPopUp = false;
		PopupManager.Instance.Close();
	}

	/// <summary>
	/// With no network it raises the popup and leaves the panel state alone; otherwise each call
	/// flips the panel between shown and hidden.
	/// </summary>
	private void ShowGPlusPanel()
	{
		// no internet, no sign in/out.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("Not Connected to Internet");	
			
			string confirmMessage = LanguageTextManager.GetString("IDS_ICLOUD_REQUIRE_INTERNET");
			ButtonConfig button = new ButtonConfig();
			button._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
			button._method = "ClosePopup";
			button.script = this;
			HomeUIController.Instance.isShowingAnyPopUp = true;
			PopupManager.Instance.ShowPopup(string.Empty, confirmMessage, string.Empty, string.Empty, null, null, button, null, null);
		}
		else {
			Debug.Log("ShowGPlusPanel ");
			gPlusPanelShowing = !gPlusPanelShowing;
			gPlusPanel.SetActive(gPlusPanelShowing);
		}
	}

	private void ShowLeaderboards()
	{
		Debug.Log("ShowLeaderboards");

		ASocial.PlayGameServices.ShowLeaderboards();
	}

	private void ShowAchievements()
	{
		Debug.Log("ShowAchievements");
		
		ASocial.PlayGameServices.ShowAchievements();
	}

	/// <summary>
	/// Completes a sign-in: swaps to the sign-out button, re-enables the sign-in button, and labels
	/// the sign-out button with the display name in brackets, or the fallback text when the name is
	/// empty.
	/// </summary>
	public void onGPlusSignInSuccess()
    {
		ToggleButtonVisibility(googlePlusSigInBtn, false);
		ToggleButtonVisibility(googlePlusSignOutBtn, true);

		googlePlusSigInBtn.enabled = true;
		realSignInBtn.Text = LanguageTextManager.GetString("IDS_SIGN_OUT");

        GameObject signOutBtnLabelGO = googlePlusSignOutBtn.gameObject.transform.FindChild("label").gameObject;
        if (signOutBtnLabelGO != null)
        {
            SpriteText signOutLabelSpriteText = signOutBtnLabelGO.GetComponent<SpriteText>();

            if (!string.IsNullOrEmpty(ASocial.PlayGameServices.GetDisplayName()))
            {
                signOutLabelSpriteText.Text = "[" + ASocial.PlayGameServices.GetDisplayName() + "]";
            }
            else
            {
                signOutLabelSpriteText.Text = LanguageTextManager.GetString("IDS_DISPLAY_NAME");
            }

            // Positioned from the sign-in button's transform, valid because both buttons share one
            // position; it adds the same 10-unit gap as in Start.
            signOutLabelSpriteText.transform.position = new Vector3(googlePlusSigInBtn.transform.position.x + signOutLabelSpriteText.GetWidth(signOutLabelSpriteText.Text) / 2 + googlePlusSigInBtn.width / 2 + 10,
                                                                         signOutBtnLabelGO.transform.position.y,
                                                                         signOutBtnLabelGO.transform.position.z);
        }		
	}

	/// <summary>
	/// Only re-enables the button so the player can try again; the visible button and labels are
	/// left unchanged.
	/// </summary>
	public void onGPlusSignInFailed()
    {
		googlePlusSigInBtn.enabled = true;
	}
}
