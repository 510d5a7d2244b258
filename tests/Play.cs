// Runs the game as host/ does: the Main scene through host/'s own code, commands through its command reader.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static StringWriter log;
	static readonly System.Collections.Generic.List<string> s_files = new System.Collections.Generic.List<string>();

	static Play() { AppDomain.CurrentDomain.ProcessExit += (s, e) => s_files.ForEach(File.Delete); }

	static string new_prefs_path()
	{
		string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
		s_files.Add(path);
		return path;
	}

	/// <summary>A first run (no saved prefs) unless prefs_path names a file that a run saved.</summary>
	public static string start(string prefs_path = null)
	{
		log = new StringWriter();
		Engine.log = log;
		prefs_path = prefs_path ?? new_prefs_path();
		MainScene.load(prefs_path);
		run("frames 2");
		return prefs_path;
	}

	/// <summary>A prefs file holding these ints, as a run would have saved them (for example an A/B case).</summary>
	public static string prefs(params (string key, int value)[] ints)
	{
		string path = new_prefs_path();
		Engine.reset(path);
		foreach (var (key, value) in ints) PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		return path;
	}

	public static void run(params string[] lines)
	{
		foreach (var line in lines) Commands.run_line(line);
	}

	/// <summary>What the screen shows, as the `show` command prints it.</summary>
	public static string screen() { return Commands.show(); }

	/// <summary>The exceptions that the game's scripts threw since the start.</summary>
	public static void no_exceptions()
	{
		Assert.True(Engine.exceptions == 0, string.Join("\n", Engine.errors));
	}
}
