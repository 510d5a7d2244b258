/*
 * Drives the core coin-dropping play. Awake subscribes to session and touch events and registers
 * the instance as State.sgame_script. Start then runs the awake step of the subsystems reached
 * through State, and only after that their start steps, in a fixed order. Each frame it updates
 * the countdown for the next regenerated coin and grants that coin. A touch that ends on a drop
 * location becomes a coin drop, checked against gift coins, player coins and drop indicators. It
 * also keeps the saved version in PlayerPrefs as static flags that other code reads. On pause or
 * quit it saves the logoff time and schedules notifications.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class sGame : MonoBehaviour
{
	#region Versioning
	
	/// <summary>
	/// Saved under the PlayerPrefs key "Version" and compared with the stored value to detect an
	/// update. It is shown with one decimal plus the commit id, giving for example "Version
	/// 5.4.4229".
	/// </summary>
	private const float CURRENT_VERSION = 5.4f;
	/// <summary>
	/// Seconds past the quit time that must pass before a resume within the same session stops the
	/// quitting popup (see on_application_resume).
	/// </summary>
	private const float GAME_EXIT_REQUIRED_TIME_ELAPSED_BEFORE_GAME_RESUMES = 20f;
	
	#endregion
	
	#region Variables

	[SerializeField]
	public ParticleEmitter FX_COIN_SHOP_SPARKLE;
	[SerializeField]
	public Transform TRANS_COIN_SPAWNER;
	[SerializeField] private GameObject m_prefab_gold_coin;
	[SerializeField] private GameObject m_prefab_gold_coin_w_box;
	[SerializeField] private GameObject m_prefab_gift_coin;
	[SerializeField]
	public GameObject OBJ_FLOOR_BUTTON;
	[SerializeField]
	public GameObject OBJ_PLOW;
	/// <summary>
	/// Only touches on one of these objects drop a coin. The floor button and the plow also skip
	/// the minimum-z test in can_user_drop_coin.
	/// </summary>
	[SerializeField]
	public GameObject[] COIN_DROP_LOCATION_OBJECTS;
	[SerializeField]
	public GameObject OBJ_T_TAP_HERE_LARGE;
	/// <summary>
	/// Supplies the drop indicators. Each drop paid with a player coin removes one, and having none
	/// left blocks the drop.
	/// </summary>
	[SerializeField]
	private CoinDropLimiter m_coin_drop_limiter;
	/// <summary>
	/// Shows the seconds until the next regenerated coin. Regenerate_Coins rewrites it every frame
	/// and passes its text to regen_timer_update_event.
	/// </summary>
	[SerializeField]
	public TextMesh TEXT_REGEN_TIMER;
	
	/// <summary>
	/// Moved along x by Setup_Pit_Collider_Position, which start_sgame calls on Android only.
	/// </summary>
	[SerializeField]
	public Transform TRANS_PIT_COLLIDER_LEFT;
	[SerializeField]
	public Transform TRANS_PIT_COLLIDER_RIGHT;
	
	[SerializeField]
	public TutorialPopup S_TUTORIAL_POPUP;

	[SerializeField]
	public TextMesh m_version_textmesh;
	
	// result of can_user_drop_coin()
	private enum CanDropCoinResult {
		CanDropCoin,
		/// <summary>
		/// Only NoCoins leads to the out-of-coins effects and dialog in drop_coin; the other
		/// failures simply return.
		/// </summary>
		NoCoins,
		InvalidTap,
		NoDropIndicators,
	}
	
	/// <summary>
	/// Appended after the version number in both the log line and the version label.
	/// </summary>
	private string m_asset_server_commit_id = "4229";
	
	#region Variables for Flipping Coin Drop Tutorial

	/// <summary>
	/// Counted only when the tap-message case is 1. Once it reaches 10, reshow_tap_button stops
	/// restarting the flashing.
	/// </summary>
	private int m_coins_dropped = 0;
	/// <summary>
	/// Time.time of the last counted drop. A counted drop within 4 seconds of it sets
	/// m_reshow_tap_buttons to false, and nothing in this class sets it back.
	/// </summary>
	private float m_time_last_coin_was_dropped = 0;
	[SerializeField] private ArrowPrompt m_prompt_coin_drop_tip;
	/// <summary>
	/// Counts drops made while 4 or more indicators are in use; on the fourth such drop the tip
	/// arrow appears.
	/// </summary>
	private int m_coin_drop_counter_for_tip = 0;
	
	#endregion
	
	#region Variables for Out of Coins Dialog
	
	[SerializeField] private GameObject m_out_of_coins_dialog;
	/// <summary>
	/// True for OOC_GRACE_PERIOD_TIME seconds after the drop that spends the last coin, so taps
	/// made in that window don't open the out-of-coins dialog.
	/// </summary>
	private bool m_within_ooc_grace_period = false;
	/// <summary>
	/// Only exposed through get_time_to_elapse_until_out_of_coins_popup_displays; nothing in this
	/// class waits on it.
	/// </summary>
	private static float TIME_TO_ELAPSE_UNTIL_OUT_OF_COINS_POPUP_DISPLAYS = 4f;
	private static float OOC_GRACE_PERIOD_TIME = 1f;
	
	#endregion

	#region Variables for Social Screen
	
	[SerializeField] private SocialScreen m_social_screen;
	
	#endregion
	
	/// <summary>
	/// Taps whose z is below this are rejected unless they hit the floor button or the plow. The
	/// test runs on z after Button_Down has adjusted it for the platform.
	/// </summary>
	private float MINIMUM_SPAWN_POSITION_Z = 0.6f;
	
	/// <summary>
	/// Lifts the spawn point 0.5 units above the tapped point.
	/// </summary>
	private static Vector3 COIN_DROP_OFFSET = new Vector3(0f, 0.5f, 0f);
	
	/// <summary>
	/// The whole second last handled by the regen sound or the coin grant. Both share it, so each
	/// fires at most once per second even though Update runs many times per second.
	/// </summary>
	private int m_last_update_time = 0;
	
	/// <summary>
	/// Raised every frame with the timer text. The text is empty when regeneration doesn't apply.
	/// </summary>
	public static event Action<string> regen_timer_update_event;
	
	#endregion
	
	#region Variables for Tap Here Flashing
	
	/// <summary>
	/// Each flashing coroutine reads this at the start of every one-second cycle. Setting it false
	/// ends all of them at their next check.
	/// </summary>
	private bool m_tap_here_flashing_allowed = true;
	/// <summary>
	/// Once false, reshow_tap_button never restarts the flashing.
	/// </summary>
	private bool m_reshow_tap_buttons = true;
	
	#endregion

	#region Variables for Sound Check
	
	/// <summary>
	/// Stays true until the iOS new-player drop tip has been decided once (see
	/// show_drop_coins_faster_tutorial).
	/// </summary>
	private bool m_check_to_show_single_coin_popup = true;
	
	#endregion

	#region Forced Gift Coin Variables
	/// <summary>
	/// z scale forced onto gift coins that the player drops.
	/// </summary>
	private static float FORCED_SPAWN_GIFT_COIN_Z_SCALE = 1.5f;
	#endregion
	
	#region Version Functions
	
	/// <summary>
	/// Static, so the version data loads once per run no matter how many instances exist.
	/// load_version sets it.
	/// </summary>
	private static bool m_loaded_version = false;
	
	// m_previous_version is usually equal to CURRENT_VERSION unless this version is a new one then it will hold the previous 
	// version
	private static float m_previous_version = 0.0f; 
	/// <summary>
	/// True when saved data has no version key but the player isn't new. Cleared when a resume
	/// starts a new session.
	/// </summary>
	private static bool m_first_session_since_versioning = false;
	/// <summary>
	/// True when the saved version is lower than CURRENT_VERSION. Cleared when a resume starts a
	/// new session.
	/// </summary>
	private static bool m_first_session_with_new_update = false;
	#endregion

	#region Methods

	/// <summary>
	/// Registers the instance in State.sgame_script, which lets the static version getters load the
	/// version data on demand.
	/// </summary>
	public void Awake()
	{
		TimeUtility.update_legacy_timestamps();
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_quit_event += on_application_quit;
		InputManager.on_game_object_touched_event += on_touched_event;
		
		State.sgame_script = this;
	}
	
	private void validity_checks() {
	}
	
	// Use this for initialization
	public void Start()
	{
		// Every awake step must finish before any start step runs, so later start steps can rely
		// on the state set up during awake.
		execute_game_awake_functions();
		execute_game_start_functions();
	}
	
	private void execute_game_awake_functions() {
		// State is not the first function to be called in Awake() order, as it determines whether or not this is a new player; 
		// thus we need to bootstrap PlayerPrefs first
		State.state_script.awake_state();
		// Runs after awake_state because load_version reads State.is_new_player.
		awake_sgame();
		State.menus_script.awake_menus();
		State.collections_manager_script.awake_collections_manager();
		State.pan_player_script.awake_pan_player();
		State.progression_script.awake_progression();
		State.IAP_script.awake_iap();
		// WelcomeScreen must be after State because it needs to check if IsNewPlayer
		State.welcome_screen_script.awake_welcome_screen();

		State.spawner_script.awake_spawner();
		State.puzzle_manager_script.awake_puzzle_manager();
		State.tutorial_popup_script.awake_tutorial_popup();
		State.tapjoy_script.awake_tapjoy_script();
		State.dozer_dollar_screen_script.awake_dozer_dollar_screen();
		
		State.sound_script.awake_sound();
		State.shake_tutorial_script.awake_shake_tutorial();
		
		State.puzzle_screen_script.awake_puzzle_screen();
		State.ad_system_script.awake_ad_system();
		State.popup_window_manager.awake_popup_window_manager();
		State.dozer_dollar_resource_bar_script.awake_dozer_dollar_resource_bar();
	}
	
	/// <summary>
	/// Follows the awake order. The social screen is started here through its serialized reference
	/// and has no awake step.
	/// </summary>
	private void execute_game_start_functions() {
		State.state_script.start_state();
		start_sgame();
		State.menus_script.start_menus();
		State.collections_manager_script.start_collections_manager();
		State.pan_player_script.start_pan_player();
		State.progression_script.start_progression();
		State.IAP_script.start_iap();
		State.welcome_screen_script.start_welcome_screen();

		State.spawner_script.start_spawner();
		State.puzzle_manager_script.start_puzzle_manager();
		State.tutorial_popup_script.start_tutorial_popup();
		State.tapjoy_script.start_tapjoy_script();
		State.dozer_dollar_screen_script.start_dozer_dollar_screen();
		m_social_screen.start_social_screen();

		// saving off session install time if it has not already been saved off
		if (!PlayerPrefs.HasKey("install_time")) {
			TimeUtility.save_date_with_key("install_time", System.DateTime.Now);
		}

		State.sound_script.start_sound();
		State.puzzle_screen_script.start_puzzle_screen();
		State.ad_system_script.start_ad_system();
		State.popup_window_manager.start_popup_window_manager();
		State.dozer_dollar_resource_bar_script.start_dozer_dollar_resource_bar();
	}
	
	#region Awake
	
	/// <summary>
	/// Loads the version data, then logs the build, device, resolution and aspect ratio.
	/// </summary>
	public void awake_sgame() {
	    validity_checks();
		
		set_version_information();
		
		// Logging versioning, device, and screen resolution
		Debug.Log("Coin Dozer Ver. " + CURRENT_VERSION.ToString("N1") + "." + m_asset_server_commit_id + " (" + Platforms.platform + ")");
		Debug.Log("Device: " + SystemInfo.deviceModel);
		Debug.Log("Resolution: " + Screen.width + "x" + Screen.height);
		string screenRatioStr = AspectRatios.GetAspectRatio().ToString();
		// Hacking a little so it is more understandable when used in Flurry.
		screenRatioStr = screenRatioStr.Replace("a", string.Empty);
		screenRatioStr = screenRatioStr.Replace("_", string.Empty);
		Debug.Log("Aspect Ratio: " + screenRatioStr);
	}
	
	#endregion
	
	#region Start
	
	/// <summary>
	/// Draws the timer text black with render queue 10000, so it renders after most geometry. Then
	/// it starts the tap-here flashing and, on Android, shifts the pit colliders.
	/// </summary>
	public void start_sgame() {
		TEXT_REGEN_TIMER.renderer.material.color = Color.black;
		TEXT_REGEN_TIMER.renderer.material.renderQueue = 10000;
		
		tap_here_flashing(true);
		
		if (Platforms.platform == Platform.ANDROID) {
			State.sgame_script.Setup_Pit_Collider_Position();
		}
	}
	
	#endregion
	
	public void tap_here_flashing(bool on_off) {
		StartCoroutine(tap_here_flashing_coroutine(on_off));
	}
	
	/// <summary>
	/// Each cycle shows the prompt for 0.5 s and hides it for 0.5 s. The Unity null test skips a
	/// prompt that has been destroyed.
	/// </summary>
	private IEnumerator tap_here_flashing_coroutine(bool on_off) {
		m_tap_here_flashing_allowed = on_off;
		
		while(true) {
			if ( ! m_tap_here_flashing_allowed) {
				yield break;
			}
			
			if (OBJ_T_TAP_HERE_LARGE) {
				OBJ_T_TAP_HERE_LARGE.active = true;
			}
			yield return new WaitForSeconds(0.5f);
			
			if (OBJ_T_TAP_HERE_LARGE) {
				OBJ_T_TAP_HERE_LARGE.active = false;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Loads the version data (only once) and writes the on-screen label. The static version
	/// getters call this when nothing has been loaded yet.
	/// </summary>
	private void set_version_information() {
		load_version();
		
		m_version_textmesh.text = "Version " + CURRENT_VERSION.ToString("N1") + "." + m_asset_server_commit_id;
	}

	/// <summary>
	/// Older device generations get a larger left shift and a smaller negative z gravity.
	/// Generation 1 gets -0.075 and -0.1, generation 2 gets -0.045 and -0.15, generation 3 gets
	/// -0.025 and -0.2. Generation 4 and above get no shift and -0.25, and any other value leaves z
	/// at 0. The x and y parts of gravity are kept.
	/// </summary>
	public void Setup_Gravity_And_Pit_Collider_Position()
	{
		Vector3 temp_gravity = Physics.gravity;
		float temp_z = 0;
		
		if (Utility.device_generation == 1) {
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_LEFT, -0.075f);
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_RIGHT, -0.075f);
			
			temp_z = -0.1f;
		} else if (Utility.device_generation == 2) {
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_LEFT, -0.045f);
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_RIGHT, -0.045f);
			
			temp_z = -0.15f;
		} else if (Utility.device_generation == 3) {
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_LEFT, -0.025f);
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_RIGHT, -0.025f);
			
			temp_z = -0.2f;
		} else if (Utility.device_generation >= 4) {
			temp_z = -0.25f;
		}
		
		Physics.gravity = new Vector3(temp_gravity.x, temp_gravity.y, temp_z);
	}
	
	/// <summary>
	/// Shifts both colliders left by 0.101048. After level 6 it then shifts them right by 0.08
	/// minus 0.012 per unlocked initial bonus, and generation 3 counts one extra bonus. For
	/// example, 3 bonuses on generation 3 give a count of 4, so the shift is 0.08 - 0.048 = 0.032.
	/// Seven or more bonuses give a negative value, which is clamped to 0.
	/// </summary>
	public void Setup_Pit_Collider_Position() {
		TransformUtil.translate_x(TRANS_PIT_COLLIDER_LEFT, -0.101048f);
		TransformUtil.translate_x(TRANS_PIT_COLLIDER_RIGHT, -0.101048f);

		if (State.progression_script.get_current_level() > 6) {
			float x_translation = 0.08f;
			float count = State.initial_bonuses_unlocked;
			if (Utility.device_generation == 3) {
				count += 1;
			}
			x_translation -= (0.012f * count);
			x_translation = Mathf.Clamp(x_translation, 0.0f, 0.1f);
			
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_LEFT, x_translation);
			TransformUtil.translate_x(TRANS_PIT_COLLIDER_RIGHT, x_translation);
		}
	}
	
	public void drop_giant_coin() {
		StartCoroutine(drop_giant_coin_coroutine());
	}
	
	/// <summary>
	/// Waits 0.25 s before asking the spawner for the giant coin.
	/// </summary>
	private IEnumerator drop_giant_coin_coroutine() {
		yield return new WaitForSeconds(0.25f);
		
		State.spawner_script.spawn_giant_coin();
	}
	
	///**********************************
	/// Developer Cheats Start Here
	///**********************************
	
	#region Cheats
	
	public void FILL_HOLES_CHEAT() {
		// Activates the coin wall found by its id, if the wall and its component exist.
		GameObject wall = GameObject.Find(CoinWall.COIN_WALL_ID);
		if (wall != null) {
			CoinWall coin_wall = wall.GetComponent<CoinWall>();
			if (coin_wall != null) {
				coin_wall.activate();
			}
		}
	}
	
	#endregion
	
	#region Coin dropping

	// 10% chance of being true, presuming 40 coins dropped
	private bool should_drop_gold_coin_w_box() {
		// The base chance is 10 below 50 coins, 60 for 50–54, 80 for 55–59 and 100 for 60 or more.
		// Android forces it back to 10. iOS adds 20, and Facebook adds 14, for each generation the
		// device is below num_generations. Since rand falls in 0–99, a chance of 100 or more
		// always passes. For example, iOS with 52 coins two generations behind gives 60 + 40 =
		// 100, so the box coin always drops.
		int rand = UnityEngine.Random.Range(0, 100);
		int totalCoins = State.spawner_script.get_total_coins();
		int chanceOfBoxCoin = 10;
		if (totalCoins >= 60) {
			chanceOfBoxCoin = 100;
		} else if (totalCoins >= 55 && totalCoins < 60) {
			chanceOfBoxCoin = 80;
		} else if (totalCoins >= 50 && totalCoins < 55) {
			chanceOfBoxCoin = 60;
		}
		if (Platforms.platform == Platform.ANDROID) {
			chanceOfBoxCoin = 10;
		} else if (Platforms.platform == Platform.IOS) {
			chanceOfBoxCoin += 20 * (Utility.num_generations - Utility.device_generation);
		} else if (Platforms.platform == Platform.FACEBOOK) {
			chanceOfBoxCoin += 14 * (Utility.num_generations - Utility.device_generation);
		}
		return rand < chanceOfBoxCoin;
	}

	/// <summary>
	/// Gift coins come first while any FriendCoin gift remains. After that, the box coin is chosen
	/// by chance and the plain gold coin otherwise.
	/// </summary>
	private GameObject get_next_coin_to_drop() {
		GiftManager gift_manager = GiftManager.get_instance();
		int gift_count = gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin);
		if (gift_count > 0) {
			return m_prefab_gift_coin;
		} else if (should_drop_gold_coin_w_box()) {
			return m_prefab_gold_coin_w_box;
		} else {
			return m_prefab_gold_coin;
		}
	}
	
	/// <summary>
	/// Checks run in this order: tap position, gift coins, player coins, then indicators. A
	/// FriendCoin gift allows the drop even with zero coins and zero indicators. The indicator
	/// check also plays the out-of-indicators sound when it fails.
	/// </summary>
	private CanDropCoinResult can_user_drop_coin(GameObject touched_object, Vector3 hit_position) {
		if (hit_position.z < MINIMUM_SPAWN_POSITION_Z &&
			touched_object != OBJ_FLOOR_BUTTON && touched_object != OBJ_PLOW) {
			return CanDropCoinResult.InvalidTap;
		}
		GiftManager gift_manager = GiftManager.get_instance();
		int gift_count = gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin);
		if (gift_count > 0) {
			return CanDropCoinResult.CanDropCoin;
		}
		if (State.player_coins < 1) {
			return CanDropCoinResult.NoCoins;
		}
		if (m_coin_drop_limiter.get_num_available_indicators() <= 0) {
			m_coin_drop_limiter.activate_out_of_indicators_sfx();
			return CanDropCoinResult.NoDropIndicators;
		}
		return CanDropCoinResult.CanDropCoin;
	}

	/// <summary>
	/// Gift coins are tracked as special coins and all others as gold coins, flagged when they are
	/// the box variant. The z of every drop is recorded.
	/// </summary>
	private void track_coin(GameObject coin_prefab, GameObject coin, Vector3 hit_position) {
		if (coin_prefab == m_prefab_gift_coin) {
			State.spawner_script.add_special_coin_to_list(coin);
		} else {
			State.spawner_script.add_gold_coin_to_list(coin, m_prefab_gold_coin_w_box == coin_prefab);
		}
		State.coin_drop_tracker_script.register_coin_dropped(hit_position.z);	
	}

	/// <summary>
	/// Only tap-message case 1 counts drops and schedules a reshow. Without a case study manager
	/// the case stays 0 and nothing happens.
	/// </summary>
	private void show_tap_here_indicator_ab_test() {
		int tap_message = 0;
		if (State.case_study_manager_script) {
			tap_message = State.case_study_manager_script.get_tap_message_case();
		}
		// NO TAP INDICATOR
		if (tap_message == 1) {
			if (m_coins_dropped > 0 && Time.time - m_time_last_coin_was_dropped < 4) {
				m_reshow_tap_buttons = false;
			}
			++m_coins_dropped;
			
			m_time_last_coin_was_dropped = Time.time;
			
			reshow_tap_button();
		}

	}

	/// <summary>
	/// Called on every drop attempt, rejected ones included, so any tap on a drop location stops
	/// the flashing and unpauses the coin wall timer.
	/// </summary>
	private void prepare_to_drop_coin() {
		State.spawner_script.enable_shake_system();
		CoinWall.pause_timer(false);

		if (OBJ_T_TAP_HERE_LARGE) {
			OBJ_T_TAP_HERE_LARGE.active = false;
		}
		tap_here_flashing(false);
	}

	/// <summary>
	/// Applies to new players on iOS and is decided once. A drop with fewer than 4 indicators in
	/// use logs "NoMessage" and ends the checks. Otherwise each drop raises the counter, and the
	/// fourth one shows the tip and logs "YouCanMessage".
	/// </summary>
	private void show_drop_coins_faster_tutorial() {
		// NOTE: physics for Android is currently too different
		if (Platforms.platform == Platform.IOS && State.is_new_player && m_check_to_show_single_coin_popup) {
			if (m_coin_drop_limiter.get_num_used_indicators() < 4) {
				m_check_to_show_single_coin_popup = false;
				
				FlurryData.send_flurry_event(new string[] { "ABTest::CoinDropMessage", "NoMessage", "NoMessage" });
			} else if ((++m_coin_drop_counter_for_tip) >= 4) {
				m_prompt_coin_drop_tip.display(true);
				m_check_to_show_single_coin_popup = false;
				
				FlurryData.send_flurry_event(new string[] { "ABTest::CoinDropMessage", "YouCanMessage", "YouCanMessage" });
			}
		}
	}

	private void apply_drop_coin_out_of_coins_side_effects() {
		State.pan_player_script.no_coins_effect();
		State.sound_script.play_collision_sfx("coin_side_drop");
	}

	/// <summary>
	/// Failed checks return before anything is spent. A drop costs either one gift coin or one
	/// player coin plus one indicator. If that leaves zero coins and no gifts, the grace period
	/// starts and the interstitial is requested.
	/// </summary>
	private void drop_coin(GameObject touched_object, Vector3 hit_position) {
		prepare_to_drop_coin();

		CanDropCoinResult can_drop_result = can_user_drop_coin(touched_object, hit_position);
		if (can_drop_result != CanDropCoinResult.CanDropCoin) {
			if (can_drop_result == CanDropCoinResult.NoCoins) {
				apply_drop_coin_out_of_coins_side_effects();
				// display OOC dialog
				if (!m_within_ooc_grace_period) {
					State.popup_window_manager.show_popup_window(m_out_of_coins_dialog);
				}
			}
			return;
		}

		GiftManager gift_manager = GiftManager.get_instance();
		int gift_count = gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin);

		// Gift drops keep their indicator, since can_user_drop_coin allowed them without checking
		// indicators.
		if (gift_count <= 0) {
			m_coin_drop_limiter.remove_indicator();
		}

		GameObject coin_prefab_to_drop = get_next_coin_to_drop();
		// The coin takes the plow's rotation, spun by a random whole angle from 0 to 359 degrees
		// about the forward axis.
		GameObject coin = (GameObject)GameObject.Instantiate(coin_prefab_to_drop, hit_position + COIN_DROP_OFFSET, OBJ_PLOW.transform.rotation * Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.forward));
		if (coin_prefab_to_drop == m_prefab_gift_coin) {
			Spawner.adjust_special_coin_properties(coin);

			// adjust z scale
			Vector3 temp_scale = coin.transform.localScale;
			temp_scale.z = FORCED_SPAWN_GIFT_COIN_Z_SCALE;
			coin.transform.localScale = temp_scale;

			State.pan_player_script.subtract_gift_coin_from_player(1);
		} else {
			State.pan_player_script.add_coin_to_player(-1, true);
		}
		track_coin(coin_prefab_to_drop, coin, hit_position);
		show_tap_here_indicator_ab_test();
		show_drop_coins_faster_tutorial();
		// The gift count is read again because a gift coin may just have been spent.
		if (State.player_coins == 0 && gift_manager.get_gift_count_by_type(GiftManager.GiftType.FriendCoin) == 0) {
			StartCoroutine(start_ooc_dialog_grace_period_timer());
			show_out_of_coins_interstitial();
		}
	}
	
	private void show_out_of_coins_interstitial() {
		State.ad_system_script.out_of_coins_interstitial_android();
	}
	
	/// <summary>
	/// Sets the grace flag for OOC_GRACE_PERIOD_TIME seconds and then clears it.
	/// </summary>
	private IEnumerator start_ooc_dialog_grace_period_timer() {
		m_within_ooc_grace_period = true;
		yield return new WaitForSeconds(OOC_GRACE_PERIOD_TIME);
		m_within_ooc_grace_period = false;
	}
	
	#endregion
	
	
	#region Methods for Coin Regeneration
	
	public void play_coin_regen_sound ()
	{
		StartCoroutine(play_coin_regen_sound_coroutine());
	}
	
	private IEnumerator play_coin_regen_sound_coroutine ()
	{
		// The delay depends on the platform; an unknown platform logs a message and plays the
		// sound at once.
		if (Platforms.platform == Platform.IOS) {
			// Need this as the method is called 1/2 second early to account
			// for the slower mobile device speed
			yield return new WaitForSeconds(0.75f);
		} else if (Platforms.platform == Platform.ANDROID) {
			yield return new WaitForSeconds(1.25f);
		} else if (Platforms.platform == Platform.FACEBOOK) {
			yield return new WaitForSeconds(0.25f);
		} else {
			Debug.Log("Could not find platform.");
		}

		State.sound_script.play_character_sfx("coin_regenerating");
	}
	
	/// <summary>
	/// Works in whole seconds since the start. With 30 seconds per coin, time 95 shows "25" and
	/// time 118 shows "02". A multiple of 30 shows "30", because the remainder there is 0.
	/// Regeneration applies while coins are under the regen limit, or when regen_limit_bonus_index
	/// is 7 or more.
	/// </summary>
	public void Regenerate_Coins() {
		int time = (int)Time.time;

		int CurrentCoinRegenTime = State.BONUS_ONLINE_SECONDS_PER_COIN[State.coin_regen_bonus_index];
		int next_regen_time = CurrentCoinRegenTime - (time % CurrentCoinRegenTime);
		
		if (State.player_coins < State.state_script.get_regen_limit() || State.regen_limit_bonus_index >= 7) {
			if(next_regen_time < 10) {
				TEXT_REGEN_TIMER.text = "0" + next_regen_time;
			} else {
				TEXT_REGEN_TIMER.text = next_regen_time + "";
			}
		} else {
			TEXT_REGEN_TIMER.text = "";
		}

		// if listener present, change patent notification timer
		if (regen_timer_update_event != null) {
			regen_timer_update_event(TEXT_REGEN_TIMER.text);
		}
		
		// The game is computing the time string stuff this frame it displays, so we calculate the
		// next frames time to make sure they are in sync with playing the sound
		int offset = 1;
		if (Platforms.platform == Platform.ANDROID) {
			offset = 2;
		}
		
		// play coin regen sound
		if ((time + offset) % CurrentCoinRegenTime == 0 && time != m_last_update_time) {
			m_last_update_time = time;
			if (State.player_coins < State.state_script.get_regen_limit() || State.regen_limit_bonus_index >= 7) {
				play_coin_regen_sound();
			}
		}
		
		// actual animation and coin gain
		if (time % CurrentCoinRegenTime == 0 && time != m_last_update_time) {
			m_last_update_time = time;
			if (State.player_coins < State.state_script.get_regen_limit() || State.regen_limit_bonus_index >= 7) {
				State.pan_player_script.add_coin_to_player(1, true);
				State.menus_script.Full_Regen_Message(false);
			}
		}
	}
	
	#endregion
	
	#region Update
	
	/// <summary>
	/// Runs every frame, so the timer text and the regen checks update continuously.
	/// </summary>
	public void Update () {
		Regenerate_Coins();
		State.spawner_script.setup_gold_coin_friction();
	}
	
	#endregion

	public void reshow_tap_button() {
		StartCoroutine(reshow_tap_button_coroutine());
	}
	
	/// <summary>
	/// After 4 seconds the flashing restarts, unless fast drops have turned reshowing off or 10
	/// drops have been counted.
	/// </summary>
	private IEnumerator reshow_tap_button_coroutine() {
		yield return new WaitForSeconds(4.0f);
		
		if (m_reshow_tap_buttons &&  m_coins_dropped < 10) {
			tap_here_flashing(true);
		}
	}
	
	#endregion
	
	#region Touch Input Actions
	
	/// <summary>
	/// Only the end of a touch counts as a tap.
	/// </summary>
	void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		if (touch_phase == TouchPhase.Ended) {
			Button_Down(touched_object, intersection_point);
		}
	}

	/// <summary>
	/// On iOS the adjusted z is clamped to 0.65–2.5, so a tap at 0.2 becomes 0.65. Android adds 0.3
	/// on the floor button and raises z to at least 0.7, with no upper limit. Facebook adds 0.35
	/// and clamps to 0.7–2.5. Each of these leaves z at or above MINIMUM_SPAWN_POSITION_Z of 0.6,
	/// so InvalidTap can come only from another platform. When the tutorial check passes, the game
	/// freezes by setting timeScale to 0.
	/// </summary>
	public void Button_Down(GameObject touched_object, Vector3 touched_point)
	{
		if (touched_object == null) {
			return;
		}
		
		foreach(GameObject g in COIN_DROP_LOCATION_OBJECTS) {

			if (touched_object == g && State.paused == false) {
				if (Platforms.platform == Platform.IOS) {
					touched_point.z = Mathf.Clamp(touched_point.z+.3f, .65f, 2.5f);
				} else if (Platforms.platform == Platform.ANDROID) {
					// Android compatible changes 2 of 4
					
					if (touched_object == OBJ_FLOOR_BUTTON) {
						touched_point[2] += .3f;
					}
					if (touched_point.z < .7f) touched_point.z = .7f;
				} else if (Platforms.platform == Platform.FACEBOOK) {
					touched_point.z = Mathf.Clamp(touched_point.z + 0.35f, 0.7f, 2.5f);
				} else {
					Debug.Log("Could not find platform.");
				}
				
				drop_coin(touched_object, touched_point);
				if (S_TUTORIAL_POPUP.Check_Tutorial(-1, m_coin_drop_limiter.get_num_used_indicators())) {
					Time.timeScale = 0;
				}
				
			} else if (m_prompt_coin_drop_tip && touched_object == m_prompt_coin_drop_tip.gameObject) {
				m_prompt_coin_drop_tip.hide(true);
			}
		}
	}

	#endregion
	
	#region Local and Push Notifications

	/// <summary>
	/// Clears earlier notifications and schedules a timed one. At or above the regen limit it
	/// schedules the incentive version instead of a regen one. Below the limit it multiplies the
	/// missing coins by the truncated per-coin value from get_bonus_offline_minutes_per_coin. For
	/// example, limit 40, 30 coins and 60 per coin give 600.
	/// </summary>
	void ScheduleNotifications()
	{
		NotificationsManager notificationsManager = NotificationsManager.get_instance();

		if (notificationsManager != null) {
			if (!NotificationsManager.are_notifications_on()) {
				return;
			}

			NotificationsManager.clear_scheduled_notifications();
			notificationsManager.schedule_timed_notification(false);

			// determine coins left until they reach max regen
			int coinsLeftToFill = State.state_script.get_regen_limit() - State.player_coins;
			if (coinsLeftToFill <= 0)
			{
				// if player is not collecting coins, offer incentive, sound too jarring
				notificationsManager.schedule_timed_notification(true);
			}
			else
			{
				// will send notification only when player has reached max offline coins per session
				int secondsPerCoin = (int)(State.get_bonus_offline_minutes_per_coin());
				int secondsUntilFull = coinsLeftToFill * secondsPerCoin;

				notificationsManager.schedule_max_regen_notification(secondsUntilFull, State.state_script.get_regen_limit());
			}
		}
	}

	#endregion

	
	#region Versioning Functions
	
	/// <summary>
	/// Refuses to save before loading, so the stored version isn't written before the old one has
	/// been read.
	/// </summary>
	public void save_version() {
		if (!m_loaded_version) {
			Debug.LogError("sGame: attempting to save unloaded data");
			return;
		}
		
		PlayerPrefs.SetFloat("Version", CURRENT_VERSION);
	}
	
	/// <summary>
	/// Runs once per run. It compares the saved version with the current one, then saves the
	/// current one. For example, a saved 5.3 marks this session as a new update and stores 5.4, so
	/// the next run sees no update.
	/// </summary>
	public void load_version() {
		if (m_loaded_version) {
			return;
		}
		
		if (PlayerPrefs.HasKey("Version")) {
			m_previous_version = PlayerPrefs.GetFloat("Version", CURRENT_VERSION);

			if (m_previous_version < CURRENT_VERSION) {
				m_first_session_with_new_update = true;
				Debug.Log("Version Update (" + m_previous_version + "--->" + CURRENT_VERSION + ")");
			} else if (m_previous_version > CURRENT_VERSION && !Application.isEditor) {
				Debug.LogError("Previous Version is greater than Current (" + m_previous_version + " > " + CURRENT_VERSION + ")");
			}
		} else {
			// the player is not a new player as defined by State.IsNewPlayer
			if (!State.is_new_player) {
				m_first_session_since_versioning = true;
				Debug.Log("First Session With Versioning System");
			}
				
			// Without a saved key there is nothing to compare, so the previous version is treated
			// as the current one.
			m_previous_version = CURRENT_VERSION;
		}
		
		m_loaded_version = true;
		save_version();
	}
	
	public static float get_current_version() {
		return CURRENT_VERSION;
	}
	
	/// <summary>
	/// Loads lazily through the registered instance. If none is registered yet, it logs an error
	/// and returns the default 0.
	/// </summary>
	public static float get_previous_version() {
		if (!m_loaded_version) {
			if (!State.sgame_script) {
				Debug.LogError("get_previous_version() race condition");
			} else {
				State.sgame_script.set_version_information();
			}
		}
		
		return m_previous_version;
	}
	
	public static bool is_versioning_system_new() {
		if (!m_loaded_version) {
			if (!State.sgame_script) {
				Debug.LogError("is_versioning_system_new() race condition");	
			} else {
				State.sgame_script.set_version_information();
			}
		}
		
		return m_first_session_since_versioning;
	}
	
	public static bool is_new_version() {
		if (!m_loaded_version) {
			if (!State.sgame_script) {
				Debug.LogError("is_new_version() race condition");	
			} else {
				State.sgame_script.set_version_information();
			}
		}
		
		return m_first_session_with_new_update;
	}
	
	#endregion
	
	#region Application Controls and App Life Cycle Functions

	private void on_application_pause(bool session_ending)
	{
		// save off session logoff time
		TimeUtility.save_date_with_key("logoff_time", System.DateTime.Now);
		ScheduleNotifications();

	}

	/// <summary>
	/// First brings offline coin regeneration up to date. A new session clears both version flags.
	/// Otherwise the quitting popup is stopped once more than 20 seconds have passed since the quit
	/// time.
	/// </summary>
	private void on_application_resume(bool start_new_session)
	{
		// allow the player to re-sync with the time they have been gone
		State.menus_script.Offline_Multasking_Coin_Regeneration();
		
		if (start_new_session) {
			// after completing versioning calculations we no longer need this information
			m_first_session_since_versioning = false;
			m_first_session_with_new_update = false;
		} else if (System.DateTime.Now > State.menus_script.get_quit_time().AddSeconds(GAME_EXIT_REQUIRED_TIME_ELAPSED_BEFORE_GAME_RESUMES)
			&& State.menus_script.get_quitting_popup()) {
			State.menus_script.stop_quitting();
		}
	}
	
	/// <summary>
	/// Does the same as a pause: saves the logoff time and reschedules notifications.
	/// </summary>
	private void on_application_quit() {
		// save off session logoff time
		TimeUtility.save_date_with_key("logoff_time", System.DateTime.Now);
		ScheduleNotifications();
	}
	
	#endregion
	
	#region Accessors and Mutators

	// Tutorial Method
	public float get_time_to_elapse_until_out_of_coins_popup_displays() {
		return TIME_TO_ELAPSE_UNTIL_OUT_OF_COINS_POPUP_DISPLAYS;
	}

	#endregion
}
