using UnityEngine;

/// <summary>
/// A quest card: the quest, done or not, its reward, and the claim button of a finished quest.
/// Claiming grants the reward and puts the next quest of the chain on the card. A daily quest's card
/// counts down to the next daily draw (the main menu's clock) while the panel keeps it running.
/// </summary>
public class ItemMissionCardController : MonoBehaviour
{
	public SpriteText _title;

	public SpriteText _state;

	public SpriteText _reward;

	public UIButton _claimButton;

	public SpriteText _timer;

	MissionData _data;

	bool _isDaily;

	void Awake()
	{
		UiUtils.Wire(_claimButton, this, "OnClaimTapped", "IDS_BUTTON_CLAIM");
	}

	public void FillData(MissionData data)
	{
		_data = data;
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		_title.Text = LanguageTextManager.GetString(data._nameId);
		_state.Text = LanguageTextManager.GetString(profile.MissionHasGetReward(data.Id) ? "IDS_QUEST_CLAIMED" : profile.MissionIsFinished(data.Id) ? "IDS_QUEST_FINISHED" : "IDS_QUEST_OPEN");
		_reward.Text = string.Format(LanguageTextManager.GetString("IDS_QUEST_REWARD"), data._rewardHc, data._rewardSc);
		_claimButton.gameObject.SetActive(profile.MissionIsFinished(data.Id) && !profile.MissionHasGetReward(data.Id));
		_isDaily = profile.DailyMissions.Contains(data.Id);
		_timer.Hide(!_isDaily);
	}

	void Update()
	{
		if (_isDaily && MissionUIController.Instance.IsUpdateTimer && MainMenuController.Instance != null)
		{
			_timer.Text = string.Format(LanguageTextManager.GetString("IDS_QUEST_DAILY_RESET"), MainMenuController.Instance.getCountDownStr());
		}
	}

	public void FreeData()
	{
		_data = null;
	}

	void OnClaimTapped()
	{
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		if (_data == null || !profile.MissionIsFinished(_data.Id) || profile.MissionHasGetReward(_data.Id))
		{
			return;
		}
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		profile.MissionStates[_data.Id] = MissionManager.MISSION_REWARDED;
		GWalletHelper.AddCurrency(_data._rewardHc, "CREDIT_IN_GAME_AWARD", "Quest " + _data.Id);
		GWalletHelper.AddSoftCurrency(_data._rewardSc, "CREDIT_IN_GAME_AWARD", "Quest " + _data.Id);
		profile.AddSoftCurrency(_data._rewardSc);
		MissionData next = MissionUIController.Instance.updateCardAfterGetReward(_data);
		MissionManager.Instance.CheckMission();
		GameManager.Instance.Save();
		FillData(next ?? _data);
		MissionUIController.Instance.UpdateMissionCard();
	}
}
