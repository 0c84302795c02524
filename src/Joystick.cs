/*
 * Turns touch, keyboard and gamepad input into movement on a virtual stick. Each frame Update
 * reads the Horizontal and Vertical axes first and lets them override touch. Otherwise it tracks
 * one finger in the lower-left screen area, measures its offset from where that finger first
 * landed, and passes the offset to MovePad. MovePad turns the offset into a flat ground direction
 * for the PadPressAction subscribers. When AirPlay hand control is enabled, touch offsets become
 * repeated single steps on CurrentHandControl instead. Tutorial and AirPlay modes fix the stick's
 * position and place pulse particles around it.
 */
using UnityEngine;

public class Joystick : MonoBehaviour
{
	/// <summary>
	/// Receives press state and a direction on the ground plane; a release carries a zero vector.
	/// </summary>
	public delegate void PadPress(bool isPress, Vector3 dir);

	/// <summary>
	/// NONE means no direction has been held since the last reset, so the first frame of any
	/// direction never matches it.
	/// </summary>
	private enum HOLDDIR
	{
		NONE = -1,
		RELEASE,
		LEFT,
		RIGHT,
		UP,
		DOWN
	}

	/// <summary>
	/// Both delays are in real seconds. A held direction first fires after 0.25 s and then repeats
	/// at most every 0.25 s.
	/// </summary>
	private const float holdtimeThreshold = 0.25f;

	private const float invokeInterval = 0.25f;

	private Vector3 scaleBase = new Vector3(1f, 1f, 1f);

	public float scaleDefault;

	public float scalePhoneAP;

	public float scalePadAP;

	public Transform fixedPosition;

	private int _fingerId = -1;

	private bool _isActiceMove;

	private Vector3 _position = Vector3.zero;

	private Transform _transform;

	private Vector3 _guiCenter = new Vector3(0f, 0f, 0f);

	private Vector3 _screenPos = new Vector3(0f, 0f, 0f);

	private Camera _uiCamera;

	private PackedSprite _sprite;

	public PadPress PadPressAction;

	private bool _tutorial;

	/// <summary>
	/// Static, so every Joystick shares it. It is 200 after MoveIn and -200 after MoveOut, and
	/// MovePad ignores all input while it is negative. LateUpdate also uses it as the screen depth
	/// when it places the stick.
	/// </summary>
	private static int _zPos = 200;

	private bool fixedPos;

	private bool hasJoystickInput;

	private float holdStartTime;

	private float lastInvokeTime;

	private HOLDDIR lastHoldDir = HOLDDIR.NONE;

	/// <summary>
	/// Offset in screen pixels that a touch must pass on either axis before hand control counts it
	/// as a direction.
	/// </summary>
	private float holdDistThreshold = 1f;

	public GameObject tutorialHintAP_movepad;

	public GameObject tutorialHintAP_devicebg;

	private GameObject pulsepartcleDefault;

	private GameObject pulsepartcleOnTVWhenAP;

	private GameObject pulsepartcleOnDeviceWhenAP;

	private int _pid;

	private int _pid_ap;

	private int _pid_ap1;

	public void SetUIToAP()
	{
		transform.position = fixedPosition.position;
		MoveIn();
		IsActiveMove = true;
		// fixedPos is set after IsActiveMove, so the sprite is shown first; once fixedPos is set,
		// IsActiveMove no longer hides or shows it.
		fixedPos = true;
		switch (AirPlayManager.Instance.DeviceType)
		{
		case AirPlayManager.DEVICETYPE.Phone4:
		case AirPlayManager.DEVICETYPE.Phone5:
		case AirPlayManager.DEVICETYPE.Pod4:
		case AirPlayManager.DEVICETYPE.Pod5:
			transform.localScale = scaleBase * scalePhoneAP;
			break;
		case AirPlayManager.DEVICETYPE.Pad12:
		case AirPlayManager.DEVICETYPE.Pad34:
			transform.localScale = scaleBase * scalePadAP;
			break;
		default:
			Logger.log(LOG_TYPE.AirPlay, "unknown device type.");
			break;
		}
		SetPartPos();
	}

	public void SetUIToDefault()
	{
		fixedPos = false;
		// In the tutorial the stick stays visible and goes back to the tutorial's fixed spot.
		if (!_tutorial)
		{
			IsActiveMove = false;
		}
		else
		{
			transform.position = new Vector3(-280f, -190f, 110f);
		}
		transform.localScale = scaleBase * scaleDefault;
		SetPartPos();
	}

	public void SetPartPos()
	{
		// Each particle sits 1 unit lower on z than its anchor, the same offset TutorialShow uses
		// when it creates them.
		Vector3 tvPos = tutorialHintAP_movepad.transform.position;
		tvPos += new Vector3(0f, 0f, -1f);
		if (pulsepartcleOnTVWhenAP)
		{
			pulsepartcleOnTVWhenAP.transform.position = tvPos;
		}
		Vector3 devicePos = transform.position;
		devicePos += new Vector3(0f, 0f, -1f);
		if (pulsepartcleDefault)
		{
			pulsepartcleDefault.transform.position = devicePos;
		}
		if (pulsepartcleOnDeviceWhenAP)
		{
			pulsepartcleOnDeviceWhenAP.transform.position = devicePos;
		}
	}

	public void ConnectionFunction(PadPress pp)
	{
		PadPressAction += pp;
	}

	public void MovePad(bool isPress, Vector3 dir)
	{
		// A moved-out stick drops every call, releases included.
		if (_zPos < 0)
		{
			return;
		}
		// Only presses are blocked while combat refuses input. Releases still pass, so a held move
		// can always stop.
		if (isPress && !CombatController.Instance.PlayerAcceptInput)
		{
			return;
		}
		if (isPress)
		{
			TutorialManager.Instance.OnPressButton(FingerMask.TouchMask.MoveButton);
		}
		Logger.log(LOG_TYPE.AllInput, isPress + dir.ToString());
		if (PadPressAction != null)
		{
			// Turns the offset by the main camera's rotation and drops the height, so "up" on the
			// stick means away from the camera along the ground. A zero offset stays zero after
			// Normalize.
			Vector3 groundDir = CameraController.Inst().MainCamera.transform.TransformDirection(dir);
			groundDir.y = 0f;
			groundDir.Normalize();
			PadPressAction(isPress, groundDir);
		}
	}

	private void OnDestroy()
	{
		PadPressAction = null;
	}

	public void MoveIn()
	{
		_zPos = 200;
	}

	/// <summary>
	/// Sends a release before setting _zPos negative, because MovePad drops everything once _zPos
	/// is below zero.
	/// </summary>
	public void MoveOut()
	{
		IsActiveMove = false;
		_position = Vector3.zero;
		MovePad(false, _position);
		_zPos = -200;
	}

	public Vector3 Position
	{
		get
		{
			return _position;
		}
		set
		{
			_position = value;
		}
	}

	public void Awake()
	{
		_transform = transform;
		_uiCamera = UIManager.mainCamera;
		_sprite = GetComponent<PackedSprite>();
		IsActiveMove = false;
		_tutorial = false;
		_zPos = 200;
		AdjustButtonSizeAndPos();
	}

	public void AdjustButtonSizeAndPos()
	{
	}

	public void Disable()
	{
	}

	public bool IsActiveMove
	{
		get
		{
			return _isActiceMove;
		}
		set
		{
			_isActiceMove = value;
			// In fixed mode the sprite stays as it is, whatever the flag says.
			if (!fixedPos)
			{
				if (_isActiceMove)
				{
					_sprite.Hide(false);
				}
				else
				{
					_sprite.Hide(true);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the stick's center at least a tenth of the screen width from the left and bottom
	/// edges. The width is used for both axes. For example, a width of 1136 gives 113 after integer
	/// division.
	/// </summary>
	private void validCenter()
	{
		float minCenter = Screen.width / 10;
		if (_guiCenter.x < minCenter)
		{
			_guiCenter.x = minCenter;
		}
		if (_guiCenter.z < minCenter)
		{
			_guiCenter.z = minCenter;
		}
	}

	public void Update()
	{
		// In split screen the stick keeps working during pause; OnGamePause matches this by
		// releasing only when split screen is off.
		if (CombatController._inPause && !AirPlayManager.Instance.SplitScreenEnabled)
		{
			return;
		}
		float horizontal = Input.GetAxis("Horizontal");
		float vertical = Input.GetAxis("Vertical");
		// hasJoystickInput makes sure only one release is sent when the axes return to zero, not
		// one on every idle frame.
		if (horizontal == 0f && vertical == 0f)
		{
			if (hasJoystickInput)
			{
				hasJoystickInput = false;
				_position = Vector3.zero;
				MovePad(false, _position);
			}
		}
		else
		{
			hasJoystickInput = true;
			_position.x = horizontal;
			_position.z = vertical;
			MovePad(true, _position);
			// Axis input returns before the touch loop, so touches are ignored while an axis is
			// held.
			return;
		}
		int touchCount = Input.touchCount;
		bool touchInArea = false;
		for (int i = 0; i < touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			// The area is the left half of the screen and its lower three quarters. Once one touch
			// falls inside, touchInArea stays true for the rest of the loop.
			if (touch.position.x < Screen.width / 2 && touch.position.y < Screen.height * 3 / 4)
			{
				touchInArea = true;
			}
			if (!touchInArea)
			{
				continue;
			}
			if (_isActiceMove)
			{
				if (_tutorial)
				{
					TutorialManager.Instance.OnPressButton(FingerMask.TouchMask.MoveButton);
				}
				// Only the finger that started the drag moves the stick. Another in-area touch is
				// passed over, and the loop goes on to the stick's finger.
				if (touch.fingerId == _fingerId)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						IsActiveMove = false;
						_position = Vector3.zero;
						// With hand control on, lifting the finger only restarts the hold timer;
						// no release is sent.
						if (AirPlayManager.Instance.CurrentHandControl != null && AirPlayManager.Instance.HandCtrlEnabled)
						{
							holdStartTime = Time.realtimeSinceStartup;
						}
						else
						{
							MovePad(false, _position);
						}
					}
					else
					{
						// The offset is in pixels. For example, a center of (100, 80) and a touch
						// at (130, 70) give x = 30 and z = -10.
						_position.x = touch.position.x - _guiCenter.x;
						_position.z = touch.position.y - _guiCenter.z;
						if (AirPlayManager.Instance.CurrentHandControl != null && AirPlayManager.Instance.HandCtrlEnabled)
						{
							if (Mathf.Abs(_position.x) > holdDistThreshold || Mathf.Abs(_position.z) > holdDistThreshold)
							{
								// The larger axis picks the direction. In the example above, |30|
								// > |-10| and x > 0 give RIGHT, which calls onMoveH(false).
								HOLDDIR holdDir = HOLDDIR.RELEASE;
								if (Mathf.Abs(_position.x) > Mathf.Abs(_position.z))
								{
									holdDir = ((!(_position.x < 0f)) ? HOLDDIR.RIGHT : HOLDDIR.LEFT);
								}
								else
								{
									holdDir = ((!(_position.z < 0f)) ? HOLDDIR.UP : HOLDDIR.DOWN);
								}
								// A step fires only on a repeat frame of the same direction.
								// holdStartTime is reset only when the offset falls within the
								// dead zone or the finger lifts, so switching direction does not
								// restart the 0.25 s wait.
								if (holdDir == lastHoldDir)
								{
									if (Time.realtimeSinceStartup - holdStartTime > holdtimeThreshold && Time.realtimeSinceStartup - lastInvokeTime > invokeInterval)
									{
										if (AirPlayManager.Instance.CurrentHandControl != null && AirPlayManager.Instance.HandCtrlEnabled)
										{
											switch (holdDir)
											{
											case HOLDDIR.LEFT:
												AirPlayManager.Instance.CurrentHandControl.onMoveH(true);
												lastInvokeTime = Time.realtimeSinceStartup;
												break;
											case HOLDDIR.RIGHT:
												AirPlayManager.Instance.CurrentHandControl.onMoveH(false);
												lastInvokeTime = Time.realtimeSinceStartup;
												break;
											case HOLDDIR.UP:
												AirPlayManager.Instance.CurrentHandControl.onMoveV(true);
												lastInvokeTime = Time.realtimeSinceStartup;
												break;
											case HOLDDIR.DOWN:
												AirPlayManager.Instance.CurrentHandControl.onMoveV(false);
												lastInvokeTime = Time.realtimeSinceStartup;
												break;
											}
										}
										else
										{
											Logger.log(LOG_TYPE.AirPlay, "CurrentHandControl is null!");
										}
									}
								}
								lastHoldDir = holdDir;
							}
							else
							{
								// Back inside the 1-pixel dead zone, the hold timer restarts and
								// the direction clears.
								holdStartTime = Time.realtimeSinceStartup;
								lastHoldDir = HOLDDIR.NONE;
							}
						}
						else
						{
							MovePad(true, _position);
						}
					}
				}
				else
				{
					continue;
				}
			}
			else
			{
				// A touch with no active stick claims it: its finger becomes the tracked one and
				// its position becomes the center, clamped by validCenter.
				IsActiveMove = true;
				_fingerId = touch.fingerId;
				_guiCenter.x = touch.position.x;
				_guiCenter.z = touch.position.y;
				validCenter();
				_position = Vector3.zero;
			}
			// Only one touch is handled per frame, either the claiming touch or the tracked
			// finger.
			break;
		}
		// With no touch in the area, a release is sent on every such frame and the tracked finger
		// is forgotten. The tutorial keeps the stick visible.
		if (!touchInArea)
		{
			_fingerId = -1;
			if (!_tutorial)
			{
				IsActiveMove = false;
			}
			_position = Vector3.zero;
			MovePad(false, _position);
		}
	}

	public void OnGamePause()
	{
		// In split screen the stick stays live during pause, so a held move is not cut off.
		if (!AirPlayManager.Instance.SplitScreenEnabled)
		{
			ReleaseMove();
		}
	}

	public void ReleaseMove()
	{
		_fingerId = -1;
		_position = Vector3.zero;
		MovePad(false, _position);
		IsActiveMove = false;
	}

	private void LateUpdate()
	{
		if (_uiCamera == null || !_isActiceMove)
		{
			return;
		}
		if (_tutorial)
		{
			return;
		}
		// Screen y comes from _guiCenter.z, since the center stores screen y in z. The depth is
		// the shared _zPos.
		_screenPos.x = _guiCenter.x;
		_screenPos.y = _guiCenter.z;
		_screenPos.z = _zPos;
		Camera rayCamera = UIManager.instance.rayCamera;
		// Fixed mode keeps the stick at fixedPosition, not under the finger.
		if (!fixedPos)
		{
			_transform.position = rayCamera.ScreenToWorldPoint(_screenPos);
		}
	}

	[ContextMenu("TutorialShow")]
	public void TutorialShow()
	{
		IsActiveMove = true;
		_tutorial = true;
		tutorialHintAP_movepad.SetActive(true);
		tutorialHintAP_devicebg.SetActive(true);
		Vector3 devicePos = new Vector3(-280f, -190f, 110f);
		_transform.position = devicePos;
		devicePos += new Vector3(0f, 0f, -1f);
		// Three pulse particles are made. The default one is hidden in split screen and listed in
		// HideInTV. The TV one follows the hint on screen and is hidden unless split screen is on.
		// The device AP one is moved to the UI2 layer.
		ParticleManager.Instance.InitPlayer(CombatController.Instance._buttonInput._particle, -1f, ref devicePos, out _pid, ref pulsepartcleDefault);
		ParticleManager.Instance.PlayDirectly(_pid);
		if (pulsepartcleDefault)
		{
			if (AirPlayManager.Instance.SplitScreenEnabled)
			{
				pulsepartcleDefault.SetActive(false);
			}
			CombatController.Instance._buttonInput.uiObj_HideInTV.Add(pulsepartcleDefault);
		}
		Vector3 tvPos = tutorialHintAP_movepad.transform.position;
		tvPos += new Vector3(0f, 0f, -1f);
		ParticleManager.Instance.InitPlayer(CombatController.Instance._buttonInput._particle, -1f, ref tvPos, out _pid_ap1, ref pulsepartcleOnTVWhenAP);
		ParticleManager.Instance.PlayDirectly(_pid_ap1);
		if (pulsepartcleOnTVWhenAP)
		{
			if (!AirPlayManager.Instance.SplitScreenEnabled)
			{
				pulsepartcleOnTVWhenAP.SetActive(false);
			}
			CombatController.Instance._buttonInput.uiObj_ShowInTV.Add(pulsepartcleOnTVWhenAP);
		}
		ParticleManager.Instance.InitPlayer(CombatController.Instance._buttonInput._particle, -1f, ref devicePos, out _pid_ap, ref pulsepartcleOnDeviceWhenAP);
		ParticleManager.Instance.PlayDirectly(_pid_ap);
		if (pulsepartcleOnDeviceWhenAP)
		{
			Utils.ChangeLayerAllByName(pulsepartcleOnDeviceWhenAP, "UI2");
		}
	}

	[ContextMenu("TutourialHide")]
	public void TutourialHide()
	{
		_tutorial = false;
		IsActiveMove = false;
		_position = Vector3.zero;
		if (AirPlayManager.Instance.SplitScreenEnabled)
		{
			transform.position = fixedPosition.position;
		}
		tutorialHintAP_movepad.SetActive(false);
		tutorialHintAP_devicebg.SetActive(false);
		if (pulsepartcleDefault)
		{
			CombatController.Instance._buttonInput.uiObj_HideInTV.Remove(pulsepartcleDefault);
		}
		if (pulsepartcleOnTVWhenAP)
		{
			CombatController.Instance._buttonInput.uiObj_ShowInTV.Remove(pulsepartcleOnTVWhenAP);
		}
		// Each particle is stopped through its player id and its reference cleared, so SetPartPos
		// skips them until TutorialShow runs again.
		ParticleManager.Instance.StopParticle(_pid, 0f);
		ParticleManager.Instance.StopParticle(_pid_ap, 0f);
		ParticleManager.Instance.StopParticle(_pid_ap1, 0f);
		pulsepartcleDefault = null;
		pulsepartcleOnTVWhenAP = null;
		pulsepartcleOnDeviceWhenAP = null;
	}
}
