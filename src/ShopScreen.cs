using UnityEngine;

/// <summary>
/// What the inventory and store screens share: the mystery box button, hidden during the screens'
/// tutorial, and the more-games button.
/// </summary>
public class ShopScreen : MoreGamesScreen
{
	public UIButton _mboxButton;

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
}
