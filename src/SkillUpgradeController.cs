/*
 * Shows the player's skill points, and its back button returns to the home screen.
 */
using UnityEngine;

/// <summary>
/// The skills screen: the skill points to spend.
/// </summary>
public class SkillUpgradeController : MonoBehaviour
{
	static SkillUpgradeController _instance;

	public SpriteText _skillPoints;

	public UIButton _backButton;

	public static SkillUpgradeController Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		UiUtils.Wire(_backButton, this, "BackButtonTapped", "IDS_BUTTON_BACK");
	}

	void OnEnable()
	{
		// Read on each enable, so the count is current whenever the screen opens again.
		_skillPoints.Text = string.Format(LanguageTextManager.GetString("IDS_SKILL_POINTS"), GameManager.Instance.PlayerProfile.SkillPoints);
	}

	public void BackButtonTapped()
	{
		HomeUIController.Instance.GoToHome();
	}
}
