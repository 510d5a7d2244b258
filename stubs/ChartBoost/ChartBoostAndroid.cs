// Stand-in for the Chartboost plugin's ChartBoostAndroid and ChartBoostAndroidManager (the ad
// service is not rebuilt here). There is no ad server: an interstitial request answers with the
// failed-to-load event.
using System;
using UnityEngine;

public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature)
	{
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoost: showInterstitial " + location + ": no ad server, failed to load");
		ChartBoostAndroidManager.raise_did_fail_to_load_interstitial();
	}
}

public static class ChartBoostAndroidManager
{
	// Never raised: no interstitial is ever shown.
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action didFailToLoadInterstitialEvent;

	internal static void raise_did_fail_to_load_interstitial()
	{
		if (didFailToLoadInterstitialEvent != null)
			didFailToLoadInterstitialEvent();
	}
}
