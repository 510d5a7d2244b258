/*
 * Supplies in-app purchase product ids for coins, dozer dollars, coin sale packs and ad removal.
 * Each property picks a key name from the running platform and a store or edition flag. get_app_id
 * then looks that key up in a hashtable read from the AppIDs text asset. A missing table, a
 * missing or empty entry, or an unsupported platform each log and yield an empty string.
 */
using UnityEngine;
using System.Collections;

public class IAPIDs
{
	// name of asset
	private const string s_app_ids_asset_name = "AppIDs";
	
	// hashtable to use for app id asset file
	private static Hashtable s_app_ids;
	
	// function to get app id from file based on Platform and platform type if it exists
	private static string get_app_id (string name)
	{
		// try to load in the hashtable if it has not been loaded in yet
		if (s_app_ids == null)
		{
			// Loaded on first use and then cached; if the load gives null, the field stays null
			// and the next call tries again.
			s_app_ids = TextAssetManager.get_hashtable(s_app_ids_asset_name);
		}
		
		
		if (s_app_ids != null)
		{
			// A missing key yields null from the Hashtable, which the empty check treats like an
			// empty value; a non-string value would make this cast throw.
			string app_id = (string)s_app_ids[name];
			
			if (!string.IsNullOrEmpty(app_id))
			{
				return app_id;
			}
			else
			{
				Debug.LogError("app id " + name + " is missing from app IDs file");
			}
		}
		else
		{
			Debug.LogError("s_app_ids is null");
		}
		
		// Every failure path ends here with an empty string, so callers must treat empty as
		// meaning no product id.
		return string.Empty;
	}
	
	/// <summary>
	/// On android the isAmazon flag picks the _AMAZON or _GOOGLE key; on iPad and iPhone isPro
	/// picks _PRO or _FREE. A free iPhone build, for example, looks up
	/// IAP_COINS_TIER_1_ID_IPHONE_FREE.
	/// </summary>
	public static string IAPCoinsTier1ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_1_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_1_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
				if (Platforms.isPro)
				{
					return get_app_id("IAP_COINS_TIER_1_ID_IPAD_PRO");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_1_ID_IPAD_FREE");
				}
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_1_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_1_ID_IPHONE_FREE");
                }
			}
			
			// Any other platform logs a plain message, not an error, and returns empty without
			// loading the table.
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 1 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Same choice as tier 1 with TIER_2 in the key: a pro iPad build reads
	/// IAP_COINS_TIER_2_ID_IPAD_PRO, and an android build without isAmazon reads
	/// IAP_COINS_TIER_2_ID_GOOGLE.
	/// </summary>
	public static string IAPCoinsTier2ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_2_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_2_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_2_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_2_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_2_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_2_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 2 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Tier 3 keys are IAP_COINS_TIER_3_ID_ plus AMAZON, GOOGLE, IPAD_PRO, IPAD_FREE, IPHONE_PRO or
	/// IPHONE_FREE, chosen first by platform and then by isAmazon or isPro.
	/// </summary>
	public static string IAPCoinsTier3ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_3_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_3_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_3_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_3_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_3_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_3_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 3 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Tier 4 resolves the same way: the android branch checks only isAmazon and ignores isPro,
	/// while the iPad and iPhone branches check only isPro.
	/// </summary>
	public static string IAPCoinsTier4ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_4_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_4_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_4_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_4_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
				{
				    return get_app_id("IAP_COINS_TIER_4_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_4_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 4 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Dozer dollar ids use their own key family, IAP_DOZER_DOLLARS_TIER_n_ID_ with the same six
	/// suffixes, so they need their own entries in AppIDs apart from the coin ids.
	/// </summary>
	public static string IAPDozerDollarsTier1ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_1_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 1 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// An android build with isAmazon set reads IAP_DOZER_DOLLARS_TIER_2_ID_AMAZON; if that entry
	/// is missing or empty, get_app_id logs an error and this returns empty.
	/// </summary>
	public static string IAPDozerDollarsTier2ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_2_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 2 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// The platform and flag checks run again on every access, because only the table itself is
	/// cached, not the chosen id.
	/// </summary>
	public static string IAPDozerDollarsTier3ID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_DOZER_DOLLARS_TIER_3_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Dozer Dollars Tier 3 ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Sale ids put SALE before ID, e.g. IAP_COINS_TIER_1_SALE_ID_IPHONE_PRO, so each coin tier
	/// needs a separate sale entry with the same six platform suffixes.
	/// </summary>
	public static string IAPCoinsTier1SaleID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_1_SALE_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_1_SALE_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_1_SALE_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_1_SALE_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_1_SALE_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_1_SALE_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 1 Sale ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// A free iPad build reads IAP_COINS_TIER_2_SALE_ID_IPAD_FREE; a pro iPad build reads the
	/// _IPAD_PRO key.
	/// </summary>
	public static string IAPCoinsTier2SaleID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_2_SALE_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_2_SALE_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_2_SALE_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_2_SALE_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_2_SALE_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_2_SALE_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 2 Sale ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// An android build without isAmazon reads IAP_COINS_TIER_3_SALE_ID_GOOGLE, whatever isPro
	/// says.
	/// </summary>
	public static string IAPCoinsTier3SaleID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_3_SALE_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_3_SALE_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_3_SALE_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_3_SALE_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_3_SALE_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_3_SALE_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 3 Sale ID");
			return string.Empty;
		}
	}
	
	/// <summary>
	/// A pro iPhone build reads IAP_COINS_TIER_4_SALE_ID_IPHONE_PRO; any platform besides android,
	/// iPad and iPhone gets an empty string.
	/// </summary>
	public static string IAPCoinsTier4SaleID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_COINS_TIER_4_SALE_ID_AMAZON");
				}
				else
				{
					return get_app_id("IAP_COINS_TIER_4_SALE_ID_GOOGLE");
				}
			}
			else if (Platforms.platform == Platform.iPad)
			{
                if (Platforms.isPro)
                {
				    return get_app_id("IAP_COINS_TIER_4_SALE_ID_IPAD_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_4_SALE_ID_IPAD_FREE");
                }
			}
			else if (Platforms.platform == Platform.iPhone)
			{
                if (Platforms.isPro)
				{
				    return get_app_id("IAP_COINS_TIER_4_SALE_ID_IPHONE_PRO");
                }
                else
                {
                    return get_app_id("IAP_COINS_TIER_4_SALE_ID_IPHONE_FREE");
                }
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Coins Tier 4 Sale ID");
			return string.Empty;
		}
	}

	/// <summary>
	/// Only android is handled: isAmazon picks IAP_REMOVE_ADS_ID_AMAZON or
	/// IAP_REMOVE_ADS_ID_GOOGLE, and iPad or iPhone fall through to the log and an empty string.
	/// </summary>
	public static string IAPRemoveAdsID
	{
		get
		{
			if (Platforms.platform == Platform.android)
			{
				if (Platforms.isAmazon)
				{
					return get_app_id("IAP_REMOVE_ADS_ID_AMAZON");					
				}
				else
				{
					return get_app_id("IAP_REMOVE_ADS_ID_GOOGLE");
				}
			}
			
			Debug.Log("Unsupported Platform Detected for IAP Remove Ads ID");
			return string.Empty;
		}
	}
}
