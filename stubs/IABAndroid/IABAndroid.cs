// Stand-in for the Google Play billing plugin's IABAndroid and IABAndroidManager (the billing service
// is not rebuilt here). Billing answers as supported, owns nothing, and a purchase ends cancelled
// unless a test has set test_answer_paid.
using System;
using UnityEngine;

public static class IABAndroid
{
	// Set only by a test's own code: purchases then succeed for the requested sku.
	public static bool test_answer_paid;

	public static void init(string publicKey)
	{
		IABAndroidManager.raise_billing_supported(true);
	}

	// Nothing is owned, so there is nothing to restore.
	public static void restoreTransactions()
	{
		Debug.Log("IABAndroid: restoreTransactions, nothing owned");
	}

	public static void purchaseProduct(string productId)
	{
		Debug.Log("IABAndroid: purchaseProduct " + productId + (test_answer_paid ? " paid" : " cancelled"));
		if (test_answer_paid)
			IABAndroidManager.raise_purchase_succeeded(productId);
		else
			IABAndroidManager.raise_purchase_cancelled(productId);
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseFailedEvent;

	internal static void raise_billing_supported(bool supported)
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent(supported);
	}

	internal static void raise_purchase_succeeded(string productId)
	{
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(productId, string.Empty);
	}

	internal static void raise_purchase_cancelled(string productId)
	{
		if (purchaseCancelledEvent != null)
			purchaseCancelledEvent(productId, string.Empty);
	}
}
