using UnityEngine;

/// <summary>
/// The popup that tells of the Gangnam equipment in the store. It is shown once: showing it marks
/// the profile (HavePopupGuangnum). Back presses are ignored while it is up; its close button
/// closes it.
/// </summary>
public class GangnamPopupController : MonoBehaviour
{
	static GangnamPopupController _instance;

	public UIPanel _panel;

	public SpriteText _messageText;

	public UIButton _closeButton;

	public static GangnamPopupController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_messageText.transform.parent = _panel.transform;
		_closeButton.transform.parent = _panel.transform;
		_messageText.Text = LanguageTextManager.GetString("IDS_GANGNAM_POPUP");
		UiUtils.Wire(_closeButton, this, "Close", "IDS_BUTTON_OK");
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Show()
	{
		_panel.BringIn();
		HomeUIController.Instance.GangnumIsShown = true;
		GameManager.Instance.PlayerProfile.HavePopupGuangnum = true;
		GameManager.Instance.Save();
	}

	void Close()
	{
		_panel.Dismiss();
		HomeUIController.Instance.GangnumIsShown = false;
	}
}
