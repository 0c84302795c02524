using UnityEngine;

/// <summary>
/// The home screen's bar of hard and soft currency, whose buy button opens the store's pack view.
/// While IsLockRefresh is set the shown amounts stay as they were, so a purchase shows only once
/// its result is revealed.
/// </summary>
public class HomeStatesBarController : MonoBehaviour
{
	static HomeStatesBarController _instance;

	public UIPanel _panel;

	public SpriteText _hcText;

	public SpriteText _scText;

	public UIButton _buyButton;

	public bool IsLockRefresh;

	public static HomeStatesBarController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_hcText.transform.parent = _panel.transform;
		_scText.transform.parent = _panel.transform;
		_buyButton.transform.parent = _panel.transform;
		UiUtils.Wire(_buyButton, this, "OnBuyTapped", "IDS_BUTTON_BUY");
	}

	void OnBuyTapped()
	{
		HomeUIController.Instance.GoToStore();
		StoreUIController.Instance.isShowingCurreny = true;
	}

	void Update()
	{
		if (!IsLockRefresh)
		{
			PlayerProfile profile = GameManager.Instance.PlayerProfile;
			_hcText.Text = StringUtils.GetSplitNumberString(profile.CurrentHardCurrency);
			_scText.Text = StringUtils.GetSplitNumberString(profile.CurrentSoftCurrency);
		}
	}

	public void Show(bool isShow)
	{
		if (isShow)
		{
			_panel.BringIn();
		}
		else
		{
			_panel.Dismiss();
		}
	}

	public void EnableBuyButton()
	{
		_buyButton.controlIsEnabled = true;
	}

	public void DisableBuyButton()
	{
		_buyButton.controlIsEnabled = false;
	}
}
