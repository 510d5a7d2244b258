/*
 * Reads the "AppIDs" key=value table once, when the class is first touched, and keeps each service
 * id as a read-only string looked up from it by its own field name; the PlayHaven placements are
 * also gathered into one array. A missing table, a missing key or an empty value logs an error and
 * gives an empty string, so no id field is ever null.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The ids the ad, billing, analytics, offer-wall and social services know the game by, read from
/// the "AppIDs" text asset.
/// </summary>
public class AppIDs
{
	// Declared before the ids, which are read from it as the class starts.
	private static Hashtable s_app_ids = TextAssetManager.get_hashtable("AppIDs");

	/// <summary>
	/// With no asset, TextAssetManager logs its own error and each lookup here logs again, once for
	/// every id.
	/// </summary>
	public static readonly string AdMobID = get_app_id("AdMobID");
	public static readonly string ChartBoostID = get_app_id("ChartBoostID");
	public static readonly string ChartBoostSignature = get_app_id("ChartBoostSignature");
	public static readonly string FacebookAppId = get_app_id("FacebookAppId");
	public static readonly string FacebookAppNamespace = get_app_id("FacebookAppNamespace");
	public static readonly string FlurryApiKey = get_app_id("FlurryApiKey");
	public static readonly string GooglePublicKey = get_app_id("GooglePublicKey");
	public static readonly string TapJoyAppID = get_app_id("TapJoyAppID");
	public static readonly string TapJoySecretKey = get_app_id("TapJoySecretKey");
	public static readonly string TapJoyActionID = get_app_id("TapJoyActionID");

	// PlayHaven placements.
	public static readonly string PlayHavenGameLaunchA = get_app_id("PlayHavenGameLaunchA");
	public static readonly string PlayHavenGameLaunchB = get_app_id("PlayHavenGameLaunchB");
	public static readonly string PlayHavenEntersMenu = get_app_id("PlayHavenEntersMenu");
	public static readonly string PlayHavenEntersShop = get_app_id("PlayHavenEntersShop");
	public static readonly string PlayHavenExitsShopWithoutPurchase = get_app_id("PlayHavenExitsShopWithoutPurchase");
	public static readonly string PlayHavenFullShakeMeter = get_app_id("PlayHavenFullShakeMeter");
	public static readonly string PlayHavenLevelUp = get_app_id("PlayHavenLevelUp");
	public static readonly string PlayHavenPlusOneRegen = get_app_id("PlayHavenPlusOneRegen");
	public static readonly string PlayHavenPrizeReceived = get_app_id("PlayHavenPrizeReceived");
	public static readonly string PlayHavenZeroCoinsFiveTimes = get_app_id("PlayHavenZeroCoinsFiveTimes");
	/// <summary>
	/// A placement whose key is missing still takes its slot in PlayHavenPlacementTags, as an empty
	/// string.
	/// </summary>
	public static readonly string PlayHavenInterstitialContentID01 = get_app_id("PlayHavenInterstitialContentID01");
	public static readonly string PlayHavenInterstitialContentID02 = get_app_id("PlayHavenInterstitialContentID02");
	public static readonly string PlayHavenInterstitialContentID03 = get_app_id("PlayHavenInterstitialContentID03");
	public static readonly string PlayHavenInterstitialContentID04 = get_app_id("PlayHavenInterstitialContentID04");
	public static readonly string PlayHavenMoreGamesContentID01 = get_app_id("PlayHavenMoreGamesContentID01");
	public static readonly string PlayHavenMoreGamesContentID02 = get_app_id("PlayHavenMoreGamesContentID02");
	public static readonly string PlayHavenMoreGamesContentID03 = get_app_id("PlayHavenMoreGamesContentID03");

	/// <summary>
	/// Every placement above, preloaded together when PlayHaven starts.
	/// </summary>
	public static readonly string[] PlayHavenPlacementTags = {
		PlayHavenGameLaunchA, PlayHavenGameLaunchB, PlayHavenEntersMenu, PlayHavenEntersShop,
		PlayHavenExitsShopWithoutPurchase, PlayHavenFullShakeMeter, PlayHavenLevelUp, PlayHavenPlusOneRegen,
		PlayHavenPrizeReceived, PlayHavenZeroCoinsFiveTimes,
		PlayHavenInterstitialContentID01, PlayHavenInterstitialContentID02, PlayHavenInterstitialContentID03,
		PlayHavenInterstitialContentID04, PlayHavenMoreGamesContentID01, PlayHavenMoreGamesContentID02,
		PlayHavenMoreGamesContentID03
	};

	private static string get_app_id(string name)
	{
		// A null table is handled like a missing key, so the static initializers never throw; a
		// throw there would leave the whole class unusable for the rest of the run.
		string app_id = (s_app_ids != null) ? (string)s_app_ids[name] : null;
		// A line such as "AdMobID=" is stored by TextAssetManager as an empty value, and it counts
		// as missing here too.
		if (string.IsNullOrEmpty(app_id))
		{
			Debug.LogError("app id " + name + " is missing from app IDs file");
			// Empty rather than null, so string members can be used on any id without a null
			// check.
			return string.Empty;
		}
		return app_id;
	}
}
