// Stand-in for the Tapjoy plugin's TapjoyPlugin (the offer-wall service is not rebuilt here).
// Callbacks are sent by message name to the object named by SetCallbackHandler. Tap points are a
// value held here (start 0); there is no ad server, so the offer wall has no offers and a full
// screen ad request answers with its error.
using UnityEngine;

public static class TapjoyPlugin
{
	private static string s_handler_name;
	private static int s_tap_points;

	private static void send(string message, string text)
	{
		GameObject handler = string.IsNullOrEmpty(s_handler_name) ? null : GameObject.Find(s_handler_name);
		if (handler != null)
			handler.SendMessage(message, text);
	}

	public static void EnableLogging(bool enable)
	{
	}

	public static void SetCallbackHandler(string handlerName)
	{
		s_handler_name = handlerName;
	}

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		send("TapjoyConnectSuccess", "connected");
	}

	public static void GetTapPoints()
	{
		send("TapPointsLoaded", s_tap_points.ToString());
	}

	public static int QueryTapPoints()
	{
		return s_tap_points;
	}

	public static void AwardTapPoints(int amount)
	{
		s_tap_points += amount;
		send("TapPointsAwarded", amount.ToString());
	}

	public static void SpendTapPoints(int amount)
	{
		if (amount > s_tap_points)
		{
			send("TapPointsSpendError", "not enough points");
			return;
		}
		s_tap_points -= amount;
		send("TapPointsSpent", amount.ToString());
	}

	public static void ShowOffers()
	{
		Debug.Log("Tapjoy: ShowOffers: no ad server, no offers");
	}

	public static void GetFullScreenAd()
	{
		send("FullScreenAdError", "no ad server, no fill");
	}

	public static void ShowFullScreenAd()
	{
	}

	public static void ShowDailyRewardAd()
	{
	}

	public static void ActionComplete(string actionId)
	{
		Debug.Log("Tapjoy: ActionComplete " + actionId);
	}
}
