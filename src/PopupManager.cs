using UnityEngine;

/// <summary>
/// The one message popup: a title, message lines, an optional picture and up to three buttons
/// (left, middle, right) plus a close button. Showing a popup replaces the one shown; a scene load
/// closes it.
/// </summary>
public class PopupManager : MonoBehaviour
{
	static PopupManager _instance;

	public UIPanel _panel;

	public SpriteText _title;

	public SpriteText _message;

	public SpriteText _message2;

	public SpriteText _message3;

	public Transform _content;

	public UIButton _leftButton;

	public UIButton _middleButton;

	public UIButton _rightButton;

	public UIButton _closeButton;

	GameObject _body;

	public static PopupManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		foreach (Component part in new Component[] { _title, _message, _message2, _message3, _content, _leftButton, _middleButton, _rightButton, _closeButton })
		{
			part.transform.parent = _panel.transform;
		}
		_panel.Dismiss();
	}

	void OnLevelWasLoaded(int level)
	{
		Close();
	}

	public void ShowPopup(string title, string message, string message2, string message3, GameObject body,
		ButtonConfig left, ButtonConfig middle, ButtonConfig right, ButtonConfig close)
	{
		Close();
		_panel.transform.localPosition = Vector3.zero;
		_title.Text = title;
		_message.Text = message;
		_message2.Text = message2;
		_message3.Text = message3;
		_body = body;
		if (body != null)
		{
			body.transform.parent = _content;
		}
		SetButton(_leftButton, left);
		SetButton(_middleButton, middle);
		SetButton(_rightButton, right);
		SetButton(_closeButton, close);
		_panel.BringIn();
	}

	static void SetButton(UIButton button, ButtonConfig config)
	{
		button.gameObject.SetActive(config != null);
		if (config != null)
		{
			config.ApplyTo(button);
			button.controlIsEnabled = true;
		}
	}

	public void ShowGeneralPopup(string message, string buttonText, MonoBehaviour script, string method)
	{
		ButtonConfig button = new ButtonConfig();
		button._text = buttonText;
		button.script = script;
		button._method = method;
		ShowPopup(string.Empty, message, string.Empty, string.Empty, null, null, button, null, null);
	}

	/// <summary>
	/// A message with no button, for while the game waits.
	/// </summary>
	public void ShowTextPopup(string message)
	{
		ShowPopup(string.Empty, message, string.Empty, string.Empty, null, null, null, null, null);
	}

	/// <summary>
	/// A message whose OK button closes it.
	/// </summary>
	public void showMessClosePopup(string message)
	{
		ShowGeneralPopup(message, LanguageTextManager.GetString("IDS_BUTTON_OK"), this, "Close");
	}

	/// <summary>
	/// Not enough currency; on the home screen the back key closes it first.
	/// </summary>
	public void ShowHcNotEnough()
	{
		ShowNotEnough("IDS_HC_NOT_ENOUGH");
	}

	public void ShowScNotEnough()
	{
		ShowNotEnough("IDS_SC_NOT_ENOUGH");
	}

	void ShowNotEnough(string textId)
	{
		showMessClosePopup(LanguageTextManager.GetString(textId));
		if (HomeUIController.Instance != null)
		{
			HomeUIController.Instance.isShowingHcNotEnough = true;
		}
	}

	/// <summary>
	/// Tells the currency just gained, shown where it came from.
	/// </summary>
	public void ShowHcScPopup(int hc, int sc, Vector3 position)
	{
		showMessClosePopup(string.Format(LanguageTextManager.GetString("IDS_GAIN_HC_SC"), hc, sc));
		_panel.transform.position = position;
	}

	/// <summary>
	/// After a failed level: the store's armour piece for the weakest slot, cancel or buy and equip.
	/// </summary>
	public void ShowLevelRecommendArmor(string title, ButtonConfig cancel, ButtonConfig buy, StoreData data)
	{
		ShowRecommend(title, string.Format(LanguageTextManager.GetString("IDS_RECOMMEND_ARMOR"), data._displayName, PriceText(data.BuyCost)), cancel, buy);
	}

	public void ShowLevelRecommendHpPotion(string title, ButtonConfig cancel, ButtonConfig buy, StoreData data)
	{
		ShowRecommend(title, string.Format(LanguageTextManager.GetString("IDS_RECOMMEND_HP_POTION"), data._displayName), cancel, buy);
	}

	public void ShowLevelRecommendRagePotion(string title, ButtonConfig cancel, ButtonConfig buy, StoreData data)
	{
		ShowRecommend(title, string.Format(LanguageTextManager.GetString("IDS_RECOMMEND_RAGE_POTION"), data._displayName, PriceText(data.BuyCost)), cancel, buy);
	}

	void ShowRecommend(string title, string message, ButtonConfig cancel, ButtonConfig buy)
	{
		ShowPopup(title ?? LanguageTextManager.GetString("IDS_RECOMMEND_TITLE"), message, string.Empty, string.Empty, null, cancel, null, buy, null);
	}

	static string PriceText(Cost cost)
	{
		return cost.HardCurrency > 0
			? string.Format(LanguageTextManager.GetString("IDS_PRICE_HC"), cost.HardCurrency)
			: string.Format(LanguageTextManager.GetString("IDS_PRICE_SC"), cost.SoftCurrency);
	}

	public void Close()
	{
		if (_body != null)
		{
			Destroy(_body);
			_body = null;
		}
		_panel.Dismiss();
		if (HomeUIController.Instance != null)
		{
			HomeUIController.Instance.isShowingHcNotEnough = false;
		}
	}
}
