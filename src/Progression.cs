/*
 * Tracks the player's XP and level, turns a saved XP total into a level and the XP thresholds
 * around it, and drives the level bar, the level-up effects and the popups. The platform tuning in
 * awake_progression has to run before the load step, because the load reads those statics to
 * rebuild level_req and m_previous_level_req from the XP stored in PlayerPrefs. Add_XP raises XP
 * and, while XP reaches level_req, levels up once with effects and then again without them,
 * raising level_req each time. Update grows the level-up and +1 regen popups, and their remove
 * coroutines chain the regen popup and the interstitials. XP is saved on pause, on quit and after
 * each level gained.
 */
using UnityEngine;
using System.Collections;

public class Progression : MonoBehaviour
{
	/// <summary>
	/// -1 marks a value not yet loaded; the getters trigger loading when they see it.
	/// </summary>
	private const int DEFAULT_UNLOADED_INT_VALUE = -1;

    /// <summary>
    /// XP at which the current level began, so the bar shows progress between this value and
    /// level_req.
    /// </summary>
    private float m_previous_level_req;
	
	//Display
	[SerializeField] public TextMesh	current_xp_display;			//label displaying the number of XP points
	[SerializeField] public TextMesh	current_level_display;		//label displaying the current level
	[SerializeField] public Transform	OBJ_LEVEL_BAR_BAR;			//levelbar
	[SerializeField] public Transform	OBJ_LEVEL_BAR_PROGRESS;
	[SerializeField] public Transform	OBJ_LEVEL_STAR;
	[SerializeField] public ParticleEmitter	FX_LEVEL_UP;
	[SerializeField] public ArrowPrompt S_PROMPT_LEVELING;
	
	//Scaling
	private float		m_default_level_text_size;
	private bool		m_showing_level_up_popup;
	[SerializeField] public Transform TRANS_LEVEL_UP;
	
	//logic
	private bool m_will_show_plus_1_regen_message;
	private bool m_showing_plus_1_regen_popup;
	[SerializeField] public Transform TRANS_PLUS_1_REGEN;
	/// <summary>
	/// Static, so once set it stays set for every instance and across scene loads, and PlayerPrefs
	/// are read only the first time.
	/// </summary>
	private static bool			m_loaded_progression;
	
	/// <summary>
	/// Stored as a float but always read and written through the int getter and setter.
	/// </summary>
	private float m_current_xp = DEFAULT_UNLOADED_INT_VALUE;
	private string CURRENT_XP_PLAYER_PREF_KEY = "current_xp";
	private int m_current_level = DEFAULT_UNLOADED_INT_VALUE;
	
	/// <summary>
	/// Level text shrinks to 90% of its starting scale at two digits and to 70% at three digits.
	/// </summary>
	private float m_leveL_two_digit_multiplier = 0.9f;
	private float m_leveL_three_digit_multiplier = 0.7f;
	
	public static int	basic_coin_xp = 1;
	public static int	silver_coin_xp = 2;	//special silver grand prize xp
	public static int   special_non_silver_coin_xp = 2;
	public static int	prize_coin_xp = 5;//for prizes
	
	public static int	min_level_gc_coin = 7;
	
	public static int   min_level_15_xp_coin = 5;
	public static int   min_level_30_xp_coin = 12;
	public static int   min_level_50_xp_coin = 18;
	public static int   min_level_75_xp_coin = 50;
	public static int   min_level_100_xp_coin = 75;
	
	/// <summary>
	/// For the first levels, the threshold rises by level_req_early_addition from
	/// starting_level_req. After that, each new threshold is the old one times the multiplier plus
	/// the coefficient.
	/// </summary>
	public static float starting_level_req = 40;
	public static float level_req = 40;
	public static float level_req_early_addition = 60;
	public static int   highest_early_level = 3;
	public static float	level_req_increase_coefficient = 80;
	public static float	level_req_increase_multiplier = 1.02f;
	
	/// <summary>
	/// Update multiplies the popup scale by (1 + speed * deltaTime) each frame until its x reaches
	/// the max.
	/// </summary>
	private float		LVL_UP_SCALE_SPEED = 2.8f;
	private float		LVL_UP_MAX_SCALE_X = 2.9f;
	
	private float		PLUS_1_REGEN_SCALE_SPEED = 3.0f;
	private float		PLUS_1_REGEN_MAX_SCALE_X = 3.0f;
	
	/// <summary>
	/// At or below this level, every capped XP gain becomes exactly 1.
	/// </summary>
	private static int	XP_REDUCTION_LEVEL_MAX = 3;
	
	//###################################################
	//##### Unity Functions #############################
	//###################################################
	
	public void Awake()
	{
		State.progression_script = this;
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_resume_event += on_application_resume;
		SessionManager.on_application_quit_event += on_application_quit;
	}
    public void awake_progression()
    {
        // Amazon starts at 50 XP and climbs more steeply (coefficient 110, multiplier 1.025). The
        // other listed platforms use 40, 80 and 1.02. Any other platform keeps the current static
        // values.
        if(Platforms.platform == Platform.EditorAllPlatforms || 
		   Platforms.platform == Platform.Android)
		{
			min_level_15_xp_coin = 5;
			min_level_30_xp_coin = 12;
			min_level_50_xp_coin = 18;
			min_level_75_xp_coin = 50;
			min_level_100_xp_coin = 75;
			
			min_level_gc_coin = 7;
			
			level_req = 40f;
			starting_level_req = 40f;
			highest_early_level = 3;
			level_req_early_addition = 60f;
			level_req_increase_coefficient = 80f;
			level_req_increase_multiplier = 1.02f;
		}
		else if(Platforms.platform == Platform.Amazon)
		{
			min_level_15_xp_coin = 5;
			min_level_30_xp_coin = 12;
			min_level_50_xp_coin = 18;
			min_level_75_xp_coin = 50;
			min_level_100_xp_coin = 75;
			
			min_level_gc_coin = 7;
			
			level_req = 50f;
			highest_early_level = 3;
			starting_level_req = 50f;
			level_req_early_addition = 60f;
			level_req_increase_coefficient = 110f;
			level_req_increase_multiplier = 1.025f;
		}
		else if(Platforms.platform == Platform.IPhone)
		{
			min_level_15_xp_coin = 5;
			min_level_30_xp_coin = 12;
			min_level_50_xp_coin = 18;
			min_level_75_xp_coin = 50;
			min_level_100_xp_coin = 75;
			
			min_level_gc_coin = 7;
			
			level_req = 40f;
			starting_level_req = 40f;
			highest_early_level = 3;
			level_req_early_addition = 60f;
			level_req_increase_coefficient = 80f;
			level_req_increase_multiplier = 1.02f;
		}
		else
		{
            Debug.Log("Could not find platform.");
		}
    }
	
	public void start_progression()
	{
		// Captured before Display_Current_Progress rescales the text, so the digit multipliers
		// always apply to the original size.
		m_default_level_text_size = current_level_display.transform.localScale.x;
		
		Set_Rendering();
		
		load_progression();
		Display_Current_Progress();
	}
	public void Set_Rendering()
	{
		
		current_xp_display.renderer.material.color = Color.black;
		// A higher render queue draws later, so the text (10000) draws over the star (9600), which
		// draws over the bar (8900).
		current_xp_display.renderer.material.renderQueue = 10000;
		
		current_level_display.renderer.material.color = Color.black;
		current_level_display.renderer.material.renderQueue = 10000;
		
		OBJ_LEVEL_BAR_PROGRESS.renderer.material.renderQueue = 8900;
		
		OBJ_LEVEL_STAR.renderer.material.renderQueue = 9600;
	}
	
	//##################################################
	//##### Load/Save ##################################
	//##################################################
	private void load_progression()
	{
		if (m_loaded_progression) {//nothing more to load / determine.
			return;
		}
		// Order matters: XP must be set before the level is derived from it, and the level must be
		// set before the bonus manager is initialised with it.
		set_current_xp(PlayerPrefs.GetInt(CURRENT_XP_PLAYER_PREF_KEY, 0));
		Loading_Determine_Level_And_Level_Reqs(get_current_xp());
		State.level_bonus_manager_script.init(get_current_level());
		m_loaded_progression = true;
		FlurryData.register_ending_level(get_current_level());
	}
	//################################################
	//######## Rewards ###############################
	//################################################
	public void enqueue_regen_limit_popup() {
		m_will_show_plus_1_regen_message = true;
	}
	
	//##################################################
	//##### Get Levels #################################
	//##################################################
	public int get_current_xp()
	{
		// A -1 sentinel here makes the first read load progression before the value is returned.
		check_progression_data_integrity_int((int)m_current_xp);
		return (int)m_current_xp;
	}
	public void set_current_xp(int xp)
	{
		m_current_xp = xp;
	}
	public int get_current_level()
	{
		check_progression_data_integrity_int(m_current_level);
		return m_current_level;
	}
	public void set_current_level(int level)
	{
		m_current_level = level;
		FlurryData.register_ending_level(m_current_level);
	}
	private void check_progression_data_integrity_int(int int_value)
	{
		// Only the exact sentinel triggers loading; other values pass through unchanged.
		if (int_value == DEFAULT_UNLOADED_INT_VALUE) {
			if (!m_loaded_progression) {//first time loading progression
				load_progression();
			} else {
				Debug.LogError("check_progression_data_integrity_int(), Loaded data already?");
			}
		}
	}
	
	//################################################
	//######## Display Progression ###################
	//################################################
	public void Display_Current_Progress()
	{
		// Rounds a fractional threshold up for display: 304.4 becomes 305.39, which shows as 305,
		// while 40 becomes 40.99, which shows as 40.
		float level_up_number = (level_req + 0.99f);
		int display_number = (int)level_up_number;
		
		current_xp_display.text = get_current_xp().ToString() + "/" + display_number.ToString();
		current_level_display.text = get_current_level().ToString();
		
		float xp = get_current_xp();
		Vector3 progress_scale = OBJ_LEVEL_BAR_PROGRESS.localScale;
		// Maps progress within the current level to 0 through -1.45. With XP 250 between 220 and
		// 304.4, the fraction is 30/84.4 ≈ 0.355, giving about -0.515.
		progress_scale.x = -1.45f * (xp - m_previous_level_req) / (level_req - m_previous_level_req);
		OBJ_LEVEL_BAR_PROGRESS.localScale = progress_scale;
		
		// Below level 10 the text scale is left as it is.
		float level_size_scale = 1.0f;
		if (get_current_level() >= 100) {
			level_size_scale = m_default_level_text_size * m_leveL_three_digit_multiplier;
			current_level_display.transform.localScale = new Vector3(level_size_scale, level_size_scale, level_size_scale);
		} else if (get_current_level() >= 10) {
			level_size_scale = m_default_level_text_size * m_leveL_two_digit_multiplier;
			current_level_display.transform.localScale = new Vector3(level_size_scale, level_size_scale, level_size_scale);
		}
	}
	
	//################################################
	//######## Level Up Section ######################
	//################################################
	public void Add_XP(int XP, bool useXPCap = true)
	{
		// With the cap on, a 5 XP prize becomes 1 XP at level 3 and 4 XP at level 8. Any value,
		// even 0 or a negative one, becomes at least 1 below level 15.
		if (useXPCap) {
			if (get_current_level() <= XP_REDUCTION_LEVEL_MAX) {
				XP = 1;
			} else if (get_current_level() < 15) {
				XP = Mathf.Clamp(XP, 1, 4);
			}
		}
		
		int current_level = get_current_level();
		
		set_current_xp(get_current_xp() + XP);
		int levels_gained = 0;
		float xp = get_current_xp();
		// StartCoroutine runs level_up_coroutine up to its first yield straight away, so level_req
		// has already been raised when the loop tests again. The local xp stays fixed, and the
		// loop ends once level_req passes it.
		while (xp >= level_req)
		{
			if (levels_gained == 0) {
				level_up();
			} else {
				Level_Up_Without_Effects();
			}
			// Saving after each level means a pause mid-sequence keeps the gained XP.
			save_xp();
			levels_gained += 1;
		}
		if (get_current_level() != current_level) {
			State.log_flurry_event_new_level(get_current_level(), current_level);
		}
		Display_Current_Progress();
	}
	
	private void Loading_Determine_Level_And_Level_Reqs(int experience)
	{
		// With the default values (40, 60, 3): XP below 40 gives level 1, below 100 gives level 2,
		// below 160 gives level 3. From 160 the early loop exits with level 4 and a threshold of
		// 220. XP 250 then steps once to level 5 with a threshold of 220 * 1.02 + 80 = 304.4.
		m_previous_level_req = 0;
		level_req = starting_level_req;
		int level = 1;
		for (; level <= highest_early_level; level += 1)
		{
			if (experience < level_req)
			{
				set_current_level(level);
				return;
			}
			m_previous_level_req = level_req;
			level_req += level_req_early_addition;
		}
		
		// Uses >= as Add_XP does, so XP exactly on a threshold loads the level it reached.
		while (experience >= level_req)
		{
			m_previous_level_req = level_req;
			
			level_req = (level_req * level_req_increase_multiplier) + level_req_increase_coefficient;
			level += 1;
		}
		set_current_level(level);
	}
	public void Set_Level_Req_When_Leveling_Up()
	{
		// The level is already incremented when this runs, so levels up to highest_early_level + 1
		// add the early step. Going 3→4 sets the threshold to 220, and 4→5 sets it to 304.4,
		// matching the load trace.
		if (get_current_level() <= highest_early_level + 1) {
			m_previous_level_req = level_req;
			level_req += level_req_early_addition;
		} else {
			m_previous_level_req = level_req;
			level_req = (level_req * level_req_increase_multiplier) + level_req_increase_coefficient;
		}
	}
	/// <summary>
	/// Used for the extra levels after the first in one Add_XP call; it updates the bonus level but
	/// does not call give_level_bonus.
	/// </summary>
	public void Level_Up_Without_Effects()
	{
		set_current_level(get_current_level() + 1);
		Display_Current_Progress();
		Set_Level_Req_When_Leveling_Up();
		State.level_bonus_manager_script.update_level_bonus(get_current_level());
	}
	
	//Level up
	public void level_up()
	{
		StartCoroutine(level_up_coroutine());
	}
	private IEnumerator level_up_coroutine()
	{
		
		// Level 1 here means this is the player's first level-up.
		if (get_current_level() == 1) {
			tutorial_message();
		}
		
		draw_level_up_message();
		
		set_current_level(get_current_level() + 1);
		Display_Current_Progress();
		Set_Level_Req_When_Leveling_Up();
		
		FX_LEVEL_UP.emit = true;
		FlurryData.send_flurry_event("LevelUpEvent", "newLevel", get_current_level().ToString());
		
		// The Tapjoy action is reported only on reaching level 4, and only when the network is
		// reachable.
		if (get_current_level() == 4 && Application.internetReachability != NetworkReachability.NotReachable) {
			TapjoyPlugin.ActionComplete(AppIDs.TapJoyActionID);
		}
		
		// The particle burst runs for 1.25 s; the level bonus is given only after this wait.
		yield return new WaitForSeconds(1.25f);
		
		FX_LEVEL_UP.emit = false;
		
		State.level_bonus_manager_script.give_level_bonus();
		State.level_bonus_manager_script.update_level_bonus(get_current_level());
	}
	
	//#############################################
	//########## Messaging ########################
	//#############################################
	public void tutorial_message()
	{
		StartCoroutine(tutorial_message_coroutine());
	}
	private IEnumerator tutorial_message_coroutine()
	{
		// The prompt appears 5 s after the first level-up, stays about 4–5 s depending on
		// platform, and is then hidden.
		yield return new WaitForSeconds(5);
		S_PROMPT_LEVELING.display(true);
		if (Platforms.platform == Platform.EditorAllPlatforms || 
		    Platforms.platform == Platform.Android)
		{
			yield return new WaitForSeconds(5.0f);
		}
		else if(Platforms.platform == Platform.Amazon)
		{
			yield return new WaitForSeconds(5.0f);
		}
		else if(Platforms.platform == Platform.IPhone)
		{
			yield return new WaitForSeconds(4.0f * State.unpaused_game_speed);
		}
		else
		{
            Debug.Log("Could not find platform.");
		}
		S_PROMPT_LEVELING.hide(true);
	}
	
	//#############################################
	//######### Update ############################
	//#############################################
	public void Update()
	{
		float scale_speed = 0;
		// Level-up takes priority: the regen popup only grows in frames where the level-up popup
		// is not growing.
		if (m_showing_level_up_popup) {
            scale_speed = Time.deltaTime;
            // Growth is multiplicative, so a scale of zero would never grow. From the reset value
            // of 0.1 to 2.9 is a factor of 29, which takes about ln 29 / 2.8 ≈ 1.2 s.
            TRANS_LEVEL_UP.localScale += (TRANS_LEVEL_UP.localScale * LVL_UP_SCALE_SPEED * scale_speed);
			if (TRANS_LEVEL_UP.localScale.x >= LVL_UP_MAX_SCALE_X) {//maximum popup scale
				TRANS_LEVEL_UP.localScale = new Vector3(LVL_UP_MAX_SCALE_X, LVL_UP_MAX_SCALE_X, LVL_UP_MAX_SCALE_X);
				m_showing_level_up_popup = false;
				remove_level_up_message();
			}
		} else if (m_showing_plus_1_regen_popup) {
			scale_speed = Time.deltaTime;
            TRANS_PLUS_1_REGEN.localScale += (TRANS_PLUS_1_REGEN.localScale * PLUS_1_REGEN_SCALE_SPEED * scale_speed);
			if (TRANS_PLUS_1_REGEN.localScale.x >= PLUS_1_REGEN_MAX_SCALE_X) {//maximum popup scale
				TRANS_PLUS_1_REGEN.localScale = new Vector3(PLUS_1_REGEN_MAX_SCALE_X, PLUS_1_REGEN_MAX_SCALE_X, PLUS_1_REGEN_MAX_SCALE_X);
				m_showing_plus_1_regen_popup = false;
				remove_plus_1_regen_message();
			}
		}
	}
	
	//Level Up Messaging
	public void draw_level_up_message()
	{
		StartCoroutine(draw_level_up_message_coroutine());
	}
	private IEnumerator draw_level_up_message_coroutine()
	{
		State.sound_script.play_menu_sfx("level_up");
		
		yield return new WaitForSeconds(0.25f);
		
		// Setting the flag after activation lets Update start growing the popup on the next frame.
		TRANS_LEVEL_UP.gameObject.active = true;
		m_showing_level_up_popup = true;
	}
	public void remove_level_up_message()
	{
		StartCoroutine(remove_level_up_message_coroutine());
	}
	private IEnumerator remove_level_up_message_coroutine()
	{
		yield return new WaitForSeconds(2.0f);
		// The scale is reset to 0.1 so the next level-up grows from a small nonzero size.
		TRANS_LEVEL_UP.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		TRANS_LEVEL_UP.gameObject.active = false;
		
		// A queued regen popup replaces the plain level-up interstitial with the regen one, and
		// the flag is cleared so it shows once.
		if (m_will_show_plus_1_regen_message) {
			m_will_show_plus_1_regen_message = false;
			draw_plus_1_regen_message();
			if (PlayHavenScript.playhaven_supported) {
				State.ad_system_script.show_playhaven_interstitial(AppIDs.PlayHavenPlusOneRegen, false, true);
			}
		} else if (PlayHavenScript.playhaven_supported) {
			State.ad_system_script.show_playhaven_interstitial(AppIDs.PlayHavenLevelUp, false, true);
		}
	}
	public void draw_plus_1_regen_message()
	{
		StartCoroutine(draw_plus_1_regen_message_coroutine());
	}
	private IEnumerator draw_plus_1_regen_message_coroutine()
	{
		yield return new WaitForSeconds(0.25f);
		TRANS_PLUS_1_REGEN.gameObject.active = true;
		m_showing_plus_1_regen_popup = true;
		// The rate-us dialog opens one second after the regen popup appears.
		yield return new WaitForSeconds(1f);
		if (State.ad_system_script) {
			State.ad_system_script.show_rate_us_dialog();
		}
	}
	public void remove_plus_1_regen_message()
	{
		StartCoroutine(remove_plus_1_regen_message_coroutine());
	}
	private IEnumerator remove_plus_1_regen_message_coroutine()
	{
		State.sound_script.play_character_sfx("prize_recieved");
		yield return new WaitForSeconds(2.0f);
		TRANS_PLUS_1_REGEN.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		TRANS_PLUS_1_REGEN.gameObject.active = false;
	}
	
	//#############################################
	//##### Save/Load #############################
	//#############################################
	private void on_application_pause(bool session_ending)
	{
		save_xp();
	}
	private void on_application_resume(bool start_new_session)
	{
		if (start_new_session) {
			FlurryData.register_ending_level(get_current_level());
		}
	}
	private void on_application_quit()
	{
		save_xp();
	}
	private void save_xp()
	{
		// Negative XP is clamped to 0. A value below the stored one is not written, so the saved
		// XP never decreases through this method.
		if (get_current_xp() < 0) {
			Debug.LogError("Player XP is less than 0");
			set_current_xp(0);
		}
		int old_unsaved_current_xp = PlayerPrefs.GetInt(CURRENT_XP_PLAYER_PREF_KEY, 0);
		if (old_unsaved_current_xp < 0) {
			Debug.LogError("PlayerPref current_xp is less than 0");
			old_unsaved_current_xp = 0;
		}
		if (get_current_xp() < old_unsaved_current_xp) {
			Debug.LogError("tried to save XP lower then the PlayerPref");
			return;
		}
		PlayerPrefs.SetInt(CURRENT_XP_PLAYER_PREF_KEY, get_current_xp());
	}
	
	//#############################################
	//######### Cheat Commands ####################
	//#############################################
	public void INCREASE_LEVEL_CHEAT(int levels)
	{
		for (int i = 0; i < levels; i++) {
			INCREASE_LEVEL_CHEAT();
		}
	}
	public void INCREASE_LEVEL_CHEAT()
	{
		// Adds exactly the gap to the rounded-up threshold, without the cap. With XP 250 and a
		// threshold of 304.4, it adds 55, reaching 305 and one level.
		int xp_diff_cheat = Mathf.CeilToInt(level_req) - get_current_xp();
		Add_XP(xp_diff_cheat, false);
	}
}
