// Step 4: the game starts.
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void first_run_starts_a_new_player_then_a_second_run_restores_the_saved_coins()
	{
		// Case A of the regen limit study: a limit of 45.
		string prefs = Play.start(Play.prefs(("case_study_LevelBonusRegenLimit", 0)));
		Play.no_exceptions();
		Assert.True(State.is_first_app_session);
		// The app's resume at launch gives a new player no coins for time away and no welcome screen.
		Assert.Equal(ScreenType.Main, State.menus_script.get_screen());
		Assert.Equal(45, State.state_script.get_regen_limit());
		Assert.Equal(45, State.player_coins);
		string screen = Play.screen();
		Assert.Contains("m_version_textmesh: Version 5.4.4229", screen);
		// The board's first coins: 45 gold coins in rows, and the silver, red and blue coins that a new player finds.
		Assert.Equal(3, State.spawner_script.get_special_coins_in_game().Count);
		Assert.Equal(48, Object.FindObjectsOfType(typeof(Coin)).Length);

		Play.run("tap Drop_Zone", "quit");

		Play.start(prefs);
		Play.no_exceptions();
		Assert.False(State.is_first_app_session);
		Assert.Equal(44, State.player_coins);
	}

	[Fact]
	public void an_update_turns_the_old_logoff_record_into_one_date_also_for_february_29()
	{
		Play.start(Play.prefs(("logoff_month", 2), ("logoff_day", 29), ("logoff_hour", 10), ("logoff_minute", 0)));
		Play.no_exceptions();
		Assert.False(PlayerPrefs.HasKey("logoff_month"));
		System.DateTime logoff = TimeUtility.get_date_from_key("logoff_time", System.DateTime.MinValue);
		Assert.Equal(2, logoff.Month);
		Assert.Equal(System.DateTime.IsLeapYear(logoff.Year) ? 29 : 28, logoff.Day);
	}

	[Fact]
	public void a_cold_start_after_time_away_goes_through_loading_and_gives_the_coins_for_it_once_with_the_welcome_screen()
	{
		string prefs = Play.start(Play.prefs(("case_study_LevelBonusRegenLimit", 0), ("case_study_OfflineRegen", 0)));
		Play.run("tap Drop_Zone", "tap Drop_Zone", "tap Drop_Zone", "quit");
		// 20 minutes at 9 minutes a coin: 2 coins.
		TimeUtility.save_date_with_key("logoff_time", System.DateTime.Now.AddMinutes(-20));
		PlayerPrefs.Save();
		MainScene.launch(prefs);
		Play.run("frames 2");
		Assert.Contains("m_loading_text: Loading", Play.screen());
		Play.run("wait 0.5");
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.Equal(44, State.player_coins);
		Assert.Equal(ScreenType.Welcome, State.menus_script.get_screen());
		Assert.Contains("m_coins_text: You got 2 Coins while you were away!", Play.screen());
		Assert.Contains("PlayHaven: ContentRequest game_launch", Play.log.ToString());
		Play.no_exceptions();
	}
}
