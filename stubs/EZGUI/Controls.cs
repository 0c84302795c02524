// Stand-in for the EZGUI-style UI kit: sprites, text, buttons, toggles, tabs, panels, lists and the UI manager.
// Nothing is drawn: the host's `show` prints what is visible and `tap` presses a control as a touch would.
using System.Collections.Generic;
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
}

public interface IUIListObject : IUIObject
{
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// <summary>What every sprite has: a size, a colour and hiding (the object stays active).</summary>
public class SpriteRoot : MonoBehaviour
{
	bool _hidden;

	public float width = 1f;
	public float height = 1f;

	public Color Color { get; set; } = Color.white;

	public virtual void Hide(bool tf) { _hidden = tf; }

	public bool IsHidden() { return _hidden; }

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetColor(Color c) { Color = c; }
}

public class SpriteBase : SpriteRoot
{
	/// <summary>The animation playing; nothing moves here.</summary>
	public string CurrentAnim { get; private set; }

	public void PlayAnim(int index) { CurrentAnim = index.ToString(); }

	public void PlayAnim(string name) { CurrentAnim = name; }

	public void StopAnim() { CurrentAnim = null; }
}

public class PackedSprite : SpriteBase
{
}

public class SpriteText : MonoBehaviour
{
	bool _hidden;

	public string text = string.Empty;
	public float characterSize = 1f;

	public string Text { get { return text; } set { text = value ?? string.Empty; } }

	public Color Color { get; set; } = Color.white;

	public void Hide(bool tf) { _hidden = tf; }

	public bool IsHidden() { return _hidden; }

	public void SetColor(Color c) { Color = c; }

	/// <summary>The width the text takes: its longest line, each character as wide as characterSize.</summary>
	public float GetWidth(string s)
	{
		int longest = 0;
		foreach (string line in (s ?? string.Empty).Split('\n'))
			longest = Mathf.Max(longest, line.Length);
		return longest * characterSize;
	}
}

/// <summary>A control: a tap on it when enabled and shown calls its input delegates and invokes methodToInvoke on scriptWithMethodToInvoke.</summary>
public class AutoSpriteControlBase : SpriteBase, IUIObject
{
	EZInputDelegate _inputDelegate;
	bool _controlEnabled = true;
	string _text = string.Empty;

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public float delay;

	public virtual string Text { get { return _text; } set { _text = value ?? string.Empty; } }

	public virtual bool controlIsEnabled { get { return _controlEnabled; } set { _controlEnabled = value; } }

	public void AddInputDelegate(EZInputDelegate del) { _inputDelegate += del; }

	public void RemoveInputDelegate(EZInputDelegate del) { _inputDelegate -= del; }

	/// <summary>Whether a touch reaches it: enabled, not hidden, on an active object in view.</summary>
	public bool Tappable { get { return controlIsEnabled && !IsHidden() && gameObject.activeInHierarchy && UIKit.InView(this); } }

	/// <summary>A press and release on the control in one go. False when the control ignores it.</summary>
	public bool Tap()
	{
		if (!Press())
			return false;
		Release();
		return true;
	}

	/// <summary>A finger down on the control. False when the control ignores it.</summary>
	internal bool Press()
	{
		if (!Tappable)
			return false;
		Send(POINTER_INFO.INPUT_EVENT.PRESS);
		OnPress();
		return true;
	}

	/// <summary>The finger lifted: the release, then methodToInvoke on scriptWithMethodToInvoke.</summary>
	internal void Release()
	{
		Send(POINTER_INFO.INPUT_EVENT.RELEASE);
		OnRelease();
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
			scriptWithMethodToInvoke.Invoke(methodToInvoke, delay);
	}

	void Send(POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
		_inputDelegate?.Invoke(ref ptr);
	}

	protected virtual void OnPress() { }

	protected virtual void OnRelease() { }

	internal virtual string Kind { get { return GetType().Name; } }
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	CONTROL_STATE _state = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return _state; } }

	public override bool controlIsEnabled
	{
		get { return base.controlIsEnabled; }
		set
		{
			base.controlIsEnabled = value;
			_state = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
		}
	}

	public void SetControlState(CONTROL_STATE s)
	{
		_state = s;
		base.controlIsEnabled = s != CONTROL_STATE.DISABLED;
	}

	protected override void OnPress() { _state = CONTROL_STATE.ACTIVE; }

	/// <summary>Back to normal, unless the press got the control disabled meanwhile.</summary>
	protected override void OnRelease()
	{
		if (_state == CONTROL_STATE.ACTIVE)
			_state = CONTROL_STATE.NORMAL;
	}
}

/// <summary>A row of a list.</summary>
public class UIListItem : UIButton, IUIListObject
{
}

/// <summary>A slider; its knob is the part a touch drags.</summary>
public class UISlider : AutoSpriteControlBase
{
	public float Value;
	public Vector2 knobColliderSizeFactor = Vector2.one;
}

/// <summary>A button with numbered states; a tap moves it to the next state.</summary>
public class UIStateToggleBtn : AutoSpriteControlBase
{
	int _state;

	public int stateCount = 2;

	public int StateNum { get { return _state; } }

	public void SetToggleState(int s) { _state = s; }

	public void SetState(int s) { _state = s; }

	protected override void OnRelease() { _state = (_state + 1) % stateCount; }

	internal override string Kind { get { return "UIStateToggleBtn state " + _state; } }
}

/// <summary>A tab: a tap selects it and clears the other tabs beside it.</summary>
public class UIPanelTab : AutoSpriteControlBase
{
	bool _value;

	/// <summary>The tabs under one parent are a radio group: selecting one clears the others.</summary>
	public bool Value
	{
		get { return _value; }
		set
		{
			if (value && transform.parent != null)
				foreach (UIPanelTab tab in transform.parent.GetComponentsInChildren<UIPanelTab>(true))
					tab._value = false;
			_value = value;
		}
	}

	/// <summary>The panel the tab brings in through its manager when pressed.</summary>
	public UIPanelManager panelManager;

	public UIPanelBase panel;

	protected override void OnRelease()
	{
		Value = true;
		if (panelManager != null && panel != null)
			panelManager.BringIn(panel);
	}

	internal override string Kind { get { return Value ? "UIPanelTab selected" : "UIPanelTab"; } }
}

public class UIProgressBar : AutoSpriteControlBase
{
	public float Value;

	internal override string Kind { get { return "UIProgressBar " + Value.ToString("0.00"); } }
}

/// <summary>A panel: BringIn shows it, Dismiss hides it.</summary>
public class UIPanelBase : MonoBehaviour
{
	public virtual void BringIn() { gameObject.SetActive(true); }

	public virtual void Dismiss() { gameObject.SetActive(false); }
}

public class UIPanel : UIPanelBase
{
}

/// <summary>Holds panels as children and shows one at a time; at start only the initial panel is shown.</summary>
public class UIPanelManager : MonoBehaviour
{
	UIPanelBase _current;

	public UIPanelBase initialPanel;

	void Start()
	{
		foreach (UIPanelBase panel in GetComponentsInChildren<UIPanelBase>(true))
			if (panel != initialPanel && panel.transform.parent == transform)
			{
				// The kit moves a dismissed panel out of sight: the scripts on it start with the scene.
				Engine.StartNow(panel.gameObject);
				panel.Dismiss();
			}
		if (initialPanel != null)
			BringIn(initialPanel);
	}

	public UIPanelBase CurrentPanel { get { return _current; } }

	public void BringIn(string panelName)
	{
		BringIn(transform.Find(panelName).GetComponent<UIPanelBase>());
	}

	public void BringIn(int index)
	{
		BringIn(GetComponentsInChildren<UIPanelBase>(true)[index]);
	}

	public void BringIn(UIPanelBase panel)
	{
		if (_current != null && _current != panel)
			_current.Dismiss();
		_current = panel;
		panel.BringIn();
	}

	public void Dismiss()
	{
		if (_current != null)
			_current.Dismiss();
		_current = null;
	}
}

/// <summary>A scrolling list: its items are children in order.</summary>
public class UIScrollList : MonoBehaviour
{
	readonly List<IUIListObject> _items = new List<IUIListObject>();

	public Vector2 viewableArea = new Vector2(Screen.width, Screen.height);
	public float itemSpacing;

	public int Count { get { return _items.Count; } }

	public IUIListObject GetItem(int index) { return _items[index]; }

	public void AddItem(GameObject item) { AddItem(item.GetComponent<IUIListObject>()); }

	public void AddItem(IUIListObject item)
	{
		item.transform.parent = transform;
		_items.Add(item);
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject item in _items)
			if (destroy)
				Destroy(item.gameObject);
			else
				item.transform.parent = null;
		_items.Clear();
	}

	public void SetupCameraAndSizes() { }
}

public class EZCameraSettings
{
	public Camera camera;
	public int mask = -1;
}

/// <summary>The UI's cameras. There is one UI manager; asking for it makes it.</summary>
public class UIManager : MonoBehaviour
{
	static UIManager _instance;

	public EZCameraSettings[] uiCameras = { new EZCameraSettings() };
	public Camera rayCamera;

	public static UIManager instance
	{
		get
		{
			if (!_instance)
				_instance = new GameObject("UIManager").AddComponent<UIManager>();
			return _instance;
		}
	}

	public static Camera mainCamera { get { return Camera.main; } }

	public void ReplaceCamera(int index, Camera cam) { uiCameras[index].camera = cam; }
}

/// <summary>Keeps an object at a place on the screen; the screen never changes size here.</summary>
public class EZScreenPlacement : MonoBehaviour
{
	public Camera renderCamera;
	public bool alwaysRecursive;

	public void PositionOnScreen() { }

	public void PositionOnScreenRecursively() { }
}
