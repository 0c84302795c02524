/*
 * Checks MissionManager's quest ordering and daily draw on a fresh boot for each test, through the
 * profile fields it reads and writes.
 */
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
	public void TheLastQuestOfAChainAndDailyQuestsStayWhereTheyAre()
	{
		MissionDataBase wealth = Missions.Databases.First(d => d.name == "Chain_Wealth");
		// The chain is pointed at its last quest. changeCurrentMissiont returns the same instance
		// for it and for a daily quest.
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
		// Boot draws two distinct daily quests, with the time left between 1 second and one day.
		Assert.Equal(2, Profile.DailyMissions.Count);
		Assert.Equal(2, Profile.DailyMissions.Distinct().Count());
		Assert.True(Missions.hasDailyQuest());
		Assert.InRange(Missions.getDailyMissionTime(), 1, 24 * 3600);

		string first = Profile.DailyMissions[0];
		// A rewarded state survives a refresh on the same day.
		Profile.MissionStates[first] = MissionManager.MISSION_REWARDED;
		Missions.checkRefreash();
		Assert.True(Profile.MissionHasGetReward(first));

		// A date of yesterday makes checkRefreash draw again: the date becomes today, old progress
		// is cleared, and there are still two quests.
		Profile.DailyMissionDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
		Missions.checkRefreash();
		Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), Profile.DailyMissionDate);
		Assert.False(Profile.MissionIsFinished(first));
		Assert.Equal(2, Profile.DailyMissions.Count);
	}
}
