using UnityEngine;

/// <summary>
/// What the inventory and store screens share: the mystery box button, hidden during the screens'
/// tutorial, and the more-games button.
/// </summary>
public class ShopScreen : MonoBehaviour
{
	public UIButton _mboxButton;

	public UIButton _moreGamesButton;

	protected virtual void Awake()
	{
		_mboxButton.Text = LanguageTextManager.GetString("IDS_MBOX_NAME");
		_mboxButton.scriptWithMethodToInvoke = this;
		_mboxButton.methodToInvoke = "OnMBoxTapped";
	}

	public void hideMboxButton(bool isHide)
	{
		_mboxButton.Hide(isHide);
	}

	void OnMBoxTapped()
	{
		HomeUIController.Instance.GoToMBox();
	}

	public void SetupMoreGamesButton()
	{
		_moreGamesButton.Text = LanguageTextManager.GetString("IDS_MORE_GAMES");
		_moreGamesButton.scriptWithMethodToInvoke = this;
		_moreGamesButton.methodToInvoke = "OnMoreGamesTapped";
	}

	void OnMoreGamesTapped()
	{
		PluginManager.Instance.ShowPlayHaven("more_games");
	}
}
