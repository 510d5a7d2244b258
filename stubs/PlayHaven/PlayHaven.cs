// Stand-in for the PlayHaven plugin's PlayHavenManager and its PlayHaven types (the ad service is
// not rebuilt here). There is no ad server: every content request answers with the error event.
using System;
using UnityEngine;

namespace PlayHaven
{
	public class Purchase
	{
		public string productIdentifier;
		public int quantity;
	}

	public class Reward
	{
		public string name;
		public int quantity;
	}

	public class Error
	{
		public string description;
	}

	// Never raised: no content is ever displayed.
	public enum DismissType
	{
		NoContent
	}

	public enum PurchaseResolution
	{
		Success,
		Error,
		UserCancel
	}
}

public class PlayHavenManager : MonoBehaviour
{
	public static PlayHavenManager instance;

	public event Action<int, PlayHaven.DismissType> OnDismissContent;
	public event Action<int, PlayHaven.Error> OnErrorContentRequest;
	public event Action<int> OnWillDisplayContent;
	public event Action<int, PlayHaven.Purchase> OnPurchasePresented;
	public event Action<int, PlayHaven.Reward> OnRewardGiven;

	private int m_last_request_id;

	private void Awake()
	{
		instance = this;
	}

	public int ContentRequest(string placement)
	{
		int request_id = ++m_last_request_id;
		PlayHaven.Error error = new PlayHaven.Error();
		error.description = "no ad server, no content for " + placement;
		Debug.Log("PlayHaven: ContentRequest " + placement + ": " + error.description);
		// The error is raised inside the call, before the id is returned, where the plugin answers
		// later; a handler that looks the id up among returned ids will not find it yet.
		if (OnErrorContentRequest != null)
			OnErrorContentRequest(request_id, error);
		return request_id;
	}

	public void ContentPreloadRequest(string placement)
	{
		Debug.Log("PlayHaven: ContentPreloadRequest " + placement + ": no content");
	}

	public void OpenNotification()
	{
	}

	public void CancelAllPendingRequests()
	{
	}

	public void ProductPurchaseResolutionRequest(PlayHaven.PurchaseResolution resolution)
	{
		Debug.Log("PlayHaven: purchase resolution " + resolution);
	}

	public void ProductPurchaseTrackingRequest(PlayHaven.Purchase purchase, PlayHaven.PurchaseResolution resolution)
	{
		Debug.Log("PlayHaven: purchase tracking " + purchase.productIdentifier + " x" + purchase.quantity + " " + resolution);
	}
}
