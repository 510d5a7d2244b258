// Stand-in for the Amazon in-app purchasing plugin's AmazonIAP, AmazonIAPManager and AmazonReceipt
// (the billing service is not rebuilt here). The SDK answers as available, and a purchase ends
// failed unless a test has set test_answer_paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonReceipt
{
	public string sku;
	public string type;
}

public static class AmazonIAP
{
	// Set only by a test's own code: purchases then succeed for the requested sku.
	public static bool test_answer_paid;

	public static void initiateItemDataRequest(string[] items)
	{
		AmazonIAPManager.raise_sdk_available(false);
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Debug.Log("AmazonIAP: initiatePurchaseRequest " + sku + (test_answer_paid ? " paid" : " failed"));
		if (test_answer_paid)
		{
			AmazonReceipt receipt = new AmazonReceipt();
			receipt.sku = sku;
			receipt.type = "CONSUMABLE";
			AmazonIAPManager.raise_purchase_successful(receipt);
		}
		else
		{
			AmazonIAPManager.raise_purchase_failed("no billing service");
		}
	}
}

public static class AmazonIAPManager
{
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	// Never raised: no purchase updates are requested and nothing is owned.
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;

	internal static void raise_sdk_available(bool isTestMode)
	{
		if (onSdkAvailableEvent != null)
			onSdkAvailableEvent(isTestMode);
	}

	internal static void raise_purchase_failed(string reason)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(reason);
	}

	internal static void raise_purchase_successful(AmazonReceipt receipt)
	{
		if (purchaseSuccessfulEvent != null)
			purchaseSuccessfulEvent(receipt);
	}
}
