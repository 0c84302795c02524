/*
 * Drives the combat touch buttons and routes presses and releases into ButtonAction, which filters
 * input and then calls the ButtonPressAction subscribers and the tutorial. Touch input arrives two
 * ways. A coroutine polls the attack, skill and special buttons for state changes every 0.02
 * seconds. The power, bag and pause buttons report through release callbacks bound by method name,
 * and Update adds Input Manager buttons. Button layout is copied from per-device, per-mode anchor
 * transforms, and a second layout plus the uiObj lists split the HUD between the device and a TV
 * during AirPlay. Tutorial hints, particles and arrows share curHintBtn, so a relayout keeps them
 * on their button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ButtonInput : MonoBehaviour
{
    /// <summary>
    /// Subscribers get isPress true on press and false on release; the release-callback paths only
    /// ever send true.
    /// </summary>
    public delegate void ButtonPress(bool isPress, ButtonInput.BUTTONID buttonId);

    /// <summary>
    /// Values double as indexes into btns, so the inspector array must follow this order and hold
    /// at least 11 entries (SPECIAL is 10). MAX is the count, and SKILL_DASH has no branch in
    /// SetButtonActive or SetButtonState.
    /// </summary>
    public enum BUTTONID
    {
        ATTACK = 0,
        SKILL1,
        SKILL2,
        SKILL3,
        SKILL4,
        POWER,
        POWER2,
        BAG,
        PAUSE,
        SKILL_DASH,
        SPECIAL,
		MAX
    }

    /// <summary>
    /// Layout anchors, one per btns index. A layout copies each anchor's world position and local
    /// scale onto the matching button, so each array needs at least btns.Length entries. Default
    /// sets serve the single-screen UI and AP sets serve AirPlay, each split by PvE/PvP and
    /// phone/pad.
    /// </summary>
    public Transform[] btnPosPvEDefaultPhone;
    public Transform[] btnPosPvPDefaultPhone;
    public Transform[] btnPosPvEAPPhone;
    public Transform[] btnPosPvPAPPhone;
    public Transform[] btnPosPvEDefaultPad;
    public Transform[] btnPosPvPDefaultPad;
    public Transform[] btnPosPvEAPPad;
    public Transform[] btnPosPvPAPPad;

    /// <summary>
    /// Multicast list filled through ConnectionFunction and cleared in OnDestroy; ButtonAction
    /// invokes it only after its gating checks pass.
    /// </summary>
    public ButtonPress ButtonPressAction;

    /// <summary>
    /// Padding for the AirPlay background: SetBtnPosAP adds three times this to the _apbg width and
    /// once to its height.
    /// </summary>
    private float bgoffset=30f;
	
	/// <summary>
	/// Button whose tutorial hint is live. SPECIAL is the idle value, set at start and by
	/// StopPartilce, and it makes SetPartPos do nothing.
	/// </summary>
	private BUTTONID curHintBtn=BUTTONID.SPECIAL;

    /// <summary>
    /// Sizes the AirPlay background to the device screen and applies the single-screen layout for
    /// the current mode. Unknown devices fall back to the phone layout without resizing _apbg.
    /// </summary>
    public void SetBtnPosDefault()
    {
        

        switch (AirPlayManager.Instance.DeviceType)
        {
            // Phone4/Pod4 share 960x640; Phone5/Pod5 use 1136x640, Pad12 uses 1024x768 and Pad34
            // uses 2048x1536.
            case AirPlayManager.DEVICETYPE.Phone4:
			case AirPlayManager.DEVICETYPE.Pod4:
                _apbg.width = 960;
                _apbg.height = 640;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPDefaultPhone();
				}
				else
				{
					SetBtnPosPvEDefaultPhone();
				}
                break;
            case AirPlayManager.DEVICETYPE.Phone5:
			case AirPlayManager.DEVICETYPE.Pod5:

                _apbg.width = 1136;
                _apbg.height = 640;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPDefaultPhone();
				}
				else
				{
					SetBtnPosPvEDefaultPhone();
				}
                break;
            case AirPlayManager.DEVICETYPE.Pad12:
                _apbg.width = 1024;
                _apbg.height = 768;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPDefaultPad();
				}
				else
				{
					SetBtnPosPvEDefaultPad();
				}
                break;
            case AirPlayManager.DEVICETYPE.Pad34:
                _apbg.width = 2048;
                _apbg.height = 1536;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPDefaultPad();
				}
				else
				{
					SetBtnPosPvEDefaultPad();
				}
                break;
            default:
                // The background keeps whatever size it had before this call.
                Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPDefaultPhone();
				}
				else
				{
					SetBtnPosPvEDefaultPhone();
				}
                break;
        }
    }

    /// <summary>
    /// Copies the PvE phone anchors onto each button, then re-anchors any live tutorial hint
    /// effects, since their positions are taken from the buttons.
    /// </summary>
    private void SetBtnPosPvEDefaultPhone()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvEDefaultPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvEDefaultPhone[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Same as the PvE phone layout but with the PvP phone anchors, followed by the hint
    /// re-anchoring.
    /// </summary>
    private void SetBtnPosPvPDefaultPhone()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvPDefaultPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvPDefaultPhone[i].transform.localScale;
        }
        SetPartPos();
    }

    /// <summary>
    /// Pad version of the PvE layout, followed by the hint re-anchoring.
    /// </summary>
    private void SetBtnPosPvEDefaultPad()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvEDefaultPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvEDefaultPad[i].transform.localScale;
        }
        SetPartPos();
    }
    /// <summary>
    /// Pad version of the PvP layout, followed by the hint re-anchoring.
    /// </summary>
    private void SetBtnPosPvPDefaultPad()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvPDefaultPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvPDefaultPad[i].transform.localScale;
        }
        SetPartPos();
    }

	/// <summary>
	/// AirPlay counterpart of SetBtnPosDefault: the same device sizing and mode choice, but with
	/// the AP anchor sets and a padded background.
	/// </summary>
	public void SetBtnPosAP()
	{
		 switch (AirPlayManager.Instance.DeviceType)
        {
            case AirPlayManager.DEVICETYPE.Phone4:
			case AirPlayManager.DEVICETYPE.Pod4:
                _apbg.width = 960;
                _apbg.height = 640;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPAPPhone();
				}
				else
				{
					SetBtnPosPvEAPPhone();
				}
                break;
            case AirPlayManager.DEVICETYPE.Phone5:
			case AirPlayManager.DEVICETYPE.Pod5:

                _apbg.width = 1136;
                _apbg.height = 640;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPAPPhone();
				}
				else
				{
					SetBtnPosPvEAPPhone();
				}
                break;
            case AirPlayManager.DEVICETYPE.Pad12:
                _apbg.width = 1024;
                _apbg.height = 768;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPAPPad();
				}
				else
				{
					SetBtnPosPvEAPPad();
				}
                break;
            case AirPlayManager.DEVICETYPE.Pad34:
                _apbg.width = 2048;
                _apbg.height = 1536;
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPAPPad();
				}
				else
				{
					SetBtnPosPvEAPPad();
				}
                break;
            default:
                Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
				if(NetworkManager.Instance.IsPVPEnabled )
				{
                	SetBtnPosPvPAPPhone();
				}
				else
				{
					SetBtnPosPvEAPPhone();
				}
                break;
        }
		
		// Pads the background after the device size is set, so Phone4 960x640 becomes 1050x670.
		// The padding also runs on the unknown-device path, on top of the earlier size.
		_apbg.width+=bgoffset*3;
		_apbg.height+=bgoffset;
		// The AP layout helpers do not call SetPartPos themselves, so hint effects are re-anchored
		// once here, after all buttons have moved.
		SetPartPos();
	}
	
	/// <summary>
	/// Unlike the default-layout helpers, this one leaves hint effects where they are; SetBtnPosAP
	/// follows with SetPartPos.
	/// </summary>
	private void SetBtnPosPvEAPPhone()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvEAPPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvEAPPhone[i].transform.localScale;
        }
    }

    private void SetBtnPosPvPAPPhone()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvPAPPhone[i].transform.position;
            btns[i].transform.localScale = btnPosPvPAPPhone[i].transform.localScale;
        }
    }

    private void SetBtnPosPvEAPPad()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvEAPPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvEAPPad[i].transform.localScale;
        }
    }
    private void SetBtnPosPvPAPPad()
    {
        for (int i = 0; i < btns.Length; i++)
        {
            btns[i].transform.position = btnPosPvPAPPad[i].transform.position;
            btns[i].transform.localScale = btnPosPvPAPPad[i].transform.localScale;
        }
    }
	
	/// <summary>
	/// Moves the live hint effects onto the hinted button. Device particles go to the button and
	/// the TV particle to the matching TV hint object, each one unit lower in z, and the block
	/// arrow goes 125 units above SKILL2.
	/// </summary>
	private void SetPartPos ()
	{		
		if(curHintBtn!=BUTTONID.SPECIAL)
		{
			// All three stay zero unless one of the branches below matches curHintBtn.
			Vector3 dev=Vector3.zero,tv=Vector3.zero,bg=Vector3.zero;

			if(curHintBtn==BUTTONID.ATTACK)
			{
				dev=new Vector3(btns[(int)BUTTONID.ATTACK].transform.position.x,btns[(int)BUTTONID.ATTACK].transform.position.y,btns[(int)BUTTONID.ATTACK].transform.position.z-1f);
				tv=new Vector3(tutorialHintAP_attack.transform.position.x,tutorialHintAP_attack.transform.position.y,tutorialHintAP_attack.transform.position.z-1f);
			}
			
			if(curHintBtn==BUTTONID.SKILL1)
			{
				dev=new Vector3(btns[(int)BUTTONID.SKILL1].transform.position.x,btns[(int)BUTTONID.SKILL1].transform.position.y,btns[(int)BUTTONID.SKILL1].transform.position.z-1f);
				tv=new Vector3(tutorialHintAP_skill1.transform.position.x,tutorialHintAP_skill1.transform.position.y,tutorialHintAP_skill1.transform.position.z-1f);
			}
			
			if(curHintBtn==BUTTONID.SKILL2)
			{
				dev=new Vector3(btns[(int)BUTTONID.SKILL2].transform.position.x,btns[(int)BUTTONID.SKILL2].transform.position.y,btns[(int)BUTTONID.SKILL2].transform.position.z-1f);
				tv=new Vector3(tutorialHintAP_skill2.transform.position.x,tutorialHintAP_skill2.transform.position.y,tutorialHintAP_skill2.transform.position.z-1f);
				
				// Only the SKILL2 hint gives bg a real spot, using the same 125-unit lift that
				// ShowArrow applies; for ATTACK, SKILL1 and SKILL3 bg stays zero.
				bg=btns[(int)BUTTONID.SKILL2].transform.position;
				Vector3 offbg=new Vector3(0f,125f,0f);
				bg+=offbg;
			}
			
			if(curHintBtn==BUTTONID.SKILL3)
			{
				dev=new Vector3(btns[(int)BUTTONID.SKILL3].transform.position.x,btns[(int)BUTTONID.SKILL3].transform.position.y,btns[(int)BUTTONID.SKILL3].transform.position.z-1f);
				tv=new Vector3(tutorialHintAP_skill3.transform.position.x,tutorialHintAP_skill3.transform.position.y,tutorialHintAP_skill3.transform.position.z-1f);
			}
			
			// Unity's object truth test skips effects that were never created or have been
			// destroyed.
			if(pulsepartcleDefault)
			{
				pulsepartcleDefault.transform.position=dev;
			}
			if(pulsepartcleOnDeviceWhenAP)
			{
				pulsepartcleOnDeviceWhenAP.transform.position=dev;
			}
			
			if(pulsepartcleOnTVWhenAP)
			{
				pulsepartcleOnTVWhenAP.transform.position=tv;
			}
			
			if(_blockArrowObj)
			{
				_blockArrowObj.transform.position=bg;
			}
		}
	}

    /// <summary>
    /// Shows the pad tutorial after a delay chosen by the open in-game menu: 3 seconds over a
    /// summary screen, otherwise none.
    /// </summary>
    public void ShowJoyPadTutorial()
    {
        float delay = 0;
        switch (igmNowShowing)
        {
            case IGM.PAUSE:
            case IGM.RESURGE:
            case IGM.POPUP:
                delay = 0f;
                break;

            case IGM.SUMMPVE:
            case IGM.SUMMCOOP:
            case IGM.SUMMPVP:
                delay = 3f;
                break;

            default: break;
        }
        StartCoroutine(WaitForShowJPT(delay));
    }
    /// <summary>
    /// Even a zero delay passes through the yield, so activation happens after ShowJoyPadTutorial
    /// has returned.
    /// </summary>
    private IEnumerator WaitForShowJPT(float delay)
    {
        yield return new WaitForSeconds(delay);
        joypadTutorial.SetActive(true);
    }

    /// <summary>
    /// Returns the HUD to single-screen mode: anchors first, then button layout, then each tagged
    /// list is switched back. The null checks cover lists that ResetUIAP has cleared.
    /// </summary>
    public void SetUIToDefault()
    {
        SetAnchor();

        SetBtnPosDefault();

        if (uiObj_HideInTV != null)
        {
            // Mirror image of SetUIToAP: TV-hidden objects come back, moved objects return to
            // layer UI, and device-only and TV-only objects are switched off.
            foreach (GameObject go in uiObj_HideInTV)
            {
                go.SetActive(true);
            }
        }
        if (uiObj_MoveToDevice != null)
        {
            foreach (GameObject go in uiObj_MoveToDevice)
            {
                go.ChangeLayerAllByName("UI");
            }
        }
        if (uiObj_ShowInDevice != null)
        {
            foreach (GameObject go in uiObj_ShowInDevice)
            {
                go.ChangeLayerAllByName("UI2");
                go.SetActive(false);
            }
        }
        if (uiObj_ShowInTV != null)
        {
            foreach (GameObject go in uiObj_ShowInTV)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Switches the HUD to AirPlay as the exact mirror of SetUIToDefault for each list.
    /// MoveToDevice objects go onto layer UI2, the layer that SetUIToDefault gives the device-only
    /// objects.
    /// </summary>
    public void SetUIToAP()
    {
        SetAnchor();

		SetBtnPosAP();

        if (uiObj_HideInTV != null)
        {
            foreach (GameObject go in uiObj_HideInTV)
            {
                go.SetActive(false);
            }
        }
        if (uiObj_MoveToDevice != null)
        {
            foreach (GameObject go in uiObj_MoveToDevice)
            {
                go.ChangeLayerAllByName("UI2");
            }
        }
        if (uiObj_ShowInDevice != null)
        {
            foreach (GameObject go in uiObj_ShowInDevice)
            {
                go.SetActive(true);
            }
        }
        if (uiObj_ShowInTV != null)
        {
            foreach (GameObject go in uiObj_ShowInTV)
            {
                go.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Re-runs screen placement for each registered EZScreenPlacement. Placements rooted under this
    /// HUD are positioned with the AirPlay camera and then get their previous camera back, so only
    /// their position changes; other placements use their own camera.
    /// </summary>
    public void SetAnchor()
    {
        if (uiObj_AdjustAnchor != null)
        {
            foreach (EZScreenPlacement ez in uiObj_AdjustAnchor)
            {
                Camera prevCam = ez.renderCamera;
                if(ez.transform.root.gameObject == gameObject)
                {
                    ez.renderCamera = CameraController.Inst().apCam;
                }
                if (ez.alwaysRecursive)
                {
                    ez.PositionOnScreenRecursively();
                }
                else
                {
                    ez.PositionOnScreen();
                }              
                if (ez.transform.root.gameObject == gameObject)
                {
                    ez.renderCamera = prevCam;
                }
            }
        }        
    }


    /// <summary>
    /// Drops the references to three of the lists (ShowInDevice is kept); the null checks in
    /// SetUIToDefault and SetUIToAP then skip them.
    /// </summary>
    public void ResetUIAP()
    {
        uiObj_MoveToDevice = null;
        uiObj_ShowInTV = uiObj_HideInTV = null;
    }

    /// <summary>
    /// POWER follows the hp flag and POWER2 the mana flag.
    /// </summary>
    public void SetHudState(HudState hudState)
    {
        // Indexes follow BUTTONID; the SKILL_DASH button is left as it is.
        btns[(int)BUTTONID.ATTACK].gameObject.SetActive(hudState._attack);
        btns[(int)BUTTONID.SKILL1].gameObject.SetActive(hudState._skill_1);
        btns[(int)BUTTONID.SKILL2].gameObject.SetActive(hudState._skill_2);
        btns[(int)BUTTONID.SKILL3].gameObject.SetActive(hudState._skill_3);
        btns[(int)BUTTONID.SKILL4].gameObject.SetActive(hudState._skill_4);
        btns[(int)BUTTONID.POWER].gameObject.SetActive(hudState._hp);
        btns[(int)BUTTONID.POWER2].gameObject.SetActive(hudState._mana);
        btns[(int)BUTTONID.BAG].gameObject.SetActive(hudState._bag);
        btns[(int)BUTTONID.PAUSE].gameObject.SetActive(hudState._pause);
        btns[(int)BUTTONID.SPECIAL].gameObject.SetActive(hudState._special);
    }

    /// <summary>
    /// Clearing the delegate releases every subscriber, then the promotion UI that Start registers
    /// outside PvP is unregistered.
    /// </summary>
    void OnDestroy()
    {
        ButtonPressAction = null;
        PromotionManager.Instance.getPromotionData("Buff_potions_discount").removeUI(_promotion);
    }

    /// <summary>
    /// ContextMenu adds this to the component's Inspector menu, so the SKILL2 arrow can be
    /// triggered by hand in the editor.
    /// </summary>
    [ContextMenu("ShowBlockArrow")]
    public void ShowBlockArrow()
    {
        ShowArrow(BUTTONID.SKILL2);
    }

    public void DestroyBlockArrow()
    {
        DestroyArrow();
    }

    /// <summary>
    /// Removes each arrow instance from the list it was registered in before destroying it.
    /// Otherwise later SetUIToDefault or SetUIToAP passes would call SetActive on a destroyed
    /// object.
    /// </summary>
    public void DestroyArrow()
    {
        if (_blockArrowObj != null)
        {
            uiObj_MoveToDevice.Remove(_blockArrowObj);
            Destroy(_blockArrowObj);
        }
        if (_blockArrowObj_ap != null)
        {
            uiObj_ShowInTV.Remove(_blockArrowObj_ap);
            Destroy(_blockArrowObj_ap);
        }
        if (_arrowObj_ap != null)
        {
            uiObj_ShowInDevice.Remove(_arrowObj_ap);
            Destroy(_arrowObj_ap);
        }
    }

	/// <summary>
	/// Places a pair of arrows for SKILL1, SKILL2 or SKILL3: one 125 units above the device button
	/// and one 125 units above the TV hint. Any other id creates nothing.
	/// </summary>
	public void ShowArrow(BUTTONID id){
		
		Vector3 tv=Vector3.zero;
		UIButton btn=null;
		if (id == BUTTONID.SKILL1)
        {
            btn = btns[(int)BUTTONID.SKILL1];
			tv=tutorialHintAP_skill1.transform.position;
        }
        else if (id == BUTTONID.SKILL2)
        {
            btn = btns[(int)BUTTONID.SKILL2];
			tv=tutorialHintAP_skill2.transform.position;
        }
        else if (id == BUTTONID.SKILL3)
        {
            btn = btns[(int)BUTTONID.SKILL3];
			tv=tutorialHintAP_skill3.transform.position;
        }

        if (btn != null)
        {
            _blockArrowObj = Instantiate(_blockArrow) as GameObject;
            _blockArrowObj.transform.position = btn.gameObject.transform.position + new Vector3(0f, 125f, 0f);
            // Registering in the lists makes the mode switches show, hide or relayer the arrows
            // together with the rest of the HUD.
            uiObj_MoveToDevice.Add(_blockArrowObj);

            _blockArrowObj_ap = Instantiate(_blockArrow) as GameObject;
            _blockArrowObj_ap.transform.position = tv+ new Vector3(0f, 125f, 0f);
            uiObj_ShowInTV.Add(_blockArrowObj_ap);

            // Only one copy stays in use. With split screen the device arrow moves to layer UI2;
            // otherwise the TV copy is switched off.
            if (AirPlayManager.Instance.SplitScreenEnabled)
            {
                _blockArrowObj.ChangeLayerAllByName("UI2");
            }
            else
            {

                _blockArrowObj_ap.SetActive(false);
            }
        }
        
	}
	
	/// <summary>
	/// Adds a single arrow 100 units above the ATTACK button and 20 units lower in z, on layer UI2.
	/// It is tracked in ShowInDevice so the mode switches show or hide it.
	/// </summary>
	public void ShowArrowAP(){
		_arrowObj_ap = Instantiate(_blockArrow) as GameObject;
        _arrowObj_ap.transform.position = btns[(int)BUTTONID.ATTACK].transform.position+ new Vector3(0, 100, -20);
		_arrowObj_ap.ChangeLayerAllByName("UI2");
        uiObj_ShowInDevice.Add(_arrowObj_ap);
	}

    #region Paticle

    /// <summary>
    /// TV-side hint objects. PlayParticle uses their positions as TV targets and turns them on;
    /// StopPartilce turns them all off.
    /// </summary>
    public GameObject tutorialHintAP_attack;
    public GameObject tutorialHintAP_skill1;
    public GameObject tutorialHintAP_skill2;
    public GameObject tutorialHintAP_skill3;
    public GameObject tutorialHintAP_devicebg;

    /// <summary>
    /// Particle instances created by PlayParticle; SetPartPos moves them and StopPartilce drops the
    /// references.
    /// </summary>
    private GameObject pulsepartcleDefault;
    private GameObject pulsepartcleOnTVWhenAP;
    private GameObject pulsepartcleOnDeviceWhenAP;
    /// <summary>
    /// ParticleManager handles for the three particles, kept so StopPartilce can stop them.
    /// </summary>
    private int _pid;
    private int _pid_ap;
    private int _pid_ap1;

    /// <summary>
    /// Starts a tutorial hint on ATTACK, SKILL1, SKILL2 or SKILL3 by turning on the TV hint and the
    /// device backdrop, then spawns three copies of _particle. The device copy is hidden on split
    /// screen and tracked in HideInTV. The TV copy is hidden without split screen and tracked in
    /// ShowInTV. The third copy sits on the device button on layer UI2.
    /// </summary>
    public void PlayParticle(BUTTONID buttonId)
    {
        Vector3 pos = Vector3.zero, tvPos = Vector3.zero;
        if (buttonId == BUTTONID.SKILL1)
        {
            pos = btns[(int)BUTTONID.SKILL1].transform.position;
            tvPos = tutorialHintAP_skill1.transform.position;
            tutorialHintAP_skill1.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.SKILL2)
        {
            pos = btns[(int)BUTTONID.SKILL2].transform.position;
            tvPos = tutorialHintAP_skill2.transform.position;
            tutorialHintAP_skill2.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.SKILL3)
        {
            pos = btns[(int)BUTTONID.SKILL3].transform.position;
            tvPos = tutorialHintAP_skill3.transform.position;
            tutorialHintAP_skill3.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        else if (buttonId == BUTTONID.ATTACK)
        {
            pos = btns[(int)BUTTONID.ATTACK].transform.position;
            tvPos = tutorialHintAP_attack.transform.position;
            tutorialHintAP_attack.SetActive(true);
            tutorialHintAP_devicebg.SetActive(true);
        }
        // Each effect is drawn one unit lower in z than its target, the same offset that
        // SetPartPos applies.
        pos += new Vector3(0, 0, -1);
        ParticleManager.Instance.InitPlayer(_particle, -1, ref pos, out _pid, ref pulsepartcleDefault);
        ParticleManager.Instance.PlayDirectly(_pid);
        if (pulsepartcleDefault)
        {
            if (AirPlayManager.Instance.SplitScreenEnabled)
            {
                pulsepartcleDefault.SetActive(false);
            }
            uiObj_HideInTV.Add(pulsepartcleDefault);
        }

		tvPos += new Vector3(0, 0, -1);
        ParticleManager.Instance.InitPlayer(_particle, -1, ref tvPos, out _pid_ap1, ref pulsepartcleOnTVWhenAP);
        ParticleManager.Instance.PlayDirectly(_pid_ap1);
        if (pulsepartcleOnTVWhenAP)
        {
            if (!AirPlayManager.Instance.SplitScreenEnabled)
            {
                pulsepartcleOnTVWhenAP.SetActive(false);
            }
            uiObj_ShowInTV.Add(pulsepartcleOnTVWhenAP);
        }

        // Reuses pos, which already includes the -1 z shift.
        ParticleManager.Instance.InitPlayer(_particle, -1, ref pos, out _pid_ap, ref pulsepartcleOnDeviceWhenAP);
        ParticleManager.Instance.PlayDirectly(_pid_ap);
        if (pulsepartcleOnDeviceWhenAP)
        {
            pulsepartcleOnDeviceWhenAP.ChangeLayerAllByName("UI2");
        }
		
		// Recorded last, so later layout changes re-anchor these effects through SetPartPos.
		curHintBtn=buttonId;
    }

    /// <summary>
    /// Ends the hint: hides every TV hint and the backdrop, removes the particles from the lists,
    /// stops the three handles, and resets curHintBtn to SPECIAL so SetPartPos goes idle.
    /// </summary>
    public void StopPartilce()
    {
        tutorialHintAP_skill1.SetActive(false);
        tutorialHintAP_skill2.SetActive(false);
        tutorialHintAP_skill3.SetActive(false);
		tutorialHintAP_attack.SetActive(false);
        tutorialHintAP_devicebg.SetActive(false);

        // Removal must come before the references are cleared below, or the lists would keep
        // entries for the stopped particles.
        if (pulsepartcleDefault)
            uiObj_HideInTV.Remove(pulsepartcleDefault);
        if (pulsepartcleOnTVWhenAP)
            uiObj_ShowInTV.Remove(pulsepartcleOnTVWhenAP);
        ParticleManager.Instance.StopParticle(_pid, 0);
        ParticleManager.Instance.StopParticle(_pid_ap, 0);
        ParticleManager.Instance.StopParticle(_pid_ap1, 0);
        pulsepartcleDefault = pulsepartcleOnTVWhenAP = pulsepartcleOnDeviceWhenAP = null;
		curHintBtn=BUTTONID.SPECIAL;
    }

    #endregion

    /// <summary>
    /// Timed lockout with a countdown label, only for SKILL2; other ids end at once. For time 2.5
    /// the label reads 3 until under 2 seconds remain, then 2, then 1. The loop exits once the
    /// remaining time is no longer above one frame's delta.
    /// </summary>
    private IEnumerator LockButtonSecond(BUTTONID bid,float time)
    {
        if (bid == BUTTONID.SKILL2)
        {
            // The mask and label are reached through CombatController's button input, not through
            // this instance's own fields.
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled=true;
            // The button is disabled before _forceLock2 is set because SetButtonState ignores
            // SKILL2 while the flag is true; this order is what actually disables it.
            SetButtonState(bid, false);
            
            _forceLock2 = true;

            while (time > Time.deltaTime)
            {
                time -= Time.deltaTime;                
                CombatController.Instance._buttonInput._defenseCDTime.Text = ((int)time + 1).ToString();
                yield return null;
            }
            time = 0f;
            // The flag is cleared before re-enabling for the same reason.
            _forceLock2 = false;
            SetButtonState(bid, true);
            if (CombatController.Instance._buttonInput._defenseCDTime.Text.Length > 0)
            {
                CombatController.Instance._buttonInput._defenseCDTime.Text = String.Empty;
            }
            CombatController.Instance._buttonInput._defenseCDMask.renderer.enabled = false;
        }
    }
    public void ForceLockButton(BUTTONID bid, float time)
    {

        StartCoroutine(LockButtonSecond(bid, time));
    }
    /// <summary>
    /// Shows or hides the GameObject of a known button; SKILL_DASH and MAX find no button and do
    /// nothing. SetActive is skipped when activeInHierarchy already matches.
    /// </summary>
    public void SetButtonActive(BUTTONID id, bool active)
    {
        UIButton btn = null;        
        if (id == BUTTONID.SKILL1)
        {
            btn = btns[(int)BUTTONID.SKILL1];
        }
        else if (id == BUTTONID.SKILL2)
        {
            btn = btns[(int)BUTTONID.SKILL2];
        }
        else if (id == BUTTONID.SKILL3)
        {
            btn = btns[(int)BUTTONID.SKILL3];
        }
        else if (id == BUTTONID.SKILL4)
        {
            btn = btns[(int)BUTTONID.SKILL4];
        }
        else if (id == BUTTONID.ATTACK)
        {
            btn = btns[(int)BUTTONID.ATTACK];
        }
        else if (id == BUTTONID.POWER)
        {
            btn = btns[(int)BUTTONID.POWER];
        }
        else if (id == BUTTONID.POWER2)
        {
            btn = btns[(int)BUTTONID.POWER2];
        }
        else if (id == BUTTONID.BAG)
        {
            btn = btns[(int)BUTTONID.BAG];
        }
        else if (id == BUTTONID.PAUSE)
        {
            btn = btns[(int)BUTTONID.PAUSE];
        }
        else if (id == BUTTONID.SPECIAL)
        {
            btn = btns[(int)BUTTONID.SPECIAL];
        }
        if (btn != null)
        {
            if (btn.gameObject.activeInHierarchy != active)
            {
                btn.gameObject.SetActive(active);
            }
        }
    }

    /// <summary>
    /// Sets whether a button responds to input without hiding it. SKILL2 is skipped while
    /// LockButtonSecond holds the lock, so outside callers cannot re-enable it during the
    /// countdown.
    /// </summary>
    public void SetButtonState(BUTTONID id, bool active)
    {       
        UIButton btn = null;
        if (id == BUTTONID.SKILL1)
        {            
            btn = btns[(int)BUTTONID.SKILL1];
        }
        else if (id == BUTTONID.SKILL2 && _forceLock2 == false)
        {            
            btn = btns[(int)BUTTONID.SKILL2];
        }
        else if (id == BUTTONID.SKILL3)
        {
            btn = btns[(int)BUTTONID.SKILL3];
        }
        else if (id == BUTTONID.SKILL4)
        {
            btn = btns[(int)BUTTONID.SKILL4];
        }
        else if (id == BUTTONID.ATTACK)
        {
            btn = btns[(int)BUTTONID.ATTACK];
        }
        else if (id == BUTTONID.POWER)
        {
            btn = btns[(int)BUTTONID.POWER];
        }
        else if (id == BUTTONID.POWER2)
        {
            btn = btns[(int)BUTTONID.POWER2];
        }
        else if (id == BUTTONID.BAG)
        {
            btn = btns[(int)BUTTONID.BAG];
        }
        else if (id == BUTTONID.PAUSE)
        {
            btn = btns[(int)BUTTONID.PAUSE];
        }
        else if (id == BUTTONID.SPECIAL)
        {
            btn = btns[(int)BUTTONID.SPECIAL];
        }
		
		
        if (btn != null)
        {
            btn.controlIsEnabled = active;
        }
    }

    /// <summary>
    /// Adds a subscriber; adding the same method twice makes it fire twice per event.
    /// </summary>
    public void ConnectionFunction(ButtonPress bp)
    {
        ButtonPressAction += bp;
    }

    /// <summary>
    /// Single entry point for all button events. Hand-control mode takes over first. After that,
    /// presses but not releases are dropped when the player cannot act or during an unfinished
    /// block tutorial, so a held button can still be let go. Subscribers run before the tutorial is
    /// notified.
    /// </summary>
    public void ButtonAction(bool isPress, BUTTONID buttonId)
    {
        Logger.log(LOG_TYPE.AllInput, isPress + " " + buttonId);
		
        // While a hand-control object is set, only an ATTACK press does anything; every other
        // event, releases included, is swallowed.
        if (AirPlayManager.Instance.CurrentHandControl)
        {
            if (isPress && buttonId == BUTTONID.ATTACK)
            {
                joypadTutorial.SetActive(false);
                // Marks the AirPlay tutorial done and saves only the first time; later presses
                // skip the save.
                if (!TutorialManager.Instance.IsTutorialAPFinished)
                {
                    TutorialManager.Instance.IsTutorialAPFinished = true;
                    GameManager.Instance.Save();
                }
                AirPlayManager.Instance.CurrentHandControl.onClick();
            }
            return;
        }
        if (CombatController.Instance.PlayerAcceptInput == false && isPress)
        {
            return;
        }
        if (TutorialManager.Instance.IsTutorialBlockFinish == false && TutorialManager.Instance.IsTutorialBlock && isPress)
        {
            return;
        }
        if (null != ButtonPressAction)
        {
            ButtonPressAction(isPress, buttonId);
        }

        // Tutorial hooks: ATTACK reports 1 and SKILL1 reports 2; no other button is reported.
        if (isPress)
        {
            if (buttonId == BUTTONID.ATTACK)
                TutorialManager.Instance.OnPressButton(1);
            else if (buttonId == BUTTONID.SKILL1)
                TutorialManager.Instance.OnPressButton(2);
        }
    }

    /// <summary>
    /// Which in-game menu is open; ShowJoyPadTutorial reads it to pick its delay.
    /// </summary>
    public enum IGM
    {
        NONE,
        PAUSE,
        SUMMPVE,
        SUMMCOOP,
        SUMMPVP,
        RESURGE,
        POPUP
    }

    public GameObject joypadTutorial;
    /// <summary>
    /// Set from outside; NONE gives no delay in ShowJoyPadTutorial.
    /// </summary>
    public IGM igmNowShowing;

    /// <summary>
    /// Mode-switch groups. HideInTV objects are on only in single-screen mode, ShowInTV and
    /// ShowInDevice objects are on only in AirPlay mode, and MoveToDevice objects change layer
    /// between UI and UI2. Arrows and particles are added and removed at runtime.
    /// </summary>
    public List<GameObject> uiObj_HideInTV;
    public List<GameObject> uiObj_MoveToDevice;
    public List<GameObject> uiObj_ShowInTV;
    public List<GameObject> uiObj_ShowInDevice;
    public List<EZScreenPlacement> uiObj_AdjustAnchor;
    /// <summary>
    /// Prefab that PlayParticle spawns three times per hint.
    /// </summary>
    public GameObject _particle;
    /// <summary>
    /// Prefab for every arrow that ShowArrow and ShowArrowAP create.
    /// </summary>
    public GameObject _blockArrow;    
    private GameObject _blockArrowObj,
        _blockArrowObj_ap,
        _arrowObj_ap;
    /// <summary>
    /// Shifts the whole HUD to z 200, keeping x and y, and recentres the AirPlay background in its
    /// parent.
    /// </summary>
    public void MoveIn()
    {
        Vector3 pos = this.transform.position;
        pos.z = 200f;
        this.transform.position = pos;
        _apbg.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Shifts the HUD to z -200; unlike MoveIn, this leaves the background where it is.
    /// </summary>
    public void MoveOut()
    {
        Vector3 pos = this.transform.position;
        pos.z = -200f;
        this.transform.position = pos;
    }

    /// <summary>
    /// Polls Input Manager buttons, with Charge mapped to SKILL3. Each else-if chain handles at
    /// most one press and one release per frame, in the listed order.
    /// </summary>
    public void Update()
    {
        if (Input.GetButtonDown("Attack"))
        {
            ButtonAction(true, BUTTONID.ATTACK);
        }
        else if (Input.GetButtonDown("Skill1"))
        {
            ButtonAction(true, BUTTONID.SKILL1);
        }
        else if (Input.GetButtonDown("Skill2"))
        {
            ButtonAction(true, BUTTONID.SKILL2);
        }
        else if (Input.GetButtonDown("Charge"))
        {
            ButtonAction(true, BUTTONID.SKILL3);
        }
        else if (Input.GetButtonDown("POWER"))
        {
            ButtonAction(true, BUTTONID.POWER);
        }
        else if (Input.GetButtonDown("POWER2"))
        {
            ButtonAction(true, BUTTONID.POWER2);
        }
        else if (Input.GetButtonDown("SPECIAL"))
        {
            ButtonAction(true, BUTTONID.SPECIAL);
        }

        if (Input.GetButtonUp("Attack"))
        {
            ButtonAction(false, BUTTONID.ATTACK);
        }
        else if (Input.GetButtonUp("Skill1"))
        {
            ButtonAction(false, BUTTONID.SKILL1);
        }
        else if (Input.GetButtonUp("Skill2"))
        {
            ButtonAction(false, BUTTONID.SKILL2);
        }
        else if (Input.GetButtonUp("Charge"))
        {
            ButtonAction(false, BUTTONID.SKILL3);
        }
        else if (Input.GetButtonUp("POWER"))
        {
            ButtonAction(false, BUTTONID.POWER);
        }
        else if (Input.GetButtonUp("POWER2"))
        {
            ButtonAction(false, BUTTONID.POWER2);
        }
        else if (Input.GetButtonUp("SPECIAL"))
        {
            ButtonAction(false, BUTTONID.SPECIAL);
        }

        // During the block tutorial, holding SKILL2 calls PressBlockButton every frame. This is
        // separate from the single press that polling sends through ButtonAction when the hold
        // starts.
        if (TutorialManager.Instance.IsTutorialBlock && btns[(int)BUTTONID.SKILL2].controlState == UIButton.CONTROL_STATE.ACTIVE)
        {
            CombatController.Instance.PressBlockButton();
        }
    }


    /// <summary>
    /// Toggles a consumable icon against its count label on both the device and AirPlay HUDs.
    /// Hiding the icon shows the count, filled from GetDrugCount with the same id. Id 0 is ignored
    /// in PvP; id 1 works in every mode.
    /// </summary>
    public void SetHCIconState(int id, bool hide)
    {
        if (id == 0 && NetworkManager.Instance.IsPVPEnabled == false)
        {
            _hcIcon1.Hide(hide);
            _hcIcon1_ap.Hide(hide);
            _hpCount.Hide(!hide);
            _hpCount_ap.Hide(!hide);
            if (hide == true)
            {
                _hpCount.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0).ToString();
                _hpCount_ap.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(0).ToString();
            }
        }
        else if (id == 1)
        {
            _hcIcon2.Hide(hide);
            _hcIcon2_ap.Hide(hide);
            _rageCount.Hide(!hide);
            _rageCount_ap.Hide(!hide);
            if (hide == true)
            {
                _rageCount.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1).ToString();
                _rageCount_ap.Text = GameManager.Instance.PlayerProfile.PlayerInventory.GetDrugCount(1).ToString();
            }
            else
            {
                // In versus mode, showing icon 1 also disables the POWER2 button.
                if (NetworkManager.Instance.IsPVPEnabled)
                {
                    btns[(int)BUTTONID.POWER2].SetControlState(UIButton.CONTROL_STATE.DISABLED);
                }
            }
        }
    }

    /// <summary>
    /// Indexed by BUTTONID, so the order must match the enum.
    /// </summary>
    public UIButton[] btns;
    public PackedSprite _hcIcon1;
    public PackedSprite _hcIcon2;
    public SpriteText _hpCount;
    public SpriteText _rageCount;
    public SpriteText _chargeCDTime;
    public PackedSprite _chargeCDMask;
    public SpriteText _specialCDTime;
    public PackedSprite _specialCDMask;
    public SpriteText _defenseCDTime;
    public PackedSprite _defenseCDMask;
    /// <summary>
    /// AirPlay background whose width and height the layout methods set per device.
    /// </summary>
    public PackedSprite _apbg;
    public UIButton _btn5_ap;
    public UIButton _btn6_ap;
    public PackedSprite _hcIcon1_ap;
    public PackedSprite _hcIcon2_ap;
    public SpriteText _hpCount_ap;
    public SpriteText _rageCount_ap;
    public SpriteBase _bufferFlash;
    public UIButton _bufferButton;
    public UIButton _positonButton;
    /// <summary>
    /// Created in Awake only outside PvP; Start registers it with the promotion and OnDestroy
    /// unregisters it.
    /// </summary>
    private PromotionUI _promotion;

    /// <summary>
    /// Resumes only after at least one frame has passed, then turns the TV-only objects off when
    /// split screen is not in use.
    /// </summary>
    private IEnumerator WaitForHideObj()
    {
        yield return new WaitForSeconds(0.001f);
        if (!AirPlayManager.Instance.SplitScreenEnabled)
        {
            foreach (GameObject go in uiObj_ShowInTV)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resizes and moves the skill buttons in local space for screens wider than 1000 pixels,
    /// keeping each z. Offsets are written as sums: SKILL1 lands at x -240 + 88.4 = -151.6 and y 95
    /// + 96.9 = 191.9. Narrower screens get fixed positions, and ATTACK keeps its size and place.
    /// </summary>
    private void AdjustButtonSizeAndPos()
    {
        if (Screen.width > 1000)
        {
            btns[(int)BUTTONID.ATTACK].SetSize(135, 135);
            Vector3 pos = btns[(int)BUTTONID.ATTACK].gameObject.transform.localPosition;
            pos.x = -95f;
            pos.y = 95f;
            btns[(int)BUTTONID.ATTACK].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            pos.x = -240f + 88.4f;
            pos.y = 95f + 96.9f;
            btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition;
            pos.x = -60f;
            pos.y = 95f + 101.7f;
            btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition = pos;

            // SKILL3 ends at (-210, 125.4) and SKILL4 at (-196, 38).
            pos = btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition;
            pos.x = -299f + 89f;
            pos.y = 95f + 30.4f;
            btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition;
            pos.x = -285f + 89f;
            pos.y = 95f - 57f;
            btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition = pos;
        }
        else
        {
            Vector3 pos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            pos = btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition;
            pos.x = -155.6f;
            pos.y = 220.9f;
            btns[(int)BUTTONID.SKILL1].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition;
            pos.x = -49.6f;
            pos.y = 222.7f;
            btns[(int)BUTTONID.SKILL2].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition;
            pos.x = -234f;
            pos.y = 95f + 36.4f;
            btns[(int)BUTTONID.SKILL3].gameObject.transform.localPosition = pos;

            pos = btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition;
            pos.x = -234f;
            pos.y = 95f - 69f;
            btns[(int)BUTTONID.SKILL4].gameObject.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Sets the starting HUD before Start runs: background off, consumable icons and counts hidden,
    /// special cooldown label empty, then the mode-specific parts.
    /// </summary>
    void Awake()
    {
        _apbg.gameObject.SetActive(false);
        _hcIcon1.Hide(true);
        _hcIcon2.Hide(true);
        _hpCount.Hide(true);
        _rageCount.Hide(true);
        _hcIcon1_ap.Hide(true);
        _hcIcon2_ap.Hide(true);
        _hpCount_ap.Hide(true);
        _rageCount_ap.Hide(true);
        _specialCDTime.Text = String.Empty;
        // SKILL4 is activated here and then hidden with Hide outside PvP, so its object stays
        // active but is not shown.
        btns[(int)BUTTONID.SKILL4].gameObject.SetActive(true);

        // PvP removes the buffer flash, the position button, _btn6_ap, the buffer button and both
        // second consumable icons.
        if (NetworkManager.Instance.IsPVPEnabled == true)
        {
            _bufferFlash.Hide(true);
            _positonButton.Hide(true);
            _btn6_ap.Hide(true);
            _bufferButton.Hide(true);
            _hcIcon2.gameObject.SetActive(false);
            _hcIcon2_ap.gameObject.SetActive(false);
        }
        else
        {
            // Promotion UI with the buffer flash as its flag.
            _promotion = new PromotionUI(0, 0f, false, null);
            _promotion.addFlag(_bufferFlash);
            btns[(int)BUTTONID.SKILL4].Hide(true);
        }

        // Picks the starting layout from split-screen state: the TV layout with split screen on.
        if (!AirPlayManager.Instance.SplitScreenEnabled)
        {
            SetBtnPosDefault();
        }
        else
        {
            SetBtnPosAP();
        }
    }

    /// <summary>
    /// Last polled ACTIVE state per button, so CheckButtonState reports only changes.
    /// </summary>
    private bool _lastActiveAttack;
    private bool _lastActiveSkill1;
    private bool _lastActiveSkill2;
    private bool _lastActiveSkill3;
    private bool _lastActiveSkill4;
    private bool _lastActiveSpecial;
    /// <summary>
    /// True while LockButtonSecond holds SKILL2 disabled.
    /// </summary>
    private bool _forceLock2;

    /// <summary>
    /// Starts the polling and hide coroutines, binds release callbacks by method name, hides the
    /// cooldown masks, and finishes with the single-screen layout whatever Awake chose.
    /// </summary>
    void Start()
    {
        _lastActiveAttack = false;
        _lastActiveSkill1 = false;
        _lastActiveSkill2 = false;
        _lastActiveSkill3 = false;
    
        _lastActiveSpecial = false;
        _forceLock2 = false;

        // Polling starts from all-false states, so a button already held at start is reported as a
        // press on the first poll.
        StartCoroutine(CheckButtonState());
		
        StartCoroutine(WaitForHideObj());

        // Callbacks are looked up by the string name, so renaming a handler breaks its button.
        // ATTACK, the skills and SPECIAL get the empty handler because polling already reports
        // both their edges; POWER, POWER2, BAG and PAUSE are not polled and act only on release.
        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL4].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL4].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.POWER].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.POWER].methodToInvoke = "OnReleaseInPowerButton";

        btns[(int)BUTTONID.POWER2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.POWER2].methodToInvoke = "OnReleaseInPower2Button";

        btns[(int)BUTTONID.BAG].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.BAG].methodToInvoke = "OnReleaseInBagButton";

        btns[(int)BUTTONID.PAUSE].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.PAUSE].methodToInvoke = "OnReleaseInPauseButton";

        btns[(int)BUTTONID.SPECIAL].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SPECIAL].methodToInvoke = "OnReleaseDoNothing";

        _chargeCDMask.renderer.enabled = false;
        _chargeCDTime.Text = String.Empty;

        _defenseCDMask.renderer.enabled = false;
        _defenseCDTime.Text = String.Empty;

        // Registration matches the promotion object, which exists only outside PvP.
        if (NetworkManager.Instance.IsPVPEnabled == false)
        {
            PromotionManager.Instance.getPromotionData("Buff_potions_discount").addUI(_promotion);
        }

        SetBtnPosDefault();
    }

    /// <summary>
    /// Restores single-screen release handling and shows the side buttons and consumable widgets
    /// again. SKILL4 is unhidden only in PvP, matching Awake.
    /// </summary>
    public void SetBtnInvokeToDefault()
    {
        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseDoNothing";

        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseDoNothing";

        
        btns[(int)BUTTONID.SKILL1].Hide(false);
        btns[(int)BUTTONID.SKILL2].Hide(false);
        btns[(int)BUTTONID.SKILL3].Hide(false);
        if (NetworkManager.Instance.IsPVPEnabled)
        {
            btns[(int)BUTTONID.SKILL4].Hide(false);
        }
        btns[(int)BUTTONID.POWER].Hide(false);
        btns[(int)BUTTONID.POWER2].Hide(false);
        btns[(int)BUTTONID.BAG].Hide(false);
        btns[(int)BUTTONID.PAUSE].Hide(false);
        _hcIcon1.gameObject.SetActive(true);
        _hcIcon2.gameObject.SetActive(true);        
        _hpCount.gameObject.SetActive(true);
        _rageCount.gameObject.SetActive(true);

        Logger.log(LOG_TYPE.AirPlay, "set invoke default");
    }

    /// <summary>
    /// AirPlay mode: ATTACK to SKILL3 now send a press on release, and every button except ATTACK
    /// and SPECIAL is hidden, along with the consumable widgets.
    /// </summary>
    public void SetBtnInvokeToAP()
    {
        btns[(int)BUTTONID.ATTACK].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.ATTACK].methodToInvoke = "OnReleaseAttackBtn";

        btns[(int)BUTTONID.SKILL1].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL1].methodToInvoke = "OnReleaseSkill1Btn";

        btns[(int)BUTTONID.SKILL2].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL2].methodToInvoke = "OnReleaseSkill2Btn";

        btns[(int)BUTTONID.SKILL3].scriptWithMethodToInvoke = this;
        btns[(int)BUTTONID.SKILL3].methodToInvoke = "OnReleaseSkill3Btn";

        
        btns[(int)BUTTONID.SKILL1].Hide(true);
        btns[(int)BUTTONID.SKILL2].Hide(true);
        btns[(int)BUTTONID.SKILL3].Hide(true);
        btns[(int)BUTTONID.SKILL4].Hide(true);
        btns[(int)BUTTONID.POWER].Hide(true);
        btns[(int)BUTTONID.POWER2].Hide(true);
        btns[(int)BUTTONID.BAG].Hide(true);
        btns[(int)BUTTONID.PAUSE].Hide(true);
        _hcIcon1.gameObject.SetActive(false);
        _hcIcon2.gameObject.SetActive(false);
        _hpCount.gameObject.SetActive(false);
        _rageCount.gameObject.SetActive(false);

        Logger.log(LOG_TYPE.AirPlay, "set invoke ap");
    }

    /// <summary>
    /// Release-to-press adapters for AirPlay mode: each sends only isPress true, never a matching
    /// release.
    /// </summary>
    private void OnReleaseAttackBtn()
    {
        ButtonAction(true, BUTTONID.ATTACK);
    }

    private void OnReleaseSkill1Btn()
    {
        ButtonAction(true, BUTTONID.SKILL1);
    }

    private void OnReleaseSkill2Btn()
    {
        ButtonAction(true, BUTTONID.SKILL2);
    }

    private void OnReleaseSkill3Btn()
    {
        ButtonAction(true, BUTTONID.SKILL3);
    }

    /// <summary>
    /// Bound to buttons whose presses and releases come from CheckButtonState instead.
    /// </summary>
    public void OnReleaseDoNothing()
    {
    }

    /// <summary>
    /// Power, bag and pause act on release, as a single press event.
    /// </summary>
    public void OnReleaseInPowerButton()
    {
        ButtonAction(true, BUTTONID.POWER);
    }

    public void OnReleaseInPower2Button()
    {
        ButtonAction(true, BUTTONID.POWER2);
    }

    public void OnReleaseInBagButton()
    {
        ButtonAction(true, BUTTONID.BAG);
    }

    public void OnReleaseInPauseButton()
    {
        ButtonAction(true, BUTTONID.PAUSE);
    }

    /// <summary>
    /// Every 0.02 seconds, compares each polled button's ACTIVE state with its stored value and on
    /// a change sends ButtonAction with the new state: entering ACTIVE is a press, leaving it is a
    /// release. The loop has no exit.
    /// </summary>
    IEnumerator CheckButtonState()
    {
        while (true)
        {
            bool isActive = false;
            if (btns[(int)BUTTONID.ATTACK].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveAttack != isActive)
            {
                _lastActiveAttack = isActive;
                // Under hand control, ATTACK changes update the stored state but are not reported,
                // so polling does not feed the hand-control path in ButtonAction.
                if (AirPlayManager.Instance.CurrentHandControl == null)
                    ButtonAction(_lastActiveAttack, BUTTONID.ATTACK);
            }
            if (btns[(int)BUTTONID.SKILL1].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveSkill1 != isActive)
            {
                _lastActiveSkill1 = isActive;
                ButtonAction(_lastActiveSkill1, BUTTONID.SKILL1);
            }

            if (btns[(int)BUTTONID.SKILL2].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveSkill2 != isActive)
            {
                _lastActiveSkill2 = isActive;
                ButtonAction(_lastActiveSkill2, BUTTONID.SKILL2);
            }

            if (btns[(int)BUTTONID.SKILL3].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveSkill3 != isActive)
            {
                _lastActiveSkill3 = isActive;
                ButtonAction(_lastActiveSkill3, BUTTONID.SKILL3);
            }

            if (btns[(int)BUTTONID.SKILL4].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveSkill4 != isActive)
            {
                _lastActiveSkill4 = isActive;
                ButtonAction(_lastActiveSkill4, BUTTONID.SKILL4);
            }

            if (btns[(int)BUTTONID.SPECIAL].controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                isActive = true;
            }
            else
            {
                isActive = false;
            }
            if (_lastActiveSpecial != isActive)
            {
                _lastActiveSpecial = isActive;
                ButtonAction(_lastActiveSpecial, BUTTONID.SPECIAL);
            }


            // With a fixed interval, a press and release that both fall between two polls produce
            // no event.
            yield return new WaitForSeconds(0.02f);
        }
    }
}
