/*
 * Shows the daily bonus amount on a home panel and closes it on OK. Awake wires the button and
 * starts the panel dismissed; Show and CloseDailyBonus keep HomeUIController's isShowingDailyBonus
 * matching whether the panel is shown.
 */
using UnityEngine;

/// <summary>
/// The daily bonus screen at home: the amount given and an OK button that closes it.
/// </summary>
public class DailyBonusUIControler : MonoBehaviour
{
	static DailyBonusUIControler _instance;

	public UIPanel _panel;

	public SpriteText _bonusText;

	public UIButton _okButton;

	public static DailyBonusUIControler Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_bonusText.transform.parent = _panel.transform;
		_okButton.transform.parent = _panel.transform;
		UiUtils.Wire(_okButton, this, "CloseDailyBonus", "IDS_BUTTON_OK");
		_panel.Dismiss();
	}

	void OnDestroy()
	{
		// Clearing it keeps Instance from returning this destroyed controller.
		_instance = null;
	}

	public void Show(int sc)
	{
		_bonusText.Text = string.Format(LanguageTextManager.GetString("IDS_DAILY_BONUS"), StringUtils.GetSplitNumberString(sc));
		_panel.BringIn();
		HomeUIController.Instance.isShowingDailyBonus = true;
	}

	public void CloseDailyBonus()
	{
		_panel.Dismiss();
		HomeUIController.Instance.isShowingDailyBonus = false;
	}
}
