using UnityEngine;

/// <summary>
/// The connection-state message (connecting, lost the host, ...), apart from the popups of
/// PopupManager, with one optional button.
/// </summary>
public class StateMessagePopupManager : MonoBehaviour
{
	static StateMessagePopupManager _instance;

	public UIPanel _panel;

	public SpriteText _message;

	public UIButton _button;

	public static StateMessagePopupManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_message.transform.parent = _panel.transform;
		_button.transform.parent = _panel.transform;
		_panel.Dismiss();
	}

	public void Show(string message, ButtonConfig button)
	{
		_message.Text = message;
		_button.gameObject.SetActive(button != null);
		if (button != null)
		{
			button.ApplyTo(_button);
		}
		_panel.BringIn();
	}

	public void Close()
	{
		_panel.Dismiss();
	}
}
