using UnityEngine;

// Class for IAP Sale data.
public class Sale
{
	public string id = string.Empty;
	public Products item_type;
	/// <summary>
	/// A zero price makes get_product_price return an empty string.
	/// </summary>
	public float price;

	// IAP amounts.
	public int amount;
	public int extra_amount;
	public int price_tier = 1;

	/// <summary>
	/// An empty sale_id means the tier has no sale product.
	/// </summary>
	public string sale_id = string.Empty;
	public float sale_price;

	// Sale amounts.
	public int sale_amount;
	public int sale_extra_amount;
}
