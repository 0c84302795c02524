/*
 * Covers the game's lifecycle: booting into the boot scene, moving between states and scenes, and
 * saving and reloading the profile from a data folder that persists between boots. It also checks
 * the level, tower and server settings that the game reads at boot.
 */
using UnityEngine;
using Xunit;

/// <summary>The start, the game state and the profile kept across runs.</summary>
public class GameManagerTests
{
	[Fact]
	public void BootKeepsTheManagersAndGoingHomeLoadsTheHomeSceneOnce()
	{
		GameRun.Boot();
		GameManager game = GameManager.Instance;
		Assert.Equal("boot", Application.loadedLevelName);

		game.GotoState(GameManager.State.HOME);
		Engine.Frame();
		Assert.Equal("home", Application.loadedLevelName);
		// Changing scene keeps the same GameManager and its TimerManager.
		Assert.Same(game, GameManager.Instance);
		Assert.NotNull(TimerManager.Instance);

		game.GotoState(GameManager.State.COMBAT);
		Engine.Frame();
		Assert.Equal(GameManager.State.COMBAT, game.CurrentState);
		Assert.Equal("combat", SceneManager._instance.mainScene);

		int level = Application.loadedLevel;
		// Clearing mainScene shows whether a second COMBAT reloads the scene: without the flag it
		// does not, and with true it does, at the same level index.
		SceneManager._instance.mainScene = "";
		game.GotoState(GameManager.State.COMBAT);
		Engine.Frame();
		Assert.Equal("", SceneManager._instance.mainScene);
		game.GotoState(GameManager.State.COMBAT, true);
		Engine.Frame();
		Assert.Equal("combat", SceneManager._instance.mainScene);
		Assert.Equal(level, Application.loadedLevel);
	}

	[Fact]
	public void TheProfileSurvivesSaveAndRestartButNotWhileSavingIsOff()
	{
		string data = GameRun.NewDataFolder();
		// Booting twice with one folder restarts the game on the data the first run saved.
		GameRun.Boot(data);
		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		Assert.True(profile.IsTowerUnLocked("tower_01"));
		Assert.True(profile.IsLevelUnLocked("tower_01_level_01"));
		profile.AddSoftCurrency(250);
		profile.CurrentHardCurrency = 7;
		profile.UnlockTower("tower_02");
		GameManager.Instance.Save();
		// With DontSave on, Save writes nothing, so the extra 1000 is lost on restart.
		GameManager.Instance.DontSave = true;
		profile.AddSoftCurrency(1000);
		GameManager.Instance.Save();

		GameRun.Boot(data);
		profile = GameManager.Instance.PlayerProfile;
		Assert.Equal(250, profile.CurrentSoftCurrency);
		Assert.Equal(7, profile.CurrentHardCurrency);
		Assert.True(profile.IsTowerUnLocked("tower_02"));
		// DontSave is not restored by the restart; it begins off again.
		Assert.False(GameManager.Instance.DontSave);
	}

	[Fact]
	public void DataComesFromResourcesAndEveryServerAddressIsThisMachine()
	{
		GameRun.Boot();
		GameManager game = GameManager.Instance;
		Assert.Equal("tower_01_level_01", game._levelDataBase._dataTable[0]._levelId);
		Assert.Equal("", game._levelDataBase._dataTable[0].recommendWeaponStoreId);
		Assert.Equal(120, game.GetLevelRecommendData("tower_01_level_03")._armorScore);

		Assert.True(game.ResolveLevelInfo("tower_02_level_01", out string tower, out string stage, out string description));
		Assert.Equal("Tower II", tower);
		Assert.Equal("Stage 1", stage);
		Assert.False(game.ResolveLevelData("no_such_level", out LevelData missing));

		Assert.Equal("tower_02", game.GetNextTowerId("tower_01"));
		// tower_02 has no next tower, so the lookup gives an empty id.
		Assert.Equal("", game.GetNextTowerId("tower_02"));
		game.SelectedTowerId = "dungeon_01";
		Assert.True(game.IsDungeon);

		LateGameConst settings = game.LateGameConst;
		// Every Photon address and both PvP addresses point at this machine, so no test reaches a
		// real server.
		Assert.All(settings.PHOTON_SERVER_ADDRESS, a => Assert.Equal("127.0.0.1", a));
		Assert.StartsWith("http://127.0.0.1:", settings.PVPServerAddrLive);
		Assert.StartsWith("http://127.0.0.1:", settings.PVPServerAddrStage);
	}
}
