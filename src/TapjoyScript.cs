/*
 * Connects to the Tapjoy plugin, opens its offer wall and turns the point balance the plugin
 * reports into in-game coins. init_tapjoy sets the callback handler and requests the connection
 * and the balance. The plugin reports back by calling the public string-parameter methods below by
 * name, and TapPointsLoaded and TapPointsAwarded pass the reported total to
 * add_free_coins_to_player. That method credits only the growth over the total stored in
 * PlayerPrefs, so repeated reports of the same balance add nothing. Resuming the app and finishing
 * a video both request a fresh balance.
 */
using UnityEngine;

public class TapjoyScript : MonoBehaviour
{
	[SerializeField] private GameObject m_tapjoy_button;
	[SerializeField] private GameObject m_tapjoy_text_gameobject;
	[SerializeField] private TextMesh m_tapjoy_text;
	
	/// <summary>
	/// Static flags are shared by every instance and survive scene loads.
	/// </summary>
	private static bool s_tapjoy_full_screen_ad_loaded = false;
	private static bool s_tapjoy_initialized;
	private static bool s_is_tj_offerwall_active;
	
	//###################################################
	//##### Unity Functions #############################
	//###################################################
	
	public void Awake()
	{
		State.tapjoy_script = this;
		SessionManager.on_application_resume_event += on_application_resume;
	}
	private void validity_checks()
	{
	}
    public void awake_tapjoy_script()
    {
        validity_checks();
    }
	
	public void start_tapjoy_script()
	{
		init_tapjoy();
	}
	
	public void init_tapjoy()
	{
		if (Application.platform == RuntimePlatform.Android) {
            // On Android, the plugin's calls go through JNI, which needs the calling thread
            // attached to the Java VM.
            AndroidJNI.AttachCurrentThread();
        }
		TapjoyPlugin.EnableLogging(true);
		TapjoyPlugin.SetCallbackHandler("Tapjoy");
		TapjoyPlugin.RequestTapjoyConnect(AppIDs.TapJoyAppID, AppIDs.TapJoySecretKey);
		TapjoyPlugin.GetTapPoints();
		// request_tapjoy_full_screen_ad checks this flag and does nothing until init has run.
		s_tapjoy_initialized = true;
	}
	public static bool is_tj_offerwall_active()
	{
		return s_is_tj_offerwall_active;
	}
	private static void set_tj_offerwall_active(bool active)
	{
		s_is_tj_offerwall_active = active;
	}
	public void show_offers()
	{
		// With no network, a message is shown instead of the offer wall, if the IAP script exists.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			if (State.IAP_script) {
				State.IAP_script.show_no_internet_message();
			}
			return;
		}
		// Keeps the return from the offer wall from starting a new session on resume; shake input
		// is turned off while the wall is open.
		SessionManager.set_start_new_session_on_resume(false);
		TapjoyPlugin.ShowOffers();
		State.spawner_script.disable_shake_system();
	}
	public void add_free_coins_to_player(int total_tj_coins)
	{
		// A total below 1 returns before anything is stored.
		if (total_tj_coins < 1) {
			return;
		}
		// Example: a stored 30 and a new total of 45 credit 15 and store 45. A new total of 20
		// stores 20 and credits nothing, so a later rise from 20 is counted.
		int prev_total_tj_coins = PlayerPrefs.GetInt("tj_coins_rec", 0);
		int difference = total_tj_coins - prev_total_tj_coins;
		PlayerPrefs.SetInt("tj_coins_rec", total_tj_coins);
		
		if (difference < 1) {
			return;
		}
		// New players get the coins but no analytics event.
		if (State.is_new_player == false) {
			FlurryData.send_flurry_event("Tapjoy Rewards Earned", "Points", difference.ToString());
		}
		State.IAP_script.apply_purchase("+ " + difference + " Free Coins!", difference, Products.Coins);
	}
	public void on_application_resume(bool start_new_session)
	{
		TapjoyPlugin.GetTapPoints();
	}
	//###################################################
	//##### Tapjoy Full Screen Ad Functions #############
	//###################################################

	public static bool get_tapjoy_featured_app_loaded()
	{
		return s_tapjoy_full_screen_ad_loaded;
	}
	public static void request_tapjoy_full_screen_ad()
	{
		// The full-screen ad is requested only when the network is reachable, no ad is marked
		// loaded and Tapjoy has been initialised.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		if (s_tapjoy_full_screen_ad_loaded) {
			return;
		}
		if (!s_tapjoy_initialized) {
			return;
		}
		TapjoyPlugin.GetFullScreenAd();
	}
	
	//###################################################
	//##### Tapjoy Callback Functions ###################
	//###################################################
	
	//Connection Calls
	public void TapjoyConnectSuccess(string message)
	{
		DebugManager.Log(message);
	}
	public void TapjoyConnectFail(string message)
	{
		DebugManager.Log(message);
	}
	
	//Basic Tap Points Calls
	public void TapPointsLoaded(string message)
	{
		int total_tj_coins = TapjoyPlugin.QueryTapPoints();
		DebugManager.Log("TapPointsLoaded: " + message);
		DebugManager.Log("Total TapPoints: " + total_tj_coins);
		add_free_coins_to_player(total_tj_coins);
	}

    public void TapPointsLoadedError(string message)
    {
        DebugManager.Log("TapPointsLoadedError: " + message);
    }

    public void TapPointsSpent(string message)
    {
        DebugManager.Log("TapPointsSpent: " + message);
        DebugManager.Log("Total TapPoints: " + TapjoyPlugin.QueryTapPoints());
    }

	public void TapPointsSpendError(string message)
	{
		DebugManager.Log("TapPointsSpendError: " + message);
	}
	
	public void TapPointsAwarded(string message)
	{
		int total_tj_coins = TapjoyPlugin.QueryTapPoints();
        DebugManager.Log("TapPointsAwarded: " + message);
        DebugManager.Log("Total TapPoints: " + total_tj_coins);
		add_free_coins_to_player(total_tj_coins);
	}
	
	public void TapPointsAwardError(string message)
	{
		DebugManager.Log("TapPointsAwardError: " + message);
	}
	
	public void CurrencyEarned(string message)
	{
		DebugManager.Log("CurrencyEarned: " + message);
	}
	
	//Full Screen Ad Calls
	public void FullScreenAdLoaded(string message)
	{
		DebugManager.Log("FullScreenAdLoaded: " + message);
		// A loaded full-screen ad is shown at once.
		TapjoyPlugin.ShowFullScreenAd();
	}
	
	public void FullScreenAdError(string message)
	{
		DebugManager.Log("FullScreenAdError: " + message);
	}
	
	//###################################################
	//##### Other Tapjoy Callers ########################
	//###################################################
	
	public void DailyRewardAdLoaded(string message)
	{
		DebugManager.Log("DailyRewardAd: " + message);
		// The daily reward ad is likewise shown as soon as it loads.
		TapjoyPlugin.ShowDailyRewardAd();
	}
	
	public void DailyRewardAdError(string message)
	{
		DebugManager.Log("DailyRewardAd: " + message);
	}
	
	public void DisplayAdLoaded(string message)
	{
		DebugManager.Log("DisplayAdLoaded: " + message);
	}
	
	public void DisplayAdError(string message)
	{
		DebugManager.Log("DisplayAdError: " + message);
	}
	
	public void VideoAdStart(string message)
	{
		DebugManager.Log("VideoAdStart: " + message);
	}
	
	public void VideoAdError(string message)
	{
		DebugManager.Log("VideoAdError: " + message);
	}

    public void VideoAdComplete(string message)
    {
        DebugManager.Log("VideoAdComplete: " + message);
        // Refreshing the balance after a video lets any points it awarded reach the player through
        // TapPointsLoaded.
        TapjoyPlugin.GetTapPoints();
    }
}
