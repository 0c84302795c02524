/*
 * Checks the timers, the logger, map lookup and the push registration directly through their
 * classes. Recorder collects the ids of fired timers in firing order, so the test can compare game
 * time and real time while the game is paused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Timers the PvP clocks rest on, and the library calls of job 34 (Logger, MapManager).</summary>
public class CoreTests
{
	class Recorder : TimerCallBack
	{
		public readonly List<int> Fired = new List<int>();

		public void onTimeUp(int id, float passTime)
		{
			Fired.Add(id);
		}
	}

	[Fact]
	public void GameTimersStopWhilePausedRealTimersDoNotAndRemovingOneTellsTheTimeLeft()
	{
		GameRun.Boot();
		Recorder recorder = new Recorder();
		TimerManager.Instance.register(1f, recorder, 1, false);
		TimerManager.Instance.registerReal(1f, recorder, 2, false);
		TimerManager.Instance.registerReal(10f, recorder, 3, false);
		// Registered with no id, so this timer fires with id 0.
		TimerManager.Instance.register(0.5f, recorder, false);

		Time.timeScale = 0f;
		// At timeScale 0, only the real timer with id 2 has fired after 1.2 s.
		Engine.Wait(1.2f);
		Assert.Equal(new[] { 2 }, recorder.Fired);

		Time.timeScale = 1f;
		Engine.Wait(1.2f);
		// Resumed, the game timers fire in due order: 0.5 s (id 0), then 1 s (id 1).
		Assert.Equal(new[] { 2, 0, 1 }, recorder.Fired);

		// Removal returns the time left; about 2.4 s of real time have passed, so 10 - 2.4 = 7.6.
		// A second removal finds nothing and returns 0.
		float left = TimerManager.Instance.removeEventReal(recorder, 3);
		Assert.InRange(left, 7.4f, 7.7f);
		Assert.Equal(0f, TimerManager.Instance.removeEventReal(recorder, 3));
		TimerManager.Instance.register(1f, recorder, 4, false);
		// Cancels timer 4 and the rest of the recorder's timers, so the count stays at 3.
		TimerManager.Instance.removeAllOfOne(recorder);
		Engine.Wait(2f);
		Assert.Equal(3, recorder.Fired.Count);
	}

	[Fact]
	public void LoggerPrintsErrorsOfEveryCategoryButOtherMessagesOnlyInDebugOrStageBuilds()
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Logger.logError(LOG_TYPE.PvP, "lost");
			Logger.log(LOG_TYPE.Normal, "hidden");
			AppManager._isStageBuild = true;
			Logger.log(LOG_TYPE.Normal, "shown");
			// Non-error PvP messages stay hidden even in a stage build.
			Logger.log(LOG_TYPE.PvP, "flag off");
		}
		finally
		{
			// Restored in finally, so later tests see the normal flag and console.
			AppManager._isStageBuild = false;
			Console.SetOut(console);
		}
		Assert.Equal("Error: <PvP>: lost\n<Normal>: shown\n", output.ToString().Replace("\r", ""));
	}

	[Fact]
	public void MapManagerKeepsTheFirstRowOfAnIdSkipsRowsWithoutOneAndMissesGiveNull()
	{
		MapDataBase first = ScriptableObject.CreateInstance<MapDataBase>();
		first._dataTable = new[] { new MapData { _mapId = "map_01", _name = "first" }, new MapData { _mapId = "" } };
		MapDataBase second = ScriptableObject.CreateInstance<MapDataBase>();
		second._dataTable = new[] { new MapData { _mapId = "map_01", _name = "second" }, new MapData { _mapId = "map_02" } };

		// The first database's map_01 wins, the row with an empty id is skipped, and two maps
		// remain.
		MapManager maps = new MapManager(new[] { first, second });
		Assert.Equal("first", maps["map_01"]._name);
		Assert.Null(maps["map_03"]);
		Assert.Equal(2, new List<MapData>(maps).Count);
		// A wave whose stored trigger is MAX_TRIGGER_ID reports HORDE_ZERO_WAVE.
		Assert.Equal((int)TRIGGER_ID.HORDE_ZERO_WAVE, new Wave { _triggerId = (int)TRIGGER_ID.MAX_TRIGGER_ID }.TriggerID);
	}
}

/// <summary>Job 34: the push registration the game sends.</summary>
public class PushDataTests
{
	[Fact]
	public void PushRegistrationNamesTheLiveAppThisDeviceItsLanguageAndTheTime()
	{
		GameRun.Boot();
		System.Collections.Hashtable push = (System.Collections.Hashtable)MiniJSON.jsonDecode(new PushData().GenPushData());
		Assert.Equal("production:" + EW_CONST.PRODUCT_ID, push["app_id"]);
		Assert.Equal(GetUserInfo.GetMacaddress(), push["mac_id"]);
		Assert.Equal(new System.Collections.ArrayList { "en" }, push["tags"]);
		double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
		// The push time is in Unix seconds and is taken before now, so the window allows up to 5 s
		// before now.
		Assert.InRange((double)push["time"], now - 5, now + 1);
	}
}
