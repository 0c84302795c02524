// Starts the plain stand-ins for the game's servers on 127.0.0.1: the room server the Photon stand-in talks to
// (port 5055, or --photon-port N) and the PvP ranking API that HttpManager posts to (port 8088, or --pvp-port N).
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		int photonPort = 5055;
		int pvpPort = 8088;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--photon-port")
				photonPort = int.Parse(args[i + 1]);
			else if (args[i] == "--pvp-port")
				pvpPort = int.Parse(args[i + 1]);
		}
		new RoomServer(photonPort).Start();
		Console.WriteLine("Room server on 127.0.0.1:" + photonPort);
		new PvpServer(pvpPort).Start();
		Console.WriteLine("PvP server on http://127.0.0.1:" + pvpPort + "/v1/private/pvp");
		Thread.Sleep(Timeout.Infinite);
	}
}
