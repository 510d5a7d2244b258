// The Main scene's puzzle boards, their pieces, prerequisites, unlock conditions, callbacks and popups.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	/// <summary>In PuzzleManager's index order (RIDE_PUZZLE_INDEX .. NORTH_A_PUZZLE_INDEX).</summary>
	public static readonly string[] PUZZLE_BOARDS = { "Ride", "CoinDozer", "FrogToss", "HorseFrenzy", "PrizeClaw", "Paplinko", "NorthA" };

	/// <summary>Two pieces a board. The ride board repeats its heavy ride pieces over five tiers; CoinDozer is open
	/// from the start and the others wait on a level, another board, a flag, a paid pref or never; the last four
	/// are timer boards that dozer dollars unlock through the locked popup and its pay popup.</summary>
	static void puzzles()
	{
		var manager = get<PuzzleManager>();
		var screen = get<PuzzleScreen>();
		var sub_parent = new GameObject("Sub_Puzzles").transform;
		sub_parent.parent = screen.transform;
		screen.m_sub_puzzle_parent = sub_parent;
		// One scrolling border, which the HorseFrenzy board opens once it is unlocked.
		set(screen, "m_scrolling_min_adjust", new[] { -1f });
		set(screen, "m_scrolling_min_overscroll_adjust", new[] { 0f });
		set(screen, "m_scrolling_borders_enabled", new[] { false });

		var collected = turning(popup<PopupWindowWithDismissButton>("Popup_Piece_Collected"));
		var uncollected = turning(popup<PopupWindowWithDismissButton>("Popup_Piece_Uncollected"));
		var board_locked = popup<PopupWindowWithDismissButton>("Popup_Board_Locked");
		var pay_unlock = popup<PopupWindowPayToUnlockPuzzle>("Popup_Pay_To_Unlock");
		set(pay_unlock.GetComponent<PopupWindowPayToUnlockPuzzle>(), "m_popup_window_insufficient_dd", buy_dozer_dollars_popup);
		var locked = popup<PopupWindowTimerPuzzleLocked>("Popup_Timer_Locked");
		set(locked.GetComponent<PopupWindowTimerPuzzleLocked>(), "pay_to_unlock_popup", pay_unlock);
		var pay_spawn = popup<PopupWindowPayToSpawnPuzzlePiece>("Popup_Pay_To_Spawn");
		set(pay_spawn.GetComponent<PopupWindowPayToSpawnPuzzlePiece>(), "m_popup_window_insufficient_dd", buy_dozer_dollars_popup);
		var unlocked = popup<PopupWindowTimerPuzzleUnlocked>("Popup_Timer_Unlocked");
		var unlocked_window = unlocked.GetComponent<PopupWindowTimerPuzzleUnlocked>();
		set(unlocked_window, "m_popup_window_pay_to_spawn_puzzle", pay_spawn);
		// The timer and the spawn-now (yes) button hide with their parents once no piece is left to spawn.
		var timer = placeholder("m_timer_parent_gameobject", unlocked.transform);
		set(unlocked_window, "m_timer_parent_gameobject", timer);
		set(unlocked_window, "m_timer_textmesh", placeholder("m_timer_textmesh", timer.transform).AddComponent<TextMesh>());
		var spawn_now = placeholder("m_spawn_now_button_setup_parent_gameobject", unlocked.transform);
		set(unlocked_window, "m_spawn_now_button_setup_parent_gameobject", spawn_now);
		set(unlocked_window, "m_yes_button_collider", placeholder("m_yes_button_collider", spawn_now.transform));
		// A landing ride piece kicks the prizes near it toward the front edge.
		point("ExplodeTargetForTrinkets", new Vector3(0f, 0.2f, State.in_bounds_min_z));

		var boards = new PuzzleBoard[PUZZLE_BOARDS.Length];
		for (int b = 0; b < boards.Length; b++)
		{
			bool timed = b >= PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX;
			var go = new GameObject(PUZZLE_BOARDS[b] + "_Board");
			go.transform.parent = screen.transform;
			if (timed) set(go.AddComponent<PuzzleTimer>(), "m_player_pref_key", PUZZLE_BOARDS[b] + "_timer");
			var board = timed ? go.AddComponent<PuzzleBoardWithTimer>() : go.AddComponent<PuzzleBoard>();
			board.m_puzzle_board_id = b;
			set(board, "m_display_name", PUZZLE_BOARDS[b]);
			board.m_coin_reward = 50;
			board.m_xp_reward = 20;
			board.m_dozer_dollar_reward = 5;
			var glow = placeholder("Glow_" + PUZZLE_BOARDS[b], screen.transform);
			glow.AddComponent<GlowPulse>();
			set(board, "m_my_button_open", placeholder("Open_" + PUZZLE_BOARDS[b], glow.transform));
			set(board, "m_completion_text", placeholder("Percent_" + PUZZLE_BOARDS[b], glow.transform).AddComponent<TextMesh>());
			var sub = placeholder("SubPuzzle_" + PUZZLE_BOARDS[b], sub_parent).AddComponent<SubPuzzle>();
			set(board, "m_sub_puzzle", sub);
			set(board, "m_my_button_close", placeholder("Close_" + PUZZLE_BOARDS[b], sub.transform));
			set(board, "m_popup_window_piece_collected", collected);
			set(board, "m_popup_window_piece_uncollected", uncollected);
			set(board, "m_popup_window_puzzle_locked", timed ? locked : board_locked);
			set(board, "m_popup_window_puzzle_unlocked", unlocked);
			if (b == PuzzleManager.RIDE_PUZZLE_INDEX)
			{
				set(board, "m_spawns_ride_pieces", true);
				set(board, "m_max_tiers", PuzzleManager.RIDE_PUZZLE_MAX_TIERS);
			}
			for (int p = 0; p < 2; p++)
			{
				string name = PUZZLE_BOARDS[b] + "_Piece_" + p;
				var piece = placeholder(name, sub.transform).AddComponent<PuzzlePiece>();
				set(piece, "m_puzzle_id", p);
				set(piece, "m_display_name", name);
				set(piece, "m_my_button", piece.gameObject);
				set(piece, "m_reward_coins", 10);
				set(piece, "m_reward_xp", 5);
				set(piece, "m_bonus_dozer_dollars_first_time_collected", 1);
				set(piece, "m_is_ride_piece", b == PuzzleManager.RIDE_PUZZLE_INDEX);
				set(piece, "m_is_heavy_piece", b == PuzzleManager.RIDE_PUZZLE_INDEX);
				var prize = prefab(placeholder(name + "_Prize", null));
				prize.tag = "Puzzle";
				prize.AddComponent<Rigidbody>();
				prize.AddComponent<BoxCollider>();
				prize.AddComponent<DisplayTransformModifiers>();
				set(piece, "m_my_prefab", prize);
				board.m_puzzle_pieces.Add(piece);
			}
			if (timed)
			{
				board.set_unlock_cost(10 + 5 * (b - PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX));
				((PuzzleBoardWithTimer)board).m_timer_skip_DD_cost = 5;
				set(board, "m_puzzle_to_wake_upon_unlock", board);
				var unlock = go.AddComponent<UnlockConditionDozerDollars>();
				set(unlock, "m_dozer_dollars", board.get_unlock_cost());
				set(unlock, "m_playerpref", "Unlocked_" + PUZZLE_BOARDS[b]);
			}
			boards[b] = board;
		}

		// The prerequisites: another board complete, a level, never, a flag that HorseFrenzy's unlock sets, a paid pref.
		set(boards[PuzzleManager.RIDE_PUZZLE_INDEX].gameObject.AddComponent<PrerequisitePuzzle>(), "m_puzzle_board", new[] { boards[PuzzleManager.COIN_DOZER_PUZZLE_INDEX] });
		set(boards[PuzzleManager.FROG_TOSS_PUZZLE_INDEX].gameObject.AddComponent<PrerequisiteLevel>(), "m_level_requirement", 10);
		var horse = boards[PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX];
		horse.gameObject.AddComponent<PrerequisiteNever>();
		var flag = boards[PuzzleManager.PRIZE_CLAW_PUZZLE_INDEX].gameObject.AddComponent<PrerequisiteUnlockFlag>();
		set(boards[PuzzleManager.PRIZE_CLAW_PUZZLE_INDEX].gameObject.AddComponent<PrerequisiteLevel>(), "m_level_requirement", 15);
		var paid = boards[PuzzleManager.PAPLINKO_PUZZLE_INDEX].gameObject.AddComponent<PrerequisiteDozerDollars>();
		set(paid, "m_dozer_dollars", 20);
		set(paid, "m_playerpref", "Paid_Paplinko");
		set(boards[PuzzleManager.NORTH_A_PUZZLE_INDEX].gameObject.AddComponent<PrerequisitePuzzle>(), "m_puzzle_board", new[] { boards[PuzzleManager.RIDE_PUZZLE_INDEX] });

		// HorseFrenzy's unlock callbacks: its lock sign hides, PrizeClaw's flag follows it, its timer updates.
		var callbacks = placeholder("Lock_HorseFrenzy", screen.transform);
		callbacks.AddComponent<PuzzleUnlockCallbackDisableObject>();
		set(callbacks.AddComponent<PuzzleUnlockCallbackPrereqFlag>(), "m_prerequisite_unlock_flag", flag);
		set(callbacks.AddComponent<PuzzleUnlockCallbackUpdateTimer>(), "m_puzzle_board_with_timer", horse);
		set(horse, "m_unlock_callbacks", new PuzzleUnlockCallback[] { callbacks.GetComponent<PuzzleUnlockCallback>() });
		horse.m_scrolling_border_to_enable = 0;
		set(manager, "m_puzzle_boards", boards);
	}

	/// <summary>The piece popups show the piece's prize turning.</summary>
	static GameObject turning(GameObject popup)
	{
		placeholder(popup.name + "_Turning", popup.transform).AddComponent<RotatingObject>();
		return Engine.prefab(popup);
	}
}
