// Step 8: screens, buttons, options, popups, the dozer-dollar shop, debug menu, case studies, loading.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	/// <summary>
	/// Each test sets this case study to case 0, so the run doesn't depend on the case a new player
	/// would be given; under case 0 the quit screen reports a full regen of 45 coins.
	/// </summary>
	static string A = "case_study_LevelBonusRegenLimit";

	/// <summary>
	/// Subscribes to the static screen-change event and records each change as "from&gt;to",
	/// ignoring the forced flag. The returned list stays live, so later changes keep appearing in
	/// it.
	/// </summary>
	static List<string> watch_screens()
	{
		var changes = new List<string>();
		// Only changes made after this subscription are recorded, so call it after Play.start, or
		// the startup's own screen changes would be recorded too.
		Menus.on_screen_change_event += (from, to, forced) => changes.Add(from + ">" + to);
		return changes;
	}

	static ScreenType screen() { return State.menus_script.get_screen(); }
	static bool popup() { return State.popup_window_manager.is_popup_window_showing(); }

	[Fact]
	public void buttons_lead_to_their_screens_and_back_buttons_return()
	{
		Play.start(Play.prefs((A, 0)));
		var changes = watch_screens();
		// Each back button returns to Main, which gives the pairs in the expected string. The
		// final free-coins tap is checked only through the analytics log.
		Play.run("tap OBJ_B_PRIZES", "tap OBJ_B_PRIZES_SCREEN_BACK", "tap OBJ_B_GO_TO_PUZZLE_SCREEN", "tap OBJ_B_PUZZLE_SCREEN_BACK",
			"tap OBJ_B_MENU", "tap OBJ_B_BACK_TO_GAME", "tap OBJ_B_IAP_OPEN_SHOP", "tap OBJ_B_IAP_BACK", "tap OBJ_B_GET_DD", "tap dd_back_button", "tap OBJ_FREE_COINS");
		Assert.Equal("Main>Prize Prize>Main Main>Puzzle Puzzle>Main Main>Menu Menu>Main Main>Shop Shop>Main Main>DozerDollars DozerDollars>Main", string.Join(" ", changes));
		Assert.Contains("Flurry: FreeCoinsButtonPressedEvent {TotalTimesPressed=1", Play.log.ToString());
		Play.no_exceptions();
	}

	[Fact]
	public void puzzle_screen_is_locked_from_the_prize_screen_below_level_5()
	{
		Play.start(Play.prefs((A, 0)));
		// A new player is level 1, so this tap leaves the Prize screen in place and shows a popup
		// instead.
		Play.run("tap OBJ_B_PRIZES", "tap OBJ_B_GO_TO_PUZZLE_SCREEN");
		Assert.Equal(ScreenType.Prize, screen());
		Assert.True(popup());
		Play.run("tap m_dismiss_window_collider", "wait 1");
		Assert.False(popup());
		// Raising a level-1 player by 4 reaches level 5, and the same button then opens the Puzzle
		// screen.
		State.progression_script.INCREASE_LEVEL_CHEAT(4);
		Play.run("tap OBJ_B_GO_TO_PUZZLE_SCREEN");
		Assert.Equal(ScreenType.Puzzle, screen());
	}

	[Fact]
	public void escape_from_main_opens_quit_with_the_full_regen_time_and_escape_there_quits()
	{
		Play.start(Play.prefs((A, 0)));
		Play.run("tap Drop_Zone", "key Escape");
		Assert.Equal(ScreenType.Quit, screen());
		// The regex accepts any clock time, because the full-regen time depends on when the test
		// runs.
		Assert.Matches(@"TEXT_FULL_REGEN: You will have 45 Coins at \d+:\d\d (AM|PM)", Play.screen());
		// Online the quit interstitial is asked for; its no-fill ends the app, as the countdown would.
		Play.run("key Escape", "wait 6");
		Assert.Contains("PlayHaven: ContentRequest " + AppIDs.PlayHavenInterstitialContentID04, Play.log.ToString());
		Assert.True(Engine.quit_requested);

		Play.start(Play.prefs((A, 0)));
		// Offline, the first Escape opens the Quit screen and the second ends the app at once,
		// with no interstitial request and no wait.
		Play.run("offline", "key Escape", "key Escape");
		Assert.True(Engine.quit_requested);
	}

	[Fact]
	public void escape_steps_back_closes_a_popup_first_and_menu_opens_the_menu()
	{
		Play.start(Play.prefs((A, 0)));
		Play.run("key Menu");
		Assert.Equal(ScreenType.Menu, screen());
		// The bonus button opens the Info screen, and Escape steps back from there to the Menu.
		Play.run("tap BONUS_COINS_MENU_BUTTON", "key Escape");
		Assert.Equal(ScreenType.Menu, screen());
		// Escape leaves the Menu; then, below level 5, the puzzle tap shows the locked popup. The
		// next Escape closes only that popup and stays on Prize.
		Play.run("key Escape", "tap OBJ_B_PRIZES", "tap OBJ_B_GO_TO_PUZZLE_SCREEN", "key Escape", "wait 1");
		Assert.False(popup());
		Assert.Equal(ScreenType.Prize, screen());
		Play.run("key Escape");
		Assert.Equal(ScreenType.Main, screen());
	}

	[Fact]
	public void options_volume_notifications_bonus_info_and_social_button()
	{
		// A saved volume is applied at start.
		Play.start(Play.prefs((A, 0), ("volume", 6)));
		// The saved volume is in tenths: a pref of 6 becomes an audio volume of 0.6.
		Assert.Equal(0.6f, State.sound_script.AUDIO_SOURCE.volume, 3);
		Play.run("tap OBJ_B_MENU", "tap volume_3");
		Assert.Equal(3, PlayerPrefs.GetInt("volume"));
		Assert.Equal(3, State.game_volume);
		Assert.Equal(0.3f, State.sound_script.AUDIO_SOURCE.volume, 3);
		// A finger that moves over empty space (no object under it) changes nothing.
		Play.run("drag nothing_here 40");
		Play.no_exceptions();
		Assert.Equal(3, State.game_volume);
		// GetInt is read with a default of 1, so a missing key counts as notifications enabled,
		// and each tap toggles the saved value.
		Play.run("tap OBJ_S_NOTIFY");
		Assert.Equal(0, PlayerPrefs.GetInt("notifications_enabled", 1));
		Play.run("tap OBJ_S_NOTIFY");
		Assert.Equal(1, PlayerPrefs.GetInt("notifications_enabled", 1));
		Play.run("tap BONUS_COINS_MENU_BUTTON");
		Assert.Equal(ScreenType.Info, screen());
		Play.run("tap BONUS_COINS_MENU_BUTTON_BACK");
		Assert.Equal(ScreenType.Menu, screen());
		// The two frames let the offline message appear on screen before it is checked.
		Play.run("offline", "tap m_facebook_button", "frames 2");
		Assert.Contains("Internet Connection Required", Play.screen());
		Play.run("online", "tap m_facebook_button");
		Assert.True(MainScene.get<SocialScreen>().SocialScreenVisible);
		Assert.Contains("Flurry: FacebookPanel::PanelOpened {PlayerInitiated=PlayerInitiated, PanelOpenedCount=0", Play.log.ToString());
		Play.no_exceptions();
	}

	[Fact]
	public void out_of_coins_popup_shows_the_regen_time_leads_to_the_shop_reopens_and_closes_when_coins_arrive()
	{
		// With no coins, tapping the drop zone opens the out-of-coins popup.
		Play.start(Play.prefs((A, 0), ("total_coins", 0)));
		Play.run("tap Drop_Zone", "wait 1");
		Assert.True(popup());
		// The regen countdown is matched with a pattern, since the seconds left vary from run to
		// run.
		Assert.Matches(@"OutOfCoinsPopup_text: 00: \d+", Play.screen());
		Play.run("tap m_buy_button");
		Assert.Equal(ScreenType.Shop, screen());
		Assert.False(popup());
		// Leaving the shop brings the out-of-coins popup back, because the player still has no
		// coins.
		Play.run("tap OBJ_B_IAP_BACK");
		Assert.True(popup());
		Play.run("tap m_free_button");
		Assert.Contains("OutOfCoinsPopup::FreeCoinsButtonPressed", Play.log.ToString());
		// A single coin is enough for the popup to close within the next second.
		State.pan_player_script.add_coin_to_player(1, true);
		Play.run("wait 1");
		Assert.False(popup());
		Play.no_exceptions();
	}

	[Fact]
	public void sale_popup_yes_opens_the_shop_and_the_buy_dozer_dollars_popup_returns_over_the_puzzle_screen()
	{
		// Case 1 of the sale study makes the sale active from the first start.
		Play.start(Play.prefs((A, 0), ("case_study_NewPlayerSale", 1)));
		Assert.True(InAppPurchasing.get_sale_active());
		Play.run("tap OBJ_TUTORIAL_COIN_PROMPT");
		Assert.True(popup());
		Assert.False(State.menus_script.OBJ_TUTORIAL_COIN_PROMPT);
		Play.run("tap m_yes_button_collider", "wait 1");
		Assert.Equal(ScreenType.Shop, screen());
		Assert.False(popup());

		Play.run("tap OBJ_B_IAP_BACK", "tap OBJ_B_GO_TO_PUZZLE_SCREEN");
		// The buy popup is shown directly, over the Puzzle screen.
		State.popup_window_manager.show_popup_window(MainScene.buy_dozer_dollars_popup);
		Play.run("wait 1", "tap m_yes_button_collider");
		Assert.Equal(ScreenType.DozerDollars, screen());
		Assert.False(popup());
		// Returning from the dozer-dollar shop restores both the Puzzle screen and the popup it
		// was opened from.
		Play.run("tap dd_back_button");
		Assert.Equal(ScreenType.Puzzle, screen());
		Assert.True(popup());
		Play.run("wait 1", "tap m_no_button_collider", "wait 1");
		Assert.False(popup());
		Play.no_exceptions();
	}

	[Fact]
	public void dozer_dollar_shop_buys_through_billing_shows_the_bar_and_returns_to_the_screen_before()
	{
		Play.start(Play.prefs((A, 0)));
		// One coin dropped after the wait leaves 44 of the 45 coins. The coin bar is absent on
		// Main.
		Play.run("wait 5", "tap Drop_Zone");
		Assert.DoesNotContain("coin_amount_text", Play.screen());
		Play.run("tap OBJ_B_PRIZES", "tap OBJ_B_GET_DD");
		string shown = Play.screen();
		// The shop shows the coin and dozer-dollar bar: 44 coins and the new player's 5 dozer
		// dollars.
		Assert.Contains("coin_amount_text: 44", shown);
		Assert.Contains("dozer_dollars_amount_text: 5", shown);
		Play.run("tap dd_30_button");
		Assert.Contains("IABAndroid: purchaseProduct", Play.log.ToString());
		Assert.Contains("Flurry: ShopButtonPressedEvent {30dozerDollars=30dozerDollars}", Play.log.ToString());
		Play.run("tap dd_back_button");
		Assert.Equal(ScreenType.Prize, screen());
		// Back on the Prize screen, the bar is hidden again.
		Assert.DoesNotContain("coin_amount_text", Play.screen());
	}

	[Fact]
	public void added_dozer_dollars_expand_a_toast_that_hides_again()
	{
		Play.start(Play.prefs((A, 0)));
		// The toast is a private field, so it is read by reflection.
		var toast = (GameObject)MainScene.value(State.popup_helper_script, "m_dozer_dollar_collected_popup");
		Assert.False(toast.activeInHierarchy);
		State.add_dozer_dollars(2, "test");
		Play.run("frames 1");
		Assert.True(toast.activeInHierarchy);
		// The new player's 5 dozer dollars plus 2 give 7.
		Assert.Equal(7, State.get_dozer_dollars());
		Play.run("wait 2");
		Assert.False(toast.activeInHierarchy);
		Assert.False(State.popup_helper_script.is_popup_showing(toast));
	}

	[Fact]
	public void debug_menu_of_a_development_build_runs_the_selected_cheats()
	{
		// The flag must be set before Play.start so that the debug menu exists. The finally block
		// clears it even if an assertion fails, and the last start confirms the menu is gone.
		Engine.development_build = true;
		try
		{
			Play.start(Play.prefs((A, 0)));
			Play.run("click DebugMenu", "click [RESOURCES]", "click +100 Coin", "click +50 Dozer$", "click [BACK]", "click [EFFECTS]", "click Coin Walls", "click [BACK]");
			// The FPS counter: shown with the count after a toggle, hidden after a second one.
			Play.run("click [SETTINGS]", "click Toggle FPS Counter", "wait 1");
			Assert.Contains("fps_counter: 30", Play.screen());
			Play.run("click Toggle FPS Counter");
			Assert.DoesNotContain("fps_counter", Play.screen());
			Play.run("click [BACK]", "click [BACK]");
			// The cheats add to the starting amounts: 45 + 100 coins and 5 + 50 dozer dollars.
			Assert.Equal(145, State.player_coins);
			Assert.Equal(55, State.get_dozer_dollars());
			// Backing out of every submenu leaves no list items behind.
			Assert.Empty(Object.FindObjectsOfType(typeof(UIMultiPopupListItem)));
		}
		finally { Engine.development_build = false; }
		Play.start(Play.prefs((A, 0)));
		Assert.Null(Object.FindObjectOfType(typeof(DebugMenu)));
	}

	[Fact]
	public void new_player_gets_a_saved_case_in_each_study_and_the_consumers_read_it()
	{
		// With no prefs, every study draws a case, saves it and reports it to Flurry.
		Play.start();
		foreach (var study in new[] { "StartingCoins", "TapMessage", "OfflineRegen", "LevelBonusRegenLimit", "NewPlayerSale", "WelcomeInterstitialNewPlayer" })
		{
			Assert.True(PlayerPrefs.HasKey("case_study_" + study));
			Assert.Contains("Flurry: " + study + "CaseStudy {" + study + "=", Play.log.ToString());
		}
		// Fixed cases give known values: OfflineRegen 1 gives 6 minutes per coin, regen case 1
		// gives a limit of 40, sale case 0 gives no sale, and welcome case 0 shows interstitial A.
		Play.start(Play.prefs(("case_study_OfflineRegen", 1), (A, 1), ("case_study_NewPlayerSale", 0), ("case_study_WelcomeInterstitialNewPlayer", 0)));
		Assert.Equal(6f, State.get_bonus_offline_minutes_per_coin());
		Assert.Equal(40, State.state_script.get_regen_limit());
		Assert.False(InAppPurchasing.get_sale_active());
		Assert.True(State.case_study_manager_script.should_show_welcome_interstitial_a());
		Assert.Equal(45, State.player_coins);
		// A case that is already saved is not reported again.
		Assert.DoesNotContain("OfflineRegenCaseStudy {", Play.log.ToString());
		// The opposite cases flip the values: 9 minutes per coin, and no interstitial A.
		Play.start(Play.prefs(("case_study_OfflineRegen", 0), (A, 0), ("case_study_WelcomeInterstitialNewPlayer", 1)));
		Assert.Equal(9f, State.get_bonus_offline_minutes_per_coin());
		Assert.False(State.case_study_manager_script.should_show_welcome_interstitial_a());
	}
}
