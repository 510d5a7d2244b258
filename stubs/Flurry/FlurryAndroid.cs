// Stand-in for the Flurry analytics plugin's FlurryAndroid (the analytics service is not rebuilt
// here): each call, and each event with its parameters, is written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	public static void enableAppCircle(string packageName)
	{
	}

	public static void onStartSession(string apiKey)
	{
		Debug.Log("Flurry: session started");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: session ended");
	}

	public static void setUserID(string userId)
	{
		Debug.Log("Flurry: user " + userId);
	}

	public static void openCatalog(string hook)
	{
		Debug.Log("Flurry: catalog " + hook);
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("Flurry: " + eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("Flurry: " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}");
	}
}
