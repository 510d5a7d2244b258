// Step 9: purchases, sales, ads, free coins, analytics, notifications, network, store links, rate-us, PlayHaven.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServiceTests
{
	// A new player without the first-day sale, on the shop screen past the 5 s button cooldown.
	static void shop(params (string, int)[] prefs)
	{
		// The sale case is appended after the caller's prefs, so every shop test starts without
		// the first-day sale.
		var all = new System.Collections.Generic.List<(string, int)>(prefs) { ("case_study_NewPlayerSale", 0) };
		Play.start(Play.prefs(all.ToArray()));
		// Waiting 5 s passes the shop buttons' cooldown before the shop is opened.
		Play.run("wait 5", "tap OBJ_B_IAP_OPEN_SHOP");
	}

	static void raise(string name, params object[] args)
	{
		// Reads the PlayHaven manager's private event delegate by name and invokes it, so a test
		// can fire the manager's own handler. The argument count and types must match the
		// delegate, or DynamicInvoke throws.
		var handler = (Delegate)typeof(PlayHavenManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PlayHavenManager.instance);
		handler.DynamicInvoke(args);
	}

	[Fact]
	public void unpaid_purchase_is_cancelled_and_a_paid_one_grants_the_coins_prefs_and_quota()
	{
		Play.start(Play.prefs(("case_study_NewPlayerSale", 0)));
		Play.run("tap OBJ_B_IAP_OPEN_SHOP", "tap OBJ_B_IAP_TIER_03_COINS");
		Assert.DoesNotContain("purchaseProduct", Play.log.ToString()); // the 5 s button cooldown
		// Two taps inside one cooldown reach billing only once, as the single match below shows.
		Play.run("wait 5", "tap OBJ_B_IAP_TIER_03_COINS", "tap OBJ_B_IAP_TIER_03_COINS", "wait 1");
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Play.log.ToString(), "purchaseProduct"));
		// Until test_answer_paid is set, billing answers "cancelled", and no coins or quota are
		// granted.
		Assert.Contains("IABAndroid: purchaseProduct coins_tier_3 cancelled", Play.log.ToString());
		Assert.Contains("TEXT_BOUGHT_COINS_MESSAGE: Purchase Cancelled", Play.screen());
		Assert.Equal(45, State.player_coins);
		Assert.False(State.get_spending_quota_complete());

		IABAndroid.test_answer_paid = true;
		Play.run("tap OBJ_B_IAP_TIER_03_COINS", "wait 1");
		// Tier 3 adds 750 coins: 45 + 750 = 795. Its $10 price completes the spending quota.
		Assert.Equal(795, State.player_coins);
		Assert.Contains("TEXT_BOUGHT_COINS_MESSAGE: +750 Coins!", Play.screen());
		Assert.Equal(1, PlayerPrefs.GetInt("IAP::750Coins"));
		Assert.Equal(1, PlayerPrefs.GetInt("IAP::TotalCoins"));
		Assert.True(State.get_spending_quota_complete());
		Assert.Contains("Flurry: In App Purchases {Coins=$10}", Play.log.ToString());
		Play.no_exceptions();
	}

	[Fact]
	public void a_paid_tier_below_10_grants_without_the_quota_and_dozer_dollars_and_remove_ads_are_applied()
	{
		shop();
		IABAndroid.test_answer_paid = true;
		int dollars = State.get_dozer_dollars();
		Play.run("tap OBJ_B_IAP_TIER_01_COINS", "wait 1");
		// Tier 1 adds 50 coins, 45 + 50 = 95, and stays below the quota.
		Assert.Equal(95, State.player_coins);
		Assert.False(State.get_spending_quota_complete());
		Play.run("wait 5");
		// The purchase is called directly; tier 2 of the dozer dollars adds 30 and counts one
		// dozer-dollar purchase.
		State.IAP_script.purchase_item(PurchaseType.DozerDollarsTier2);
		Assert.Equal(dollars + 30, State.get_dozer_dollars());
		Assert.Equal(1, PlayerPrefs.GetInt("IAP::TotalDozerDollars"));
		Play.run("wait 5");
		State.IAP_script.purchase_item(PurchaseType.RemoveAds);
		Assert.Equal(1, PlayerPrefs.GetInt(InAppPurchasing.REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY));
		Assert.True(AdSystem.get_ads_removed());
		// Once ads are removed, the banner index is -1, meaning no house banner.
		Assert.Equal(-1, MainScene.get<AdSystem>().BannerIndexProperty.GetValue());
		Play.no_exceptions();
	}

	[Fact]
	public void offline_a_purchase_asks_for_the_internet_and_reaches_no_billing()
	{
		shop();
		Play.run("offline", "tap OBJ_B_IAP_TIER_02_COINS", "wait 1");
		Assert.Contains("TEXT_BOUGHT_COINS_MESSAGE: Internet Connection Required", Play.screen());
		Assert.DoesNotContain("purchaseProduct", Play.log.ToString());
	}

	[Fact]
	public void the_first_day_sale_case_sells_the_sale_amounts_and_the_three_day_case_waits()
	{
		Play.start(Play.prefs(("case_study_NewPlayerSale", 1)));
		Assert.True(InAppPurchasing.get_sale_active());
		IABAndroid.test_answer_paid = true;
		Play.run("wait 5", "tap OBJ_B_IAP_OPEN_SHOP", "tap OBJ_B_IAP_TIER_03_COINS", "wait 1");
		// Under the sale, tier 3 is bought as its sale product, which grants 1000 coins instead of
		// 750.
		Assert.Contains("purchaseProduct coins_tier_3_sale paid", Play.log.ToString());
		Assert.Equal(45 + 1000, State.player_coins);

		string prefs = Play.start(Play.prefs(("case_study_NewPlayerSale", 0)));
		Assert.False(InAppPurchasing.get_sale_active());
		// Case 0 schedules the sale three days ahead. The MaxValue default makes a missing key
		// fail the range check.
		DateTime start = TimeUtility.get_date_from_key("sale_01_start_time", DateTime.MaxValue);
		// The range allows for the time that has passed since the date was saved.
		Assert.InRange((start - DateTime.Now).TotalDays, 2.99, 3.0);
		Play.run("quit");
	}

	[Fact]
	public void a_scheduled_sale_starts_on_its_date_and_ends_after_its_day()
	{
		string prefs = Play.start(Play.prefs(("case_study_NewPlayerSale", 0)));
		Play.run("quit");
		// Resetting to the saved prefs lets the sale dates be rewritten before the next start
		// reads them.
		Engine.reset(prefs);
		// A start time one minute in the past activates the sale at the next start.
		TimeUtility.save_date_with_key("sale_01_start_time", DateTime.Now.AddMinutes(-1));
		PlayerPrefs.Save();
		Play.start(prefs);
		Assert.True(InAppPurchasing.get_sale_active());
		Play.run("quit");
		Engine.reset(prefs);
		// An activation more than a day old ends the sale, and the start date is reset to MaxValue
		// so the sale is not scheduled again.
		TimeUtility.save_date_with_key("sale_01_activation_time", DateTime.Now.AddDays(-1).AddMinutes(-1));
		PlayerPrefs.Save();
		Play.start(prefs);
		Assert.False(InAppPurchasing.get_sale_active());
		Assert.Equal(DateTime.MaxValue, TimeUtility.get_date_from_key("sale_01_start_time", DateTime.MinValue));
		Play.no_exceptions();
	}

	[Fact]
	public void banners_fall_back_to_the_house_banner_which_rotates_until_ads_are_removed()
	{
		string prefs = Play.start();
		var ads = MainScene.get<AdSystem>();
		var banner = (GameObject)MainScene.value(ads, "m_banner");
		Assert.Contains("AdMob: createBanner", Play.log.ToString());
		Assert.NotEqual(1000f, banner.transform.localPosition.y); // no fill: the house banner shows
		// The scene's house banner holds three banners and shows the one the index names.
		int first = ads.BannerIndexProperty.GetValue();
		Play.run("wait 10.1");
		// After 10.1 s the index steps by one and wraps modulo 3; for example, 2 becomes 0.
		Assert.Equal((first + 1) % 3, ads.BannerIndexProperty.GetValue());
		// The index, cast to an app type, names the banner that is shown.
		Assert.Contains("m_banner: " + (URLData.AppType)ads.BannerIndexProperty.GetValue(), Play.screen());
		ads.remove_ads_purchased();
		Play.run("tap OBJ_B_IAP_OPEN_SHOP");
		// A y of 1000 moves the banner off screen once ads are removed.
		Assert.Equal(1000f, banner.transform.localPosition.y);
		Play.run("wait 10.1");
		Assert.Equal(-1, ads.BannerIndexProperty.GetValue());
		// Losing the connection does not bring it back.
		Play.run("offline", "pause", "resume", "wait 1");
		Assert.False(NetworkStateManager.is_connected());
		Assert.Equal(1000f, banner.transform.localPosition.y);
		// A saved purchase is replayed at the next start: no banner and no launch interstitial.
		PlayerPrefs.SetInt(InAppPurchasing.REMOVE_ADS_PURCHASED_PLAYER_PREF_KEY, 1);
		Play.run("quit");
		Play.start(prefs);
		Assert.Equal(1000f, ((GameObject)MainScene.value(MainScene.get<AdSystem>(), "m_banner")).transform.localPosition.y);
		Assert.DoesNotContain("ContentRequest game_launch", Play.log.ToString());
	}

	[Fact]
	public void interstitials_with_no_fill_fall_back_and_never_leave_the_game_paused()
	{
		Play.start(Play.prefs(("case_study_WelcomeInterstitialNewPlayer", 0)));
		// 91 s is long enough for the timed interstitial. ChartBoost and then PlayHaven are asked,
		// and neither fill leaves an interstitial active.
		Play.run("wait 91");
		string log = Play.log.ToString();
		Assert.Contains("ChartBoost: showInterstitial", log);
		Assert.Contains("PlayHaven: ContentRequest " + AppIDs.PlayHavenInterstitialContentID02, log);
		Assert.False(AdSystem.is_interstitial_active());

		Play.run("tap OBJ_B_MENU", "wait 1");
		Assert.Contains("PlayHaven: ContentRequest " + AppIDs.PlayHavenEntersMenu, Play.log.ToString());
		// Resuming requests the game-launch content.
		Play.run("pause", "resume");
		Assert.Contains("PlayHaven: ContentRequest " + AppIDs.PlayHavenGameLaunchA, Play.log.ToString());

		// The flag is set here, and returning from the Prize screen uses it and clears it.
		State.ad_system_script.show_interstitial_on_back_button_press();
		Play.run("tap OBJ_B_PRIZES", "tap OBJ_B_PRIZES_SCREEN_BACK");
		Assert.False(State.ad_system_script.m_show_interstitial_on_back_button_press);
		Assert.False(AdSystem.is_interstitial_active());
		Play.no_exceptions();
	}

	[Fact]
	public void the_offer_wall_opens_and_tap_points_above_the_baseline_become_coins_once()
	{
		Play.start();
		Play.run("tap OBJ_FREE_COINS");
		Assert.Contains("Tapjoy: ShowOffers", Play.log.ToString());
		// Tap points above the baseline of 0 become coins: 45 + 30 = 75. Resuming does not grant
		// them again.
		TapjoyPlugin.AwardTapPoints(30);
		Play.run("wait 1");
		Assert.Equal(75, State.player_coins);
		Assert.Contains("+ 30 Free Coins!", Play.screen());
		Play.run("pause", "resume");
		Assert.Equal(75, State.player_coins);
		// Spending 10 of the 30 points and earning 15 leaves 35 points, so only 35 - 30 = 5 become
		// new coins.
		TapjoyPlugin.SpendTapPoints(10);
		TapjoyPlugin.AwardTapPoints(15);
		Assert.Equal(80, State.player_coins); // 35 against the baseline 30
		Assert.Equal(35, PlayerPrefs.GetInt("tj_coins_rec"));
	}

	[Fact]
	public void analytics_events_reach_flurry_and_the_session_summary_goes_on_pause()
	{
		Play.start();
		Play.run("tap OBJ_B_MENU", "pause");
		string log = Play.log.ToString();
		// The event carries the press count, the player's level and whether the press came within
		// the first 10 minutes.
		Assert.Contains("Flurry: MenuButtonPressedEvent {TotalTimesPressed=1, LevelWhenPressed=1, PressedWithinFirst10Minutes=True}", log);
		Assert.Contains("Flurry: Session {StartCoins=", log);
		Assert.Contains("Flurry: session ended", log);
	}

	[Fact]
	public void notifications_are_scheduled_on_pause_and_a_received_reward_adds_a_dozer_dollar()
	{
		Play.start(Play.prefs(("case_study_StartingCoins", 1), ("case_study_LevelBonusRegenLimit", 0)));
		Play.run("tap Drop_Zone", "wait 1", "pause");
		// One of the two scheduled notifications is the max-regen one, which reports the regen
		// limit of 45.
		Assert.Equal(2, LocalNotificationsAndroid.scheduled.Count);
		Assert.Contains(LocalNotificationsAndroid.scheduled, n => n.alertBody == "You have 45 coins!");
		// Only the max-regen notification is clamped to waking hours; the timed ones keep the startup's time of day.
		Assert.InRange(LocalNotificationsAndroid.scheduled.Find(n => n.alertBody == "You have 45 coins!").fireDate.TimeOfDay, TimeSpan.FromHours(9), TimeSpan.FromHours(22));

		int dollars = State.get_dozer_dollars();
		var received = LocalNotificationsAndroid.scheduled[0];
		// A received notification with a fire date in the past and the reward flag set is handled
		// on resume: it adds one dozer dollar and empties the received list.
		received.fireDate = DateTime.Now.AddMinutes(-5);
		received.userInfo["rewards_dozer_dollar"] = "True";
		LocalNotificationsAndroid.received.Add(received);
		Play.run("resume", "wait 1");
		Assert.Equal(dollars + 1, State.get_dozer_dollars());
		Assert.Empty(LocalNotificationsAndroid.received);
		Assert.Contains("Flurry: NotificationTimed {Result=opened}", Play.log.ToString());
	}

	[Fact]
	public void each_pause_schedules_the_max_regen_notification_from_the_scenes_offset_and_text()
	{
		Play.start(Play.prefs(("case_study_StartingCoins", 1), ("case_study_LevelBonusRegenLimit", 0), ("case_study_OfflineRegen", 0), ("current_xp", 300)));
		// Widening every waking-hours bound to the whole day stops the clamp from moving the fire
		// date.
		foreach (var bound in new[] { "minimum", "maximum" }) foreach (var days in new[] { "weekday", "weekend" })
			MainScene.set(MainScene.get<NotificationsManager>(), "m_" + bound + "_notification_time_" + days, bound == "minimum" ? "00:00:00" : "23:59:59");
		Play.run("tap Drop_Zone", "wait 1", "pause", "resume");
		// Adds just enough XP to reach the level requirement, rounded up, for one level-up;
		// afterwards the notification reports 46 coins.
		State.progression_script.Add_XP((int)Math.Ceiling(Progression.level_req - State.progression_script.get_current_xp()), false);
		Play.run("wait 2", "pause");
		var n = LocalNotificationsAndroid.scheduled.Find(s => s.alertBody.StartsWith("You have"));
		Assert.Equal("You have 46 coins!", n.alertBody);
		// The fire date is 60 minutes plus 9 minutes, the case-0 rate, for each missing coin; with
		// 44 coins that is 60 + 2 × 9 = 78 minutes.
		Assert.Equal(DateTime.Now.AddMinutes(60 + (46 - State.player_coins) * 9), n.fireDate, TimeSpan.FromSeconds(5));
	}

	[Fact]
	public void the_ping_raises_connection_events_and_the_ads_react()
	{
		Play.start();
		Play.run("wait 2");
		Assert.True(NetworkStateManager.is_connected());
		var first = PlayHavenManager.instance;
		Assert.NotNull(first);
		Play.run("offline", "pause", "resume", "wait 1");
		Assert.False(NetworkStateManager.is_connected());
		// Splitting on the text yields one more part than there are occurrences, so the two counts
		// compare banner creations.
		int banners = Play.log.ToString().Split("AdMob: createBanner").Length;
		// Reconnecting creates a new banner and a new PlayHaven manager instance.
		Play.run("online", "pause", "resume", "wait 11");
		Assert.True(NetworkStateManager.is_connected());
		Assert.True(Play.log.ToString().Split("AdMob: createBanner").Length > banners);
		Assert.NotSame(first, PlayHavenManager.instance);
		Play.no_exceptions();
	}

	[Fact]
	public void more_games_store_links_and_privacy_policy_need_the_internet()
	{
		Play.start();
		// Offline, More Games, the privacy policy and the banner all stop before any external
		// call.
		Play.run("offline", "tap B_MoreGames", "wait 0.5");
		Assert.Contains("Internet Connection Required", Play.screen());
		Play.run("tap OBJ_B_IAP_OPEN_SHOP", "tap OBJ_B_PRIVACY_POLICY");
		Assert.DoesNotContain("OpenURL", Play.log.ToString());
		Play.run("click m_banner");
		Assert.DoesNotContain("openMarket", Play.log.ToString());

		Play.run("online", "tap OBJ_B_PRIVACY_POLICY");
		Assert.Contains("OpenURL: " + URLData.PrivacyPolicyURL, Play.log.ToString());
		Play.run("click m_banner");
		Assert.Contains("UtilityTools: openMarket " + URLData.get_app_url((URLData.AppType)State.ad_system_script.BannerIndexProperty.GetValue()), Play.log.ToString());
		Play.run("tap OBJ_B_IAP_BACK", "tap B_MoreGames");
		Assert.Contains("PlayHaven: ContentRequest " + AppIDs.PlayHavenMoreGamesContentID01, Play.log.ToString());
		Assert.False(AdSystem.is_interstitial_active());

		// With the spending quota complete, More Games opens its own screen instead of a PlayHaven
		// request.
		State.set_spending_quota_complete();
		Play.run("tap B_MoreGames");
		Assert.Equal(ScreenType.MoreGames, State.menus_script.get_screen());
		Play.run("tap m_game_01", "tap m_back_button");
		Assert.Contains("OpenURL: market://details?id=com.dalratec.CoinDozerWorld", Play.log.ToString());
		Assert.Equal(ScreenType.Main, State.menus_script.get_screen());
		Play.no_exceptions();
	}

	[Fact]
	public void the_rate_us_dialog_follows_a_regen_level_up_only_online()
	{
		Play.start(Play.prefs(("case_study_LevelBonusRegenLimit", 0)));
		// Before each of the five level-ups the log has no rate-us dialog; the dialog appears only
		// after the fifth.
		for (int level = 1; level < 6; level++)
		{
			Assert.DoesNotContain("Etcetera", Play.log.ToString());
			State.progression_script.Add_XP((int)Math.Ceiling(Progression.level_req - State.progression_script.get_current_xp()), false);
			Play.run("wait 6");
		}
		Assert.Contains("Etcetera: review dialog", Play.log.ToString());
		Play.run("offline");
		// Offline, the call adds no second dialog, so the log still has exactly one.
		State.ad_system_script.show_rate_us_dialog();
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Play.log.ToString(), "Etcetera"));
		Play.no_exceptions();
	}

	[Fact]
	public void playhaven_rewards_and_virtual_goods_purchases_are_granted()
	{
		Play.start(Play.prefs(("case_study_NewPlayerSale", 0)));
		int dollars = State.get_dozer_dollars();
		// The handler takes a request id and a reward: coins give 45 + 20 = 65, and dozer dollars
		// add 2.
		raise("OnRewardGiven", 1, new PlayHaven.Reward { name = "coins", quantity = 20 });
		raise("OnRewardGiven", 2, new PlayHaven.Reward { name = "dozer_dollars", quantity = 2 });
		Assert.Equal(65, State.player_coins);
		Assert.Equal(dollars + 2, State.get_dozer_dollars());

		Play.run("wait 5");
		// With billing unpaid, the presented purchase resolves as a user cancel.
		raise("OnPurchasePresented", 3, new PlayHaven.Purchase { productIdentifier = "coins_tier_2", quantity = 1 });
		Play.run("wait 1");
		Assert.Contains("PlayHaven: purchase resolution UserCancel", Play.log.ToString());
		IABAndroid.test_answer_paid = true;
		Play.run("wait 5");
		raise("OnPurchasePresented", 4, new PlayHaven.Purchase { productIdentifier = "coins_tier_2", quantity = 1 });
		// A paid answer grants tier 2: 65 + 300 coins.
		Assert.Equal(65 + 300, State.player_coins);
		Assert.Contains("PlayHaven: purchase tracking coins_tier_2 x1 Success", Play.log.ToString());
		Play.no_exceptions();
	}
}
