/*
 * Drives a split-screen mode in which some cameras render to a second display while others stay on
 * the device, and swaps the UI and combat controls to match. After each scene load,
 * OnLevelWasLoaded maps the scene name to a SCENETYPE, and SetCamDisplayMapping refills tvCams and
 * deviceCams for it and may request split screen through EnableSplitScreen. That request only sets
 * splitScreenOn. Update polls splitScreenReady every frame and calls Enable or Disable, so
 * splitScreenEnabled follows the request, the camera lists and the display count. Enable runs
 * InitCamera before InitUI, and Disable runs DeinitCamera before DeinitUI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// Exposed through the static Instance, which Awake sets and OnDestroy clears; a later Awake
/// overwrites it.
/// </summary>
public class AirPlayManager : MonoBehaviour
{

	/// <summary>
	/// Returned by DeviceType; Android covers every run that is neither editor nor iOS.
	/// </summary>
	public enum DEVICETYPE
	{
		None,
		Pad12,
		Pad34,
		Phone4,
		Phone5,
		Pod4,
		Pod5,
		Android
	}

    /// <summary>
    /// These values double as the level indices passed to SetCamDisplayMapping and stored in
    /// curLvl; NONE falls into SetCamDisplayMapping's default branch, which waits for additive
    /// scenes.
    /// </summary>
    enum SCENETYPE
    {
        NONE = -1,
        BOOTSTRAP = 0,
        ENTERPOINT = 1,
        COMBAT = 2,
        EMPTY = 3,
        WORLDMAP=4,
    }

	/// <summary>
	/// Device resolutions only set w_dev and h_dev for the editor preview, where they fix the
	/// aspect ratio of the device camera rectangle.
	/// </summary>
	private const int devWidth_Pad12 = 1024;
	private const int devHeight_Pad12 = 768;
	private const int devWidth_Pad34 = 2048;
	private const int devHeight_Pad34 = 1536;
	private const int devWidth_Phone5 = 1136;
	private const int devHeight_Phone5 = 640;
	private const int devWidth_Phone4 = 960;
	private const int devHeight_Phone4 = 640;
	/// <summary>
	/// Default external resolution; on iOS, InitCamera replaces it with the second display's system
	/// resolution.
	/// </summary>
	private const int extWidth = 1280;
	private const int extHeight = 720;
	
	private static AirPlayManager _instance;
	
	private bool _isDebugEnabled;
	
	private List<Camera> _tvCams;
	
	private List<Camera> _deviceCams;
	
	/// <summary>
	/// The fake device type. For editor running purpose.
	/// </summary>
	public DEVICETYPE fakeDevType = DEVICETYPE.Pad34;

	/// <summary>
	/// Currents running status of the module
	/// </summary>
	private bool AirPlayModuleOn = true;

	private bool autoSwitchInEditor = false;

	/// <summary>
	/// Requested state, set by EnableSplitScreen and cleared by DisableSplitScreen.
	/// </summary>
	private bool splitScreenOn;
	
	/// <summary>
	/// Applied state, set only by Enable and cleared only by Disable.
	/// </summary>
	private bool splitScreenEnabled;
	
	/// <summary>
	/// Gates the readiness logs in cameraReady and displayReady; Disable turns it on only while
	/// deinitializing.
	/// </summary>
	private bool log = false;

	private int w_dev = devWidth_Phone5;
	private int h_dev = devHeight_Phone5;
	private int w_ext = extWidth;
	private int h_ext = extHeight;

	#region properties
	public static AirPlayManager Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public bool IsDebugEnabled
	{
		get
		{
			return _isDebugEnabled;
		}
		
		set
		{
			_isDebugEnabled = value;
		}
	}
	
	public List<Camera> tvCams
	{
		get
		{
			return _tvCams;
		}
		
		set
		{
			_tvCams = value;
		}
	}
	
	public List<Camera> deviceCams
	{
		get
		{
			return _deviceCams;
		}
		
		set
		{
			_deviceCams = value;
		}
	}
	
	public bool SplitScreenEnabled
	{
		get
		{
			return splitScreenEnabled;
		}
	}
	
	private bool _inEditor = false;
	public bool InEditor
	{
		get
		{
			return _inEditor;
		}
	}

	/// <summary>
	/// True only when both lists exist, are non-empty and hold no null entry; a destroyed Unity
	/// camera also compares equal to null, so cameras left from an unloaded scene fail the check.
	/// </summary>
	private bool cameraReady
	{
		get
		{
			if(tvCams != null && deviceCams != null)
			{
				if(tvCams.Count > 0 && deviceCams.Count > 0)
				{
					foreach(Camera c in tvCams)
					{
						if(c == null)
						{
							if(log)
								Logger.log(LOG_TYPE.AirPlay, "one of tvCams is null!");
							return false;
						}
					}
					
					foreach(Camera c in deviceCams)
					{
						if(c == null)
						{
							if(log)
								Logger.log(LOG_TYPE.AirPlay, "one of deviceCams is null!");
							return false;
						}
					}
					
					return true;
				}
				else
				{
					if(log)
						Logger.log(LOG_TYPE.AirPlay, "tvCams or deviceCams array's Length is 0!");
					return false;
				}
			}
			else
			{
				if(log)
					Logger.log(LOG_TYPE.AirPlay, "tvCams or deviceCams array is null!");
				return false;
			}
		}
	}
	
	private bool displayReady
	{
		get 
		{
			if(Display.displays.Length > 1)
			{
				return true;
			}
			else
			{
				if(log)
					Logger.log(LOG_TYPE.AirPlay, "No 2nd display connected!");
				return false;
			}
		}
	}

	private bool _inIOS = false;
	
	/// <summary>
	/// In the editor the second-display check is skipped, so the split can be previewed inside one
	/// game view.
	/// </summary>
	private bool splitScreenReady
	{
		get
		{
			if(_inEditor)
			{
				return splitScreenOn && cameraReady;
			}
			else
			{
				return splitScreenOn && cameraReady && displayReady;
			}
		}
	}

	private HandControl _currentHandControl;
	public HandControl CurrentHandControl
	{
		get
		{
			return _currentHandControl;
		}
		set
		{
			// Besides storing the value, the setter re-syncs the combat controls. A non-null hand
			// control routes buttons to split-screen mode when it is applied and hides the
			// on-device controls when hand control is disabled; null restores the defaults.
			_currentHandControl = value;
			
			if(_currentHandControl != null)
			{
				Logger.log (LOG_TYPE.AirPlay, "handctrl set: " + _currentHandControl.gameObject);
				if(CombatController.Instance)
				{
					if(splitScreenEnabled)
					{
						CombatController.Instance._buttonInput.SetBtnInvokeToAP();
					}

					if(!TutorialManager.Instance.IsTutorialAPFinished)
					{
						CombatController.Instance._buttonInput.ShowJoyPadTutorial();
					}

					if(!handCtrlEnabled)
					{
						// MoveOut may shift _apbg along with the button panel, so its position is
						// saved first and restored after both controls move out.
						Vector3 pos = CombatController.Instance._buttonInput._apbg.transform.position;
						CombatController.Instance._buttonInput.MoveOut();
						CombatController.Instance._joyStick.MoveOut();
						CombatController.Instance._buttonInput._apbg.transform.position = pos;
					}
				}
				
				// Selection is shown only while split screen is applied and hand control is
				// enabled.
				if(splitScreenEnabled && handCtrlEnabled)
				{
					_currentHandControl.showSelect(true);
				}
				else
				{
					_currentHandControl.showSelect(false);
				}
			}
			else
			{
				if(CombatController.Instance)
				{
					if(splitScreenEnabled)
					{
						CombatController.Instance._buttonInput.SetBtnInvokeToDefault();
					}

					if(!handCtrlEnabled)
					{
						CombatController.Instance._buttonInput.MoveIn();
						CombatController.Instance._joyStick.MoveIn();
					}
				}
			}
		}
	}

	public bool uiCtrlShowInDeviceWhenAP = false;

	public DEVICETYPE DeviceType
	{
		get
		{
			if(_inEditor)
			{
				return fakeDevType;
			}
			else if(_inIOS)
			{
				string devName = DeviceNameChecker.GetMachineName();
				
				// Substrings are tested in order and the first match wins; a machine name matching
				// none of them yields None.
				if(devName.Contains("Phone5"))
				{
					return DEVICETYPE.Phone5;
				}
				else if(devName.Contains("Phone4"))
				{
					return DEVICETYPE.Phone4;
				}
				else if(devName.Contains("Pod5"))
				{
					return DEVICETYPE.Pod5;
				}else if(devName.Contains("Pod4"))
				{
					return DEVICETYPE.Pod4;
				}
				else if(devName.Contains("Pad1") || devName.Contains("Pad2"))
				{
					return DEVICETYPE.Pad12;
				}
				else if(devName.Contains("Pad3") || devName.Contains("Pad4"))
				{
					return DEVICETYPE.Pad34;
				}
				else
				{
					return DEVICETYPE.None;
				}
			}
			else
			{
				return DEVICETYPE.Android;
			}
		}
	}

	private bool handCtrlEnabled = true;
	public bool HandCtrlEnabled
	{
		get
		{
			return handCtrlEnabled;
		}
	}
	#endregion

	private float waitTime = 0.1f;
	
	#region methods
	void Enable()
	{
		Logger.log(LOG_TYPE.AirPlay, "now enable splitscreen");
		InitCamera();
		InitUI();
		
		splitScreenEnabled = true;
	}

	void InitCamera()
	{
		Logger.log(LOG_TYPE.AirPlay, "initializing cameras");
		
		//enable all device cams
		foreach(Camera c in _deviceCams)
		{
			// Device cameras are left as they are on the world map; in every other scene they are
			// switched on.
			if(curLvl!=(int)SCENETYPE.WORLDMAP)
				c.enabled = true;
		}
		
		// Resetting to defaults first means an unmatched fakeDevType, and the non-editor paths,
		// start from the Phone5 size and 1280x720.
		w_dev = devWidth_Phone5;
		h_dev = devHeight_Phone5;
		w_ext = extWidth;
		h_ext = extHeight;
		
		if(_inEditor)
		{
			//scale down cam rect to make half of the screen is used as external display output
			
			switch(fakeDevType)
			{
			case DEVICETYPE.Phone4:
			case DEVICETYPE.Pod4:
				w_dev = devWidth_Phone4;
				h_dev = devHeight_Phone4;
				break;
			case DEVICETYPE.Phone5:
			case DEVICETYPE.Pod5:
				w_dev = devWidth_Phone5;
				h_dev = devHeight_Phone5;
				break;
			case DEVICETYPE.Pad12:
				w_dev = devWidth_Pad12;
				h_dev = devHeight_Pad12;
				break;
			case DEVICETYPE.Pad34:
				w_dev = devWidth_Pad34;
				h_dev = devHeight_Pad34;
				break;			
			default:
				w_dev = devWidth_Phone5;
				h_dev = devHeight_Phone5;
				break;
			}
			
			
			// Each rectangle is half the camera's current pixel height tall, with its width taken
			// from the aspect ratio. With a 768-pixel height, TV cameras get (0,384,682.7,384) at
			// 1280/720 and Pad34 device cameras get (0,0,512,384) at 2048/1536. Because
			// pixelHeight is read from the current rect, DeinitCamera's full-viewport reset keeps
			// a later Enable from halving it again.
			foreach(Camera c in _tvCams)
			{		
				float aspectRateo = (float)w_ext / (float)h_ext;
				float y = (float)c.pixelHeight/2;
				float width = ((float)c.pixelHeight/2) * aspectRateo;
				
				c.pixelRect = new Rect(0, y, width, y);
			}
			
			foreach(Camera c in _deviceCams)
			{
				float aspectRateo = (float)w_dev / (float)h_dev;
				float y = (float)c.pixelHeight/2;
				float width = ((float)c.pixelHeight/2) * aspectRateo;
				
				c.pixelRect = new Rect(0, 0, width, y);
			}
		}
		else if(_inIOS)
		{	
			// Enable runs only when splitScreenReady holds, which outside the editor includes
			// displayReady, so display index 1 exists here.
			w_ext = Display.displays[1].systemWidth;
			h_ext = Display.displays[1].systemHeight;
			Display.displays[1].SetRenderingResolution(w_ext, h_ext);
			
			Logger.log(LOG_TYPE.AirPlay, "ext display resolution set to " + w_ext + " x " + h_ext);
			foreach(Camera c in _tvCams)
			{
				// TV cameras render into the second display's buffers, with their aspect matched
				// to its resolution.
				c.SetTargetBuffers(Display.displays[1].colorBuffer,Display.displays[1].depthBuffer);
				c.aspect = (float)w_ext / (float)h_ext;
			}
		}
		EnableExternalDisplays();
	}
	
	void InitUI()
	{
		Logger.log(LOG_TYPE.AirPlay, "initializing ui");

		if(_currentHandControl != null)
		{
			_currentHandControl.showSelect(true);
			if(CombatController.Instance)
			{
				CombatController.Instance._buttonInput.SetBtnInvokeToAP();
			}
		}
		
		if(UIManager.instance)
		{
			if(CameraController.Inst() != null)
			{
				
				// The mask is written to UI camera slot 0 before ReplaceCamera swaps in apCam: 1
				// << 29 selects layer 29 alone, and adding 1 << 30 also includes layer 30.
				// rayCamera is then read back from slot 0.
				if(handCtrlEnabled)
					UIManager.instance.uiCameras[0].mask = 1 << 29;
				else
					UIManager.instance.uiCameras[0].mask = 1 << 29 | 1 << 30;

				UIManager.instance.ReplaceCamera(0,CameraController.Inst().apCam);
				UIManager.instance.rayCamera = UIManager.instance.uiCameras[0].camera;
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "cameracontroller is null!");
			}
		}

		if(CombatController.Instance)
		{
			CombatController.Instance._buttonInput.SetUIToAP();
			CombatController.Instance._joyStick.SetUIToAP();

			// On-device controls are moved in only when both flags hold; DeinitUI moves them out
			// under the same condition.
			if(uiCtrlShowInDeviceWhenAP)
			{
				if(handCtrlEnabled)
				{
					CombatController.Instance._joyStick.MoveIn();
					CombatController.Instance._buttonInput.MoveIn();
				}
			}
		}
		
		// bg_ap is assigned only on the world map by SetCamDisplayMapping; Hide(false) shows it
		// while split screen is on.
		if(bg_ap)
		{
			bg_ap.Hide(false);
		}
	}
	
	void Disable()
	{
		Logger.log(LOG_TYPE.AirPlay, "now disable splitscreen");
		// log is raised so that cameraReady, called in DeinitCamera, reports why readiness was
		// lost; it is lowered afterwards so that Update's per-frame polling stays quiet.
		log = true;
		
		DeinitCamera();
		DeinitUI();
		log = false;
		
		splitScreenEnabled = false;
	}
	
	void DeinitCamera()
	{
		Logger.log(LOG_TYPE.AirPlay, "deinitializing cameras");

		// Guarded because Disable can run when the lists are empty or hold destroyed cameras,
		// which is one way splitScreenReady turns false.
		if(cameraReady)
		{
			foreach(Camera c in _deviceCams)
			{
				if(curLvl!=(int)SCENETYPE.WORLDMAP)
					c.enabled = false;
			}
		}
		
		if(_inEditor)
		{
			foreach(Camera c in _tvCams)
			{
				// A normalized full-screen rect undoes the editor halving from InitCamera.
				c.rect = new Rect(0,0,1,1);
			}

			foreach(Camera c in _deviceCams)
			{
				c.rect = new Rect(0,0,1,1);
			}
		}
		else if(_inIOS && cameraReady)
		{
			foreach(Camera c in _tvCams)
			{
				// Points TV cameras back at the main display and drops the forced aspect.
				c.SetTargetBuffers(Display.main.colorBuffer, Display.main.depthBuffer);
				c.ResetAspect();
			}
		}
		DisableExternalDisplays();
	}
	
	void DeinitUI()
	{
		Logger.log(LOG_TYPE.AirPlay, "deinitializing ui");
		
		if(_currentHandControl != null)
		{
			_currentHandControl.showSelect(false);
			if(CombatController.Instance)
			{
				CombatController.Instance._buttonInput.SetBtnInvokeToDefault();
			}
		}
		
		if(UIManager.instance)
		{
			if(CameraController.Inst() != null)
			{
				if(handCtrlEnabled)
					UIManager.instance.uiCameras[0].mask = 1 << 30 | 1 << 16;
					
				else
					UIManager.instance.uiCameras[0].mask = 1 << 30 | 1 << 16;
					
				// Restores uiCam into slot 0 and re-reads rayCamera from it, mirroring InitUI.
				UIManager.instance.ReplaceCamera(0,CameraController.Inst().uiCam);
				UIManager.instance.rayCamera = UIManager.instance.uiCameras[0].camera;
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "cameracontroller is null!");
			}
		}
		
		if(CombatController.Instance)
		{
			CombatController.Instance._buttonInput.SetUIToDefault();
			CombatController.Instance._joyStick.SetUIToDefault();

			if(uiCtrlShowInDeviceWhenAP)
			{
				if(handCtrlEnabled)
				{
					CombatController.Instance._joyStick.MoveOut();
					CombatController.Instance._buttonInput.MoveOut();
				}
			}
		}
		
		if(bg_ap)
		{
			bg_ap.Hide(true);
		}
	}
	
	void DisableExternalDisplays()
	{
	}
	
	void EnableExternalDisplays()
	{
	}
	
	#endregion
	
	/// <summary>
	/// Only records the request; Update applies it once the cameras and, outside the editor, a
	/// second display are ready.
	/// </summary>
	public void EnableSplitScreen()
	{
		if(!AirPlayModuleOn)
			return;

		if(!splitScreenEnabled && AirPlayModuleOn)
		{
			splitScreenOn = true;
		}
		else
		{
			Logger.log(LOG_TYPE.AirPlay, "splitscreen feature already on!");
		}
	}
	
	public void DisableSplitScreen()
	{
		if(!AirPlayModuleOn)
			return;

		// The request is cleared only while split screen is applied; a pending request that has
		// not yet been applied is left set.
		if(splitScreenEnabled)
		{
			splitScreenOn = false;
		}
		else
		{
			Logger.log(LOG_TYPE.AirPlay, "splitscreen feature already off!");
		}
	}
	
	#region MonoBehaviour methods
	void Awake()
	{			
		// Clears both platform flags and the module flag; while AirPlayModuleOn is false, the
		// public toggles return early and scene loads skip camera mapping.
		_instance = this;
		_inEditor = false;
		_inIOS = false;
		AirPlayModuleOn = false;
	}

	void OnDestroy()
	{		
		_instance = null;
	}
	
	void DisolaysUpdatedDelegate()
	{
		// Re-targets TV cameras to the second display using the stored external size; does nothing
		// with one display or no list.
		if(Display.displays.Length > 1 && tvCams!=null)
		{
			foreach(Camera tvCam in tvCams)
			{
				tvCam.SetTargetBuffers(Display.displays[1].colorBuffer,Display.displays[1].depthBuffer);
				tvCam.aspect = (float)w_ext / (float)h_ext;
			}
		}
	}
	
	void Start()
	{	
	}

	void OnGUI()
	{
		// The overlay draws only in stage builds with debug enabled.
		if(!AppManager._isStageBuild || !IsDebugEnabled)
			return;

		GUI.Label(new Rect(10,10,250,20), "connected displays"+ Display.displays.Length.ToString());
		
		// cameraReady guarantees non-empty lists without nulls, so index 0 exists.
		if(cameraReady)
		{
			GUI.Label(new Rect(10,40,250,20), "ui camera:" + _deviceCams[0].name);
			GUI.Label(new Rect(10,70,250,20), "scene camera:" + _tvCams[0].name);
		}
		else
		{
			GUI.Label(new Rect(10,40,250,20), "ui camera:null");
			GUI.Label(new Rect(10,70,250,20), "scene camera:null");
		}
		
		if(GUI.Button(new Rect(10, 100, 120,30), "Toggle SplitScreen"))
		{
			if(splitScreenEnabled)
			{
				DisableSplitScreen();
			}
			else
			{
				EnableSplitScreen();
			}
		}
	}
	
	void Update()
	{
		//editor testing shortcut
		if(Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			// Toggles on the requested flag, while the OnGUI button toggles on the applied flag.
			if(splitScreenOn)
			{
				DisableSplitScreen();
			}
			else
			{
				EnableSplitScreen();
			}
		}
		
		// Applies a change of readiness at most once: Enable runs only when split screen is not
		// yet applied, and Disable only when it is.
		if(splitScreenReady)
		{
			if(!splitScreenEnabled)
			{
				Enable();
			}
		}
		else if(splitScreenEnabled)
		{
			Disable();
		}
	}

	public void ActivateBtnAnim(UIButton btn)
	{
	}
	
	#endregion

	/// <summary>
	/// Sets the cam display mapping.
	/// </summary>
	/// <param name='level'>
	/// 0:bootstrap, 1:enterpoint, 2:combatscene, 3:emptyscene, 4:worldmap.
	/// </param>
	private void SetCamDisplayMapping(int level)
	{
		// Both lists are cleared first, so bootstrap and enter-point scenes leave them empty;
		// cameraReady then fails and Update disables any active split screen.
		if(tvCams == null)
		{
			tvCams = new List<Camera>();
		}
		else
			tvCams.Clear();

		if(deviceCams == null)
		{
			deviceCams = new List<Camera>();
		}
		else
			deviceCams.Clear();
		uiCtrlShowInDeviceWhenAP= false;
		switch(level)
		{
		case (int)SCENETYPE.BOOTSTRAP:
		case (int)SCENETYPE.ENTERPOINT:
			break;
		case (int)SCENETYPE.COMBAT:
			if(CameraController.Inst())
			{
				deviceCams.Add(CameraController.Inst().apCam);
				tvCams.Add(CameraController.Inst().MainCamera);
				tvCams.Add(CameraController.Inst().uiCam);
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "No CameraController in combat!");
			}
			// Split screen is requested automatically on iOS, or in the editor only if
			// autoSwitchInEditor is set.
			if(_inIOS || (_inEditor && autoSwitchInEditor))
			{
				EnableSplitScreen();
			}
			break;
		case (int)SCENETYPE.WORLDMAP:
		{
			// World-map cameras are looked up by object name; a missing object is logged and left
			// out of its list.
			GameObject uicam = GameObject.Find("UICamera");
			GameObject comcam = GameObject.Find("camera_comp");
			GameObject bg = GameObject.Find("BG_ap");
			if(uicam)
			{
				deviceCams.Add(uicam.camera);
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "uicam null");
			}

			if(comcam)
			{
				tvCams.Add(comcam.camera);
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "compcam null");
			}

			if(bg)
			{
				bg_ap = bg.GetComponent<PackedSprite>();
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "BG_ap null");
			}

			if(_inIOS || (_inEditor && autoSwitchInEditor))
			{
				EnableSplitScreen();
			}
			break;
		}
		case (int)SCENETYPE.EMPTY:
			DisableSplitScreen();
			break;
		default:
			// Any other index, including NONE for unrecognized scene names, polls for additively
			// loaded scenes before mapping combat cameras.
			StartCoroutine(WaitForCombatSceneLoaded());
			break;
		}
	}

	IEnumerator WaitForCombatSceneLoaded()
	{
		yield return new WaitForSeconds(waitTime);
		// Polls every waitTime seconds, 0.1 by default. With more than one load operation, it maps
		// combat only once all of them report done, and otherwise starts a fresh copy of itself; a
		// null or single-entry array ends polling with a log.
		if(SceneManager._instance.LoadStatus != null)
		{
			AsyncOperation[] aos = SceneManager._instance.LoadStatus;
			if(aos.Length > 1)
			{
				bool isDone = true;
				foreach(AsyncOperation ao in aos)
				{
					isDone &= ao.isDone;
				}
				
				if(isDone)
				{
					SetCamDisplayMapping((int)SCENETYPE.COMBAT);
				}
				else
				{
					StartCoroutine(WaitForCombatSceneLoaded());
				}
			}
			else
			{
				Logger.log(LOG_TYPE.AirPlay, "No combat scene found in additive scene array!");
			}
		}
		else
		{
			Logger.log(LOG_TYPE.AirPlay, "loadstatus is null!");
		}
	}
	PackedSprite bg_ap = null;

	void OnLevelWasLoaded(int level)
	{
		// The scene name comes from SceneManager's mainScene, not the level argument; curLvl is
		// updated even when the module is off.
		string lvlName = SceneManager._instance.mainScene;

		Logger.log(LOG_TYPE.AirPlay, "scene: " + lvlName + " loaded");

		curLvl = LevelNameToIndex(lvlName);

		if(AirPlayModuleOn)
		{
			SetCamDisplayMapping(curLvl);
		}
	}

	/// <summary>
	/// Read by InitCamera and DeinitCamera to leave device cameras untouched on the world map.
	/// </summary>
	private int curLvl = (int)SCENETYPE.NONE;

	/// <summary>
	/// translate level name to num.
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	private int LevelNameToIndex(string name)
	{
		// An exact, case-sensitive match; any other name returns SCENETYPE.NONE.
		int index = (int)SCENETYPE.NONE;
		switch(name)
		{
		case "bootstrap":
			index = (int)SCENETYPE.BOOTSTRAP;
			break;
		case "enterPointScene":
			index = (int)SCENETYPE.ENTERPOINT;
			break;
		case "combatScene":
			index = (int)SCENETYPE.COMBAT;
			break;
		case "emptyScene":
			index = (int)SCENETYPE.EMPTY;
			break;
		case "WorldMap_first_playable":
			index = (int)SCENETYPE.WORLDMAP;
			break;
		default:
			break;
		}
		return index;
	}
}
