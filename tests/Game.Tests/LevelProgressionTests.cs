/*
 * Exercises LevelManager's unlock and lookup rules against level data from a fresh boot for each
 * test, done in the constructor. Most tests call LevelManager directly and read the result from
 * PlayerProfile's unlock tables. One test plays a combat stage through input until tower_02
 * unlocks, then moves on by taps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 32: level progression through GameManager, LevelManager and PlayerProfile as the program joins them.</summary>
public class LevelProgressionTests
{
	public LevelProgressionTests()
	{
		GameRun.Boot();
	}

	static LevelManager Levels { get { return GameManager.Instance.LevelManager; } }

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	[Fact]
	public void FinishingTheTopNormalFloorUnlocksEndlessOnceAndItsMessageIsShownOnce()
	{
		// Only the top normal floor, level_03, unlocks endless; level_02 does not.
		Assert.Equal("tower_01_level_02", Levels.GetNextLevel("tower_01_level_01"));
		Levels.TryUnlockEndless("tower_01_level_02");
		Assert.False(Profile.IsLevelUnLocked("tower_01_endless_01"));

		Assert.True(Levels.IsNormalModeLast("tower_01_level_03"));
		Levels.TryUnlockEndless("tower_01_level_03");
		// The unlock stores LEVEL_UNLOCK_NOT_SHOWED so the message is still due. Once it is marked
		// shown, a repeat TryUnlockEndless does not make it due again.
		Assert.Equal((int)LevelPlayerState.LEVEL_UNLOCK_NOT_SHOWED, Profile.LevelUnlocked["tower_01_endless_01"]);
		Assert.False(Levels.IsEndLessModeUnlockMessageShowed("tower_01_level_03"));

		Levels.SetEndlessModeUnlockShowed("tower_01_level_03");
		Levels.TryUnlockEndless("tower_01_level_03");
		Assert.True(Levels.IsEndLessModeUnlockMessageShowed("tower_01_level_03"));
	}

	[Fact]
	public void OnlyTheLastFloorOfATowerUnlocksTheNextTowerAndTheLastTowerUnlocksNothing()
	{
		// Neither a middle floor nor the endless level opens the next tower, but the hard variant
		// of level_03 does.
		Levels.TryUnlockNextTower("tower_01_level_02");
		Levels.TryUnlockNextTower("tower_01_endless_01");
		Assert.False(Profile.IsTowerUnLocked("tower_02"));

		Levels.TryUnlockNextTower("tower_01_level_03_h");
		Assert.True(Profile.IsTowerUnLocked("tower_02"));

		// The last floor of tower_02 and a dungeon level leave the tower count unchanged.
		int towers = Profile.TowerUnlocked.Count;
		Levels.TryUnlockNextTower("tower_02_level_03");
		Levels.TryUnlockNextTower("dungeon_01_level_02");
		Assert.Equal(towers, Profile.TowerUnlocked.Count);
	}

	[Fact]
	public void WinningATowersLastStageOpensTheNextTowerWithItsFirstStagePlayable()
	{
		Profile.UnlockLevel("tower_01_level_03", 0);
		GameManager.Instance.SelectedStageId = "tower_01_level_03";
		GameManager.Instance.GotoState(GameManager.State.COMBAT);
		Engine.Frame();
		// The loop is capped at 300 rounds of pulling enemies close and attacking, and stops as
		// soon as tower_02 unlocks.
		for (int i = 0; i < 300 && !Profile.IsTowerUnLocked("tower_02"); i++)
		{
			CombatTests.BringEnemiesClose();
			CombatTests.Press("Attack");
		}
		Engine.Wait(2.5f);
		// The taps go back to home, then to the tower, then to its first stage, which loads the
		// combat scene with that stage selected.
		foreach (string control in new[] { "_backButton", "tower_02", "tower_02_level_01" })
		{
			Engine.Execute("tap " + control);
		}
		Engine.Wait(0.5f);
		Assert.Equal("combat", Application.loadedLevelName);
		Assert.Equal("tower_02_level_01", GameManager.Instance.SelectedStageId);
	}

	[Fact]
	public void HardModeTurnsLevelAndTowerIdsIntoTheirHardVariants()
	{
		GameManager.Instance.IsHardMode = true;
		// In hard mode, GetLevel appends _h. The mode name is case-sensitive: "ENDLESS" gives an
		// empty string.
		Assert.Equal("tower_01_endless_01_h", Levels.GetLevel("tower_01", "endless", 1));
		Assert.Equal("", Levels.GetLevel("tower_01", "ENDLESS", 2));
		Assert.Equal(new[] { "tower_01_level_01_h", "tower_01_level_02_h", "tower_01_level_03_h" },
			Levels.GetSortedLevelList("tower_01").Where(l => l._difficulty == "NORMAL").Select(l => l._levelId));
		Assert.Equal("tower_01_level_02_h", Levels.GetNextLevel("tower_01_level_01_h"));
		// changeToNormalLevel removes the hard suffix.
		Assert.Equal("tower_01_level_03", LevelManager.changeToNormalLevel("tower_01_level_03_h"));
	}

	[Fact]
	public void LevelListsLeaveOutTheTutorialSortByFloorAndStartFromTheUnlockedLevels()
	{
		var list = Levels.GetSortedLevelList("tower_01");
		Assert.DoesNotContain(list, l => l._difficulty == "TUTORIAL");
		Assert.Equal(new[] { 1, 1, 2, 3 }, list.Select(l => l._floor_Id));
		// The tutorial has no next level, and the last floor returns itself.
		Assert.Equal("", Levels.GetNextLevel("tower_01_level_00_tutorial"));
		Assert.Equal("tower_01_level_03", Levels.GetNextLevel("tower_01_level_03"));

		// Despite its name, GetLastLockedLevel gives level_01 on a fresh profile and level_02 once
		// that is unlocked.
		Assert.Equal("tower_01_level_01", Levels.GetLastLockedLevel());
		Profile.UnlockLevel("tower_01_level_02", 0);
		Assert.Equal("tower_01_level_02", Levels.GetLastLockedLevel());
		Assert.Equal("dungeon_01_locked", Levels.GetLastLockedLevel_Dungeon("dungeon_01"));
		Assert.Equal("tower_01_level_00_tutorial", Levels.GetTutorialLevel());
	}

	[Fact]
	public void TheHardModeQueryRaisesItsPopupFlagOnlyTheFirstTime()
	{
		// The first query returns false and sets ShowHardModePopup to 1. A value of 2 is left as
		// it is.
		Assert.False(LevelManager.isUnlockHardMode());
		Assert.Equal(1, Profile.ShowHardModePopup);
		Profile.ShowHardModePopup = 2;
		LevelManager.isUnlockHardMode();
		Assert.Equal(2, Profile.ShowHardModePopup);
	}
}
