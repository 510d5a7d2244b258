// The host's commands (README.md lists them): each line of the input drives the engine one step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Commands
{
	/// <summary>Runs every line of input until its end or until the game quits.</summary>
	public static void run(TextReader input)
	{
		string line;
		while (!Engine.quit_requested && (line = input.ReadLine()) != null)
			if (!run_line(line)) break;
	}

	/// <summary>Runs one command; false once the game has quit.</summary>
	public static bool run_line(string line)
	{
		var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		switch (words[0])
		{
			case "frames": frames(int.Parse(words[1])); break;
			case "wait": frames((int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) / (Engine.frame_seconds * (Time.timeScale > 0f ? Time.timeScale : 1f)))); break;
			case "tap":
				var target = find(words[1]);
				Engine.touch(target, TouchPhase.Began); frames(1);
				Engine.touch(target, TouchPhase.Ended); frames(1);
				break;
			case "drag":
				// A finger on NAME moves DY pixels up the screen (down if negative) in four steps and lifts.
				var dragged = find(words[1]);
				float dy = float.Parse(words[2], CultureInfo.InvariantCulture);
				for (int step = 0; step <= 5; step++) { Engine.touch(dragged, step == 0 ? TouchPhase.Began : step == 5 ? TouchPhase.Ended : TouchPhase.Moved, dy * Math.Min(step, 4) / 4f); frames(1); }
				break;
			case "key": Engine.key_up((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); frames(1); break;
			case "shake": Engine.shake(new Vector3(3f, 3f, 3f)); frames(1); break;
			case "enter":
			case "collide":
				GameObject a = find(words[1]), b = find(words[2]);
				if (a != null && b != null)
				{
					if (words[0] == "enter") Engine.trigger_enter(a, b);
					else Engine.collide(a, b);
				}
				frames(1);
				break;
			case "click":
				var button = find(string.Join(" ", words, 1, words.Length - 1));
				if (button != null)
				{
					button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
					button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
					button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
				frames(1);
				break;
			case "pause": Engine.pause(true); PlayerPrefs.Save(); break;
			case "resume": Engine.reload_prefs(); Engine.pause(false); frames(1); break;
			case "quit": Engine.quit(); return false;
			case "offline": Engine.reachability = NetworkReachability.NotReachable; break;
			case "online": Engine.reachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "show": Engine.log.Write(show()); break;
			default: Debug.LogError("unknown command: " + line); break;
		}
		if (Engine.quit_requested) { Engine.quit(); return false; }
		return true;
	}

	static void frames(int n)
	{
		for (int i = 0; i < n && !Engine.quit_requested; i++) Engine.frame();
	}

	/// <summary>The active object of that name; the last one made where several share it.</summary>
	public static GameObject find(string name)
	{
		GameObject found = null;
		foreach (var go in Engine.all_objects())
			if (go.name == name && go.activeInHierarchy) found = go;
		if (found == null) Debug.LogError("no active object named " + name);
		return found;
	}

	/// <summary>What the screen shows: each active object that displays text, with its text.</summary>
	public static string show()
	{
		var text = new StringBuilder("--- screen: " + (State.menus_script ? State.menus_script.get_screen().ToString() : Application.loadedLevelName) + "\n");
		foreach (var go in Engine.all_objects())
		{
			if (!go.activeInHierarchy) continue;
			var mesh = go.GetComponent<TextMesh>();
			if (mesh != null && !string.IsNullOrEmpty(mesh.text)) text.Append(go.name).Append(": ").Append(mesh.text.Replace("\n", " ")).Append('\n');
		}
		return text.Append("---\n").ToString();
	}
}
