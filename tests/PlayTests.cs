// Step 5: play - dropping coins, the pit and the gutters, chain bonus and special coins, regeneration,
// shake, plow, levels, saving.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	/// <summary>A returning player (cases fixed: regen limit 45, 9 minutes a coin offline, tap message A).</summary>
	static string begin(params (string key, int value)[] more)
	{
		var ints = new List<(string, int)> { ("case_study_LevelBonusRegenLimit", 0), ("case_study_OfflineRegen", 0),
			("case_study_TapMessage", 0), ("case_study_StartingCoins", 1) };
		ints.AddRange(more);
		string prefs = Play.start(Play.prefs(ints.ToArray()));
		Play.no_exceptions();
		return prefs;
	}

	static List<GameObject> list(string field) { return (List<GameObject>)MainScene.value(State.spawner_script, field); }
	static GameObject last_gold() { return list("m_gold_coins_in_game").Concat(list("m_gold_coins_using_box_in_game")).Last(); }
	static GameObject special(Coin.Type type) { return State.spawner_script.get_special_coins_in_game().First(c => c.GetComponent<Coin>().CoinType == type); }
	static void enter(string trigger, GameObject coin) { Engine.trigger_enter(Commands.find(trigger), coin); Play.run("frames 1"); }
	static T field<T>(object o, string name) { return (T)MainScene.value(o, name); }
	static bool shown(object o, string name) { return field<GameObject>(o, name).activeInHierarchy; }

	[Fact]
	public void a_tap_on_the_board_drops_a_coin_above_it()
	{
		begin();
		int coins = State.player_coins, on_board = State.spawner_script.get_total_coins();
		Play.run("tap Drop_Zone");
		Assert.Equal(coins - 1, State.player_coins);
		Assert.Equal(coins - 1, PlayerPrefs.GetInt("total_coins"));
		Assert.Equal(on_board + 1, State.spawner_script.get_total_coins());
		var coin = last_gold();
		Assert.True(coin.transform.position.y > Commands.find("Drop_Zone").transform.position.y);
		Assert.Equal(1, field<int>(State.coin_drop_tracker_script, "m_total_coins_dropped"));
		Play.no_exceptions();
	}

	[Fact]
	public void with_no_coins_a_tap_shows_the_no_coin_effect_and_after_the_grace_period_the_out_of_coins_popup()
	{
		begin();
		State.pan_player_script.FORCE_1_COIN_CHEAT();
		Play.run("tap Drop_Zone");
		Assert.Equal(0, State.player_coins);
		int on_board = State.spawner_script.get_total_coins();
		Play.run("tap Drop_Zone");
		Assert.Equal(on_board, State.spawner_script.get_total_coins());
		Assert.Equal(Color.red, field<TextMesh>(State.pan_player_script, "m_gold_coins_text").renderer.material.color);
		Assert.DoesNotContain(Engine.all_objects(), g => g.name == "m_out_of_coins_dialog(Clone)");
		Play.run("wait 1.2", "tap Drop_Zone");
		Assert.Contains(Engine.all_objects(), g => g.name == "m_out_of_coins_dialog(Clone)");
		Play.no_exceptions();
	}

	[Fact]
	public void a_coin_in_the_pit_is_credited_with_xp_and_leaves_the_board()
	{
		begin();
		int coins = State.player_coins, on_board = State.spawner_script.get_total_coins();
		Play.run("enter Pan_Player Gold_Coin(Clone)");
		Assert.Equal(coins + 1, State.player_coins);
		Assert.Equal(coins + 1, PlayerPrefs.GetInt("total_coins"));
		Assert.Equal(1f, State.progression_script.get_current_xp());
		Assert.Equal(on_board - 1, State.spawner_script.get_total_coins());
		Assert.Contains("current_xp_display: 1/40", Play.screen());
		// A special coin pays its value on top, and the income text shows it.
		Play.run("enter Pan_Player Silver_Coin(Clone)");
		Assert.Equal(coins + 3, State.player_coins);
		Assert.Contains("TEXT_COIN_INCOME_POPUP: +2", Play.screen());
		Play.run("wait 3.1");
		Assert.DoesNotContain("TEXT_COIN_INCOME_POPUP", Play.screen());
		Play.no_exceptions();
	}

	[Fact]
	public void a_coin_off_the_side_gives_shake_points_and_a_special_one_the_gutter_message()
	{
		begin();
		int coins = State.player_coins;
		Play.run("enter Pan_Carnie Gold_Coin(Clone)", "wait 1.6");
		Assert.Equal(coins, State.player_coins);
		Assert.Equal(1, PlayerPrefs.GetInt("shake_points"));
		Assert.False(shown(State.pan_carnie_script, "OBJ_GUTTER_COIN_MESSAGE"));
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
		UnityEngine.Random.seed = 1;
		int coins = State.player_coins;
		Play.run("enter Pan_Carnie Gold_Coin(Clone)");
		Assert.Equal(coins, State.player_coins);
		// 65% at tier 9: of several special coins, some reach the pit and some are lost.
		int saved = 0;
		foreach (var c in State.spawner_script.get_special_coins_in_game().ToArray()) { int before = State.player_coins; enter("Pan_Carnie", c); if (State.player_coins > before) saved++; }
		Assert.True(saved > 0);
		Play.no_exceptions();
	}
}
