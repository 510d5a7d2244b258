/*
 * Holds the game's global player state and tuning tables as statics, and persists coins, dozer
 * dollars and a few flags through PlayerPrefs. Awake registers the instance and hooks the
 * SessionManager pause, resume and quit events. awake_state then reads the bonus indexes, marks a
 * new player when no logoff_time key exists, and loads the cached values. After that, start_state
 * loads the coin total and sets m_loaded_data. Bonus indexes read from PlayerPrefs select entries
 * in ten-entry tables, and two of those tables are picked per A/B case from CaseStudyManager.
 * Pausing saves coins and dozer dollars and reports coin totals to FlurryData.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class State : MonoBehaviour 
{
// Player Stats
	public static int player_coins = 0;
	private static int player_gift_coins = 0;

	/// <summary>
	/// This default of 5 is also the fallback passed to PlayerPrefs in load_dozer_dollars, so a
	/// player with no saved total starts with 5 dozer dollars.
	/// </summary>
	private static int m_dozer_dollars = 5;

	public static int device_generation = 2;
	public static float game_volume = 7f;
	public static bool paused = false;
	public static float unpaused_game_speed = 1.0f;
	public static bool is_new_player = false;
	public static bool banner_was_loaded = false;
	public static bool is_first_app_session = false;

        // game boundaries
	public static float in_bounds_min_x = -1.3f;
	public static float out_of_bounds_min_x = 1.3f;
	public static float in_bounds_min_y = -0.5f;
	public static float out_of_bounds_min_y = 1.5f;
	public static float in_bounds_min_z = -2.4f;
	public static float out_of_bounds_min_z = 1.6f;

// Paint Shop and Upgrades
	public static TapjoyScript tapjoy_script;
	
	//Coin Regen
	public static int coin_regen_bonus_index = 0;
	public static int[] BONUS_ONLINE_SECONDS_PER_COIN = new int[10] {30, 26, 25, 24, 23, 22, 21, 20, 19, 18};

	//Cars
	public static int cars_collection_bonus_index = 0;

	/// <summary>
	/// Filled lazily on the first read from one of the two A/B tables below. It stays empty until
	/// then, and get_bonus_offline_minutes_per_coin treats empty as not yet loaded.
	/// </summary>
	private static List<float> m_bonus_offline_regen_rate = new List<float>();
	/// <summary>
	/// Case A table, used when the case value matches OFFLINE_REGEN_A_PARAM_VALUE and also as the
	/// fallback for an unrecognised value.
	/// </summary>
	private static float[] BONUS_OFFLINE_REGEN_RATE_AB_TEST_9 = new float[]
		{9f, 8f, 7f, 6f, 5f, 4f, 3f, 2.5f, 2f, 1.5f};

	/// <summary>
	/// Case B table, used only when CaseStudyManager returns OFFLINE_REGEN_B_PARAM_VALUE.
	/// </summary>
	private static float[] BONUS_OFFLINE_REGEN_RATE_AB_TEST_6 = new float[]
		{6f, 5.5f, 5f, 4.5f, 4f, 3.5f, 3f, 2.5f, 2f, 1.5f};

	//Bonus Barrier Duration
	public static int coin_walls_bonus_index = 0;
	public static int[] BONUS_BARRIER_DURATION = new int[10] {19, 21, 22, 23, 24, 25, 26, 27, 30, 31};
	
	//Special Coin Value
	public static int special_coin_value_bonus_index = 0;
	//Combos
	public static int[] BONUS_RED_COIN_VALUE_INCREASE = new int[10] {0, 1, 2, 2, 3, 3, 5, 5, 5, 6};
	public static int[] BONUS_BLUE_COIN_VALUE_INCREASE = new int[10] {0, 1, 1, 2, 2, 3, 3, 4, 5, 6};
	public static int[] BONUS_LIGHTBLUE_COIN_VALUE_INCREASE = new int[10] {0, 1, 1, 2, 2, 3, 3, 4, 5, 6};
	public static int[] BONUS_SILVER_COIN_VALUE_INCREASE = new int[10] {0, 1, 1, 1, 1, 2, 3, 4, 4, 5};
	public static int[] BONUS_GIANT_COIN_VALUE_INCREASE = new int[10] {0, 2, 3, 3, 4, 4, 5, 6, 7, 8};
	public static int[] BONUS_XP_COIN_VALUE_INCREASE = new int[10] {0, 1, 1, 1, 1, 2, 2, 3, 3, 4};
	public static int[] BONUS_GC_COIN_VALUE_INCREASE = new int[10] {0, 1, 1, 1, 1, 2, 2, 3, 3, 4};
	//XP Coins
	public static float xp_bonus_index = 0;
	public static int[] XP_BONUS_FOR_PRIZES_AND_SP_COINS = new int[10] {0, 2, 4, 5, 6, 7, 10, 13, 15, 18};
	
	// special coins
	public static int drop_frequency_bonus_index = 0;
	public static int[] BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER = new int[10] {0, 5, 7, 8, 9, 10, 11, 15, 16, 17};
	
	// whistles
	public static int save_from_sides_bonus_index = 0;
	public static int bonus_save_prize_from_side_chance = 1;
	public static float[] BONUS_SAVE_COINS_FROM_SIDE_CHANCE = new float[10] {0.0f, 0.0f, 0.15f, 0.20f, 0.25f, 0.35f, 0.45f, 0.55f, 0.6f, 0.65f};
	// yoyos
	public static int regen_limit_bonus_index = 0;
	/// <summary>
	/// Lazily filled copy of one of the two regen limit tables below, indexed by
	/// regen_limit_bonus_index. Empty means not yet loaded.
	/// </summary>
	private static List<int> m_coin_regen_limit_from_prizes = new List<int>();
	/// <summary>
	/// Case A regen limits, also the fallback when the case value is unrecognised.
	/// </summary>
	private static int[] BONUS_COIN_REGEN_LIMIT_AB_TEST_45 = new int[10] {45, 50, 55, 60, 65, 70, 75, 85, 90, 100};
	private static int[] BONUS_COIN_REGEN_LIMIT_AB_TEST_40 = new int[10] {40, 45, 50, 55, 60, 65, 70, 80, 85, 95};

		// there will be 10 tiers of total players
	public static int coin_shower_bonus_index = 0;
	public static int[] BONUS_COIN_SHOWER_AMOUNT = new int[10] {8, 10, 11, 12, 13, 14, 15, 17, 18, 19};
	
	/// <summary>
	/// Recomputed from zero in Set_All_Bonus_Indexes as the number of bonus indexes above zero.
	/// Which indexes count depends on the platform.
	/// </summary>
	public static int initial_bonuses_unlocked = 0;

	public static int giant_coin_prize_bonus_index = 0;
	public static int[] GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER = new int[10] {0, 5, 6, 7, 8, 9, 10, 12, 13, 14};
	public static int[] CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN = new int[10] {0, 40, 50, 60, 70, 80, 90, 100, 100, 100};

	public static int silver_coin_collection_bonus_index = 0;
	public static int[] CHANCE_TO_CHANGE_TO_SILVER = new int[10] {0, 3, 5, 7, 8, 9, 10, 12, 14, 15};

	/// <summary>
	/// Set only at the end of SetStartingPlayerCoins. save refuses to write until it is true, so a
	/// pause before start_state cannot replace the stored coin total with the in-memory 0.
	/// </summary>
	public static bool m_loaded_data = false;

	/// <summary>
	/// The index comes from the puppies_cbonus pref and must lie in 0..9, the range of the table.
	/// </summary>
	public static int Get_Chance_To_Change_To_Silver()
	{
		return CHANCE_TO_CHANGE_TO_SILVER[silver_coin_collection_bonus_index];
	}

// Script linking and singleton-ish stuff
	public static sGame sgame_script;
	public static Menus menus_script;
	public static Options options_script;
	public static Sound sound_script;
	public static Pan_Player pan_player_script;
	public static Pan_Carnie pan_carnie_script;
	public static Spawner spawner_script;
	public static CollectionsManager collections_manager_script;
	public static WelcomeScreen welcome_screen_script;
	public static Progression progression_script;
	public static InAppPurchasing IAP_script;
	public static TutorialPopup tutorial_popup_script;
	public static CrossPromo cross_promo_script;
	public static ShakeTutorial shake_tutorial_script;
	public static PuzzleManager puzzle_manager_script;
	public static PuzzleScreen puzzle_screen_script;
	public static DozerDollarScreen dozer_dollar_screen_script;
	public static PopupHelper popup_helper_script;
	public static GameCenterScript game_center_script;
	public static CoinDropTracker coin_drop_tracker_script;
	public static PopupWindowManager popup_window_manager;

	public static State state_script;
	public static AdSystem ad_system_script;
	public static CaseStudyManager case_study_manager_script;
	public static AdMobScript admob_script;
	public static MoreGamesScreenBehavior more_games_screen_script;
	public static LevelBonusManager level_bonus_manager_script;

        /// <summary>
        /// Each persisted value has a matching m_loaded_ flag. Loaders set the flag once and log on
        /// a second load, and savers refuse to write before it is set, so in-memory defaults never
        /// replace a stored value.
        /// </summary>
        private static bool m_dozer_dollars_unlocked = false;
	private static bool m_loaded_dozer_dollars_unlocked = false;
	private static bool m_loaded_dozer_dollars = false;

	private static bool m_player_spending_quota_complete = false;
	private static bool m_loaded_player_spending_quota_complete = false;

	/// <summary>
	/// Only registers this instance and the static session handlers. These handlers are added each
	/// time a State component wakes, and nothing here removes them.
	/// </summary>
	public void Awake()
	{
		state_script = this;
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_quit_event += on_application_quit;
	}

	private void validity_checks()
	{
	}

	/// <summary>
	/// Bonus indexes are read first, then the new-player check, then the cached loads. A missing
	/// logoff_time key is taken as a first launch: both new-player flags are raised and Spawner
	/// does its first-time setup before anything is loaded.
	/// </summary>
	public void awake_state()
    {
		validity_checks();

		Set_All_Bonus_Indexes();

		if (!PlayerPrefs.HasKey("logoff_time"))
		{
			is_new_player = true;
			is_first_app_session = true;

			Spawner.setup_first_time_playing();
		}

		load_state();
	}

	/// <summary>
	/// Kept separate from awake_state, so coins and m_loaded_data are set only when start_state
	/// runs.
	/// </summary>
	public void start_state()
	{
		SetStartingPlayerCoins();
	}

	/// <summary>
	/// Each loader is guarded by its own loaded flag, so a second call logs errors but keeps the
	/// in-memory values.
	/// </summary>
	public void load_state()
	{	
		load_dozer_dollars();
		load_dozer_dollars_unlocked();
		load_spending_quota_complete();
	}

	public static DozerDollarsResourceBar dozer_dollar_resource_bar_script;

	/// <summary>
	/// The platform-based default applies only when total_coins is absent, and it is written to
	/// PlayerPrefs at once, so later launches read the saved total. Example: a non-pro AMAZON
	/// install with no save gets 40. A non-pro FREE install takes the case study amount when
	/// case_study_manager_script is set, and 45 otherwise.
	/// </summary>
	public void SetStartingPlayerCoins()
	{
		int starting_coins = 45;
		if (Platforms.platform == Platform.AMAZON)
		{
			if (Platforms.isPro)
				starting_coins = 75;
			else
				starting_coins = 40;
		}
		else if (Platforms.platform == Platform.FREE)
		{
            if (Platforms.isPro)
            {
                starting_coins = 100;
            }
            else if (case_study_manager_script)
            {
                starting_coins = case_study_manager_script.get_starting_coins_amount_case_study();
            }
		}
		else if (Platforms.platform == Platform.GOOGLE)
		{
			starting_coins = 45;
		}
		else
		{
			// An unknown platform logs an error and keeps the 45 default.
			Debug.LogError("Could not find platform.");
		}

		if (!PlayerPrefs.HasKey("total_coins"))
		{
			PlayerPrefs.SetInt("total_coins", starting_coins);
		}

		// The fallback here does not take effect, because the key was just written when it was
		// missing.
		player_coins = PlayerPrefs.GetInt("total_coins", starting_coins);

		// Both the starting and ending FlurryData baselines begin at the same loaded balance.
		FlurryData.register_starting_coins(player_coins);
		FlurryData.register_ending_coins(player_coins);

		m_loaded_data = true;
	}

	/// <summary>
	/// Adds the prize-tier limit from the A/B table to the level bonus, and the sum is cast to int.
	/// Example: case A at index 2 gives 55 plus the LevelBonusManager bonus.
	/// level_bonus_manager_script and case_study_manager_script must be set.
	/// </summary>
	public int get_regen_limit()
	{
		return (int)(get_coin_regen_limit_from_prizes() + level_bonus_manager_script.get_regen_limit_bonus());
	}

	/// <summary>
	/// Loads the A/B table on the first call, then indexes it by coin_regen_bonus_index. Example:
	/// case B at index 3 returns 4.5.
	/// </summary>
	public static float get_bonus_offline_minutes_per_coin()
	{
		if (m_bonus_offline_regen_rate == null || m_bonus_offline_regen_rate.Count == 0)
		{
			load_bonus_offline_regen_rate();
		}
		return m_bonus_offline_regen_rate[coin_regen_bonus_index];
	}

	/// <summary>
	/// Requires case_study_manager_script and a non-null selection. An unrecognised value is logged
	/// but still falls back to the case A table, so the cache is filled either way.
	/// </summary>
	private static void load_bonus_offline_regen_rate()
	{
		string parameter_selection =
			case_study_manager_script.get_offline_regen_ab_case_selected();
		float[] selected = BONUS_OFFLINE_REGEN_RATE_AB_TEST_9;
		if (parameter_selection.Equals(CaseStudyManager.OFFLINE_REGEN_B_PARAM_VALUE))
		{
			selected = BONUS_OFFLINE_REGEN_RATE_AB_TEST_6;
		}
		else if (!parameter_selection.Equals(CaseStudyManager.OFFLINE_REGEN_A_PARAM_VALUE))
		{
			Debug.LogError("Offline Regen AB Test, Invalid Parameter: " + parameter_selection);
		}
		m_bonus_offline_regen_rate = new List<float>(selected);
	}

	/// <summary>
	/// Same lazy pattern as the offline rate. Example: case B at regen_limit_bonus_index 7 returns
	/// 80, cast to float.
	/// </summary>
	public static float get_coin_regen_limit_from_prizes()
	{
		if (m_coin_regen_limit_from_prizes == null || m_coin_regen_limit_from_prizes.Count == 0)
		{
			load_coin_regen_limit_from_prizes();
		}
		return m_coin_regen_limit_from_prizes[regen_limit_bonus_index];
	}

	/// <summary>
	/// Case B is chosen only on LEVEL_BONUS_REGEN_LIMIT_B_PARAM_VALUE. Any other value falls back
	/// to case A, and values that are not the A value are logged.
	/// </summary>
	private static void load_coin_regen_limit_from_prizes()
	{
		string parameter_selection =
			case_study_manager_script.get_regen_limit_ab_case_selected();
		int[] selected = BONUS_COIN_REGEN_LIMIT_AB_TEST_45;
		if (parameter_selection.Equals(CaseStudyManager.LEVEL_BONUS_REGEN_LIMIT_B_PARAM_VALUE))
		{
			selected = BONUS_COIN_REGEN_LIMIT_AB_TEST_40;
		}
		else if (!parameter_selection.Equals(CaseStudyManager.LEVEL_BONUS_REGEN_LIMIT_A_PARAM_VALUE))
		{
			Debug.LogError("Regen Limit AB Test, Invalid Parameter: " + parameter_selection);
		}
		m_coin_regen_limit_from_prizes = new List<int>(selected);
	}

	/// <summary>
	/// xp_bonus_index is stored as a float, so it is cast back to int before indexing.
	/// Set_Current_XP_Bonus_Value only ever assigns whole numbers from an int pref.
	/// </summary>
	public static int Get_XP_Bonus()
	{
		return XP_BONUS_FOR_PRIZES_AND_SP_COINS[(int)xp_bonus_index];
	}

	/// <summary>
	/// Each of these setters copies one saved tier from its own PlayerPrefs key and defaults to 0
	/// when the key is absent. Callers rely on stored tiers staying within 0..9.
	/// </summary>
	public static void Set_Coin_Regeneration_Index()
	{
		coin_regen_bonus_index = PlayerPrefs.GetInt("bears_cbonus", 0);
	}

	public static void Set_Current_Barrier_Duration_Index()
	{
		coin_walls_bonus_index = PlayerPrefs.GetInt("dice_cbonus", 0);
	}

	public static void Set_Current_Special_Coin_Value_Index()
	{
		special_coin_value_bonus_index = PlayerPrefs.GetInt("gems_cbonus", 0);
	}

	public static void Set_Current_Drop_Frequency_Index()
	{
		drop_frequency_bonus_index = PlayerPrefs.GetInt("hearts_cbonus", 0);
	}

	public static void Set_Current_Chance_To_Save_Index()
	{
		save_from_sides_bonus_index = PlayerPrefs.GetInt("whistles_cbonus", 0);
	}

	/// <summary>
	/// This one sets regen_limit_bonus_index from yoyos_cbonus. It is distinct from
	/// Set_Coin_Regeneration_Index, which sets coin_regen_bonus_index.
	/// </summary>
	public static void Set_Current_Coin_Regeneration_Index()
	{
		regen_limit_bonus_index = PlayerPrefs.GetInt("yoyos_cbonus", 0);
	}

	public static void Set_Current_Coin_Shower_Index()
	{
		coin_shower_bonus_index = PlayerPrefs.GetInt("umbrellas_cbonus", 0);
	}

	public static void Set_Current_XP_Bonus_Value()
	{
		xp_bonus_index = PlayerPrefs.GetInt("sunglasses_cbonus", 0);
	}

	public static void Set_Giant_Coin_Prize_Bonus_Value()
	{
		giant_coin_prize_bonus_index = PlayerPrefs.GetInt("fish_cbonus", 0);
	}

	public static void Set_Bonus_Coin_Chance_Bonus_Value()
	{
		silver_coin_collection_bonus_index = PlayerPrefs.GetInt("puppies_cbonus", 0);
	}

	public static void Set_Cars_Bonus_Value()
	{
		cars_collection_bonus_index = PlayerPrefs.GetInt("cars_cbonus", 0);
	}

	/// <summary>
	/// Refreshes the indexes, then recounts initial_bonuses_unlocked from zero, so repeated calls
	/// do not accumulate. Seven indexes count on every platform. GOOGLE and FREE add XP and giant
	/// coin, and AMAZON adds cars. Example: on AMAZON with regen tier 2, cars tier 1 and every
	/// other index 0, the count is 2.
	/// </summary>
	public static void Set_All_Bonus_Indexes()
	{
		Set_Coin_Regeneration_Index();
		Set_Current_Barrier_Duration_Index();
		Set_Current_Special_Coin_Value_Index();
		Set_Current_Drop_Frequency_Index();
		Set_Current_Chance_To_Save_Index();
		Set_Current_Coin_Regeneration_Index();
		Set_Current_Coin_Shower_Index();
		Set_Current_XP_Bonus_Value();
		Set_Giant_Coin_Prize_Bonus_Value();
		Set_Bonus_Coin_Chance_Bonus_Value();
		Set_Cars_Bonus_Value();
		
		initial_bonuses_unlocked = 0;
		
		if (coin_regen_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		if (coin_walls_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		if (special_coin_value_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		if (drop_frequency_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		
		if (save_from_sides_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		
		
		if (regen_limit_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}
		if (coin_shower_bonus_index > 0)
		{
			initial_bonuses_unlocked++;
		}

		if (Platforms.platform == Platform.GOOGLE || Platforms.platform == Platform.FREE)
		{	
			// drop_frequency_bonus_index is counted once, above.
			if (xp_bonus_index > 0)
			{
				initial_bonuses_unlocked++;
			}
			if (giant_coin_prize_bonus_index > 0)
			{
				initial_bonuses_unlocked++;
			}
		}
		else if (Platforms.platform == Platform.AMAZON)
		{
			if (cars_collection_bonus_index > 0)
			{
				initial_bonuses_unlocked++;
			}
		}
		else
		{
			// An unrecognised platform counts only the seven shared indexes.
			Debug.Log("Could not find platform.");
		}
	}

	/// <summary>
	/// Saves on every pause, but sends the ending-coins event only when SessionManager reports that
	/// the session is ending.
	/// </summary>
	private static void on_application_pause(bool session_ending)
	{
		save();
		if (session_ending)
		{
			log_flurry_event_ending_coins();
		}
	}

	/// <summary>
	/// A new session resets both FlurryData coin baselines to the current balance and clears
	/// is_new_player, so only the first session counts as new.
	/// </summary>
	private static void on_application_resume(bool start_new_session)
	{
		if (start_new_session)
		{
			FlurryData.register_starting_coins(State.player_coins);
			FlurryData.register_ending_coins(State.player_coins);
			State.is_new_player = false;
		}
	}
	
	private static void on_application_quit()
	{
		log_flurry_event_ending_coins();
	}

	/// <summary>
	/// Writes coins and dozer dollars together. The m_loaded_data guard covers both, even though
	/// dozer dollars have their own loaded flag.
	/// </summary>
	private static void save()
	{
		if (!m_loaded_data)
		{
			Debug.LogError("State: attempting to save unloaded data");
			return;
		}
		PlayerPrefs.SetInt("total_coins", player_coins);
		PlayerPrefs.SetInt("total_dozer_dollars", m_dozer_dollars);
	}

	/// <summary>
	/// Loads from PlayerPrefs on the first call and returns the cached flag after that.
	/// </summary>
	public static bool is_dozer_dollars_unlocked()
	{
		if (m_loaded_dozer_dollars_unlocked)
		{
			return m_dozer_dollars_unlocked;
		}
        	return load_dozer_dollars_unlocked();
	}

	/// <summary>
	/// If called before the flag is loaded, the save is refused and a later load replaces the
	/// in-memory value with the stored one.
	/// </summary>
	public static void set_dozer_dollars_unlocked(bool on)
	{
		m_dozer_dollars_unlocked = on;
		save_dozer_dollar_unlocked();
	}

	public static bool load_dozer_dollars_unlocked()
	{
		if (m_loaded_dozer_dollars_unlocked)
		{
			Debug.LogError("State: Trying to load m_dozer_dollars_unlocked more than once");
			return m_dozer_dollars_unlocked;
		}
		// Stored as 1 for true. Any other stored number reads as false.
		m_dozer_dollars_unlocked = PlayerPrefs.GetInt("dozer_dollars_unlocked", 0) == 1;
		m_loaded_dozer_dollars_unlocked = true;
		return m_dozer_dollars_unlocked;
	}

	public static void save_dozer_dollar_unlocked()
	{
		if (!m_loaded_dozer_dollars_unlocked)
		{
			Debug.LogError("State: Trying to save m_dozer_dollars_unlocked before load");
			return;
		}
		PlayerPrefs.SetInt("dozer_dollars_unlocked", m_dozer_dollars_unlocked ? 1 : 0);
	}

	/// <summary>
	/// A zero or negative cost returns false after logging. An unloaded balance is loaded before
	/// the comparison.
	/// </summary>
	public static bool has_enough_dozer_dollars(int cost)
	{
		if (cost <= 0)
		{
			Debug.LogError("State: Negative Cost");
			return false;
		}
		if (!m_loaded_dozer_dollars)
		{
			Debug.LogError("State: trying to access unloaded data");
			load_dozer_dollars();
		}
		return get_dozer_dollars() >= cost;
	}

	/// <summary>
	/// The first access loads and returns the stored total, or 5 when nothing is saved.
	/// </summary>
	public static int get_dozer_dollars()
	{
		if (!m_loaded_dozer_dollars)
		{
			Debug.LogError("State: Trying to get m_dozer_dollars before load");
			return load_dozer_dollars();
		}
		return m_dozer_dollars;
	}

	/// <summary>
	/// The balance is lowered only when it covers the cost. The new total is then saved, the
	/// resource bar is redrawn, and FlurryData receives the totals after and before, e.g. spending
	/// 5 from 12 reports 7 and 12. dozer_dollar_resource_bar_script must be set.
	/// </summary>
	public static void spend_dozer_dollars(int cost, string transaction_name)
	{
		if (cost <= 0)
		{
			Debug.LogError("State: Negative Cost--->" + cost);
			return;
		}
		if (!m_loaded_dozer_dollars)
		{
			Debug.LogError("State: Trying to spend dozer dollars before load");
			load_dozer_dollars();
		}
		if (has_enough_dozer_dollars(cost))
		{
			m_dozer_dollars -= cost;
			save_dozer_dollars();
			update_dozer_dollar_text();
			log_flurry_event_dozer_dollar_total_changed(m_dozer_dollars, m_dozer_dollars + cost, transaction_name);
		}
		else
		{
			Debug.LogError("State: Trying to spend DD I don't have");
		}
	}

	/// <summary>
	/// The total is saved, redrawn and logged as after and before, e.g. adding 3 to 5 reports 8 and
	/// 5. If dozer dollars are still locked, the collections manager is told. The popup and sound
	/// run only when popup_helper_script is set, and sound_script must then be set too.
	/// </summary>
	public static void add_dozer_dollars(int dollars, string transaction_name)
	{
		if (dollars <= 0)
		{
			Debug.LogError("State: Trying to add--->" + dollars);
			return;
		}
		if (!m_loaded_dozer_dollars)
		{
			Debug.LogError("State: Trying to add dozer dollars before load");
			load_dozer_dollars();
		}
		m_dozer_dollars += dollars;
		save_dozer_dollars();
		update_dozer_dollar_text();
		log_flurry_event_dozer_dollar_total_changed(m_dozer_dollars, m_dozer_dollars - dollars, transaction_name);
		if (!is_dozer_dollars_unlocked())
		{
			if (collections_manager_script)
			{
				collections_manager_script.unlocked_dozer_dollars();
			}
		}

		// Show the reward notification
		if (popup_helper_script)
		{
			popup_helper_script.show_dozer_dollar_popup();
			sound_script.play_character_sfx("prize_recieved");
		}
	}

	/// <summary>
	/// Instance wrapper around the static add, with the transaction tagged as Notifications.
	/// </summary>
	public void notifications_add_dozer_dollars(int dollars)
	{
		add_dozer_dollars(dollars, "Notifications");
	}

	/// <summary>
	/// Requires dozer_dollar_resource_bar_script to be assigned before any add or spend.
	/// </summary>
	private static void update_dozer_dollar_text()
	{
		dozer_dollar_resource_bar_script.update_resource_bar();
	}

	/// <summary>
	/// The current in-memory value, 5 unless it was changed earlier, is the default when no total
	/// is stored. A second call logs an error and returns the cached value without rereading.
	/// </summary>
	private static int load_dozer_dollars()
	{
		if (m_loaded_dozer_dollars)
		{
			Debug.LogError("State: Trying to load total_dozer_dollars more than once");
			return m_dozer_dollars;
		}
		m_dozer_dollars = PlayerPrefs.GetInt("total_dozer_dollars", m_dozer_dollars);
		m_loaded_dozer_dollars = true;
		return m_dozer_dollars;
	}
	
	private static void save_dozer_dollars()
	{
		if (!m_loaded_dozer_dollars)
		{
			Debug.LogError("State: Trying to save total_dozer_dollars before load");
			return;
		}
		PlayerPrefs.SetInt("total_dozer_dollars", m_dozer_dollars);
	}

	/// <summary>
	/// Loads on first access after logging, so callers always get the stored flag rather than the
	/// false default.
	/// </summary>
	public static bool get_spending_quota_complete()
	{
		if (!m_loaded_player_spending_quota_complete)
		{
			Debug.LogError("Trying to get m_player_spending_quota_complete without calling load first");
			load_spending_quota_complete();
		}
		return m_player_spending_quota_complete;
	}

	private static void save_spending_quota_complete()
	{
		if (!m_loaded_player_spending_quota_complete)
		{
			Debug.LogError("Trying to save m_player_spending_quota_complete without calling load first");
			return;
		}
		PlayerPrefs.SetInt("SpendingQuota", m_player_spending_quota_complete ? 1 : 0);
	}

	/// <summary>
	/// The loaded flag is set before reading, so a later save is allowed even when the key was
	/// absent and false was read.
	/// </summary>
	private static void load_spending_quota_complete()
	{
		if (m_loaded_player_spending_quota_complete)
		{
			Debug.LogError("Trying to load m_player_spending_quota_complete more than once");
			return;
		}
		m_loaded_player_spending_quota_complete = true;
		m_player_spending_quota_complete = PlayerPrefs.GetInt("SpendingQuota", 0) == 1;
	}

	/// <summary>
	/// One-way switch: nothing here sets the flag back to false.
	/// </summary>
	public static void set_spending_quota_complete()
	{
		m_player_spending_quota_complete = true;
		save_spending_quota_complete();
	}
	
	/// <summary>
	/// Sends the current coins beside the value stored by the previous call, or -1 if there was
	/// none. It then stores the current coins for the next comparison.
	/// </summary>
	public static void log_flurry_event_starting_coins()
	{
		int prev_starting_coins = PlayerPrefs.GetInt("Stats::StartingCoins", -1);
		FlurryData.send_flurry_event(
			"Stats::StartingCoins",
			"StartingCoins",
			player_coins.ToString(),
			"xStartingCoins",
			prev_starting_coins.ToString());
		PlayerPrefs.SetInt("Stats::StartingCoins", player_coins);
	}

	/// <summary>
	/// Same pattern as the starting-coins event, under its own key, so the two histories stay
	/// separate.
	/// </summary>
	private static void log_flurry_event_ending_coins()
	{
		int prev_ending_coins = PlayerPrefs.GetInt("Stats::EndingCoins", -1);
		FlurryData.send_flurry_event(
			"Stats::EndingCoins",
			"EndingCoins",
			player_coins.ToString(),
			"xEndingCoins",
			prev_ending_coins.ToString());
		PlayerPrefs.SetInt("Stats::EndingCoins", player_coins);
	}

	/// <summary>
	/// During the first app session the previous level is reported as -1, whatever the caller
	/// passed.
	/// </summary>
	public static void log_flurry_event_new_level(int current_level, int old_current_level)
	{
		if (is_first_app_session)
		{
			old_current_level = -1;
		}
		FlurryData.send_flurry_event("Stats::NewLevel", "NewLevel", current_level.ToString(), "xNewLevel", old_current_level.ToString());
	}

	public static void log_flurry_event_dozer_dollar_total_changed(int dd_after_spending, int dd_before_spending, string transaction)
	{
		FlurryData.send_flurry_event(
			"Stats::DozerDollars",
			"DozerDollars",
			dd_after_spending.ToString(),
			"xDozerDollars",
			dd_before_spending.ToString(),
			"Transaction",
			transaction);
	}

	/// <summary>
	/// The counts are only read here, so they reflect whatever was stored before the call. Previous
	/// values are derived by subtracting one. Example: with IAP::TotalCoins at 3 and an item name
	/// containing Coins, it reports 3 and 2; otherwise it reports 3 and 3. progression_script must
	/// be set.
	/// </summary>
	public static void log_flurry_event_purchase_successful(string item_name)
	{
		if (string.IsNullOrEmpty(item_name))
		{
			Debug.Log("item_name IsNullOrEmpty");
			return;
		}
		int coin_purchase_total = PlayerPrefs.GetInt("IAP::TotalCoins", 0);
		bool bought_coins = item_name.Contains("Coins");
		int prev_coin_purchase_total = coin_purchase_total - (bought_coins ? 1 : 0);
		FlurryData.send_flurry_event(
			"Monetize::PurchaseSuccessful_" + item_name,
			"Coins",
			player_coins.ToString(),
			"DozerDollars",
			m_dozer_dollars.ToString(),
			"Level",
			progression_script.get_current_level().ToString(),
			"PrizesSold",
			PlayerPrefs.GetInt(Collection.PLAYER_PREF_PRIZE_SOLD_COUNTER, 0).ToString(),
			"PrizesInCollectionScreenPressed",
			PlayerPrefs.GetInt(CollectionsManager.PLAYER_PREF_PRIZES_TAPPED_COUNTER, 0).ToString(),
			"TimesPurchasingThis",
			(PlayerPrefs.GetInt("IAP::" + item_name, 0)).ToString(),
			"xTimesPurchasingThis",
			(PlayerPrefs.GetInt("IAP::" + item_name, 0) - 1).ToString(),
			"TimesPurchasingCoins",
			PlayerPrefs.GetInt("IAP::TotalCoins", 0).ToString(),
			"xTimesPurchasingCoins",
			prev_coin_purchase_total.ToString(),
			"TimesPurchasingDDs",
			PlayerPrefs.GetInt("IAP::TotalDozerDollars", 0).ToString()
			);
	}

	/// <summary>
	/// Spaces are stripped for the event name, e.g. Red Car becomes Puzzle::Completed_RedCarPuzzle.
	/// The event is skipped when collections_manager_script is absent, and progression_script must
	/// be set.
	/// </summary>
	public static void log_flurry_event_completed_puzzle_board(string puzzle_name, int old_level, int old_total_coins)
	{
		if (string.IsNullOrEmpty(puzzle_name))
		{
			Debug.Log("puzzle_name IsNullOrEmpty");
			return;
		}
		if (!collections_manager_script)
		{
			return;
		}
	
        FlurryData.send_flurry_event(
            "Puzzle::Completed_" + puzzle_name.Replace(" ", string.Empty) + "Puzzle",
            "PreviousLevel",
            old_level.ToString(),
            "NewLevel",
            progression_script.get_current_level().ToString(),
            "TotalCollectionTiers",
            collections_manager_script.number_of_tiers_unlocked().ToString(),
            "Coins",
            old_total_coins.ToString()
		);
	}

	public static int get_player_gift_coin_count()
	{
		return player_gift_coins;
	}

	/// <summary>
	/// Does nothing when pan_player_script is not assigned.
	/// </summary>
	public void update_gift_coin_hud()
	{
		if (pan_player_script)
		{
			pan_player_script.update_ui_gift_coin_amount();
		}
	}
}
