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
		Engine.Run(Console.In, Console.IsInputRedirected);
	}
}
