using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Reads the game's text assets, shipped in the Resources folder beside the game's assembly.
/// </summary>
public class TextAssetManager
{
	/// <summary>
	/// Reads Resources/name.txt as one key=value a line; blank lines and lines starting with # are
	/// skipped. Gives null when the asset is missing.
	/// </summary>
	public static Hashtable get_hashtable(string name)
	{
		string path = Path.Combine(Path.GetDirectoryName(typeof(TextAssetManager).Assembly.Location), "Resources", name + ".txt");
		if (!File.Exists(path))
		{
			Debug.LogError("text asset " + name + " not found at " + path);
			return null;
		}

		Hashtable table = new Hashtable();
		foreach (string raw_line in File.ReadAllLines(path))
		{
			string line = raw_line.Trim();
			int split = line.IndexOf('=');
			if (line.StartsWith("#") || split < 1)
			{
				continue;
			}
			table[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
		}
		return table;
	}
}
