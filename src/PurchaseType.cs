using UnityEngine;

/// <summary>
/// Represents internal purchase types
/// </summary>
public enum PurchaseType
{
	CoinsTier1 = 0,
	CoinsTier2 = 1,
	CoinsTier3 = 2,
	CoinsTier4 = 3,
	DozerDollarsTier1 = 4,
	DozerDollarsTier2 = 5,
	DozerDollarsTier3 = 6,
	RemoveAds = 7,
	SIZE = 8,
}
