using UnityEngine;

/// <summary>
/// The Play Game Services lobby, shown instead of the co-op lobby when UsingPGS is on (not in this
/// build): its title and a way back home, as this build has no Play Games rooms to offer.
/// </summary>
public class PGSLobbyController : MonoBehaviour
{
	static PGSLobbyController _instance;

	public SpriteText _title;

	public SpriteText _message;

	public UIButton _backButton;

	public static PGSLobbyController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		UiUtils.Wire(_backButton, this, "OnBack", "IDS_BUTTON_BACK");
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Show()
	{
		_title.Text = LanguageTextManager.GetString("IDS_GAMECENTER_ANDROID");
		_message.Text = LanguageTextManager.GetString("IDS_MULTIPLAYER_NOT_SUPPORTED");
	}

	void OnBack()
	{
		HomeUIController.Instance.GoToHome();
	}
}
