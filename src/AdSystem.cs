using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AdSystem : MonoBehaviour {
	[SerializeField]
	private string m_rate_us_dialog_title;

	[SerializeField]
	private string m_rate_us_dialog_question;

	/// <summary>
	/// Sentinel banner index meaning ads were removed; it lies outside the rotation range
	/// 0..m_ad_url_array_size-1, so consumers of BannerIndexProperty can tell it apart from a real
	/// banner.
	/// </summary>
	private	int ADS_REMOVED_BANNER = -1;

	/// <summary>
	/// Static so the removed state is shared by every instance and read by the static should_show_*
	/// checks.
	/// </summary>
	private static bool s_ads_removed;
	
	private int	m_ad_url_array_size;
	
	/// <summary>
	/// Hiding moves the banner far off screen instead of deactivating it, so the object keeps
	/// running and can be moved back to m_original_banner_position.
	/// </summary>
	private Vector3 m_hide_banner_position = new Vector3( 0.0f, 1000.0f, 0.0f );
		
	[SerializeField]
	private GameObject m_banner_input_blocker;

	[SerializeField]
	private GameObject m_banner;
	
	private Vector3 m_original_banner_position;

	[SerializeField]
	private PlatformInt m_internal_banner_cycle_time;
	
	[SerializeField]
	private GameObject m_play_haven_manager_prefab;
	
	private string m_playhaven_placement_id;
	
	[NonSerialized]
	public bool m_show_interstitial_on_back_button_press;
	
	private bool m_android_interstitial_was_shown;
	
	/// <summary>
	/// Install-date window for iOS pro interstitials. Year, month and day are each checked
	/// separately, not as one date range.
	/// </summary>
	private static int m_show_ads_start_year = 2012;
	private static int m_show_ads_start_month = 3;
	private static int m_show_ads_start_day = 14;
	
	private static int m_show_ads_end_year = 2012;
	private static int m_show_ads_end_month = 4;
	private static int m_show_ads_end_day = 30;

	public static float IDLE_INTERSTITIAL_TIME = 90.0f;

	/// <summary>
	/// Each Chartboost/PlayHaven pair must sum to 100 or show_interstitial logs an error and shows
	/// nothing; a 0 in either side forces the other network.
	/// </summary>
	private	int	ANDROID_CHARTBOOST_PERCENTAGE = 50;
	private	int	ANDROID_PLAYHAVEN_PERCENTAGE = 50;
	private	int	ANDROID_CHARTBOOST_PERCENTAGE_KOREAN = 50;
	private	int	ANDROID_PLAYHAVEN_PERCENTAGE_KOREAN = 50;
	private	int	IOS_CHARTBOOST_PERCENTAGE = 50;
	private	int	IOS_PLAYHAVEN_PERCENTAGE = 50; 
	private int AMAZON_CHARTBOOST_PERCENTAGE = 100;
	private int AMAZON_PLAYHAVEN_PERCENTAGE = 0;

	private static bool s_interstitial_is_active = false; // static to survive UI refreshes
	
	private	float	m_ios_time_since_last_no_coins_interstitial = 0.0f;
	private	string	OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY = "ooc_last_interstitial_time";

	public	int	BannerArraySize {
		set {
			m_ad_url_array_size = value;
		}
		get {
			return m_ad_url_array_size;
		}
	}

	private readonly EZData.Property< int >  _privateBannerIndexProperty = new EZData.Property< int >();
	
	public	EZData.Property< int >	BannerIndexProperty {
		get {
			return _privateBannerIndexProperty;
		}
	}
	private int	BannerIndex {
		set {
			BannerIndexProperty.SetValue( value );
		}
		get {
			return BannerIndexProperty.GetValue();
		}
	}
	
	/// <summary>
	/// Seconds a failed network stays marked as failed, so the fallback does not bounce straight
	/// back to it.
	/// </summary>
	private const	float	INTERSTITIAL_FAILURE_TIMEOUT = 20.0f;
	
	private bool				m_use_interstitial_failure_fallback = true;
	
	public static event System.Action	remove_ads_purchased_event;
	
	//@EVENT
	public void	Awake() {
		// Event subscriptions here are never removed, so this component is expected to live as
		// long as the handlers are needed.
		State.ad_system_script = this;
		SessionManager.on_application_resume_event += on_application_resume;
		remove_ads_purchased_event += on_remove_ads_purchased_event;
		Menus.on_screen_change_event += on_screen_change_event;
		//cache transform to prevent future slowdown with Unity calling the expensive C++ function during gameplay.
		m_original_banner_position = m_banner.transform.localPosition;
	}

	public	void	awake_ad_system() {
		m_playhaven_placement_id = AppIDs.PlayHavenInterstitialContentID01;
	}

	public void start_ad_system() {
		FlurryData.init();
		if(State.game_center_script) {
			State.game_center_script.start_game_center_script();
		}
		if(State.cross_promo_script) {
			State.cross_promo_script.start_cross_promo();
		}
		//setup Chartboost for Android if needed
		ChartBoostAndroid.init(AppIDs.ChartBoostID,AppIDs.ChartBoostSignature); 
		ChartBoostAndroidManager.didFinishInterstitialEvent += chartboost_did_dismiss_interstitital;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += chartboost_error_handler_android;

		if(PlayHavenManager.instance && PlayHavenScript.playhaven_supported) {
			PlayHavenManager.instance.OnDismissContent += playhaven_dismissed_content;	//manager
			PlayHavenManager.instance.OnErrorContentRequest += playhaven_error_handler;
			PlayHavenManager.instance.OnWillDisplayContent += playhaven_will_display_content;
			PlayHavenManager.instance.OnPurchasePresented += handle_playhaven_purchases;
			Menus.on_screen_change_event += on_screen_change_event_playhaven;
		}
		WelveRio.add_login_succeeded_event(fb_close_dialog_event);
		WelveRio.add_login_failed_event(fb_close_dialog_event);
		FacebookManager.dialogCompletedEvent += fb_close_dialog_event;
		FacebookManager.dialogFailedEvent += fb_close_dialog_event;
		FacebookManager.dialogDidNotCompleteEvent += fb_close_dialog_event;
		FacebookManager.dialogCompletedWithUrlEvent += fb_close_dialog_event;

		NetworkStateManager.add_connected_event(connection_changed_event);
	}

	private	void	fb_close_dialog_event(string s) {
		State.menus_script.enable_idle_interstitial(true);
	}
	
	//@EVENT delegate fires on android (and iOS?) when the Facebook dialog closes after publishing.
	private	void	fb_close_dialog_event() {
		State.menus_script.enable_idle_interstitial(true);
	}

	//@EVENT
	public void	remove_ads_purchased() {
		State.menus_script.reposition_coin_shop_buttons();
		s_ads_removed = true;
		BannerIndex = ADS_REMOVED_BANNER;
		
		AdMobScript.destroy_banner(); //remove admob one at a time
		
		set_internal_ad_active(true);
	}

	//@EVENT
	public	void	internal_banner_setup(int bannerCount) {
		DebugManager.Log("internal banner setup, " + bannerCount + " banners on platform.");
		BannerArraySize = bannerCount;

		// A stored purchase replays the purchase event, so a restart gets the same removed state
		// as a fresh purchase.
		if(PlayerPrefs.HasKey("remove_ads_purchased")) {
			if(remove_ads_purchased_event != null) {
				remove_ads_purchased_event();
			}
			//stop further processing because this method can take multiple frames to execute
			//and we don't want to need to check if ads are removed before every step.
			return;
		}
		
		
		if(!should_show_internal_banner_ads()){
			set_internal_ad_active(false);
			return;
		}
		RandomlySelectInternalAd();
			
		StartCoroutine( next_ad_coroutine() );
	}

	public	void	set_internal_ad_active(bool active) {
		if(m_banner != null) {
			m_banner.transform.localPosition = active ? m_original_banner_position : m_hide_banner_position;
		}
		if(m_banner_input_blocker != null) {
			m_banner_input_blocker.active = active;
		}
	}
	
	private	IEnumerator	next_ad_coroutine() {
		// Rotation never starts if ads are already removed; once started it stops only when
		// s_ads_removed becomes true.
		if(should_show_internal_banner_ads() && !s_ads_removed) {
			while(true) {
				yield return new WaitForSeconds( m_internal_banner_cycle_time.Value );
				if(s_ads_removed){yield break;}
				BannerIndex++;
				// Wraps to 0 after the last banner, e.g. with 3 banners the index goes 0,1,2,0.
				// With size 0 it is reset to 0 every cycle.
				if(BannerIndex >= m_ad_url_array_size)
					BannerIndex = 0;
			}
		}
	}

	//@EVENT
	public	void	RandomlySelectInternalAd() {
		if(!should_show_internal_banner_ads()) {
			if(s_ads_removed) {
				BannerIndex = ADS_REMOVED_BANNER;
			}
			return;
		}
		
		if(m_ad_url_array_size > 0) {
			// Random start in [0, size), since the upper bound of the int Range is exclusive.
			BannerIndex = UnityEngine.Random.Range(0, m_ad_url_array_size);
		}else{
			Debug.Log("Banner Array is Empty");
		}
	}
	
	//@EVENT
	public	void	hideAds() {
		AdMobScript.set_banner_visible(false);
		set_internal_ad_active(false);
	}
	
	//@EVENT
	public void showAds()
	{
		// External banners win over internal ones; only one kind is visible at a time.
		if( should_show_external_banner_ads() ) {
			AdMobScript.set_banner_visible(true);
			set_internal_ad_active(false);
		}
		else if( should_show_internal_banner_ads() ) {
			set_internal_ad_active(true);
			AdMobScript.set_banner_visible(false);
		}
	}
	
	public static bool	should_show_internal_banner_ads() {
		return should_show_internal_banner_ads(State.menus_script.get_screen());
	}
	
	public static bool	should_show_internal_banner_ads(ScreenType current_screen) {
		if(Platforms.isPro) {
			return false;
		}
		
		//once ads are removed, internal ads are only kept on the puzzle screen
		if( s_ads_removed && current_screen != ScreenType.Puzzle ) {
			return false;
		}
		
		return true;
	}
	
	public	static	bool	should_show_external_banner_ads() {
		if(Platforms.isPro) {
			return false;
		}

		// Players whose spending quota is complete get no external banners, but internal ones
		// still follow should_show_internal_banner_ads.
		if(State.get_spending_quota_complete()){
			return false;
		}

		//external ads are removed from every screen
		if(s_ads_removed) {
			return false;
		}
		
		return true;
	}
	
	private	static	bool	should_show_interstitials(bool ignore_spending_quota) {
		// Only Kindle pro is blocked outright; iOS pro is limited by install date below and other
		// pro builds are not checked here.
		if(Platforms.platform == Platform.Kindle && Platforms.isPro) {
			return false;
		}
		
		if(!ignore_spending_quota && State.get_spending_quota_complete()) {
			return false;
		}
		
		if(s_ads_removed)
		{
			return false;
		}
		
		//iOS pro only shows interstitials to players who began playing within the configured dates.
		if(Platforms.platform == Platform.iOS && Platforms.isPro) {
			// With no stored install time the current date is used, so those players pass only if
			// today falls in the window.
			DateTime date_play_began = TimeUtility.get_date_from_key("install_time", DateTime.Now);
			if(MathHelper.within_inclusive(date_play_began.Year, m_show_ads_start_year, m_show_ads_end_year) == false) {return false;}
			if(MathHelper.within_inclusive(date_play_began.Month, m_show_ads_start_month, m_show_ads_end_month) == false) {return false;}
			if(MathHelper.within_inclusive(date_play_began.Day, m_show_ads_start_day, m_show_ads_end_day) == false) {return false;}
		}

		return true;
	}

	//@EVENT
	public void set_playhaven_placement_id(string id) {
		if(string.IsNullOrEmpty(id)) {
			Debug.LogError ("id IsNullOrEmpty");
			return;
		}
		m_playhaven_placement_id = id;
	}

	/// <summary>
	/// Reaching this after the quit popup ends the app, so the quit interstitial closes the game
	/// when dismissed.
	/// </summary>
	private void playhaven_dismissed_content(int request_id, PlayHaven.DismissType dismiss_type) {	//signature required
		if(State.menus_script && State.menus_script.get_quitting_popup()) {
			Application.Quit();
		}
		on_after_pause_event();
	}
	
	private void playhaven_error_handler(int i, PlayHaven.Error e) {	//signature required
		//hotfix for playhaven quit interstitial bug
		if(State.menus_script && State.menus_script.get_quitting_popup()) {
			Application.Quit();
		}

		on_after_pause_event();
		// The failed network is marked for INTERSTITIAL_FAILURE_TIMEOUT seconds and the other one
		// is tried unless it is itself marked, which stops the two failures calling each other
		// forever.
		if(m_use_interstitial_failure_fallback) {
			StartCoroutine(playhaven_interstitial_failure_waiter_coroutine());
			if(!m_cb_failed_and_waiting) {
				show_chartboost_interstitial();
			}
		}
	}
	
	/// <summary>
	/// Sets the paused state here because PlayHaven reports display before dismiss; Chartboost sets
	/// it in show_chartboost_interstitial instead.
	/// </summary>
	private void playhaven_will_display_content(int i) { //signature requred; comes before dismiss
		on_before_pause_event();
	}
	
	//On Android because there is no WillDisplayContent hook, we cannot use this method to set
	//the flags needed for pause/resume like we can on iOS. So this is done in show_interstitial_android.
	private void chartboost_did_dismiss_interstitital(string s) { //signature requred
		on_after_pause_event();
	}
	
	private void chartboost_error_handler_android() { //signature requred
		on_after_pause_event();
		if(m_use_interstitial_failure_fallback) {
			StartCoroutine(chartboost_interstitial_failure_waiter_coroutine());
			if(!m_ph_failed_and_waiting) {
				show_playhaven_interstitial();
			}
		}
	}
	private void chartboost_error_handler(string s) { //signature requred
		chartboost_error_handler_android();
	}
	
	private bool m_cb_failed_and_waiting = false;
	private bool m_ph_failed_and_waiting = false;
	
	private IEnumerator chartboost_interstitial_failure_waiter_coroutine() {
		//if someone tries to spam show another interstitial, quickly cut them off
		if(m_cb_failed_and_waiting) {
			yield break;
		}
		m_cb_failed_and_waiting = true;
		
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);

		m_cb_failed_and_waiting = false;
	}


	
	private IEnumerator playhaven_interstitial_failure_waiter_coroutine() {
		//if someone tries to spam show another interstitial, quickly cut them off
		if(m_ph_failed_and_waiting) {
			yield break;
		}
		m_ph_failed_and_waiting = true;
		
		yield return new WaitForSeconds(INTERSTITIAL_FAILURE_TIMEOUT);

		m_ph_failed_and_waiting = false;
	}
	

	//@EVENT
	public void	show_interstitial() {
		// Also skipped while a Tapjoy offerwall is open, so two full screen ads never stack.
		if(is_interstitial_active() || TapjoyScript.is_tj_offerwall_active()){
			return;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		
		if(!should_show_interstitials(false)){
			return;
		}
		
		int chartboost_percentage = 0;
		int playhaven_percentage = 0;
		if(Platforms.platform == Platform.Android) {
			if(Platforms.isAmazon) {
				chartboost_percentage = AMAZON_CHARTBOOST_PERCENTAGE; 
				playhaven_percentage = AMAZON_PLAYHAVEN_PERCENTAGE;
			}
			else if(Application.systemLanguage == SystemLanguage.Korean) {
				chartboost_percentage = ANDROID_CHARTBOOST_PERCENTAGE_KOREAN; 
				playhaven_percentage = ANDROID_PLAYHAVEN_PERCENTAGE_KOREAN;
			}
			else{
				chartboost_percentage = ANDROID_CHARTBOOST_PERCENTAGE; 
				playhaven_percentage = ANDROID_PLAYHAVEN_PERCENTAGE;
			}
		}
		else if(Platforms.platform == Platform.iOS || Platforms.platform == Platform.Kindle) {
			chartboost_percentage = IOS_CHARTBOOST_PERCENTAGE; 
			playhaven_percentage = IOS_PLAYHAVEN_PERCENTAGE;
		}else{
			Debug.LogError("no interstitial case setup");
			return;
		}
		
		if(chartboost_percentage + playhaven_percentage != 100) {
			Debug.LogError("Interstiaial chances don't add up to 100");
			return;
		}
		
		// A network set to 0 percent is never randomly chosen, not even by rounding inside the
		// random helper.
		if(chartboost_percentage == 0 && playhaven_percentage != 0) { //hard on/off switch case
			show_playhaven_interstitial();
		}else if(chartboost_percentage != 0 && playhaven_percentage == 0) {
			show_chartboost_interstitial();	
		}else{
			if(UnityHelper.get_random_chance_from_percentage(chartboost_percentage))
				show_chartboost_interstitial();
			else
				show_playhaven_interstitial();
		}
	}

	//@EVENT
	public	void	show_chartboost_interstitial() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return; //bug fix for being unable to show reward videos after being offline for a while
		}
			
		if(!should_show_interstitials(false)){
			return;
		}
		
		// Pause state is set before the request, since on Android no display callback arrives to
		// set it.
		on_before_pause_event();
		m_use_interstitial_failure_fallback = true;
		ChartBoostAndroid.showInterstitial(null);
		
	}

	
	//@EVENT
	public	void	show_playhaven_interstitial() {
		show_playhaven_interstitial(m_playhaven_placement_id, true, false);
	}	
	
	//@EVENT
	public	void	show_playhaven_interstitial(string placement_id, bool use_fallback, bool ignore_spending_quota) {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return; //for consistancy on returning from being offlien for a while.
		}
			
		if(!should_show_interstitials(ignore_spending_quota)){
			return;
		}
		
		if(!PlayHavenScript.playhaven_supported) {
			return;
		}
		
		// Launch, screen-change and quit placements pass false so a failure there never falls back
		// to Chartboost.
		m_use_interstitial_failure_fallback = use_fallback;
		if(PlayHavenManager.instance) {
			PlayHavenManager.instance.ContentRequest(placement_id);
		}
		
	}
	
	//@EVENT
	//don't call directly unless you are sure you want to force it, use the version that calls the message when it should be called.
	public void on_before_pause_event() {
		CoinWall.pause_timer(true);
		if(State.spawner_script) {
			State.spawner_script.disable_shake_system();
		}
		set_interstitial_is_active_flag(true);
		// Stops the return from the ad being counted as a new session, which would trigger launch
		// interstitials again.
		SessionManager.set_start_new_session_on_resume(false);
		hideAds();
		// Blocks the out-of-coins interstitial until the next new session clears this flag.
		m_android_interstitial_was_shown = true;
	}
	
	private void on_after_pause_event() {
		if(State.spawner_script) {
			State.spawner_script.enable_shake_system();
		}
		set_interstitial_is_active_flag(false);
		showAds();
		SessionManager.set_start_new_session_on_resume(true);
		CoinWall.pause_timer(false);
	}
	
	private void on_application_resume(bool start_new_session) {
		if(start_new_session) {
			m_android_interstitial_was_shown = false;
			// Launch interstitials skip the spending quota check but still respect removed ads and
			// the iOS pro date window.
			if(PlayHavenScript.playhaven_supported && !is_interstitial_active()) { //interstitial active check necessary if game goes to background by clicking "watch" button.
				PlayHavenManager.instance.OpenNotification();
				if(State.case_study_manager_script) {
					if(State.case_study_manager_script.should_show_welcome_interstitial_a()) {
						show_playhaven_interstitial(AppIDs.PlayHavenGameLaunchA, false, true);
					}else{
						show_playhaven_interstitial(AppIDs.PlayHavenGameLaunchB, false, true);
					}
				}
			}
		}
	}
	
	//@EVENT
	public void	show_interstitial_on_back_button_press() {
		m_show_interstitial_on_back_button_press = true;
	}
	
	
	//@EVENT
	public	void	internal_banner_button_hit(string url) {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			if(State.IAP_script){
				State.IAP_script.show_no_internet_message();
			}
			return;
		}
		
		// An empty url means no banner file exists for this platform.
		if( !string.IsNullOrEmpty(url) ) { //this check must be included because there may not be a banner file for the system.
			SessionManager.set_start_new_session_on_resume(false);
			UtilityToolsAndroid.openMarket(url, Platforms.isAmazon);
		}else{
			Debug.Log("URL address was empty.");
		}

	}

	//@EVENT
	public void	show_rate_us_dialog() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			//can't phone home, just abort silently.
			return;
		}
		
		// Handlers are removed again on any of the three answers, so repeated dialogs do not pile
		// up subscriptions.
		EtceteraAndroidManager.askForReviewDontAskAgainEvent += clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent += clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent += clicked_rate_us_button;
		EtceteraAndroid.askForReviewNow(m_rate_us_dialog_title, m_rate_us_dialog_question, Platforms.isAmazon);
	}

	//@EVENT
	public	void	clicked_rate_us_button() {
		EtceteraAndroidManager.askForReviewDontAskAgainEvent -= clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= clicked_rate_us_button;
		EtceteraAndroidManager.askForReviewWillOpenMarketEvent -= clicked_rate_us_button;
	}
	
	//@EVENT
	public void	show_idle_interstitial() {
		set_playhaven_placement_id(AppIDs.PlayHavenInterstitialContentID02);
		show_interstitial();
		if(State.menus_script) {
			State.menus_script.touch_last_input_time();
		}
	}
	
	//@EVENT
	public	bool	show_more_games_interstitial(more_games_button_placement placement_id) {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return false; 
			//be silent, user gets notified via an alert that appears once and is supposed to user
			//certain game features (like the sharing or more games button) that are online only.
			//(the mix of constantly popping up alerts with the potential problem of spamming the
			//user with 200 alerts led to the choice of chosing this method.)
		}
			
		//if the game is built for a version where playhaven isn't supported (like kindle)
		if(!PlayHavenScript.playhaven_supported) {
			if(State.IAP_script) {
				State.IAP_script.show_message("This Feature Is Not Supported.");
			}
			return false;
		}
		
		if(PlayHavenManager.instance == false){
			return false;
		}
		
		string	content_id = string.Empty;
		
		switch(placement_id)
		{
			case more_games_button_placement.main:
				content_id = AppIDs.PlayHavenMoreGamesContentID01;
				break;
			case more_games_button_placement.menu:
				content_id = AppIDs.PlayHavenMoreGamesContentID02;
				break;
			case more_games_button_placement.exit:
				content_id = AppIDs.PlayHavenMoreGamesContentID03;
				break;
			default:
				DebugManager.LogError("No content_id for " + placement_id);
				DebugManager.LogError("content_id not set.");
				return false;
		}

		//not set in on_before/after_pause since it needs to get unset manually in case of failure
		set_interstitial_is_active_flag(true);
		m_use_interstitial_failure_fallback = false;
		PlayHavenManager.instance.ContentRequest(content_id);
		
		return true;
	}

	//@EVENT
	public	void	show_quit_game_interstitial() {
		if(s_ads_removed) {
			Application.Quit();
		}
		else {
			show_playhaven_interstitial(AppIDs.PlayHavenInterstitialContentID04, false, false);
		}
	}
	
	public	static	bool	is_interstitial_active() {
		return s_interstitial_is_active;
	}
	
	public static void set_interstitial_is_active_flag(bool flag) {
		s_interstitial_is_active = flag;
	}

	//@EVENT
	//Android interstitial for running out of coins. 
	public void out_of_coins_interstitial_android() {
		StartCoroutine(out_of_coins_interstitial_android_coroutine());
	}
	
	/// <summary>
	/// Count of running out-of-coins coroutines; every exit path decrements it so the count returns
	/// to zero.
	/// </summary>
	private	int	no_coins_coroutine_population = 0;
	private	IEnumerator	out_of_coins_interstitial_android_coroutine() {
		
		//no interstitials for spenders or kindle
		if(!should_show_interstitials(false)) {
			yield break;
		}
		
		//keep track of how many requests for this interstitial are happening
		//(ie how fast the player is purchasing)
		no_coins_coroutine_population++;
		
		//no interstitials with no internet connection
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//no interstitials for new players
		if(State.is_new_player) {
			no_coins_coroutine_population--;
			yield break;
		}

		//no interstitials if we have already shown one this willy nilly session
		if(m_android_interstitial_was_shown) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//no interstitials after making a purchase
		if(State.IAP_script && State.IAP_script.was_purchase_made()) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		DateTime date_of_last_popup = TimeUtility.get_date_from_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.MinValue);
		TimeSpan time_difference = DateTime.Now - date_of_last_popup;
		// At most one out-of-coins interstitial per 11 hours; with no saved time DateTime.MinValue
		// makes the gap huge, so the first one is allowed.
		if(time_difference.TotalHours < 11) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		// The 10 second wait lets quick repeat requests pile up; after it, any coroutine that
		// still sees more than one running gives up.
		yield return new WaitForSeconds(10.0f);
		
		//only the last of several quick requests goes on
		if(no_coins_coroutine_population > 1) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//no delay if you bought the pack from the shop so the iap alert pops up right away.
		if(State.menus_script && State.menus_script.get_screen() == ScreenType.Shop) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//no interstitial if you earned tons of coins from the spin wheel
		if(State.menus_script && State.menus_script.get_screen() == ScreenType.Prize) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//no interstitial if tons of refill coins arrived from offerwall
		if(State.player_coins > 0) {
			no_coins_coroutine_population--;
			yield break;
		}
		
		//save datetime so the time interval can be respected even with a force quit.
		TimeUtility.save_date_with_key(OUT_OF_COINS_INTERSTITIAL_DATETIME_KEY, DateTime.Now);
		
		set_playhaven_placement_id(AppIDs.PlayHavenInterstitialContentID02);
		show_interstitial();
		
		//subtract after coroutine is totally complete
		no_coins_coroutine_population--;
	}
	
	//@EVENT
	private	void	preload_playhaven_content() {
		if(PlayHavenScript.playhaven_supported) {
			foreach(string content in AppIDs.PlayHavenPlacementTags) {
				PlayHavenManager.instance.ContentPreloadRequest(content); 
			}
		}
	}

	private void	on_screen_change_event_playhaven(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition) {
		//when the call happens here, the screen is already blacked out, when the call happens elsewhere the screen is either quitting to menu(already blacked out) or restarting the classic puzzle.
		//so a blackout inside this function shouldn't be required.
		if(screen_after_change == ScreenType.Menu) {
			show_playhaven_interstitial(AppIDs.PlayHavenEntersMenu, false, true);
		}else if(screen_after_change == ScreenType.Shop) {
			show_playhaven_interstitial(AppIDs.PlayHavenEntersShop, false, true);
		}else if(screen_before_change == ScreenType.Shop && InAppPurchasing.was_purchase_made_this_session() == false) {
			show_playhaven_interstitial(AppIDs.PlayHavenExitsShopWithoutPurchase, false, true);
		}
	}
	
	private void	on_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition) {
		refresh_internal_banner_active_state(screen_after_change);
	}
	
	private	void	refresh_internal_banner_active_state(ScreenType current_screen) {
		// Only needed after removal, when visibility starts to depend on the screen.
		if(s_ads_removed) {
			set_internal_ad_active(should_show_internal_banner_ads(current_screen));
		}
	}
	
	//this method is necessary to allow ad removed setup to happen (ie current screen change checks etc) 
	//after all parts of the game are loaded (which they are not at the time of purchase-- State.menu_script 
	//can be null for example).
	private	void	on_remove_ads_purchased_event() {
		//you may not notice a delay because any internal ads will only be hidden on the next screen change after the purchase.
		//stopping AdMob is instant though.
		s_ads_removed = true;
		BannerIndex = ADS_REMOVED_BANNER;
		AdMobScript.destroy_banner();
		refresh_internal_banner_active_state(State.menus_script.get_screen());
	}
	
	public static bool	get_ads_removed() {
		return s_ads_removed;
	}
	
	private void	handle_playhaven_purchases(int request_id, PlayHaven.Purchase purchase) {
		on_after_pause_event();
		State.IAP_script.handle_playhaven_purchases(request_id, purchase);
	}
	
	private	void	connection_changed_event(bool connected) {
		if(connected)
		{
			// On reconnect the PlayHaven manager is rebuilt from the prefab; handlers are moved
			// from the old instance to the new one so each fires once. This assumes the new object
			// sets PlayHavenManager.instance during Instantiate.
			if(PlayHavenManager.instance != null) {
				PlayHavenManager.instance.OnDismissContent -= playhaven_dismissed_content;	//manager
				PlayHavenManager.instance.OnErrorContentRequest -= playhaven_error_handler;
				PlayHavenManager.instance.OnWillDisplayContent -= playhaven_will_display_content;
				PlayHavenManager.instance.OnPurchasePresented -= handle_playhaven_purchases;
				PlayHavenManager.instance.OnRewardGiven -= State.pan_player_script.handle_playhaven_reward;
				
				Destroy(PlayHavenManager.instance.gameObject);
				Instantiate(m_play_haven_manager_prefab);
				
				PlayHavenManager.instance.OnDismissContent += playhaven_dismissed_content;	//manager
				PlayHavenManager.instance.OnErrorContentRequest += playhaven_error_handler;
				PlayHavenManager.instance.OnWillDisplayContent += playhaven_will_display_content;
				PlayHavenManager.instance.OnPurchasePresented += handle_playhaven_purchases;
				PlayHavenManager.instance.OnRewardGiven += State.pan_player_script.handle_playhaven_reward;
			}
		}else {
			set_internal_ad_active(should_show_internal_banner_ads()); //turns on the input blocker if it was off while offline.
		}
	}
		
}
