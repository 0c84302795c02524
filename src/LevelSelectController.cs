/*
 * Builds a button for each level of GameManager.SelectedTowerId, in the order LevelManager sorts
 * them. Each button carries the level id, and the profile's unlock check sets whether it is
 * enabled. A tap records the level as the selected stage, then either hosts a co-op room on it or
 * starts a single-player fight.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level select of the chosen tower: a button a level, enabled once unlocked. A level starts the
/// fight alone, or in the co-op lobby hosts a room on it.
/// </summary>
public class LevelSelectController : MonoBehaviour
{
	static LevelSelectController _instance;

	public UIPanel _panel;

	public GameObject _levelButtonPrefab;

	public UIButton _backButton;

	List<UIButton> _levelButtons = new List<UIButton>();

	public static LevelSelectController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_backButton.transform.parent = _panel.transform;
		UiUtils.Wire(_backButton, this, "BackToTowerSelect", "IDS_BUTTON_BACK");
	}

	public void Setup()
	{
		// Setup can run again for another tower, so the previous buttons are destroyed first.
		// Without this, the buttons of each visit would pile up.
		foreach (UIButton button in _levelButtons)
		{
			Destroy(button.gameObject);
		}
		_levelButtons.Clear();
		foreach (LevelData level in GameManager.Instance.LevelManager.GetSortedLevelList(GameManager.Instance.SelectedTowerId))
		{
			_levelButtons.Add(UiUtils.ListButton(_levelButtonPrefab, _panel.transform, level._levelId, LanguageTextManager.GetString(level._name) + " " + level._difficulty,
				GameManager.Instance.PlayerProfile.IsLevelUnLocked(level._levelId), this, "OnLevelTapped"));
		}
	}

	void OnLevelTapped()
	{
		// The level id passed to ListButton in Setup comes back here as the tapped button's id.
		GameManager.Instance.SelectedStageId = UiUtils.TappedListButton;
		HomeUIController.Instance.isShowingStageSelect = false;
		// In co-op the player becomes the server and LaunchServer opens the room; combat is not
		// entered from here.
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay)
		{
			NetworkManager.Instance._isServer = true;
			NetworkManager.Instance.LaunchServer();
			return;
		}
		GameManager.Instance.IsSinglePlayer = true;
		NetworkManager.Instance._isServer = false;
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
	}

	public void BackToTowerSelect()
	{
		HomeUIController.Instance.isShowingStageSelect = false;
		HomeUIController.Instance.GoToStageSelect();
	}
}
