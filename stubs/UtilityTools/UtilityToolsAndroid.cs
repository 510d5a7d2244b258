// Stand-in for the utility plugin's UtilityToolsAndroid (no device store app here): opening a store
// page is written to the log.
using UnityEngine;

public static class UtilityToolsAndroid
{
	public static void openMarket(string url, bool isAmazon)
	{
		Debug.Log("UtilityTools: openMarket " + url + (isAmazon ? " (Amazon)" : string.Empty));
	}
}
