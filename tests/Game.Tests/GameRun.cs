using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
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

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>The room server stand-in on a free loopback port.</summary>
	public static int StartRoomServer()
	{
		int port = FreePort();
		new RoomServer(port).Start();
		return port;
	}

	/// <summary>Runs frames a few milliseconds apart, so that the servers' replies come in, until the condition holds;
	/// fails after ten seconds of real time.</summary>
	public static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(10);
		while (!done())
		{
			Assert.True(DateTime.UtcNow < end, "timed out");
			Engine.Frame();
			Thread.Sleep(5);
		}
	}
}
