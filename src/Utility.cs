using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small helpers shared by the game: the device's generation, counters kept in PlayerPrefs and
/// random picks.
/// </summary>
public class Utility
{
	/// <summary>
	/// Generations run from 1, the slowest devices, to num_generations, the fastest.
	/// </summary>
	public const int num_generations = 4;

	/// <summary>
	/// Judged by the device's memory in megabytes. The bounds sit between the usual sizes, since a
	/// device reports a little less than it has; for example 1 GB reports about 900 MB and is
	/// generation 3.
	/// </summary>
	public static int device_generation
	{
		get
		{
			int memory = SystemInfo.systemMemorySize;
			if (memory < 384)
				return 1;
			else if (memory < 768)
				return 2;
			else if (memory < 1536)
				return 3;
			return num_generations;
		}
	}

	/// <summary>
	/// Adds to the int saved under key; a missing key counts as 0.
	/// </summary>
	public static void increment_pref(string key, int amount)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + amount);
	}

	/// <summary>
	/// Picks count different numbers from min to max_inclusive, in the order drawn. Asking for more
	/// than the range holds gives the whole range.
	/// </summary>
	public static List<int> get_random_unique_numbers_from_range(int count, int min, int max_inclusive)
	{
		List<int> pool = new List<int>();
		for (int n = min; n <= max_inclusive; n++)
		{
			pool.Add(n);
		}

		// Each pick leaves the pool, so no number comes twice.
		List<int> picked = new List<int>();
		while (picked.Count < count && pool.Count > 0)
		{
			int index = Random.Range(0, pool.Count);
			picked.Add(pool[index]);
			pool.RemoveAt(index);
		}
		return picked;
	}
}
