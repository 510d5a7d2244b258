// Stand-in for the AdMob plugin's AdMobAndroid, AdMobAndroidManager, AdMobAndroidAd and
// AdMobAdPlacement (the ad service is not rebuilt here). There is no ad server: creating a banner
// answers with the failed-to-receive event, and so does a created banner that is shown again, on the
// next frame, as its new request for an ad fails.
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

	private static bool s_banner_created;

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		Debug.Log("AdMob: createBanner " + type + " " + placement + ": no fill");
		s_banner_created = true;
		AdMobAndroidManager.raise_failed_to_receive_ad("no fill");
	}

	public static void hideBanner(bool shouldHide)
	{
		if (!shouldHide && s_banner_created)
			AdMobAndroidManager.fail_on_next_frame();
	}

	public static void destroyBanner()
	{
		s_banner_created = false;
	}
}

public class AdMobAndroidManager : MonoBehaviour
{
	public static event Action<string> failedToReceiveAdEvent;
	// Never raised: no ad is ever received.
	public static event Action receivedAdEvent;

	private static AdMobAndroidManager s_instance;
	private static bool s_failing;

	internal static void raise_failed_to_receive_ad(string error)
	{
		if (failedToReceiveAdEvent != null)
			failedToReceiveAdEvent(error);
	}

	internal static void fail_on_next_frame()
	{
		if (s_instance == null)
			s_instance = new GameObject("AdMobAndroidManager").AddComponent<AdMobAndroidManager>();
		s_failing = true;
	}

	private void Update()
	{
		if (!s_failing) return;
		s_failing = false;
		Debug.Log("AdMob: banner shown: no fill");
		raise_failed_to_receive_ad("no fill");
	}
}
