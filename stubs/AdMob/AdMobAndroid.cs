// Stand-in for the AdMob plugin's AdMobAndroid, AdMobAndroidManager, AdMobAndroidAd and
// AdMobAdPlacement (the ad service is not rebuilt here). There is no ad server: creating a banner
// answers with the failed-to-receive event.
using System;
using UnityEngine;

public enum AdMobAndroidAd
{
	advanced_360_by_50
}

public enum AdMobAdPlacement
{
	top_center_not_overlapping
}

public static class AdMobAndroid
{
	public static void init(string publisherId)
	{
	}

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Debug.Log("AdMob: createBanner " + type + " " + placement + ": no fill");
		AdMobAndroidManager.raise_failed_to_receive_ad("no fill");
	}

	public static void hideBanner(bool shouldHide)
	{
	}

	public static void destroyBanner()
	{
	}
}

public static class AdMobAndroidManager
{
	public static event Action<string> failedToReceiveAdEvent;
	// Never raised: no ad is ever received.
	public static event Action receivedAdEvent;

	internal static void raise_failed_to_receive_ad(string error)
	{
		if (failedToReceiveAdEvent != null)
			failedToReceiveAdEvent(error);
	}
}
