using UnityEngine;

/// <summary>
/// The options screen: music and sound switches, the PvP user id with its unbind button, and
/// the cloud save part where the device has one.
/// </summary>
public class OptionsController : MoreGamesScreen
{
	static OptionsController _instance;

	public UIStateToggleBtn _musicButton;

	public UIStateToggleBtn _soundButton;

	public SpriteText _uidText;

	public SpriteText _uid;

	public UIButton _unbindBtn;

	public UIButton _iCloudButton;

	public UIButton _backButton;

	public static OptionsController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		UiUtils.Wire(_musicButton, this, "OnMusicTapped", "IDS_MUSIC");
		UiUtils.Wire(_soundButton, this, "OnSoundTapped", "IDS_SOUND");
		UiUtils.Wire(_unbindBtn, this, "OnUnbindTapped", "IDS_UNBIND");
		UiUtils.Wire(_backButton, this, "BackButtonTapped", "IDS_BUTTON_BACK");
		_uidText.Text = LanguageTextManager.GetString("IDS_USER_ID");
	}

	/// <summary>
	/// Shows the switches as the sound manager has them (state 0 on, 1 off).
	/// </summary>
	public void EnableSound()
	{
		_iCloudButton.Hide(true);
		_musicButton.SetToggleState(SoundManager.Instance.EnableBGM ? 0 : 1);
		_soundButton.SetToggleState(SoundManager.Instance.EnableSFX ? 0 : 1);
	}

	/// <summary>
	/// The cloud save part, shown only where the device supports it.
	/// </summary>
	public void EnableICloud()
	{
		EnableSound();
		_iCloudButton.Hide(!PluginICloud.IsSystemSupport);
	}

	void OnMusicTapped()
	{
		SoundManager.Instance.EnableBGM = _musicButton.StateNum == 0;
	}

	void OnSoundTapped()
	{
		SoundManager.Instance.EnableSFX = _soundButton.StateNum == 0;
	}

	void OnUnbindTapped()
	{
		HttpManager.Instance.requestUnbind();
	}

	public void BackButtonTapped()
	{
		HomeUIController.Instance.isShowingOptions = false;
		HomeUIController.Instance.GoToHome();
	}
}
