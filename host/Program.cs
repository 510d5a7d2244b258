// The start: does the engine's part for the game's scripts. Starts at the build's first level, which goes on
// to the Main scene, runs the frames and reads one command a line from standard input (see README.md) until
// the input ends or the game quits.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs_path = args.Length > 0 ? args[0] : (Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs");
		Engine.development_build = Environment.GetEnvironmentVariable("GAME_DEVELOPMENT_BUILD") == "1";
		MainScene.launch(prefs_path);
		Commands.run(Console.In);
		return 0;
	}
}
