using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as Host does (the scenes of Host/Scenes.cs, the boot scene), with its saved data in a folder of the test's own.</summary>
public static class GameRun
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>A fresh start; with the folder of an earlier run, a restart that reads back what it saved.</summary>
	public static void Boot(string dataFolder = null)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder ?? NewDataFolder());
		Engine.Reset();
		Scenes.Register();
		Application.LoadLevel("boot");
		Engine.Frame();
	}
}
