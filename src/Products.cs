/// <summary>
/// Lists three kinds of product: coins, dozer dollars and removing ads.
/// </summary>
public enum Products {
	Coins,
	DozerDollars,
	RemoveAds
}
