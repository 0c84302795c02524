using UnityEngine;

/// <summary>
/// What the options, inventory and store screens share: the more-games button.
/// </summary>
public class MoreGamesScreen : MonoBehaviour
{
	public UIButton _moreGamesButton;

	public void SetupMoreGamesButton()
	{
		UiUtils.Wire(_moreGamesButton, this, "OnMoreGamesTapped", "IDS_MORE_GAMES");
	}

	void OnMoreGamesTapped()
	{
		PluginManager.Instance.ShowPlayHaven("more_games");
	}
}
