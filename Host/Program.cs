// Starts the game as the player would: loads the boot scene, then runs frames on typed commands
// (see README.md) read from standard input, a terminal or a piped file.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Engine.Paced = true;
		Scenes.Register();
		Application.LoadLevel("boot");
		Engine.Frame();
		// The free-to-play notice (IAPWarnningController) takes this step once the UI issue brings it in.
		GameManager.Instance.GotoState(GameManager.State.HOME);
		Engine.Frame();
		Engine.Run(Console.In, Console.IsInputRedirected);
	}
}
