using UnityEngine;

/// <summary>
/// The tutorials. The level tutorial asks for a move, an attack and a skill in turn (the
/// FingerMask masks); the block tutorial for a block; the store tutorial runs through named UI
/// steps. What the player has finished is kept in the profile.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	static readonly int[] LEVEL_STEPS = { FingerMask.TouchMask.MoveButton, 1, 2 };

	static TutorialManager _instance;

	public bool IsTutorialLevel;

	public bool IsTutorialBlock;

	public bool IsTutorialUI;

	int _levelStep;

	string _uiStep = string.Empty;

	public static TutorialManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	static PlayerProfile Profile
	{
		get { return GameManager.Instance.PlayerProfile; }
	}

	public bool IsTutorialLevelFinish
	{
		get { return Profile.TutorialLevelFinished; }
		set { Profile.TutorialLevelFinished = value; }
	}

	public bool IsTutorialBlockFinish
	{
		get { return Profile.TutorialBlockFinished; }
		set { Profile.TutorialBlockFinished = value; }
	}

	public bool IsTutorialAPFinished
	{
		get { return Profile.TutorialAPFinished; }
		set { Profile.TutorialAPFinished = value; }
	}

	public bool IsTutorialUIFInish
	{
		get { return Profile.TutorialUIFinished; }
		set { Profile.TutorialUIFinished = value; }
	}

	/// <summary>
	/// A press of the control the level tutorial waits for moves it on. After its last step the
	/// block tutorial begins, an arrow pointing at the block button, until the player blocks.
	/// </summary>
	public void OnPressButton(int mask)
	{
		if (IsTutorialLevel && _levelStep < LEVEL_STEPS.Length && LEVEL_STEPS[_levelStep] == mask)
		{
			_levelStep++;
			if (_levelStep == LEVEL_STEPS.Length && !IsTutorialBlockFinish)
			{
				IsTutorialBlock = true;
				CombatController.Instance._buttonInput.ShowBlockArrow();
			}
		}
	}

	public void EnterTutorialUI(string step)
	{
		if (!IsTutorialUIFInish)
		{
			IsTutorialUI = true;
			_uiStep = step;
		}
	}

	public void ExitTutorialUI(string step)
	{
		if (_uiStep == step)
		{
			_uiStep = string.Empty;
		}
	}

	public void FinishTutorialUI()
	{
		IsTutorialUI = false;
		_uiStep = string.Empty;
		IsTutorialUIFInish = true;
		GameManager.Instance.Save();
	}
}
