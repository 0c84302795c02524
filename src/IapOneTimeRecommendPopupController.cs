using UnityEngine;

/// <summary>
/// The one-time offer at home: the pack's name, what it gives and its price, with a later and a
/// buy button that call the methods given in Setup. While it is up the back key closes it first.
/// </summary>
public class IapOneTimeRecommendPopupController : MonoBehaviour
{
	static IapOneTimeRecommendPopupController _instance;

	public UIPanel _panel;

	public SpriteText _nameText;

	public SpriteText _countText;

	public SpriteText _priceText;

	public Transform _iconSlot;

	public UIButton _laterButton;

	public UIButton _buyButton;

	GameObject _icon;

	public static IapOneTimeRecommendPopupController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		foreach (Component part in new Component[] { _nameText, _countText, _priceText, _iconSlot, _laterButton, _buyButton })
		{
			part.transform.parent = _panel.transform;
		}
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Setup(ButtonConfig later, ButtonConfig buy, StoreData data)
	{
		later.ApplyTo(_laterButton);
		buy.ApplyTo(_buyButton);
		_nameText.Text = LanguageTextManager.GetString(data._displayName);
		_countText.Text = data.IapCost._hcCount > 0
			? string.Format(LanguageTextManager.GetString("IDS_NAME_CREDITS"), StringUtils.GetSplitNumberString(data.IapCost._hcCount))
			: string.Format(LanguageTextManager.GetString("IDS_NAME_COINS"), StringUtils.GetSplitNumberString(data.IapCost._scCount));
		_priceText.Text = IAPManager.Instance.GetProductPriceStr(data.IapCost.IapId);
		if (_icon != null)
		{
			Destroy(_icon);
		}
		_icon = Instantiate(data.StoreIcon) as GameObject;
		_icon.transform.parent = _iconSlot;
	}

	public void Show()
	{
		_panel.BringIn();
		HomeUIController.Instance.isShowingAnyPopUp = true;
		IntentionManager.Instance.startIapFlow(false);
	}

	public void Close()
	{
		if (_panel.gameObject.activeSelf)
		{
			IntentionManager.Instance.endIapFlow();
		}
		_panel.Dismiss();
		HomeUIController.Instance.isShowingAnyPopUp = false;
	}
}
