using System;
using System.Linq;
using Xunit;

/// <summary>Quests (job 9): what the quest panel sorts on, the chains and the daily draw.</summary>
public class MissionTests
{
	public MissionTests()
	{
		GameRun.Boot();
	}

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	static MissionManager Missions { get { return MissionManager.Instance; } }

	[Fact]
	public void AQuestFinishesWhenTheProfileMeetsItAndAfterItsRewardTheChainMovesOn()
	{
		Missions.setAllCurrentMission();
		Missions.CheckMission();
		Assert.True(Missions.HasNewMission());
		Assert.Equal(0, Missions.GetFinishedMissionCount());
		Assert.Equal(4, Missions.getMissionCount());

		Profile.UnlockLevel("tower_01_level_02", 0);
		Profile.AddSoftCurrency(600);
		Missions.CheckMission();
		Assert.True(Profile.MissionIsFinished("quest_level_02"));
		Assert.False(Profile.MissionIsFinished("quest_coins_1000"));
		Assert.True(Missions.HasCanGetRewardMission());

		MissionDataBase levels = Missions.Databases.First(d => d.name == "Chain_Levels");
		MissionData done = levels.getCurrentMission();
		Profile.MissionStates[done.Id] = MissionManager.MISSION_REWARDED;
		Assert.True(Profile.MissionHasGetReward(done.Id));
		Assert.Equal("quest_level_03", Missions.changeCurrentMissiont(done).Id);
		Missions.setAllCurrentMission();
		Assert.Equal("quest_level_03", levels.getCurrentMission().Id);

		Missions.SetAllMissionIsNotNew();
		Assert.False(Missions.HasNewMission());
	}

	[Fact]
	public void TheLastQuestOfAChainAndDailyQuestsStayWhereTheyAre()
	{
		MissionDataBase wealth = Missions.Databases.First(d => d.name == "Chain_Wealth");
		Profile.CurrentMissions["Chain_Wealth"] = "quest_coins_10000";
		wealth.setCurrentMission();
		MissionData last = wealth.getCurrentMission();
		Assert.Same(last, Missions.changeCurrentMissiont(last));
		MissionData daily = Missions.getDailyMissionList()[0];
		Assert.Same(daily, Missions.changeCurrentMissiont(daily));
	}

	[Fact]
	public void DailyQuestsAreDrawnOnceADayAndADrawClearsYesterdaysProgress()
	{
		Assert.Equal(2, Profile.DailyMissions.Count);
		Assert.Equal(2, Profile.DailyMissions.Distinct().Count());
		Assert.True(Missions.hasDailyQuest());
		Assert.InRange(Missions.getDailyMissionTime(), 1, 24 * 3600);

		string first = Profile.DailyMissions[0];
		Profile.MissionStates[first] = MissionManager.MISSION_REWARDED;
		Missions.checkRefreash();
		Assert.True(Profile.MissionHasGetReward(first));

		Profile.DailyMissionDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
		Missions.checkRefreash();
		Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Profile.DailyMissionDate);
		Assert.False(Profile.MissionIsFinished(first));
		Assert.Equal(2, Profile.DailyMissions.Count);
	}
}
