// Step 6: prizes and collections.
using UnityEngine;
using Xunit;

public class PrizeTests
{
	/// <summary>
	/// The collections manager of the scene that is running now; it changes with each Play.start.
	/// </summary>
	static CollectionsManager manager { get { return State.collections_manager_script; } }

	/// <summary>Writes these ints and floats into the prefs file at path (a new file when path is null).</summary>
	static string prefs(string path, params (string key, object value)[] values)
	{
		// With no path a fresh prefs file is made.
		path = path ?? Play.prefs();
		// Engine.reset loads the file at path, so keys a run already saved there remain unless
		// these values overwrite them; the load-box test depends on that.
		Engine.reset(path);
		foreach (var (key, value) in values)
			if (value is float) PlayerPrefs.SetFloat(key, (float)value); else PlayerPrefs.SetInt(key, (int)value);
		PlayerPrefs.Save();
		return path;
	}

	/// <summary>The counts of collection set's four prizes.</summary>
	static (string, object)[] counts(int set, int a, int b, int c, int d)
	{
		// Keys are "collectable" + set + index: set 0 gives collectable00 to collectable03, and
		// set 10 gives collectable100 to collectable103.
		return new (string, object)[] { ("collectable" + set + "0", a), ("collectable" + set + "1", b), ("collectable" + set + "2", c), ("collectable" + set + "3", d) };
	}

	/// <summary>
	/// Pairs in b come after those in a, so on a repeated key b's value is written last.
	/// </summary>
	static (string, object)[] join((string, object)[] a, params (string, object)[] b) { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(a, b)); }

	/// <summary>
	/// A name that finds nothing counts as inactive.
	/// </summary>
	static bool active(string name) { var go = Commands.find(name); return go != null && go.activeInHierarchy; }

	[Fact]
	public void a_giant_coin_spawns_a_prize_the_very_first_a_car_and_it_is_saved_with_the_field()
	{
		// Fish tier 7 (tiers unlocked): every giant coin spawns a prize. On the Prize screen the pit builds no chain.
		Play.start(prefs(null, ("Set8::TierUnlock", 1), ("fish_cbonus", 7)));
		// Tapping OBJ_B_PRIZES stops the pit from building a chain. The red coin brings a giant
		// coin within the 3 s wait, and that coin then enters the pit.
		Play.run("tap OBJ_B_PRIZES", "enter Pan_Player Red_Coin(Clone)", "wait 3", "enter Pan_Player Giant_Coin(Clone)");
		Play.no_exceptions();
		// The new player's board holds a bear; the giant coin's prize joins it.
		Assert.Equal(2, manager.a_obj_trinkets_in_play_area.Count);
		// Index 0 is the bear the new board starts with, so the giant coin's prize is at index 1.
		Assert.StartsWith("Cars_", manager.a_obj_trinkets_in_play_area[1].name);
		Assert.Equal(1, PlayerPrefs.GetInt("spanwed_car"));
		// Both prizes on the field are saved, with the car in save slot 1.
		Assert.Equal(2, PlayerPrefs.GetInt("trinks_saved"));
		Assert.Equal(CollectionsManager.CARS_INDEX, PlayerPrefs.GetInt("s_trink_set1"));
	}

	[Fact]
	public void a_prize_in_the_pit_completes_a_set_and_the_raised_tier_shows_on_the_prize_screen()
	{
		// Bears hold 1, 0, 1, 1: only member 1 is missing.
		Play.start(prefs(null, counts(0, 1, 0, 1, 1)));
		Play.run("enter Pan_Player Bears_1(Clone)", "wait 2");
		Play.no_exceptions();
		Assert.Equal(1, PlayerPrefs.GetInt("collectable01"));
		Assert.Equal(1, PlayerPrefs.GetInt("bears_cbonus"));
		// The completed set raises the bears' tier to 1, and the regen bonus index follows it.
		Assert.Equal(1, State.coin_regen_bonus_index);
		Assert.Empty(manager.a_obj_trinkets_in_play_area);
		Assert.Equal(0, PlayerPrefs.GetInt("trinks_saved"));
		string screen = Play.screen();
		Assert.Contains("--- screen: Prize", screen);
		Assert.Contains("Bears_count_1: x1", screen);
		// The test ends on the Prize screen, which shows the new count and tier.
		Assert.Contains("TEXT_UNLOCKED: Tier 1 of 6 unlocked!", screen);
	}

	[Fact]
	public void a_prize_off_the_side_is_lost_without_the_whistles_bonus_and_saved_with_it()
	{
		Play.start(prefs(null));
		// quit ends the run; without the whistles bonus the bear is neither credited nor kept.
		Play.run("enter Pan_Carnie Bears_1(Clone)", "quit");
		Play.no_exceptions();
		Assert.Empty(manager.a_obj_trinkets_in_play_area);
		Assert.Equal(0, PlayerPrefs.GetInt("collectable01"));
		Assert.Equal(0, PlayerPrefs.GetInt("trinks_saved"));

		// With whistles_cbonus at 1 the same bear is credited to the collection, and it still
		// leaves the field.
		Play.start(prefs(null, ("whistles_cbonus", 1)));
		Play.run("enter Pan_Carnie Bears_1(Clone)", "wait 1");
		Play.no_exceptions();
		Assert.Empty(manager.a_obj_trinkets_in_play_area);
		Assert.Equal(1, PlayerPrefs.GetInt("collectable01"));
	}

	[Fact]
	public void prizes_on_the_field_come_back_at_the_next_start_unless_outside_the_load_box()
	{
		string path = Play.start(prefs(null));
		// quit first, so the file holds the run's own saved field before the heart is added at x =
		// 2.
		Play.run("quit");
		// A second prize, a heart, saved beyond the board's right edge.
		prefs(path, ("trinks_saved", 2), ("s_trink_set1", 3), ("s_trink_member1", 2), ("s_trink_pos_x1", 2f), ("s_trink_pos_y1", 0.2f), ("s_trink_pos_z1", 0f));
		Play.start(path);
		Play.no_exceptions();
		Assert.Single(manager.a_obj_trinkets_in_play_area);
		var bear = manager.a_obj_trinkets_in_play_area[0];
		Assert.Equal("Bears_1(Clone)", bear.name);
		// The bear keeps the z position it was saved with.
		Assert.Equal(-1.350929f, bear.transform.position.z, 4);
		Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("Trinket"), go => go.name == "Hearts_2(Clone)");
		Play.run("quit");
		// After the next quit only the bear is saved, because the heart was never loaded.
		Assert.Equal(1, PlayerPrefs.GetInt("trinks_saved"));
	}

	[Fact]
	public void the_prize_screen_sells_a_prize_warns_before_a_set_is_broken_and_shows_a_bonus()
	{
		// A full bear set with its tier-1 bonus; the sale must break that set.
		Play.start(prefs(null, join(counts(0, 1, 1, 1, 1), ("bears_cbonus", 1))));
		int coins = State.player_coins;
		Play.run("tap OBJ_B_PRIZES");
		// The upgrade button is hidden while dozer dollars are locked.
		Assert.False(manager.OBJ_B_UPGRADE.activeSelf);
		Play.run("tap Bears_count_2");
		Assert.Contains("TEXT_LINE_3_TRADE_MESSAGE: Sell 1 Bear for 5 Coins.", Play.screen());
		// The warning shows because selling member 2 breaks the only full set.
		Assert.True(manager.OBJ_T_SELLING_WILL_LOCK.activeSelf);

		Play.run("tap OBJ_B_SELL", "wait 1");
		// The sale pays 5 coins. The set is then incomplete, so the bonus tier and the regen bonus
		// fall back to 0.
		Assert.Equal(coins + 5, State.player_coins);
		Assert.Equal(0, PlayerPrefs.GetInt("collectable02"));
		Assert.Equal(0, PlayerPrefs.GetInt("bears_cbonus"));
		Assert.Equal(0, State.coin_regen_bonus_index);
		Assert.False(manager.OBJ_T_SELLING_WILL_LOCK.activeSelf);
		Assert.Contains("Bears_count_2: x0", Play.screen());
		// None left: nothing is sold.
		Play.run("tap OBJ_B_SELL", "wait 1");
		Assert.Equal(coins + 5, State.player_coins);
		Assert.Equal(0, PlayerPrefs.GetInt("collectable02"));

		// The lock icon shows the bonus; no upgrade while dozer dollars are locked.
		Play.run("tap Bears_Lock");
		Play.no_exceptions();
		Assert.Contains("TEXT_LINE_2_BONUS_MESSAGE: Coins regenerate faster.", Play.screen());
		Assert.False(manager.OBJ_B_SELL.activeSelf);
		// With the lock icon selected, neither the sell button nor the upgrade button is shown.
		Assert.False(manager.OBJ_B_UPGRADE.activeSelf);
	}

	[Fact]
	public void the_upgrade_popup_spends_10_dozer_dollars_on_tiers_7_to_9_or_offers_to_buy_them()
	{
		// Eight full sets of cars, held at tier 6 while the extra tiers are locked.
		var cars = join(counts(10, 8, 8, 8, 8), ("cars_cbonus", 6), ("dozer_dollars_unlocked", 1));
		Play.start(prefs(null, join(cars, ("total_dozer_dollars", 9))));
		// With 9 dozer dollars, one short of the 10 needed, the yes button opens the buy popup.
		// Nothing is spent or unlocked.
		Play.run("tap OBJ_B_PRIZES", "tap Cars_Lock", "tap OBJ_B_UPGRADE", "wait 1", "tap m_yes_button_collider", "wait 1");
		Play.no_exceptions();
		Assert.True(active("BuyDozerDollarsPopup(Clone)"));
		Assert.False(active("Tier_Upgrade_Popup(Clone)"));
		Assert.Equal(9, State.get_dozer_dollars());
		Assert.Equal(0, PlayerPrefs.GetInt("Set10::TierUnlock"));

		// A new start with 10 dollars: the upgrade button is now shown.
		Play.start(prefs(null, join(cars, ("total_dozer_dollars", 10))));
		Play.run("tap OBJ_B_PRIZES", "tap Cars_Lock");
		Assert.True(manager.OBJ_B_UPGRADE.activeSelf);
		Play.run("tap OBJ_B_UPGRADE", "wait 1");
		Assert.True(active("Tier_Upgrade_Popup(Clone)"));
		Play.run("tap m_yes_button_collider", "wait 1.5");
		// The banner appears within 1.5 s of the yes tap, and it is gone after a further 1.5 s.
		Assert.Contains("TEXT_UNLOCKED: Tier 8 of 9 unlocked!", Play.screen());
		Play.run("wait 1.5");
		Play.no_exceptions();
		Assert.Equal(0, State.get_dozer_dollars());
		Assert.Equal(1, PlayerPrefs.GetInt("Set10::TierUnlock"));
		// The purchase spends all 10 dollars and raises the tier limit to 9. The eight full sets
		// then lift the bonus from 6 to 8.
		Assert.Equal(9, manager.A_COLLECTION_SCRIPTS[CollectionsManager.CARS_INDEX].get_tier_limit());
		Assert.Equal(8, PlayerPrefs.GetInt("cars_cbonus"));
		Assert.Equal(8, State.cars_collection_bonus_index);
		// The tier banner has gone, and its text with it.
		Assert.DoesNotContain("TEXT_UNLOCKED", Play.screen());
		Assert.False(manager.OBJ_B_UPGRADE.activeSelf);
	}

	[Fact]
	public void dozer_dollars_unlock_when_a_locked_collection_reaches_tier_6_or_when_first_added()
	{
		// Bears hold 6, 5, 6, 6 at tier 5. One more member-1 bear gives six of each, tier 6 of 6,
		// which unlocks dozer dollars.
		Play.start(prefs(null, join(counts(0, 6, 5, 6, 6), ("bears_cbonus", 5))));
		Assert.False(State.is_dozer_dollars_unlocked());
		Play.run("enter Pan_Player Bears_1(Clone)", "wait 1.5");
		Assert.Contains("TEXT_UNLOCKED: Tier 6 of 6 unlocked!", Play.screen());
		Play.run("wait 1.5");
		Play.no_exceptions();
		Assert.True(State.is_dozer_dollars_unlocked());
		Assert.Equal(1, PlayerPrefs.GetInt("dozer_dollars_unlocked"));
		Assert.True(State.menus_script.OBJ_B_GET_DD.activeSelf);
		Assert.True(manager.OBJ_B_UPGRADE.activeSelf);
		// The badges of the locked collections show on the Prize screen, once it is entered again.
		Play.run("key Escape", "tap OBJ_B_PRIZES");
		Assert.Equal(ScreenType.Prize, State.menus_script.get_screen());
		Assert.True(active("Bears_Badge"));
		Assert.True(active("Cars_Badge"));

		// A notification's reward, sent to the main camera.
		Play.start(prefs(null));
		int dozer_dollars = State.get_dozer_dollars();
		// SendMessage on the main camera delivers the notification's reward; the frame after it
		// lets the handler run.
		Camera.main.SendMessage("notifications_add_dozer_dollars", 1);
		Play.run("frames 1");
		Play.no_exceptions();
		Assert.Equal(dozer_dollars + 1, State.get_dozer_dollars());
		Assert.True(State.is_dozer_dollars_unlocked());
		Assert.True(State.menus_script.OBJ_B_GET_DD.activeSelf);
	}

	[Fact]
	public void the_save_patch_joins_the_bears_and_cars_tier_unlocks_for_a_player_updating_from_4_5()
	{
		string path = Play.start(prefs(null));
		Play.run("quit");
		// Cars' extra tiers were bought; the bears' bonus was never written.
		var save = join(join(counts(0, 3, 1, 2, 5), counts(10, 7, 7, 9, 7)), ("Set10::TierUnlock", 1), ("cars_cbonus", 6));
		// A save marked version 5.0 is loaded unchanged, so Set0::TierUnlock and bears_cbonus stay
		// unset.
		prefs(path, join(save, ("Version", 5.0f)));
		Play.start(path);
		Assert.Equal(0, PlayerPrefs.GetInt("Set0::TierUnlock"));
		Assert.Equal(0, PlayerPrefs.GetInt("bears_cbonus"));
		Play.run("quit");

		// The same save marked 4.5 is patched on load.
		prefs(path, join(save, ("Version", 4.5f)));
		Play.start(path);
		Play.no_exceptions();
		Assert.Equal(1, PlayerPrefs.GetInt("Set0::TierUnlock"));
		Assert.True(manager.A_COLLECTION_SCRIPTS[CollectionsManager.BEARS_INDEX].get_tier_unlocked());
		Assert.Equal(1, PlayerPrefs.GetInt("bears_cbonus"));
		Assert.Equal(1, State.coin_regen_bonus_index);
		// The patched values match the smallest count of each set: 1 from bears' 3, 1, 2, 5 and 7
		// from cars' 7, 7, 9, 7. Cars rise from the saved 6 to 7.
		Assert.Equal(7, PlayerPrefs.GetInt("cars_cbonus"));
		Assert.Equal(7, State.cars_collection_bonus_index);
	}
}
