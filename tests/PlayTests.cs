// Step 5: play - dropping coins, the pit and the gutters, chain bonus and special coins, regeneration,
// shake, plow, levels, saving.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the Main scene again from a prefs file written for it, so saved state never
/// carries over from another test. The tests share static state (State, PlayerPrefs, Time, Random)
/// and depend on the assembly running them one at a time.
/// </summary>
public class PlayTests
{
	/// <summary>A returning player (cases fixed: regen limit 45, 9 minutes a coin offline, tap message A).</summary>
	static string begin(params (string key, int value)[] more)
	{
		// The pairs in more are written after these four, so a test that passes one of these keys
		// again overrides it: the later SetInt of the same key is the one saved.
		var ints = new List<(string, int)> { ("case_study_LevelBonusRegenLimit", 0), ("case_study_OfflineRegen", 0),
			("case_study_TapMessage", 0), ("case_study_StartingCoins", 1) };
		ints.AddRange(more);
		// Seeding before the load makes the board's random layout and any early random picks the
		// same in every run. A test that needs a particular outcome from a later roll reseeds
		// after begin.
		UnityEngine.Random.seed = 5;
		string prefs = Play.start(Play.prefs(ints.ToArray()));
		// A failure here points at loading the scene, not at the steps the test runs next.
		Play.no_exceptions();
		return prefs;
	}

	/// <summary>
	/// Reads a private List&lt;GameObject&gt; field of the spawner by its name; any other field
	/// type fails the cast.
	/// </summary>
	static List<GameObject> list(string field) { return (List<GameObject>)MainScene.value(State.spawner_script, field); }
	/// <summary>
	/// The box list is concatenated after the regular list, so a coin from it is returned whenever
	/// that list is not empty. Otherwise the newest regular gold coin is returned. An empty board
	/// throws from Last.
	/// </summary>
	static GameObject last_gold() { return list("m_gold_coins_in_game").Concat(list("m_gold_coins_using_box_in_game")).Last(); }
	/// <summary>
	/// First throws when no special coin of this type is on the board. The start board holds Blue
	/// and Red coins, but a Giant exists only after a Red coin's effect.
	/// </summary>
	static GameObject special(Coin.Type type) { return State.spawner_script.get_special_coins_in_game().First(c => c.GetComponent<Coin>().CoinType == type); }
	/// <summary>A gold coin turned into a special coin of this type, as a chain bonus does.</summary>
	static GameObject convert(Coin.Type type) { State.spawner_script.convert_coin_to_special(last_gold(), type, false); return State.spawner_script.get_special_coins_in_game().Last(); }
	/// <summary>
	/// One frame after the trigger lets the pit's or gutter's handlers finish before the test
	/// asserts on the result.
	/// </summary>
	static void enter(string trigger, GameObject coin) { Engine.trigger_enter(Commands.find(trigger), coin); Play.run("frames 1"); }
	static T field<T>(object o, string name) { return (T)MainScene.value(o, name); }
	/// <summary>
	/// The field may hold a GameObject or a Component, and a component is judged by its gameObject.
	/// activeInHierarchy also counts an object as hidden when any of its parents is inactive.
	/// </summary>
	static bool shown(object o, string name) { var v = MainScene.value(o, name); return (v as GameObject ?? ((Component)v).gameObject).activeInHierarchy; }

	[Fact]
	public void a_tap_on_the_board_drops_a_coin_above_it()
	{
		begin();
		int coins = State.player_coins, on_board = State.spawner_script.get_total_coins();
		Play.run("tap Drop_Zone");
		// The coin is paid, and written to the prefs, at the moment of the tap rather than when
		// the coin lands.
		Assert.Equal(coins - 1, State.player_coins);
		Assert.Equal(coins - 1, PlayerPrefs.GetInt("total_coins"));
		Assert.Equal(on_board + 1, State.spawner_script.get_total_coins());
		var coin = last_gold();
		// The new coin starts higher than the drop zone, so it falls onto the board.
		Assert.True(coin.transform.position.y > Commands.find("Drop_Zone").transform.position.y);
		Assert.Equal(1, field<int>(State.coin_drop_tracker_script, "m_total_coins_dropped"));
		// Four drop indicators under 50 coins: a fifth tap at once drops nothing, one after an indicator's time does.
		Play.run("tap Drop_Zone", "tap Drop_Zone", "tap Drop_Zone", "tap Drop_Zone");
		// One coin from the first tap plus three from these four makes coins - 4: the fourth tap
		// in this row finds every indicator busy.
		Assert.Equal(coins - 4, State.player_coins);
		// After a second one indicator is free again, so this tap is paid.
		Play.run("wait 1", "tap Drop_Zone");
		Assert.Equal(coins - 5, State.player_coins);
		Play.no_exceptions();
	}

	[Fact]
	public void reaching_fifty_coins_gives_a_fifth_drop_indicator()
	{
		begin();
		// From the 45 starting coins, ten coins in the pit give 55, past 50. The wait lets the
		// chain close before the taps.
		for (int i = 0; i < 10; i++) enter("Pan_Player", last_gold());
		Play.run("wait 1.1");
		int coins = State.player_coins;
		for (int i = 0; i < 6; i++) Play.run("tap Drop_Zone");
		// With five indicators, five of the six taps in a row are paid.
		Assert.Equal(coins - 5, State.player_coins);
	}

	[Fact]
	public void with_no_coins_a_tap_shows_the_no_coin_effect_and_after_the_grace_period_the_out_of_coins_popup()
	{
		begin();
		// The cheat leaves exactly one coin, so the next tap brings the player to zero.
		State.pan_player_script.FORCE_1_COIN_CHEAT();
		Play.run("tap Drop_Zone");
		Assert.Equal(0, State.player_coins);
		int on_board = State.spawner_script.get_total_coins();
		Play.run("tap Drop_Zone");
		// At zero coins a tap adds nothing to the board.
		Assert.Equal(on_board, State.spawner_script.get_total_coins());
		Assert.Equal(Color.red, field<TextMesh>(State.pan_player_script, "m_gold_coins_text").renderer.material.color);
		// The popup does not open yet; it opens only for a tap after the 1.2 s grace period.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupWindowOutOfCoins)));
		Play.run("wait 1.2", "tap Drop_Zone");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupWindowOutOfCoins)));
		Play.no_exceptions();
	}

	[Fact]
	public void a_coin_in_the_pit_is_credited_with_xp_and_leaves_the_board()
	{
		begin();
		int coins = State.player_coins, on_board = State.spawner_script.get_total_coins();
		// The enter command picks a Gold_Coin(Clone) by name and sends it into the pit trigger.
		Play.run("enter Pan_Player Gold_Coin(Clone)");
		Assert.Equal(coins + 1, State.player_coins);
		Assert.Equal(coins + 1, PlayerPrefs.GetInt("total_coins"));
		Assert.Equal(1f, State.progression_script.get_current_xp());
		Assert.Equal(on_board - 1, State.spawner_script.get_total_coins());
		// One gold coin gives 1 XP, shown against the first level's 40.
		Assert.Contains("current_xp_display: 1/40", Play.screen());
		// A special coin pays its value on top, and the income text shows it.
		Play.run("enter Pan_Player Silver_Coin(Clone)");
		// The silver coin pays 1 as a coin and 2 as its value, so coins rises from coins + 1 to
		// coins + 3.
		Assert.Equal(coins + 3, State.player_coins);
		Assert.Contains("TEXT_COIN_INCOME_POPUP: +2", Play.screen());
		// The income text is hidden again 3.1 s later.
		Play.run("wait 3.1");
		Assert.DoesNotContain("TEXT_COIN_INCOME_POPUP", Play.screen());
		Play.no_exceptions();
	}

	[Fact]
	public void a_coin_off_the_side_gives_shake_points_and_a_special_one_the_gutter_message()
	{
		begin();
		int coins = State.player_coins;
		// The side gutter pays no coins; its shake point is in the prefs by the end of the 1.6 s
		// wait.
		Play.run("enter Pan_Carnie Gold_Coin(Clone)", "wait 1.6");
		Assert.Equal(coins, State.player_coins);
		Assert.Equal(1, PlayerPrefs.GetInt("shake_points"));
		Assert.False(shown(State.pan_carnie_script, "OBJ_GUTTER_COIN_MESSAGE"));
		// A special coin off the side also gives one shake point (2 in all), and it is the only
		// case that shows the gutter message.
		enter("Pan_Carnie", special(Coin.Type.Blue));
		Assert.True(shown(State.pan_carnie_script, "OBJ_GUTTER_COIN_MESSAGE"));
		Assert.Equal(2, PlayerPrefs.GetInt("shake_points"));
		Assert.Equal(coins, State.player_coins);
		Play.run("wait 3.1");
		Assert.False(shown(State.pan_carnie_script, "OBJ_GUTTER_COIN_MESSAGE"));
		Play.no_exceptions();
	}

	[Fact]
	public void the_whistles_tier_saves_a_special_coin_from_the_side_but_never_a_gold_one()
	{
		begin(("whistles_cbonus", 9));
		// Reseeding after the load fixes the sequence of rescue rolls that this test sees.
		UnityEngine.Random.seed = 1;
		int coins = State.player_coins;
		Play.run("enter Pan_Carnie Gold_Coin(Clone)");
		Assert.Equal(coins, State.player_coins);
		// 65% at tier 9: of several special coins, some reach the pit and some are lost.
		int saved = 0;
		// The special coins are copied with ToArray first, because each enter removes that coin
		// from the list being walked. A coin counts as saved when the player's coins rose.
		foreach (var c in State.spawner_script.get_special_coins_in_game().ToArray()) { int before = State.player_coins; enter("Pan_Carnie", c); if (State.player_coins > before) saved++; }
		Assert.True(saved > 0);
		Play.no_exceptions();
	}

	[Fact]
	public void a_chain_of_coins_adds_its_bonus_after_the_gap_and_enough_points_spawn_a_special_coin()
	{
		// got_triple-coin_once stops the triple-coin tip from stopping time. With the counter at
		// 0, the first special spawn is shown as 1 below.
		begin(("got_triple-coin_once", 1), ("special_drop_counter", 0));
		for (int i = 0; i < 3; i++) enter("Pan_Player", last_gold());
		// Three coins in a row make a chain of three; the bonus is not added until the gap passes.
		Assert.Equal(3, field<int>(State.pan_player_script, "m_coin_bonus_count"));
		Play.run("wait 1.1");
		Assert.Equal(36, field<int>(State.pan_player_script, "m_bonus_count"));
		// A new player needs 40 points: the next single coin passes it; the counter's coin slot turns a coin special.
		int specials = State.spawner_script.get_special_coins_in_game().Count;
		enter("Pan_Player", last_gold());
		Play.run("wait 1.1");
		// Crossing the threshold spends the points, and m_bonus_count returns to 0.
		Assert.Equal(0, field<int>(State.pan_player_script, "m_bonus_count"));
		Assert.Equal(specials + 1, State.spawner_script.get_special_coins_in_game().Count);
		Assert.Equal(1, PlayerPrefs.GetInt("special_drop_counter"));
		Play.no_exceptions();
	}

	[Fact]
	public void the_third_bonus_slot_spawns_a_prize_and_a_chain_of_four_a_silver_coin()
	{
		begin(("got_triple-coin_once", 1));
		// Most gold coins lie at the sides: a random pick there still converts a coin from the middle.
		var gold = list("m_gold_coins_in_game");
		// Every gold coin except every tenth one (i % 10 == 5) is moved to x = 0.8, so the middle
		// keeps only a few.
		for (int i = 0; i < gold.Count; i++) if (i % 10 != 5) gold[i].transform.position = new Vector3(0.8f, gold[i].transform.position.y, gold[i].transform.position.z);
		int specials = State.spawner_script.get_special_coins_in_game().Count, prizes = State.collections_manager_script.a_obj_trinkets_in_play_area.Count;
		for (int i = 0; i < 4; i++) enter("Pan_Player", last_gold());
		Play.run("wait 1.1");
		// A chain of four adds one special coin, and the third bonus slot adds one prize. The
		// counter reads 0 afterward.
		Assert.Equal(specials + 1, State.spawner_script.get_special_coins_in_game().Count);
		Assert.Equal(prizes + 1, State.collections_manager_script.a_obj_trinkets_in_play_area.Count);
		Assert.Equal(0, PlayerPrefs.GetInt("special_drop_counter"));
		Play.no_exceptions();
	}

	[Fact]
	public void a_blue_coin_brings_a_shower_and_a_red_one_a_giant_coin_whose_landing_shakes_the_board()
	{
		begin();
		// Gold coins are counted as all coins minus the special ones.
		int gold = State.spawner_script.get_total_coins() - State.spawner_script.get_special_coins_in_game().Count;
		enter("Pan_Player", special(Coin.Type.Blue));
		Play.run("wait 1.5");
		// Eight more gold coins arrive within 1.5 s of the blue coin.
		Assert.Equal(gold + 8, State.spawner_script.get_total_coins() - State.spawner_script.get_special_coins_in_game().Count);
		// The message field is private, so it is read by reflection and its text is checked for
		// the blue coin's message.
		Assert.Contains("TRANS_BLUE_COIN_MESSAGE", State.pan_player_script.GetType().GetField("m_special_recieved_message_trans", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(State.pan_player_script).ToString());

		enter("Pan_Player", special(Coin.Type.Red));
		Play.run("wait 1.5");
		var giant = special(Coin.Type.Giant);
		// The giant coin landing starts the earthquake and marks the coin as down; 1.2 s later the
		// earthquake is over.
		enter("Coin_Landing", giant);
		Assert.True(field<bool>(State.spawner_script, "m_earthquake_in_progress"));
		Assert.True(giant.GetComponent<Coin>().IsDown);
		Play.run("wait 1.2");
		Assert.False(field<bool>(State.spawner_script, "m_earthquake_in_progress"));
		Play.no_exceptions();
	}

	[Fact]
	public void a_teal_coin_raises_the_coin_wall_for_its_duration_and_orange_and_xp_coins_give_their_effects()
	{
		begin();
		// convert turns a gold coin into a teal one and returns it, so the test does not depend on
		// a teal coin already being on the board.
		enter("Pan_Player", convert(Coin.Type.Teal));
		Play.run("wait 1");
		var walls = MainScene.get<CoinWall>();
		Assert.Equal(CoinWall.WallState.Active, field<CoinWall.WallState>(walls, "m_state"));
		Assert.True(shown(walls, "m_coin_wall_left"));
		// After 20 s the wall is gone.
		Play.run("wait 20");
		Assert.False(shown(walls, "m_coin_wall_left"));

		int specials = State.spawner_script.get_special_coins_in_game().Count;
		enter("Pan_Player", convert(Coin.Type.Orange));
		// convert adds one special coin and enter removes it again, so the +4 is entirely the
		// orange coin's effect, and none of those coins is gold.
		Assert.Equal(specials + 4, State.spawner_script.get_special_coins_in_game().Count);
		Assert.DoesNotContain(State.spawner_script.get_special_coins_in_game(), c => c.GetComponent<Coin>().CoinType == Coin.Type.Gold);

		var xp = convert(Coin.Type.XP30);
		float before = State.progression_script.get_current_xp();
		enter("Pan_Player", xp);
		// The XP30 coin gives 32 XP in all: 30 plus 2.
		Assert.Equal(before + 30 + 2, State.progression_script.get_current_xp());
		Play.no_exceptions();
	}

	[Fact]
	public void coins_regenerate_every_thirty_seconds_up_to_the_regen_limit()
	{
		begin();
		Play.run("tap Drop_Zone", "tap Drop_Zone");
		// 45 starting coins less two taps.
		Assert.Equal(43, State.player_coins);
		// After 28 s the regen timer reads 0, and the coin has arrived by 31 s.
		Play.run("wait 28");
		Assert.Contains("TEXT_REGEN_TIMER: 0", Play.screen());
		Play.run("wait 3");
		Assert.Equal(44, State.player_coins);
		Play.run("wait 30");
		// At the limit of 45 the timer is hidden, and a further 30 s adds nothing.
		Assert.Equal(45, State.player_coins);
		Assert.DoesNotContain("TEXT_REGEN_TIMER", Play.screen());
		Play.run("wait 30");
		Assert.Equal(45, State.player_coins);
		Play.no_exceptions();
	}

	static void away(TimeSpan span)
	{
		// Pausing first matters: the pause writes its own logoff_time, which would otherwise
		// overwrite the backdated one. Resume then reads the backdated time as the time the player
		// was away.
		Play.run("pause");
		TimeUtility.save_date_with_key("logoff_time", DateTime.Now - span);
		PlayerPrefs.Save();
		Play.run("resume");
	}

	[Fact]
	public void time_away_regenerates_coins_at_the_offline_rate_and_the_welcome_screen_shows_them()
	{
		begin();
		for (int i = 0; i < 3; i++) Play.run("tap Drop_Zone");
		away(TimeSpan.FromMinutes(20));
		// Three taps leave 42. Twenty minutes at 9 minutes a coin gives 2 coins, so 44.
		Assert.Equal(44, State.player_coins);
		Assert.Equal(ScreenType.Welcome, State.menus_script.get_screen());
		Assert.Contains("m_coins_text: You got 2 Coins while you were away!", Play.screen());
		Play.run("tap m_continue_button");
		Assert.Equal(ScreenType.Main, State.menus_script.get_screen());
		// Capped at the limit: one coin short, a day away gives one.
		away(TimeSpan.FromDays(1));
		// A day away would give far more, but the limit caps it at one coin, 44 to 45.
		Assert.Equal(45, State.player_coins);
		Assert.Contains("You got 1 Coins", Play.screen());
		Play.run("tap m_continue_button");
		away(TimeSpan.FromHours(1));
		// An hour gives 60 / 9 = 6 whole coins, all lost because the coins were already at 45.
		Assert.Contains("6 Coins came in while you were away, but your coins were already full.", Play.screen());
		Assert.Equal(45, State.player_coins);
		Play.no_exceptions();
	}

	[Fact]
	public void a_shake_with_enough_points_spends_them_and_the_shake_tutorial_follows()
	{
		begin(("shake_points", 400));
		Play.run("shake");
		// The shake spends 325 of the 400 points, leaving 75.
		Assert.Equal(75, PlayerPrefs.GetInt("shake_points"));
		Play.run("wait 5.1");
		Assert.Equal(1, PlayerPrefs.GetInt("shake_tutorial"));
		Assert.True(shown(State.shake_tutorial_script, "m_small_shake_prompt"));
		// Without enough points nothing happens.
		Play.run("shake", "frames 2");
		Assert.Equal(75, PlayerPrefs.GetInt("shake_points"));
		Play.no_exceptions();
	}

	[Fact]
	public void the_plow_moves_back_and_forth_registering_combos_and_saving_the_field()
	{
		begin();
		// Deleting the key lets the -1 default in the later assert show whether the plow saved the
		// field at all.
		PlayerPrefs.DeleteKey("sp_coins_saved");
		Play.run("tap Drop_Zone");
		var plow = MainScene.get<Plow>();
		var seen = new HashSet<PlowState>();
		// Over 150 frames the plow stays within z 0.4 to 1.5 and passes through exactly two
		// states.
		for (int i = 0; i < 150; i++) { Play.run("frames 1"); seen.Add(plow.CurrentState); Assert.InRange(plow.transform.position.z, 0.4f, 1.5f); }
		Assert.Equal(2, seen.Count);
		// The single tap above is recorded as one drop combo.
		Assert.Equal(1, field<int>(State.coin_drop_tracker_script, "m_drop_combo_1"));
		Assert.Equal(State.spawner_script.get_special_coins_in_game().Count, PlayerPrefs.GetInt("sp_coins_saved", -1));
		Play.no_exceptions();
	}

	[Fact]
	public void xp_past_the_threshold_levels_up_with_a_message_then_the_level_bonus_and_the_leveling_prompt()
	{
		begin(("current_xp", 39));
		int gold = State.spawner_script.get_total_coins();
		// 39 + 1 = 40 XP reaches level 2's threshold.
		Play.run("enter Pan_Player Gold_Coin(Clone)");
		Assert.Equal(2, State.progression_script.get_current_level());
		Play.run("wait 0.3");
		// The level-up message is shown 0.3 s later.
		Assert.True(field<Transform>(State.progression_script, "TRANS_LEVEL_UP").gameObject.activeSelf);
		// The first level's bonus is the coin shower: eight coins.
		Play.run("wait 2");
		// The coin that entered the pit left the board, and the shower added eight: gold - 1 + 8.
		Assert.Equal(gold - 1 + 8, State.spawner_script.get_total_coins());
		Play.run("wait 3");
		Assert.True(shown(State.progression_script, "S_PROMPT_LEVELING"));
		Play.no_exceptions();
		// XP saved exactly on a threshold loads the level that it reached.
		begin(("current_xp", 220));
		Assert.Equal(5, State.progression_script.get_current_level());
	}

	[Fact]
	public void the_fifth_level_bonus_is_the_regen_limit_in_list_a_and_a_gift_coin_in_list_b()
	{
		foreach (int b in new[] { 0, 1 })
		{
			// b = 0 picks list A and b = 1 list B. 300 XP loads level 5, and the XP30 coin's 32 XP
			// raises it to level 6.
			begin(("case_study_LevelBonusRegenLimit", b), ("current_xp", 300));
			int limit = State.state_script.get_regen_limit(), specials = State.spawner_script.get_special_coins_in_game().Count;
			Assert.Equal(5, State.progression_script.get_current_level());
			enter("Pan_Player", convert(Coin.Type.XP30));
			Play.run("wait 2");
			Assert.Equal(6, State.progression_script.get_current_level());
			// List A raises the regen limit by one; list B adds four special coins instead.
			Assert.Equal(b == 0 ? limit + 1 : limit, State.state_script.get_regen_limit());
			Assert.Equal(b == 0 ? specials : specials + 4, State.spawner_script.get_special_coins_in_game().Count);
		}
		Play.no_exceptions();
	}

	[Fact]
	public void pause_and_quit_save_the_game_and_the_next_run_restores_it()
	{
		string prefs = begin();
		Play.run("tap Drop_Zone", "enter Pan_Player Silver_Coin(Clone)", "pause");
		int coins = State.player_coins, dollars = State.get_dozer_dollars();
		// The pause has already written logoff_time and total_coins to the prefs file itself, read
		// here as plain text.
		var saved = System.IO.File.ReadAllText(prefs);
		Assert.Contains("logoff_time", saved);
		Assert.Contains("total_coins", saved);
		// quit ends the run, and starting from the same prefs path loads that save.
		Play.run("resume", "quit");
		Play.start(prefs);
		Assert.Equal(coins, State.player_coins);
		Assert.Equal(dollars, State.get_dozer_dollars());
		Assert.Equal(1f, State.progression_script.get_current_xp());
		// The restored field holds two special coins.
		Assert.Equal(2, State.spawner_script.get_special_coins_in_game().Count);
		Play.no_exceptions();
	}

	[Fact]
	public void the_third_chain_of_three_shows_the_triple_coin_tip_and_stops_time_until_the_next_tap()
	{
		begin();
		for (int chain = 0; chain < 3; chain++)
		{
			for (int i = 0; i < 3; i++) enter("Pan_Player", last_gold());
			// Waiting 1.1 s between chains closes each chain. The third chain is left open, and
			// its tip stops time at once.
			if (chain < 2) Play.run("wait 1.1");
		}
		Assert.Equal(0f, Time.timeScale);
		Assert.True(shown(State.tutorial_popup_script, "S_PROMPT_DOUBLE_TRIPLE"));
		// Ten frames while stopped change nothing. The tap hides the tip and restores
		// State.unpaused_game_speed.
		Play.run("frames 10", "tap Drop_Zone");
		Assert.Equal(State.unpaused_game_speed, Time.timeScale);
		Assert.False(shown(State.tutorial_popup_script, "S_PROMPT_DOUBLE_TRIPLE"));
		Play.no_exceptions();
	}
}
