// Step 7: the puzzle boards, their pieces on the field, their unlocking and the Puzzle screen.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
	const int RIDE = 0, COIN_DOZER = 1, FROG_TOSS = 2, HORSE = 3, PRIZE_CLAW = 4, PAPLINKO = 5, NORTH_A = 6;

	static PuzzleBoard board(int index) { return ((PuzzleBoard[])MainScene.value(State.puzzle_manager_script, "m_puzzle_boards"))[index]; }

	static List<GameObject> field() { return State.puzzle_manager_script.get_all_spawned_puzzle_pieces(); }

	static PuzzleTrinket piece_on_field() { Assert.Single(field()); return field()[0].GetComponent<PuzzleTrinket>(); }

	/// <summary>A chain of five coins into the pit, when the bonus that follows is a prize drop: one pull of the puzzle counters.</summary>
	static void pull()
	{
		PlayerPrefs.SetInt("special_drop_counter", 2);
		for (int i = 0; i < 5; i++) Play.run("enter Pan_Player Gold_Coin(Clone)");
		Play.run("wait 2");
	}

	[Fact]
	public void a_pull_past_the_threshold_drops_the_next_boards_piece_and_saves_the_counters()
	{
		Play.start(Play.prefs(("puzzle_spawn_counter", 3)));
		pull();
		Play.no_exceptions();
		var trinket = piece_on_field();
		Assert.Equal(COIN_DOZER, trinket.m_board_id);
		Assert.Equal(0, trinket.m_puzzle_id);
		Assert.Equal("CoinDozer_Piece_0_Prize(Clone)", trinket.name);
		Assert.Equal(0, PlayerPrefs.GetInt("puzzle_spawn_counter"));
		Assert.Equal(1, PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter"));
		// While a piece is on the field no pull is counted.
		pull();
		Assert.Single(field());
		Assert.Equal(1, PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter"));
	}

	[Fact]
	public void the_threshold_grows_by_two_for_each_collected_piece()
	{
		// One piece collected: 3 + 2 pulls are not enough (with 6 the next one drops, as below).
		Play.start(Play.prefs(("puzzle_spawn_counter", 4), ("Puzzle_1_0", 1)));
		pull();
		Assert.Empty(field());
		Assert.Equal(5, PlayerPrefs.GetInt("puzzle_spawn_counter"));
		Play.no_exceptions();
	}

	[Fact]
	public void every_20_pulls_a_ride_piece_drops_else_a_north_a_piece()
	{
		// CoinDozer complete opens the ride board.
		Play.start(Play.prefs(("Puzzle_1_0", 1), ("Puzzle_1_1", 1), ("Ride_Puzzle_spawn_counter", 19)));
		pull();
		var trinket = piece_on_field();
		Assert.Equal(RIDE, trinket.m_board_id);
		Assert.True(trinket.m_is_ride_piece && trinket.m_is_heavy_piece);
		Assert.NotNull(trinket.GetComponent<RidePieceEffect>());
		Assert.Equal(0, PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter"));
		// Guttered, the ride counter goes back to half its limit of 20.
		Play.run("enter Pan_Carnie " + trinket.name);
		Assert.Empty(field());
		State.puzzle_manager_script.save_counters();
		Assert.Equal(10, PlayerPrefs.GetInt("Ride_Puzzle_spawn_counter"));

		// A complete ride board opens NorthA, which takes the ride's turn.
		Play.start(Play.prefs(("Puzzle_1_0", 1), ("Puzzle_1_1", 1), ("Puzzle_0_0", 5), ("Puzzle_0_1", 5), ("NorthA_timer", 1800), ("Ride_Puzzle_spawn_counter", 19)));
		pull();
		Assert.Equal(NORTH_A, piece_on_field().m_board_id);
		Play.no_exceptions();
	}

	[Fact]
	public void a_piece_in_the_pit_fills_its_board_and_the_last_one_completes_it()
	{
		string prefs = Play.start(Play.prefs(("puzzle_spawn_counter", 3)));
		pull();
		int coins = State.player_coins, dollars = State.get_dozer_dollars();
		Play.run("enter Pan_Player CoinDozer_Piece_0_Prize(Clone)");
		Assert.Empty(field());
		// The piece's reward: 10 coins, and 1 dozer dollar the first time it is collected.
		Assert.Equal(coins + 10, State.player_coins);
		Assert.Equal(dollars + 1, State.get_dozer_dollars());
		Assert.Equal(1, PlayerPrefs.GetInt("Puzzle_1_0"));
		Assert.Contains("Percent_CoinDozer: 50%", Play.screen());
		Assert.False(board(COIN_DOZER).is_puzzle_board_complete());
		Play.run("wait 4");
		Assert.Equal(ScreenType.Puzzle, State.menus_script.get_screen());
		Assert.True(PuzzleScreen.get_is_sub_puzzle_open());
		Play.run("quit");

		Play.start(Play.prefs(("puzzle_spawn_counter", 5), ("Puzzle_1_0", 1)));
		pull();
		coins = State.player_coins; dollars = State.get_dozer_dollars();
		Play.run("enter Pan_Player CoinDozer_Piece_1_Prize(Clone)");
		// The piece's 10 coins and 1 dollar, then the board's 50 coins and 5 dollars.
		Assert.Equal(coins + 60, State.player_coins);
		Assert.Equal(dollars + 6, State.get_dozer_dollars());
		Assert.True(board(COIN_DOZER).is_puzzle_board_complete());
		Assert.Contains("Percent_CoinDozer: 100%", Play.screen());
		Assert.Contains("Puzzle::Completed_CoinDozerPuzzle", Play.log.ToString());
		// The ride board waited on CoinDozer.
		Assert.True(board(RIDE).are_conditions_satisfied());
		Play.run("wait 4");
		Assert.Equal(ScreenType.Puzzle, State.menus_script.get_screen());
		Play.no_exceptions();
	}

	[Fact]
	public void a_piece_off_a_side_goes_to_the_gutter_unscored()
	{
		Play.start(Play.prefs(("puzzle_spawn_counter", 3)));
		pull();
		int coins = State.player_coins;
		Play.run("enter Pan_Carnie CoinDozer_Piece_0_Prize(Clone)");
		Assert.Empty(field());
		Assert.Equal(coins, State.player_coins);
		Assert.Equal(0, PlayerPrefs.GetInt("Puzzle_1_0"));
		Assert.Equal(0, PlayerPrefs.GetInt("puzzles_saved"));
		Play.no_exceptions();
	}

	[Fact]
	public void prerequisites_and_unlock_conditions_decide_the_lock_and_the_callbacks_follow()
	{
		// A new player: only CoinDozer is open.
		Play.start();
		bool[] expected = { false, true, false, false, false, false, false };
		for (int b = 0; b < expected.Length; b++) Assert.Equal(expected[b], board(b).are_conditions_satisfied());
		Assert.True(Commands.find("Lock_HorseFrenzy").activeSelf);

		// Level 10 opens FrogToss; the paid pref Paplinko; HorseFrenzy's paid unlock beats its never, and its
		// callbacks hide its lock, raise PrizeClaw's flag (whose level 15 is still missing) and open a scroll border.
		Play.start(Play.prefs(("current_xp", 900), ("Puzzle_1_0", 1), ("Puzzle_1_1", 1), ("Paid_Paplinko", 1), ("Unlocked_HorseFrenzy", 1), ("HorseFrenzy_timer", 1800)));
		Assert.InRange(State.progression_script.get_current_level(), 10, 14);
		Assert.True(board(FROG_TOSS).are_conditions_satisfied());
		Assert.True(board(PAPLINKO).are_conditions_satisfied());
		Assert.True(board(HORSE).are_conditions_satisfied());
		Assert.Null(Commands.find("Lock_HorseFrenzy"));
		Assert.True(board(PRIZE_CLAW).GetComponent<PrerequisiteUnlockFlag>().are_conditions_satisfied());
		Assert.False(board(PRIZE_CLAW).are_conditions_satisfied());
		Assert.Equal(-3.7f, State.puzzle_screen_script.get_scrolling_min_y(), 3);
		// After CoinDozer, FrogToss comes before the ride board in line.
		Assert.True(board(RIDE).are_conditions_satisfied());
		Assert.Same(board(FROG_TOSS), State.puzzle_manager_script.get_next_puzzle_board());
		Play.no_exceptions();
	}

	static void open_puzzle_screen() { Play.run("tap OBJ_B_GO_TO_PUZZLE_SCREEN", "wait 1"); }

	[Fact]
	public void dozer_dollars_unlock_a_board_through_its_locked_and_pay_popups()
	{
		Play.start(Play.prefs(("current_xp", 400), ("total_dozer_dollars", 30)));
		open_puzzle_screen();
		Play.run("tap Open_HorseFrenzy", "wait 1", "tap m_yes_button_collider", "wait 1");
		Assert.Contains("m_cost_textmesh: x 10", Play.screen());
		Play.run("tap m_yes_button_collider", "wait 1");
		Assert.Equal(20, State.get_dozer_dollars());
		Assert.Equal(1, PlayerPrefs.GetInt("Unlocked_HorseFrenzy"));
		Assert.True(board(HORSE).are_conditions_satisfied());
		Assert.True(PuzzleScreen.get_is_sub_puzzle_open());
		// Woken, the timer board drops its piece and starts its countdown again.
		Assert.Equal(HORSE, piece_on_field().m_board_id);
		Assert.Equal(1800f, board(HORSE).GetComponent<PuzzleTimer>().get_time(), 0);
		Play.no_exceptions();
	}

	[Fact]
	public void with_too_few_dozer_dollars_the_pay_popup_offers_to_buy_them()
	{
		Play.start(Play.prefs(("current_xp", 400), ("total_dozer_dollars", 9)));
		open_puzzle_screen();
		Play.run("tap Open_HorseFrenzy", "wait 1", "tap m_yes_button_collider", "wait 1", "tap m_yes_button_collider", "wait 1");
		Assert.Equal(9, State.get_dozer_dollars());
		Assert.False(board(HORSE).are_conditions_satisfied());
		Assert.NotNull(Commands.find("BuyDozerDollarsPopup(Clone)"));
		Assert.Null(Commands.find("Popup_Pay_To_Unlock(Clone)"));
		Play.no_exceptions();
	}

	[Fact]
	public void the_timer_board_counts_down_saves_and_spawns_at_zero_and_paying_skips_it()
	{
		string prefs = Play.start(Play.prefs(("current_xp", 400), ("Unlocked_HorseFrenzy", 1), ("HorseFrenzy_timer", 5), ("total_dozer_dollars", 12)));
		var timer = board(HORSE).GetComponent<PuzzleTimer>();
		Play.run("wait 2", "pause");
		Assert.Equal(2, PlayerPrefs.GetInt("HorseFrenzy_timer"));
		Play.run("resume", "wait 3");
		Assert.Equal(HORSE, piece_on_field().m_board_id);
		Assert.Equal(1800f, timer.get_time(), 0);
		// With its piece on the field the timer waits; the piece scored, it runs again.
		Play.run("wait 1");
		Assert.Equal(1800f, timer.get_time(), 0);
		Play.run("enter Pan_Player " + field()[0].name, "wait 2");
		Assert.True(timer.get_time() < 1800f);

		// Paying 5 of its 13 dozer dollars (12 and the piece's 1) skips the timer: the unlocked popup, then its pay popup.
		Play.run("wait 4");
		open_puzzle_screen();
		PuzzleScreen.close_sub_puzzle(false);
		Play.run("tap Open_HorseFrenzy", "wait 1");
		Assert.Contains("m_timer_textmesh: 29:5", Play.screen());
		Play.run("tap m_yes_button_collider", "wait 1", "tap m_yes_button_collider", "wait 1");
		Assert.Equal(8, State.get_dozer_dollars());
		Assert.Equal(HORSE, piece_on_field().m_board_id);
		Assert.Equal(1, piece_on_field().m_puzzle_id);
		Play.no_exceptions();
	}

	[Fact]
	public void the_puzzle_screen_opens_and_closes_a_sub_puzzle_and_shows_a_pieces_info()
	{
		Play.start(Play.prefs(("current_xp", 400), ("Puzzle_1_0", 1)));
		open_puzzle_screen();
		Assert.Equal(ScreenType.Puzzle, State.menus_script.get_screen());
		Play.run("tap Open_CoinDozer", "wait 1");
		Assert.True(PuzzleScreen.get_is_sub_puzzle_open());
		Play.run("tap CoinDozer_Piece_0", "wait 1");
		Assert.Contains("Popup_Piece_Collected_text: CoinDozer Puzzle is 50% Complete!", Play.screen());
		Play.run("tap m_dismiss_window_collider", "wait 1", "tap CoinDozer_Piece_1", "wait 1");
		Assert.Contains("Popup_Piece_Uncollected_text: You must collect the CoinDozer_Piece_1 Prize", Play.screen());
		Play.run("tap m_dismiss_window_collider", "wait 1", "tap Close_CoinDozer", "wait 1");
		Assert.False(PuzzleScreen.get_is_sub_puzzle_open());
		// A locked board shows its locked popup instead.
		Play.run("tap Open_FrogToss", "wait 1");
		Assert.False(PuzzleScreen.get_is_sub_puzzle_open());
		Assert.NotNull(Commands.find("Popup_Board_Locked(Clone)"));
		Play.run("tap m_dismiss_window_collider", "wait 1", "key Escape");
		Assert.Equal(ScreenType.Main, State.menus_script.get_screen());
		Play.no_exceptions();
	}

	[Fact]
	public void the_puzzle_screen_scrolls_within_its_limits_and_springs_back()
	{
		Play.start(Play.prefs(("current_xp", 400)));
		// A drag on Main leaves the closed list where it is.
		Play.run("drag Drop_Zone -400");
		open_puzzle_screen();
		var list = State.puzzle_screen_script.transform;
		Assert.Equal(0.5f, list.localPosition.y, 3);
		Play.run("drag Sub_Puzzles -400", "wait 2");
		Assert.InRange(list.localPosition.y, -2.7f, -1f);
		// Past the top it goes little further than the overscroll of 0.6, then springs back.
		Play.run("drag Sub_Puzzles 4000");
		Assert.InRange(list.localPosition.y, 0.6f, 1.2f);
		Play.run("wait 2");
		Assert.Equal(0.5f, list.localPosition.y, 3);
		Play.run("drag Sub_Puzzles -4000", "drag Sub_Puzzles -4000", "wait 3");
		Assert.Equal(-2.7f, list.localPosition.y, 3);
		Play.no_exceptions();
	}

	[Fact]
	public void the_pieces_on_the_field_are_restored_at_the_next_start()
	{
		string prefs = Play.start(Play.prefs(("puzzle_spawn_counter", 3)));
		pull();
		var position = field()[0].transform.position;
		Play.run("quit");
		Play.start(prefs);
		var trinket = piece_on_field();
		Assert.Equal(COIN_DOZER, trinket.m_board_id);
		Assert.Equal(position, trinket.transform.position);
		// It scores as a dropped piece does.
		Play.run("enter Pan_Player " + trinket.name);
		Assert.Equal(1, PlayerPrefs.GetInt("Puzzle_1_0"));
		Play.no_exceptions();
	}
}
