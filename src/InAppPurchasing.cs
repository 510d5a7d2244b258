/*
 * Runs in-app purchasing for coins, currency and ad removal on either the Amazon or the Google
 * Play billing plugin, chosen by Platforms.isAmazon. Awake subscribes to session and store events.
 * start_iap then captures the default button materials, restores the saved sale dates, builds
 * IAP_TIERS and the product ID list, and initializes the plugin. purchase_item sends a regular or
 * sale ID to the store, and the store's callbacks lead to purchase_complete or purchase_failed,
 * which grant rewards, show timed messages and clear the five-second button lock. A static sale
 * flag, driven by two persisted dates, picks the IDs, prices and button materials.
 */
using System;
using System.Collections;
using P31RestKit;
using UnityEngine;

// This class is used for In-App Purchasing

public class InAppPurchasing : MonoBehaviour
{
	public const string REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY = "remove_ads_purchased";
	/// <summary>
	/// Days between a new player's case A assignment and the start of that player's sale.
	/// </summary>
	private const int NEW_PLAYER_SALE_START_DELAY_CASE_A_IN_DAYS = 3;
	private enum ValidationCode
	{
		Validated					= 0, // The purchase was validated.

		DuplicatedReceipt			= 42000,
		Invalidated					= 42001,
		InvalidReceiptLength		= 42003,
		MalformedJSON				= 42006,
		ForgedJSON					= 42007,
		ProductIdMismatch			= 42012,

		AppleServerUnreachable		= 42004,
		GCServerUnreacable			= 42005,

		AppleInvalidResponseCode	= 42008,
		SystemOffValidated			= 42009,
		SystemOffInvalidated		= 42010,

		ValidationCodeParseFailed	= 42011,
	}

	static private bool m_purchase_was_made_this_session = false;
	/// <summary>
	/// DateTime.MaxValue in either date means unset. The activation date holds when the current
	/// sale was switched on, and the start date holds when a scheduled sale should switch on.
	/// </summary>
	static private DateTime m_sale_01_activation_date = DateTime.MaxValue;
	static private DateTime m_sale_01_start_date = DateTime.MaxValue;

	/// <summary>
	/// Time.time of the last purchase attempt. It is reset to 0 after a purchase finishes or fails,
	/// which reopens the button at once.
	/// </summary>
	private float m_last_purchase_attempt_time;
	private bool m_is_billing_supported;
	private bool m_purchase_was_made;
	private bool m_loaded_data;
	private float ALLOW_PURCHASE_BUTTON_WAIT_TIME = 5;
	private string m_currency_symbol = string.Empty;
	/// <summary>
	/// Number of show_message coroutines still running, so that only the last one to finish clears
	/// the text.
	/// </summary>
	private int m_show_message_coroutine_population;

	private const int MINIMUM_PRICE_TIER_FOR_QUOTA = 10;
	/// <summary>
	/// Slots 0 to 3 are coin tiers, 4 to 6 currency tiers and 7 ad removal. purchase_item and
	/// handle_playhaven_purchases cast between this index and PurchaseType.
	/// </summary>
	private Sale[] IAP_TIERS;
	/// <summary>
	/// Indexed by the numeric value of Products to build the reward message and the metrics
	/// category.
	/// </summary>
	private string[] PRODUCTS = { "Coins", "Dozer Dollars" };

	[SerializeField]
	private UnityEngine.TextMesh TEXT_COMMUNICATING;
	[SerializeField]
	private UnityEngine.TextMesh TEXT_BOUGHT_COINS_MESSAGE;

	[SerializeField]
	private Renderer[] m_coin_shop_buttons;

	[SerializeField]
	private Material[] m_sale_materials;
	/// <summary>
	/// Filled in start_iap from the buttons' original materials before setup_iap_sale can swap in
	/// the sale ones.
	/// </summary>
	private Material[] m_non_sale_shop_materials = new Material[2];

	[SerializeField]
	private GameObject m_iap_sale_popup_window;
	[SerializeField]
	private string m_invalid_product_text = "The product receipt was invalid.";
	private bool m_should_block_invalid_purchases;

	private PlayHaven.Purchase m_playhaven_vgp_purchase;
	/// <summary>
	/// Every regular and sale product ID, split from the comma-joined list built in start_iap and
	/// passed to the Amazon item data request.
	/// </summary>
	private string[] m_iap_ids;

	private const string RESTORED_TRANSACTIONS_PREF = "IAP::has_restored_transactions";

	/// <summary>
	/// Registers this instance in State and subscribes to session events. Only one store's handlers
	/// are attached: the Amazon set when Platforms.isAmazon is true, the Google Play set otherwise.
	/// </summary>
	public void Awake()
	{
		State.IAP_script = this;
		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event += on_application_quit;


		if (Platforms.isAmazon)
		{
			AmazonIAPManager.onSdkAvailableEvent += billing_supported_amazon_event;
			AmazonIAPManager.purchaseFailedEvent += purchase_failed_amazon_event;
			AmazonIAPManager.purchaseSuccessfulEvent += purchase_successful_amazon_event;
            AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchase_updates_request_successful_event;
		}
		else
		{
			IABAndroidManager.billingSupportedEvent += billing_supported_google_play_event;
			IABAndroidManager.purchaseSucceededEvent += purchase_succeeded_google_play_event;
			IABAndroidManager.purchaseCancelledEvent += purchase_cancelled_google_play_event;
			IABAndroidManager.purchaseFailedEvent += purchase_failed_google_play_event;
		}
	}

	private void validity_checks()
	{
	}

	/// <summary>
	/// Subscribes to menu screen changes, which drive the sale popup and the per-session purchase
	/// flag.
	/// </summary>
	public void awake_iap()
	{
		validity_checks();
		Menus.on_screen_change_event += on_screen_change_event;
	}

	/// <summary>
	/// Example: an attempt at Time.time 100 blocks the button until after 105, and resetting the
	/// attempt time to 0 unblocks it at once.
	/// </summary>
	public bool can_press_purchase_button()
	{
		return (Time.time > (m_last_purchase_attempt_time + ALLOW_PURCHASE_BUTTON_WAIT_TIME));
	}

	// This will return a string of the number for the IAP_TIER position in the IAP_TIER list. ie. m_currency_symbol & IAP_TIER.price
	public string get_product_price(int productNum)
	{
		// While a sale is active only sale_price is read, with no fallback to the regular price. A
		// price that is not positive yields an empty string.
		if (get_sale_active())
		{
			if (IAP_TIERS[productNum].sale_price > 0)
			{
				return m_currency_symbol + IAP_TIERS[productNum].sale_price;
			}
		}
		else
		{
			if (IAP_TIERS[productNum].price > 0)
			{
				return m_currency_symbol + IAP_TIERS[productNum].price;
			}
		}

		return string.Empty;
	}

	public int get_product_extra_bonus_amount(int productNum)
	{
		return IAP_TIERS[productNum].extra_amount;
	}

	public int get_product_extra_sale_amount(int productNum)
	{
		return IAP_TIERS[productNum].sale_extra_amount;
	}

	public static bool get_sale_active()
	{
        return s_sale_active;
	}

	static private bool s_sale_active = false;
	/// <summary>
	/// New players get case A (a sale three days out) or case B (a sale now) from the case study
	/// manager. Returning players on a new version get a sale now. Otherwise an activated sale runs
	/// until one day after its activation time, and a scheduled sale activates once its start date
	/// passes. Runs at start and on every resume.
	/// </summary>
	private void setup_iap_sale()
	{
		if (State.is_new_player)
		{
			string todays_iap_sale_ab_test_case = State.case_study_manager_script.get_new_player_sale_case_selected();
			DateTime start_date_after_3_days = DateTime.Now.AddDays(NEW_PLAYER_SALE_START_DELAY_CASE_A_IN_DAYS);
			if (todays_iap_sale_ab_test_case.Equals(CaseStudyManager.NEW_PLAYER_SALE_A))
			{
				schedule_new_sale(start_date_after_3_days);
			}
			else if (todays_iap_sale_ab_test_case.Equals(CaseStudyManager.NEW_PLAYER_SALE_B))
			{
				activate_sale_now();
			}
			else
			{
				Debug.LogError("New Player Sale AB Test, Invalid Parameter: " + todays_iap_sale_ab_test_case);
			}
		}
		else
		{
			if (sGame.is_new_version()) // If this is a fresh install/new version, then all Sales are turned on.
			{
				activate_sale_now();
			}
			else
			{
				// Activation is checked first because an active sale has its start date set back
				// to MaxValue. Example: a sale activated at 10:00 is turned back on by a resume at
				// 20:00 and deactivated by a resume at 10:01 the next day. Now never reaches
				// MaxValue, so AddDays(1) only runs on a real date.
				if (DateTime.Now >= m_sale_01_activation_date) // Order of if-block is important.
				{
					// The flag is only cleared by a new-session resume, so an already active sale
					// is not rechecked and stays on until then.
					if (!s_sale_active)
					{
						if (DateTime.Now >= m_sale_01_activation_date.AddDays(1))
						{
							deactivate_current_sale();
						}
						else
						{
							change_sale_status(true);
						}
					}
				}
				else if (DateTime.Now >= m_sale_01_start_date)
				{
					activate_sale_now();
				}
			}
		}
	}

	/// <summary>
	/// Turns the current sale off and persists both dates, so setup_iap_sale starts the sale once
	/// DateTime.Now reaches the given date.
	/// </summary>
	private void schedule_new_sale(DateTime date)
	{
		change_sale_status(false);
		m_sale_01_activation_date = DateTime.MaxValue;
		m_sale_01_start_date = date;

		TimeUtility.save_date_with_key("sale_01_activation_time", m_sale_01_activation_date);
		TimeUtility.save_date_with_key("sale_01_start_time", m_sale_01_start_date);
	}

	/// <summary>
	/// Records now as the activation time, which opens the one-day window checked in
	/// setup_iap_sale.
	/// </summary>
	private void activate_sale_now()
	{
		change_sale_status(true);
		m_sale_01_activation_date = DateTime.Now;
		m_sale_01_start_date = DateTime.MaxValue;

		TimeUtility.save_date_with_key("sale_01_activation_time", m_sale_01_activation_date);
		TimeUtility.save_date_with_key("sale_01_start_time", m_sale_01_start_date);
	}

	private void deactivate_current_sale()
	{
		// Scheduling for MaxValue leaves both dates unset, so no sale starts again until a
		// new-player case, a new version or a new schedule.
		schedule_new_sale(DateTime.MaxValue);
	}

	/// <summary>
	/// Keeps the shop buttons' materials in step with the static flag.
	/// </summary>
	private void change_sale_status(bool is_active)
	{
		s_sale_active = is_active;

		if (is_active)
		{
			change_shop_button_materials(m_sale_materials);
		}
		else
		{
			change_shop_button_materials(m_non_sale_shop_materials);
		}
	}

	private void on_application_pause(bool session_ending)
	{
		save();
	}

	/// <summary>
	/// A new session starts with the flag off, so setup_iap_sale re-evaluates the saved dates from
	/// scratch.
	/// </summary>
	public void on_application_resume(bool new_session_started)
	{
		if (new_session_started)
		{
			change_sale_status(false);
		}

		setup_iap_sale();
	}

	private void on_application_quit()
	{
		save();
	}

	/// <summary>
	/// Buttons 0 and 1 share the first material and buttons 2 and 3 the second, so each material
	/// array needs two entries and the button array needs four.
	/// </summary>
	private void change_shop_button_materials(Material[] materials)
	{
		m_coin_shop_buttons[0].material = materials[0];
		m_coin_shop_buttons[1].material = materials[0];

		m_coin_shop_buttons[2].material = materials[1];
		m_coin_shop_buttons[3].material = materials[1];
	}

	// global start
	public void start_iap()
	{
		// Captures the default materials before setup_iap_sale might swap in sale ones.
		m_non_sale_shop_materials[0] = m_coin_shop_buttons[0].material;
		m_non_sale_shop_materials[1] = m_coin_shop_buttons[2].material;
		m_sale_01_activation_date = TimeUtility.get_date_from_key("sale_01_activation_time", DateTime.MaxValue);
		m_sale_01_start_date = TimeUtility.get_date_from_key("sale_01_start_time", DateTime.MaxValue);
		setup_iap_sale();

		if (State.case_study_manager_script)
		{
			m_should_block_invalid_purchases = State.case_study_manager_script.should_block_invalidated_iap();
			Debug.Log("Validation case is: " + m_should_block_invalid_purchases);
		}

		// Define product parameters
		IAP_TIERS = new Sale[8];

		// tier 1 IAP
		IAP_TIERS[0] = new Sale();
		IAP_TIERS[0].id = IAPIDs.IAPCoinsTier1ID;
		IAP_TIERS[0].amount = 50;
		IAP_TIERS[0].extra_amount = 0;
		IAP_TIERS[0].sale_id = IAPIDs.IAPCoinsTier1SaleID;
		IAP_TIERS[0].sale_amount = 60;
		IAP_TIERS[0].sale_extra_amount = 10;
		IAP_TIERS[0].item_type = Products.Coins;
		IAP_TIERS[0].price_tier = 1;

		// tier 2 IAP
		IAP_TIERS[1] = new Sale();
		IAP_TIERS[1].id = IAPIDs.IAPCoinsTier2ID;
		IAP_TIERS[1].amount = 300;
		IAP_TIERS[1].extra_amount = 100;
		IAP_TIERS[1].sale_id = IAPIDs.IAPCoinsTier2SaleID;
		IAP_TIERS[1].sale_amount = 400;
		IAP_TIERS[1].sale_extra_amount = 100;
		IAP_TIERS[1].item_type = Products.Coins;
		IAP_TIERS[1].price_tier = 5;

		// tier 3 IAP
		IAP_TIERS[2] = new Sale();
		IAP_TIERS[2].id = IAPIDs.IAPCoinsTier3ID;
		IAP_TIERS[2].amount = 750;
		IAP_TIERS[2].extra_amount = 375;
		IAP_TIERS[2].sale_id = IAPIDs.IAPCoinsTier3SaleID;
		IAP_TIERS[2].sale_amount = 1000;
		IAP_TIERS[2].sale_extra_amount = 250;
		IAP_TIERS[2].item_type = Products.Coins;
		IAP_TIERS[2].price_tier = 10;

		// tier 4 IAP
		IAP_TIERS[3] = new Sale();
		IAP_TIERS[3].id = IAPIDs.IAPCoinsTier4ID;
		IAP_TIERS[3].amount = 2000;
		IAP_TIERS[3].extra_amount = 1250;
		IAP_TIERS[3].sale_id = IAPIDs.IAPCoinsTier4SaleID;
		IAP_TIERS[3].sale_amount = 3000;
		IAP_TIERS[3].sale_extra_amount = 1000;
		IAP_TIERS[3].item_type = Products.Coins;
		IAP_TIERS[3].price_tier = 25;

		// tier 1 IAP
		IAP_TIERS[4] = new Sale();
		IAP_TIERS[4].id = IAPIDs.IAPDozerDollarsTier1ID;
		IAP_TIERS[4].amount = 5;
		IAP_TIERS[4].extra_amount = 0;
		IAP_TIERS[4].item_type = Products.DozerDollars;
		IAP_TIERS[4].price_tier = 1;

		// tier 2 IAP
		IAP_TIERS[5] = new Sale();
		IAP_TIERS[5].id = IAPIDs.IAPDozerDollarsTier2ID;
		IAP_TIERS[5].amount = 30;
		IAP_TIERS[5].extra_amount = 7;
		IAP_TIERS[5].item_type = Products.DozerDollars;
		IAP_TIERS[5].price_tier = 5;

		// tier 3 IAP
		IAP_TIERS[6] = new Sale();
		IAP_TIERS[6].id = IAPIDs.IAPDozerDollarsTier3ID;
		IAP_TIERS[6].amount = 100;
		IAP_TIERS[6].extra_amount = 56;
		IAP_TIERS[6].item_type = Products.DozerDollars;
		IAP_TIERS[6].price_tier = 10;

		// The ad-removal product has no amount, which lets purchase_complete reach its RemoveAds
		// branch.
		if (Platforms.platform == Platform.Andriod)
		{
			IAP_TIERS[7] = new Sale();
			IAP_TIERS[7].id = IAPIDs.IAPRemoveAdsID;
			IAP_TIERS[7].item_type = Products.RemoveAds;
		}

		// An empty first ID means IAPIDs gave no identifier for this platform, so setup stops
		// before the store and the saved data are initialized.
		if (string.IsNullOrEmpty(IAP_TIERS[0].id))
		{
			Debug.LogError("Could not get correct platform.");
			return;
		}

		// Build concatenated string of IAP IDs.
		string iap_ids = string.Empty;
		// Each tier adds its ID and, when present, its sale ID. Example: tiers 0 and 4 give
		// "id0,sale0,id4".
		for (int i = 0; i < IAP_TIERS.Length; i++)
		{
			if (i != 0)
			{
				iap_ids += ",";
			}
			iap_ids = iap_ids + IAP_TIERS[i].id;

			if (!string.IsNullOrEmpty(IAP_TIERS[i].sale_id))
			{
				iap_ids = iap_ids + "," + IAP_TIERS[i].sale_id;
			}
		}

		// Setup list of IAP IDs.
		m_iap_ids = iap_ids.Split(',');

		if (Platforms.isAmazon)
		{
			AmazonIAP.initiateItemDataRequest(m_iap_ids);
		}
		else
		{
			// Google Play answers through billingSupportedEvent, whose handler calls init_billing.
			IABAndroid.init(AppIDs.GooglePublicKey);
		}

		// Sets m_loaded_data, after which save is allowed to write.
		load_data();
	}

	/// <summary>
	/// Marks billing as usable. On Google Play it also restores past transactions, only once per
	/// install, guarded by a PlayerPrefs flag.
	/// </summary>
	private void init_billing()
	{
		m_is_billing_supported = true;

		if (Platforms.isAmazon == false)
		{
			if (!PlayerPrefs.HasKey(RESTORED_TRANSACTIONS_PREF))
			{
				IABAndroid.restoreTransactions();
				PlayerPrefs.SetInt(RESTORED_TRANSACTIONS_PREF, 1);
			}
		}
	}

	/// <summary>
	/// Returns false both when billing is unsupported, after a billing message, and when there is
	/// no network, after the no-internet message.
	/// </summary>
	private bool is_billing_supported()
	{
		if (!m_is_billing_supported)
		{
			bought_coins_message("Billing is not supported\non this device");
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			show_no_internet_message();
			return false;
		}
		return m_is_billing_supported;
	}

	private void display_communicating_with_itunes_message()
	{
		// Show IAP commmunication message.
		StartCoroutine(display_communicating_with_itunes_message_coroutine());
	}

	/// <summary>
	/// Adds a dot every 0.2 seconds and goes back to the bare word after six. It stops when the
	/// lock ends or a purchase result resets it, then clears the label.
	/// </summary>
	private IEnumerator display_communicating_with_itunes_message_coroutine()
	{
		TEXT_COMMUNICATING.text = "Connecting";
		yield return new WaitForSeconds(0.2f);

		int yield_count = 0;
		while (!can_press_purchase_button())
		{
			yield_count = yield_count + 1;
			TEXT_COMMUNICATING.text = TEXT_COMMUNICATING.text + ".";

			if (yield_count > 5)
			{
				yield_count = 0;
				TEXT_COMMUNICATING.text = "Connecting";
			}
			yield return new WaitForSeconds(0.2f);
		}
		TEXT_COMMUNICATING.text = string.Empty;
	}

	/// <summary>
	/// Finds the tier whose regular or sale ID matches, and a sale match grants sale_amount.
	/// Example: tier 1's sale ID grants 400 coins with "+400 Coins!". Rewards set the purchase
	/// flags and unlock the button, while RemoveAds is saved to PlayerPrefs instead.
	/// </summary>
	public void purchase_complete(string purchase, bool valid_purchase)
	{
		int amount = 0;

		int i;
		for (i = 0; i < IAP_TIERS.Length; ++i)
		{
			if (purchase == IAP_TIERS[i].id) // IAP
			{
				amount = IAP_TIERS[i].amount;
				break;
			}
			else if (purchase == IAP_TIERS[i].sale_id) // Sale
			{
				amount = IAP_TIERS[i].sale_amount;
				break;
			}
		}

		// When no ID matched, the loop leaves i equal to IAP_TIERS.Length.
		if (!MathHelper.within(i, 0, IAP_TIERS.Length))
		{
			Debug.LogError("IAP: could not find a matching productId");
			return;
		}

		if (amount > 0)
		{
			string ret_message = "+" + amount + " " + PRODUCTS[(int)IAP_TIERS[i].item_type] + "!";
			apply_purchase(ret_message, amount, IAP_TIERS[i].item_type);
			log_in_app_purchase_metrics(IAP_TIERS[i].price_tier, amount, PRODUCTS[(int)IAP_TIERS[i].item_type]);

			// only count purchases logged by the android billing system to count towards the spending quota
			// Unity IAP cannot count towards the spending quota
			if (valid_purchase == true && Platforms.isPro == false)
			{
				// Price tier 10 or above completes the spending quota, so coin tier 3 and currency
				// tier 3 qualify. Lower currency tiers still hide ads.
				if (IAP_TIERS[i].price_tier >= MINIMUM_PRICE_TIER_FOR_QUOTA)
				{
					State.set_spending_quota_complete();
					State.ad_system_script.hideAds();
					State.ad_system_script.set_internal_ad_active(true);
				}
				else if (IAP_TIERS[i].item_type == Products.DozerDollars)
				{
					State.ad_system_script.hideAds();
					State.ad_system_script.set_internal_ad_active(true);
				}
			}

			m_purchase_was_made = true;
			m_purchase_was_made_this_session = true;
			// Resetting to 0 ends the connecting animation and unblocks the purchase button.
			m_last_purchase_attempt_time = 0;
		}
		else if (IAP_TIERS[i].item_type == Products.RemoveAds)
		{
			PlayerPrefs.SetInt(REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 1);
			State.ad_system_script.remove_ads_purchased();
		}
		else
		{
			Debug.LogError("IAP: could not find a matching productId");
		}

		// report purchase succeeded to PlayHaven
		if (PlayHavenScript.playhaven_supported)
		{
			// A pending PlayHaven purchase is resolved and tracked. Otherwise a new one-unit
			// record named after the item type is tracked.
			PlayHaven.Purchase purchase_data = null;
			if (m_playhaven_vgp_purchase != null)
			{
				purchase_data = m_playhaven_vgp_purchase;
				PlayHavenManager.instance.ProductPurchaseResolutionRequest(PlayHaven.PurchaseResolution.Success);
				m_playhaven_vgp_purchase = null;
			}
			else
			{
				purchase_data = new PlayHaven.Purchase();
				purchase_data.productIdentifier = IAP_TIERS[i].item_type.ToString();
				purchase_data.quantity = 1;
			}

			PlayHavenManager.instance.ProductPurchaseTrackingRequest(purchase_data, PlayHaven.PurchaseResolution.Success);
		}
	}

	/// <summary>
	/// Shows the message, credits coins or currency and plays the sell sound. Other product types
	/// are only logged, but the sound still plays.
	/// </summary>
	public void apply_purchase(string message_to_player, int amount, Products purchase_type)
	{
		// final message to user
		bought_coins_message(message_to_player);

		// add coins or dozer dollars
		if (purchase_type == Products.Coins)
		{
			State.pan_player_script.add_coin_to_player(amount, true);
		}
		else if (purchase_type == Products.DozerDollars)
		{
			State.add_dozer_dollars(amount, "InAppPurchase::" + amount);
		}
		else
		{
			Debug.LogError("I don't know what you bought, but I can't handle that purchase");
		}
		State.sound_script.play_menu_sfx("sell");
	}

	private void bought_coins_message(string message)
	{
		show_message(message, 5f);
	}

	public void purchase_failed(bool failed)
	{
		StartCoroutine(purchase_failed_coroutine(failed));
	}

	/// <summary>
	/// Waits half a second, then shows either the no-internet text or the cancellation text. For a
	/// pending PlayHaven purchase, failed picks Error over UserCancel. The button is unlocked in
	/// every case.
	/// </summary>
	private IEnumerator purchase_failed_coroutine(bool failed)
	{
		yield return new WaitForSeconds(0.5f);
		// check reachability
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			show_no_internet_message();
		}
		else
		{
			show_message("Purchase Cancelled");

			// report purchase cancelled to PlayHaven
			if (PlayHavenScript.playhaven_supported && (m_playhaven_vgp_purchase != null))
			{
				PlayHaven.PurchaseResolution resolution_type = failed ? PlayHaven.PurchaseResolution.Error : PlayHaven.PurchaseResolution.UserCancel;

				PlayHavenManager.instance.ProductPurchaseResolutionRequest(resolution_type);
				PlayHavenManager.instance.ProductPurchaseTrackingRequest(m_playhaven_vgp_purchase, resolution_type);
				m_playhaven_vgp_purchase = null;
			}
		}

		m_last_purchase_attempt_time = 0;
	}

	public void purchase_invalid()
	{
		StartCoroutine(purchase_invalid_coroutine());
	}

	private IEnumerator purchase_invalid_coroutine()
	{
		yield return new WaitForSeconds(0.5f);
		show_message(m_invalid_product_text);
		m_last_purchase_attempt_time = 0;
	}

	public void show_message(string message)
	{
		show_message(message, 3f);
	}

	public void show_message(string message, float message_duration)
	{
		StartCoroutine(show_message_coroutine(message, message_duration));
	}

	/// <summary>
	/// Example: a 3-second message at 0s and another at 1s. At 3s the count drops from 2 to 1 and
	/// the second text stays. At 4s the count is 1, so the text clears.
	/// </summary>
	private IEnumerator show_message_coroutine(string message, float message_duration)
	{
		m_show_message_coroutine_population++;

		TEXT_BOUGHT_COINS_MESSAGE.text = message;
		yield return new WaitForSeconds(message_duration);

		if (m_show_message_coroutine_population > 1)
		{
			m_show_message_coroutine_population--;
		}
		else
		{
			TEXT_BOUGHT_COINS_MESSAGE.text = string.Empty;
			m_show_message_coroutine_population--;
		}
	}

	public void show_no_internet_message()
	{
		show_message("Internet Connection Required");
	}

	public bool was_purchase_made()
	{
		return m_purchase_was_made;
	}

	/**
		Sends a successful IAP event to flurry

		@param price_in_dollars		- the unit is in dollars, ie. 5 instead of 5 cents
		@param amount_of_consumable	- the amount of consumable purchased, always whole numbers
		@param category				- the type of consumable
	*/
	private void log_in_app_purchase_metrics(int price_in_dollars, int amount_of_consumable, string category)
	{
		if (string.IsNullOrEmpty(category))
		{
			Debug.Log("category IsNullOrEmpty");
			return;
		}

		FlurryData.send_flurry_event("In App Purchases", category, "$" + price_in_dollars);

		// remove all space in the category name
		category = category.Replace(" ", string.Empty);

		// log the small event
		Utility.increment_pref("IAP::" + amount_of_consumable + category, 1);

		Utility.increment_pref("IAP::Total" + category, 1);

		State.log_flurry_event_purchase_successful(amount_of_consumable + category);
	}

	/// <summary>
	/// Writes only after load_data, so an early pause or quit cannot overwrite the stored flag with
	/// the default false.
	/// </summary>
	private void save()
	{
		if (!m_loaded_data)
		{
			Debug.LogError("IAP: attempting to save unloaded data");
			return;
		}

		PlayerPrefs.SetInt("Made_Purchase", (m_purchase_was_made ? 1 : 0));
	}

	private void load_data()
	{
		m_purchase_was_made = (PlayerPrefs.GetInt("Made_Purchase", 0) == 1);

		m_loaded_data = true;
	}

	public void purchase_item(PurchaseType product_num)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			show_no_internet_message();
		}
		else if (can_press_purchase_button())
		{
			// Set before any early return, so the lock applies even if billing or an ad stops the
			// request.
			m_last_purchase_attempt_time = Time.time;

			// The sale ID is used only when a sale is active and the tier has one. Currency tiers
			// have none, so they always use the regular ID.
			string product_id = IAP_TIERS[(int)product_num].id;
			if (get_sale_active() && !string.IsNullOrEmpty(IAP_TIERS[(int)product_num].sale_id))
			{
				product_id = IAP_TIERS[(int)product_num].sale_id;
			}

			if (Platforms.platform == Platform.IOS || Platforms.platform == Platform.IOS64)
			{
				display_communicating_with_itunes_message();
			}
			else if (Platforms.platform == Platform.Andriod)
			{
				if (!is_billing_supported())
				{
					return;
				}
			}

			SessionManager.set_start_new_session_on_resume(false);

			// If an interstitial ad is displayed at this time, return
			if (AdSystem.is_interstitial_active())
			{
				// This exit comes after the lock was set, so the button stays blocked until five
				// seconds pass.
				return;
			}

			if (PlayHavenManager.instance && PlayHavenScript.playhaven_supported)
			{
				PlayHavenManager.instance.CancelAllPendingRequests();
			}

			if (Platforms.isAmazon)
			{
				AmazonIAP.initiatePurchaseRequest(product_id);
			}
			else
			{
				IABAndroid.purchaseProduct(product_id);
			}
		}
	}

	private void billing_supported_google_play_event(bool is_supported)
	{
		if (is_supported)
		{
			init_billing();
		}
	}

	private void purchase_succeeded_google_play_event(string product_id, string developer_payload)
	{
		purchase_complete(product_id, valid_purchase: true);
	}

	private void purchase_cancelled_google_play_event(string product_id, string developer_payload)
	{
		purchase_failed(false);
	}

	private void purchase_failed_google_play_event(string product_id, string developer_payload)
	{
		purchase_failed(true);
	}

	/// <summary>
	/// Runs when the Amazon SDK is available, whatever the test mode.
	/// </summary>
	private void billing_supported_amazon_event(bool is_test_mode)
	{
		init_billing();
	}

	private void purchase_successful_amazon_event(AmazonReceipt receipt)
	{
		purchase_complete(receipt.sku, valid_purchase: true);
	}

	private void purchase_failed_amazon_event(string reason)
	{
		purchase_failed(failed: true);
	}

    private void purchase_updates_request_successful_event(System.Collections.Generic.List<string> revokedSkus, System.Collections.Generic.List<AmazonReceipt> receipts)
    {
        foreach (AmazonReceipt receipt in receipts)
        {
            // Only receipts of type "entitled", compared case-insensitively, are granted again.
            if (receipt.type.ToLower().Equals("entitled"))
            {
                purchase_complete(receipt.sku, valid_purchase: true);
            }
        }
    }

	/// <summary>
	/// Leaving the Welcome screen shows the sale popup while a sale is active, and the social
	/// screen otherwise. Entering the Shop clears the per-session purchase flag.
	/// </summary>
	void on_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if (screen_before_change == ScreenType.Welcome)
		{
			// If sale is active, show IAP Sale popup. Otherwise move on to social screen if there are gifts to show.
			if (get_sale_active())
			{
				State.popup_window_manager.show_popup_window(m_iap_sale_popup_window);
			}
			else
			{
				State.menus_script.show_social_screen_on_has_gifts();
			}
		}

		// Reset m_purchase_was_made_this_session to false when switching to the shop.
		if (screen_after_change == ScreenType.Shop)
		{
			m_purchase_was_made_this_session = false;
		}
	}

	/**
		Debug Cheat Purchase
	*/
	public void ADD_COINS_CHEAT(int coins)
	{
		apply_purchase("+" + coins.ToString() + " Coins!(Cheat)", coins, Products.Coins);
	}

	// VGP Purchase Handler
	public void handle_playhaven_purchases(int request_id, PlayHaven.Purchase purchase)
	{
		// Stored first so the result callbacks can resolve this PlayHaven request. The tier index
		// is cast to PurchaseType, so both orders must match. With no matching ID the purchase
		// stays stored and nothing is requested.
		m_playhaven_vgp_purchase = purchase;

		for (int i = 0; i < IAP_TIERS.Length; ++i)
		{
			if ((purchase.productIdentifier == IAP_TIERS[i].id) || (purchase.productIdentifier == IAP_TIERS[i].sale_id))
			{
				// IAPs
				purchase_item((PurchaseType)i);
				break;
			}
		}
	}

	public static bool was_purchase_made_this_session()
	{
		return m_purchase_was_made_this_session;
	}
}
