/*
 * Rebuilds one button per normal-mode tower from the level table whenever the screen opens. A
 * tapped tower's id becomes the selected tower before level select. Back returns to the
 * multiplayer lobby or home, and either way out clears the tower-select flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tower select: a button a tower, enabled once the tower is unlocked; a tower leads to its
/// level select.
/// </summary>
public class StageSelectController : MonoBehaviour
{
	static StageSelectController _instance;

	public UIPanel _panel;

	public GameObject _towerButtonPrefab;

	public UIButton _backButton;

	List<UIButton> _towerButtons = new List<UIButton>();

	public static StageSelectController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		_backButton.transform.parent = _panel.transform;
		UiUtils.Wire(_backButton, this, "BackToHome", "IDS_BUTTON_BACK");
	}

	public void Show(bool isShow)
	{
		if (!isShow)
		{
			_panel.Dismiss();
			return;
		}
		// Buttons from the previous showing are destroyed first, so reopening never stacks
		// duplicates.
		foreach (UIButton button in _towerButtons)
		{
			Destroy(button.gameObject);
		}
		_towerButtons.Clear();
		HashSet<string> towers = new HashSet<string>();
		foreach (LevelData level in GameManager.Instance._levelDataBase._dataTable)
		{
			// Add is false for a tower already seen, so each tower gets one button, ordered by its
			// first level.
			if (LevelManager.isHardLevel(level._towerId) || !towers.Add(level._towerId))
			{
				continue;
			}
			_towerButtons.Add(UiUtils.ListButton(_towerButtonPrefab, _panel.transform, level._towerId, LanguageTextManager.GetString(level._towerName),
				GameManager.Instance.PlayerProfile.IsTowerUnLocked(level._towerId), this, "OnTowerTapped"));
		}
		_panel.BringIn();
	}

	void OnTowerTapped()
	{
		GameManager.Instance.SelectedTowerId = UiUtils.TappedListButton;
		// Normal mode, since hard-mode towers are skipped when the list is built.
		GameManager.Instance.IsHardMode = false;
		HomeUIController.Instance.isShowingTowerSelect = false;
		HomeUIController.Instance.GoToLevelSelect();
	}

	public void BackToHome()
	{
		Show(false);
		HomeUIController.Instance.isShowingTowerSelect = false;
		if (HomeUIController.Instance.isShowingMultiplayLobby)
		{
			HomeUIController.Instance.OnShowLobbyUI();
		}
		else
		{
			HomeUIController.Instance.GoToHome();
		}
	}
}
