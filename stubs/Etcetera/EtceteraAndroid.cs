// Stand-in for the Etcetera plugin's EtceteraAndroid and EtceteraAndroidManager (no device dialog
// here): the review dialog is written to the log; no player answers it, so its button events never fire.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
	public static void askForReviewNow(string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("Etcetera: review dialog \"" + title + "\": " + message);
	}
}

public static class EtceteraAndroidManager
{
	public static event Action askForReviewDontAskAgainEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewWillOpenMarketEvent;
}
