/*
 * Runs the in-combat pause menu: resume, music and sound toggles, an exit confirmation, and
 * one-time attack and defend buff purchases paid in hard currency at a possibly discounted price.
 * The window is never disabled. MoveIn puts it at its placed position, MoveOut mirrors its z, and
 * IsShowing reads that z, so the placed z must be positive. Buttons reach their handlers through
 * method-name strings set in Start. isShowingAnyPopUp tracks the exit popup, so Escape closes the
 * popup instead of resuming. While the window is shown, the buff price displays are registered
 * with the buff promotion and the hand control becomes the active input target.
 */
using UnityEngine;

public class PauseWindow : MonoBehaviour {
		
	public SpriteText _title;
	public UIButton _button1;
	public SpriteText _button1Text;
	public UIButton _button2;
	public SpriteText _button2Text;
	public UIButton _button3;
	public SpriteText _button3Text;
	public UIButton _button4;
	public SpriteText _button4Text;
	
	/// <summary>
	/// Placed position, captured in Start; MoveIn restores it and MoveOut negates its z.
	/// </summary>
	private Vector3 _oldPos = new Vector3 ();

    private string soundOn = string.Empty;
    private string soundOff = string.Empty;
    private string musicOn = string.Empty;
    private string musicOff = string.Empty;

    /// <summary>
    /// Set when the exit popup opens and cleared by No or Escape; Escape uses it to choose between
    /// closing the popup and resuming.
    /// </summary>
    public bool isShowingAnyPopUp = false;


    public SpriteText _buffTitle;
    public SpriteText _buffTip;

    public SpriteText _buffAttackTip;
    public SpriteText _buffAttackNumber;
    public SpriteText _buffAttackBuy;
    public SpriteText _buffAttackUsed;
    public UIButton _buffAttackButton;

    public SpriteText _buffDefendTip;
    public SpriteText _buffDefendNumber;
    public SpriteText _buffDefendBuy;
    public SpriteText _buffDefendUsed; 
    public UIButton _buffDefendButton;

    PromotionUI _promotionUIAtt;
    PromotionUI _promotionUIDef;

    public SpriteBase _saleOffBgAtt;
    public SpriteBase _saleOffFlashAtt;
    public SpriteText _saleOffTextAtt;

    public SpriteBase _saleOffBgDef;
    public SpriteBase _saleOffFlashDef;
    public SpriteText _saleOffTextDef;

    public HandControl _handControl;

    void Awake()
    {
        // Each price display starts from the base buff price; the sale text and flag sprites
        // attached below belong to these displays, which MoveIn registers with the buff promotion.
        _promotionUIAtt = new PromotionUI(GameManager.Instance.LateGameConst.AttackBuffPrice, 0f, false, _buffAttackNumber);
        _promotionUIDef = new PromotionUI(GameManager.Instance.LateGameConst.DefendBuffPrice, 0f, false, _buffDefendNumber);
        _promotionUIAtt._addtionStr = "# ";
        _promotionUIDef._addtionStr = "# ";
        _promotionUIAtt._offText = _saleOffTextAtt;
        _promotionUIAtt.addFlag(_saleOffBgAtt);
        _promotionUIAtt.addFlag(_saleOffFlashAtt);
        _promotionUIDef._offText = _saleOffTextDef;
        _promotionUIDef.addFlag(_saleOffBgDef);
        _promotionUIDef.addFlag(_saleOffFlashDef);
    }

	// Use this for initialization
	void Start () {
        _buffTitle.Text = LanguageTextManager.GetString("IDS_BUFF_TITLE");
        _buffTip.Text = LanguageTextManager.GetString("IDS_BUFF_TIP");
        _buffAttackTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_ATTACK_TIP"), GameManager.Instance.LateGameConst.AttackBuffEffect.ToString());
        _buffAttackBuy.Text = LanguageTextManager.GetString("IDS_BUFF_BUY");
        _buffAttackUsed.Text = LanguageTextManager.GetString("IDS_BUFF_USED");
        _buffDefendTip.Text = string.Format(LanguageTextManager.GetString("IDS_BUFF_DEFEND_TIP"), GameManager.Instance.LateGameConst.DefendBuffEffect.ToString());
        _buffDefendBuy.Text = LanguageTextManager.GetString("IDS_BUFF_BUY");
        _buffDefendUsed.Text = LanguageTextManager.GetString("IDS_BUFF_USED");
        _buffAttackUsed.Hide(true);
        _buffDefendUsed.Hide(true);

        // Disable buff potion in PVP
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            _buffAttackButton.controlIsEnabled = false;
            _buffDefendButton.controlIsEnabled = false;
        }

        // Handlers are looked up by name when clicked, so these strings must match the method
        // names exactly.
        _buffAttackButton.scriptWithMethodToInvoke = this;
        _buffAttackButton.methodToInvoke = "OnBuyAttackBuff";
        _buffDefendButton.scriptWithMethodToInvoke = this;
        _buffDefendButton.methodToInvoke = "OnBuyDefendBuff";


        // Captured before MoveOut below, which relies on it, so the window starts hidden with its
        // z mirrored.
        _oldPos = transform.position;
		_button1.scriptWithMethodToInvoke = this;
		_button1.methodToInvoke = "OnResume";
		_button2.scriptWithMethodToInvoke = this;

		_button2.methodToInvoke = "ShowExitConfirm";
		_button3.scriptWithMethodToInvoke = this;
		_button3.methodToInvoke = "ChangeMusic";
		_button4.scriptWithMethodToInvoke = this;
		_button4.methodToInvoke = "ChangeSound";
		
		_title.Text = LanguageTextManager.GetString("IDS_PAUSE_TITLE");
		_button1Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_RESUME");
		_button2Text.Text = LanguageTextManager.GetString("IDS_PAUSE_BUTTON_MAIN_MENU");
        // Composed once here; UpdateMusicAndSoundText only picks between these four strings.
        soundOn = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_ON");
        soundOff = LanguageTextManager.GetString("IDS_SOUND") + " " + LanguageTextManager.GetString("IDS_OFF");
        musicOn = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_ON");
        musicOff = LanguageTextManager.GetString("IDS_MUSIC") + " " + LanguageTextManager.GetString("IDS_OFF");

		UpdateMusicAndSoundText();
		MoveOut();
	}

    void updateInput()
    {
        // Acts on key release, and is ignored while the resurge window is up.
        if (Input.GetKeyUp(KeyCode.Escape) && !CombatController.Instance.isShowingResurgeWindow )
        {
            // Escape still works while a popup is showing.
            if (isShowingAnyPopUp)
            {
                isShowingAnyPopUp = false;
                // Re-pauses combat and closes only the popup; the pause window itself stays shown.
                CombatController.Instance.Pause();
                PopupManager.Instance.Close();
            }
            else if (IsShowing())
            {
                OnResume();
            }
        }
    }

    void Update()
    {
        // Escape handling stays off until the tutorial UI reports finished.
        if (TutorialManager.Instance.IsTutorialUIFInish)
        {
            updateInput();
        }
    }
    public void OnBuyAttackBuff()
    {
        // Base price, replaced by the scaled value only while the buff discount promotion is
        // within its time window.
        int _hcPrice = GameManager.Instance.LateGameConst.AttackBuffPrice;
        PromotionData _promotionAtt = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
        if (_promotionAtt.isInTime())
            _hcPrice = _promotionAtt.scaleInt(_hcPrice);
        // Affordability is checked against the profile's hard currency using the final, possibly
        // discounted, price.
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= _hcPrice)
        {
            // Deducts through the wallet, then records the same amount as spent in this combat.
            int redeemHCState = GWalletHelper.SubtractCurrency(_hcPrice, "DEBIT_IN_APP_PURCHASE", "Buy Attack Buff");
            
            CombatController.Instance.UseHcInGame(_hcPrice);

            // Deactivating the buy button and revealing the used label stops this window from
            // selling a second attack buff.
            _buffAttackButton.gameObject.SetActive(false);
            _buffAttackUsed.Hide(false);

            CombatController.Instance.PlayerController.AddPotionAttBuff();

            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME, PluginManager.HcConsumeType2.damageBuff, _hcPrice, GameManager.Instance.GetPlayerCount());
            PluginManager.Instance.trackInMissionAction("Damage_Used");
        }
        else
        {
            // With too little currency, the purchase popup opens instead and nothing is deducted.
            CombatController.Instance.GoIAPPopup();
        }
    }

    public void OnBuyDefendBuff()
    {
        // Same flow as OnBuyAttackBuff, with the defend price, buff and tracking names.
        int _hcPrice = GameManager.Instance.LateGameConst.DefendBuffPrice;
        PromotionData _promotionDef = PromotionManager.Instance.getPromotionData("Buff_potions_discount");
        if (_promotionDef.isInTime())
            _hcPrice = _promotionDef.scaleInt(_hcPrice);
        if (GameManager.Instance.PlayerProfile.CurrentHardCurrency >= _hcPrice)
        {
            int redeemHCState = GWalletHelper.SubtractCurrency(_hcPrice, "DEBIT_IN_APP_PURCHASE", "Buy Defend Buff");
            CombatController.Instance.UseHcInGame(_hcPrice);
            _buffDefendButton.gameObject.SetActive(false);

            _buffDefendUsed.Hide(false);
            CombatController.Instance.PlayerController.AddPotionDefBuff();

            PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME, PluginManager.HcConsumeType2.defenceBuff, _hcPrice, GameManager.Instance.GetPlayerCount());
            PluginManager.Instance.trackInMissionAction("Defense_Used");
        }
        else
        {
            CombatController.Instance.GoIAPPopup();
        }
    }

    void UpdateMusicAndSoundText()
    {
        // Labels mirror the current SoundManager flags, so call this after any toggle.
        if (SoundManager.Instance.EnableBGM)
        {
            _button3Text.Text = musicOn;
        }
        else
        {
            _button3Text.Text = musicOff;
        }

        if (SoundManager.Instance.EnableSFX)
        {
            _button4Text.Text = soundOn;
        }
        else
        {
            _button4Text.Text = soundOff;
        }
    }

    public void ChangeMusic()
    {
        SoundManager.Instance.EnableBGM = !SoundManager.Instance.EnableBGM;
        UpdateMusicAndSoundText();
        
        // Checked after the toggle, so the click plays only when music has just been turned on.
        if( SoundManager.Instance.EnableBGM )
        {
            SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
        }
    }

    public void ChangeSound()
    {
        SoundManager.Instance.EnableSFX = !SoundManager.Instance.EnableSFX;
        UpdateMusicAndSoundText();
        
        // Same rule for sound effects: no click when they have just been turned off.
        if ( SoundManager.Instance.EnableSFX )
        {
            SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
        }
    }

    public void ShowExitConfirm()
    {
        SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
        // Closes any open popup before showing the confirmation.
        PopupManager.Instance.Close();
        
        {
            isShowingAnyPopUp = true;
            ButtonConfig yesBtn = new ButtonConfig();
            yesBtn._text = LanguageTextManager.GetString("IDS_BUTTON_YES");
            yesBtn.script = this;
            // Yes and No both call back into this window by method name.
            yesBtn._method = "OnMainMenu";
            ButtonConfig noBtn = new ButtonConfig();
            noBtn._text = LanguageTextManager.GetString("IDS_BUTTON_NO");
            noBtn.script = this;
            noBtn._method = "OnSelectNo";

            string strMessage = string.Empty;

            // Chooses ranked PvP, PvP practice, or non-PvP wording for the message.
            if ( NetworkManager.Instance.IsPVPEnabled )
            {
                if (PvPManager.Instance.IsPractice == false)
                {
                    strMessage = LanguageTextManager.GetString( "IDS_POPUP_MAINMENUPVP" );
                }
                else 
                {
                    strMessage = LanguageTextManager.GetString("IDS_PVP_PRACTICE_QUIT_POPUP");
                }
            }
            else
            {
                strMessage = LanguageTextManager.GetString( "IDS_POPUP_MAINMENUPVE" );
            }

            PopupManager.Instance.ShowPopup(string.Empty, strMessage, string.Empty, string.Empty, null, yesBtn, null, noBtn, null);
        }
    }

    public void OnSelectNo()
    {
        isShowingAnyPopUp = false;
        PopupManager.Instance.Close();
    }

    public void OnMainMenu()
    {
        // Fades the music out over 0.1 seconds and resumes combat before leaving.
        SoundManager.Instance.StopBGM(.1f);
        CombatController.Instance.Resume();
        CombatController.Instance.CheckSendWaveEvent("menu");
        NetworkManager.Instance.IsShowDisconnectMsg = false;

        if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
        {
            FlurryManager.Instance.SendEvent_MultiplayerEnd(GameManager.Instance.SelectedStageId, "pause");
            // A multiplayer match in invite mode returns to that lobby at once, skipping the PvP
            // branch and the quit tracking below.
            if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
            {
                CombatController.Instance.BackToGCLobby();
                return;
            }
        }

        // Otherwise PvP picks its lobby by connection mode and practice flag, and every other mode
        // goes home.
        if ( NetworkManager.Instance.IsPVPEnabled )
        {
            NetworkManager.Instance.IsShowDisconnectMsg = false;
            if (NetworkManager.Instance._multiConnMode == NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE)
            {
                CombatController.Instance.BackToGCLobby();
            }
            else if (PvPManager.Instance.IsPractice)
            {
                CombatController.Instance.BackToPracticeLobby();
            }
            else
            {
                CombatController.Instance.BackToPvpLobby();
            }
        }
        else
        {
            CombatController.Instance.BackHome();
        }
        
        PluginManager.Instance.trackQuitMission();
    }

    /// <summary>
    /// Reached by name from _button1 and from Escape; releases the hand control that Show
    /// installed.
    /// </summary>
    void OnResume()
    {
        CombatController.Instance.Resume();
        SoundManager.Instance.PlaySoundEffect( "ui_button_normal01" );
        AirPlayManager.Instance.CurrentHandControl = null;
    }

    public void Show()
    {
        MoveIn();
        // Marks the pause menu as up for button input and routes directional input to this
        // window's hand control.
        CombatController.Instance._buttonInput.igmNowShowing = ButtonInput.IGM.PAUSE;
        AirPlayManager.Instance.CurrentHandControl = _handControl;
    }

    public bool IsShowing()
    {
        // A hidden window sits at the mirrored z from MoveOut, so a positive z means shown.
        if ( transform.position.z > 0 )
        {
            return true;
        }
        return false;
    }

    public void MoveOut()
    {
        // Unregisters both price displays from the buff promotion; MoveIn registers them again.
        PromotionData buffPromotion = PromotionManager.Instance.getPromotionData(PromotionManager.BUFF_POITION);
        buffPromotion.removeUI(_promotionUIAtt);
        buffPromotion.removeUI(_promotionUIDef);
        transform.position = new Vector3(0, 0, -_oldPos.z);
    }

	public void MoveIn()
    {
        PromotionData buffPromotion = PromotionManager.Instance.getPromotionData(PromotionManager.BUFF_POITION);
        buffPromotion.addUI(_promotionUIAtt);
        buffPromotion.addUI(_promotionUIDef);
        transform.position = _oldPos;
	}

    void OnDestroy()
    {
        // Also unregisters on destroy, which covers a window destroyed while shown.
        PromotionData buffPromotion = PromotionManager.Instance.getPromotionData(PromotionManager.BUFF_POITION);
        buffPromotion.removeUI(_promotionUIAtt);
        buffPromotion.removeUI(_promotionUIDef);
    }
}
