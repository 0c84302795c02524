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
		UiUtils.Wire(_mboxButton, this, "OnMBoxTapped", "IDS_MBOX_NAME");
	}

	public void hideMboxButton(bool isHide)
	{
		_mboxButton.Hide(isHide);
	}

	void OnMBoxTapped()
	{
		HomeUIController.Instance.GoToMBox();
		MBoxUIController.Instance.From = this is StoreUIController ? MBoxUIController.FROM_STORE : MBoxUIController.FROM_INVEN;
	}

	public void SetupMoreGamesButton()
	{
		UiUtils.Wire(_moreGamesButton, this, "OnMoreGamesTapped", "IDS_MORE_GAMES");
	}

	void OnMoreGamesTapped()
	{
		PluginManager.Instance.ShowPlayHaven("more_games");
	}
}
