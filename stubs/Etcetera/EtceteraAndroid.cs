// Stand-in for the Etcetera plugin's EtceteraAndroid and EtceteraAndroidManager (no device dialog
// here): the review dialog is written to the log, and its button events fire only when a test or
// the host calls EtceteraAndroidManager.press_review_button.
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

	// The player's answer to the review dialog: "dont_ask_again", "remind_me_later" or "open_market".
	public static void press_review_button(string button)
	{
		Action answer = button == "dont_ask_again" ? askForReviewDontAskAgainEvent
			: button == "remind_me_later" ? askForReviewRemindMeLaterEvent
			: button == "open_market" ? askForReviewWillOpenMarketEvent : null;
		if (answer != null)
			answer();
	}
}
