/*
 * Credits whatever object enters this component's trigger collider. Coins grant XP, one coin each
 * and any special-coin payout; trinkets and puzzle pieces are handed to their managers. Coins
 * caught within MAX_DELAY_BETWEEN_COINS of each other build a combo. When the chain lapses, Update
 * turns it into bonus points through Apply_Coin_Bonus, and once the points reach the requirement,
 * Determine_Bonus_Type picks a special coin, silver coin or trinket on a persisted three-step
 * cycle. Update also animates the floating combo, special-coin and prize messages from flags and
 * timestamps set by the display methods. Awake only registers the instance; awake_pan_player and
 * start_pan_player are called from elsewhere to finish setup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pan_Player : MonoBehaviour
{
	/// <summary>
	/// Raised by add_coin_to_player_coroutine with the new State.player_coins total after every
	/// nonzero change; on PlayHaven builds awake_pan_player hooks the zero-coin ad counter to it.
	/// </summary>
	public static event System.Action<int> on_coin_updated_event;
	
	/// <summary>
	/// Reward names matched in handle_playhaven_reward; rewards with any other name are ignored.
	/// </summary>
	private const string PLAYHAVEN_REWARD_COINS = "coins";
	private const string PLAYHAVEN_REWARD_DOZER_DOLLARS = "dozer_dollars";
	/// <summary>
	/// Credited for the collected object itself in OnTriggerEnter, on top of any special-coin
	/// payout.
	/// </summary>
	private const int COINS_TO_ADD_ON_COLLECTION = 1;
	
	
	[SerializeField] TextMesh m_gold_coins_text;
	
	[SerializeField] TextMesh m_gift_coins_text;
	[SerializeField] GameObject m_gift_coin_ui_elements;
	
	/// <summary>
	/// Time.time of the last coin that fed the combo; Update applies the combo once more than
	/// MAX_DELAY_BETWEEN_COINS passes without a new one.
	/// </summary>
	float m_time_of_last_coin;
	/// <summary>
	/// Current combo length, from 0 up to TRANS_BONUS_MESSAGES.Length; Update floats the message at
	/// index count - 1.
	/// </summary>
	int m_coin_bonus_count;
	/// <summary>
	/// One message per combo step, shown one at a time; awake_pan_player indexes up to 3, so the
	/// array needs at least four entries for the scaled aspect ratios.
	/// </summary>
	[SerializeField] Transform[] TRANS_BONUS_MESSAGES;
	[SerializeField] Transform TRANS_PRIZE_MESSAGE;
	
	[SerializeField] Transform TRANS_BLUE_COIN_MESSAGE;
	[SerializeField] Transform TRANS_RED_COIN_MESSAGE;
	[SerializeField] Transform TRANS_ORANGE_COIN_MESSAGE;
	[SerializeField] Transform TRANS_SILVER_COIN_MESSAGE;
	[SerializeField] Transform TRANS_TEAL_COIN_MESSAGE;
	[SerializeField] Transform TRANS_BONUS_XP_MESSAGE;
	[SerializeField] Transform TRANS_GC_COIN_MESSAGE;
	
	/// <summary>
	/// Only one special-coin message floats at a time; a new one takes over the old one's height
	/// and restarts the display timer.
	/// </summary>
	bool m_floating_special_message_up = false;
	Transform m_special_recieved_message_trans;
	float m_time_of_special_message_start;
	
	bool m_floating_bonus_message_up = false;
	
	/// <summary>
	/// Prize message phases used by Update: floating up, waiting mid-screen, then floating toward
	/// the button while shrinking; expanding runs alongside the float up.
	/// </summary>
	bool m_prize_message_floating_up = false;
	bool m_prize_waiting = false;
	bool m_prize_message_floating_to_button = false;
	bool m_prize_message_expanding = false;
	bool m_prize_message_shrinking = false;
	[SerializeField] ParticleEmitter EMMITER_PRIZE_MESSAGE;
	
	TutorialPopup tutorial_popup_script;
	
	/// <summary>
	/// Mac-only persisted count of GameCenter coins, saved under gc_obj_collected and checked
	/// against achievement totals.
	/// </summary>
	int m_gamecenter_objects_collected;
	/// <summary>
	/// Google/Android persisted flag, 0 or 1, that keeps the bonus requirement at 40 until the
	/// first prize spawns.
	/// </summary>
	int m_got_prize_once;
	int m_gc_obj_message_count;
	[SerializeField] GameObject GC_OBJS_BACK;
	[SerializeField] Renderer RENDERER_GC_OBJS_TEXT;
	[SerializeField] TextMesh TEXT_GC_OBJS;
	
	/// <summary>
	/// Mac persisted counter, capped at 2, that keeps the bonus requirement at 48 until two prizes
	/// have spawned.
	/// </summary>
	int m_spawned_ever;
	
	[SerializeField] ParticleEmitter EMITTER_PLUS_COIN_FX;
	
	/// <summary>
	/// Bonus points accumulated from finished combos; reset to 0 whenever Apply_Coin_Bonus triggers
	/// Determine_Bonus_Type.
	/// </summary>
	int m_bonus_count;
	
	public static bool m_loaded_data = false;
	
	[SerializeField]
	GameObject m_fx_for_giant_coin_bonus_coins;
	
	[SerializeField]
	GameObject m_coin_drop_limiter;
	
	/// <summary>
	/// Times the coin total has landed on exactly 0 this session; on_application_resume clears it
	/// when a new session starts.
	/// </summary>
	int m_count_times_hit_zero_coins;

	/// <summary>
	/// Seconds of silence after the last coin before Update applies the combo.
	/// </summary>
	float MAX_DELAY_BETWEEN_COINS = 1.0f;
	/// <summary>
	/// Combo and special messages start at y -0.3 and rise to -0.1; messages are hidden by parking
	/// them far off-screen at y ±50 rather than disabling them.
	/// </summary>
	float BONUS_MSG_START_POS_Y = -0.3f;
	float BONUS_MSG_MAX_POS_Y = -0.1f;
    /// <summary>
    /// Prize message tuning: scale stops growing at x 0.9, the message rises to y 0.18, waits
    /// PRIZE_WAIT_TIME seconds, then travels until x reaches 1.0.
    /// </summary>
    float MAX_PRIZE_SCALE_X = 0.9f;
    float PRIZE_MSG_EXPAND_SPEED = 1.45f;
    float MIDSCREEN_PRIZE_MESSAGE_POS_Y = 0.18f;
    float PRIZE_MESSAGE_SPEED = 0.9f;
    float PRIZE_WAIT_TIME = 1.0f;
    float PRIZE_FINAL_POS_X = 1.0f;
	float m_prize_wait_start_time = 1f;
	
	
	/// <summary>
	/// Equal components make the prize message travel diagonally at the same rate on both axes.
	/// </summary>
	Vector2 DIRECTION_TO_PRIZE_BUTTON = new Vector2(1f, 1f);
	
    float BONUS_MESSAGE_SPEED = 0.5f;
	
	/// <summary>
	/// Bonus points needed before a bonus drop; Set_Bonus_Count_Requirement lowers it for new
	/// players and State.BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER is subtracted from it when checked.
	/// </summary>
	int m_bonus_count_requirement = 90;
	/// <summary>
	/// Bonus points per finished combo, indexed by combo length. Example: a 5-coin combo adds 65,
	/// while a single coin adds 11.
	/// </summary>
	int[] a_bonus_increments = new int[] {0, 11, 23, 36, 50, 65, 81};
	
	/// <summary>
	/// Caps checked by Determine_Bonus_Type: trinkets on the board and non-silver special coins in
	/// play.
	/// </summary>
	const int MAX_TRINKETS_IN_PLAY = 2;
	const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
	/// <summary>
	/// Length of the persisted special_drop_counter cycle; value 2 of each 0..2 cycle is the
	/// trinket slot.
	/// </summary>
	const int TRINKET_DROP_FREQUENCY = 3;

	/// <summary>
	/// Seconds a special-coin message floats before Update parks it.
	/// </summary>
	float m_special_message_display_time = 3;
	
	#region Awake/Start
	/// <summary>
	/// Registers this instance in State and subscribes to session resume so the zero-coin counter
	/// resets per session; the rest of setup waits for awake_pan_player.
	/// </summary>
	public void Awake()
	{
		State.pan_player_script = this;
		SessionManager.on_application_resume_event += on_application_resume;
	}
	
	void validity_checks()
	{
	}
	/// <summary>
	/// Caches the TutorialPopup that display_coin_bonus relies on, follows gift count changes,
	/// shrinks message transforms for narrower aspect ratios, and on PlayHaven builds hooks the
	/// zero-coin interstitial to coin updates.
	/// </summary>
	public void awake_pan_player()
	{
		tutorial_popup_script = gameObject.GetComponent<TutorialPopup>();
		validity_checks();
		GiftManager.on_gift_amounts_updated_event += update_ui_gift_coin_amount;
		
		//set the aspect ratio adjustments
		if( AspectRatios.GetAspectRatio() == MPTKAspectRatio.a_3_x_5 )
		{
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[0], new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[3], new Vector3(0.8f, 0.8f, 1) );
			
			TransformUtil.multiply_scale( TRANS_SILVER_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_RED_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BLUE_COIN_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			
			TransformUtil.multiply_scale( TRANS_ORANGE_COIN_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_XP_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_TEAL_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
		} else if( AspectRatios.GetAspectRatio() == MPTKAspectRatio.a_9_x_16 )
		{
			
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[0], new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[1], new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[2], new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[3], new Vector3(0.7f, 0.7f, 1) );
			
			TransformUtil.multiply_scale( TRANS_SILVER_COIN_MESSAGE, new Vector3(0.7f, 0.7f, 1) );
			TransformUtil.multiply_scale( TRANS_RED_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BLUE_COIN_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			
			TransformUtil.multiply_scale( TRANS_ORANGE_COIN_MESSAGE, new Vector3(0.75f, 0.75f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_XP_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_TEAL_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
		} else if( AspectRatios.GetAspectRatio() == MPTKAspectRatio.a_600_x_1024 )
		{
			
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[0], new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[1], new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[2], new Vector3(0.8f, 0.8f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_MESSAGES[3], new Vector3(0.7f, 0.7f, 1) );
			
			TransformUtil.multiply_scale( TRANS_SILVER_COIN_MESSAGE, new Vector3(0.7f, 0.7f, 1) );
			TransformUtil.multiply_scale( TRANS_RED_COIN_MESSAGE, new Vector3(0.7f, 0.7f, 1) );
			TransformUtil.multiply_scale( TRANS_BLUE_COIN_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			
			TransformUtil.multiply_scale( TRANS_ORANGE_COIN_MESSAGE, new Vector3(0.75f, 0.75f, 1) );
			TransformUtil.multiply_scale( TRANS_BONUS_XP_MESSAGE, new Vector3(0.9f, 0.9f, 1) );
			TransformUtil.multiply_scale( TRANS_TEAL_COIN_MESSAGE, new Vector3(0.8f, 0.8f, 1) );
		}
		
		if( PlayHavenScript.playhaven_supported )
		{
			on_coin_updated_event += call_playhaven_zero_coins_placement;
		}
	}
	/// <summary>
	/// Second setup step, called from elsewhere: captures text sizes, refreshes both coin displays,
	/// loads the saved prize and GameCenter counts, and listens for PlayHaven rewards.
	/// </summary>
	public void start_pan_player()
	{
		// Captured before the first UI refresh so the defaults are the unshrunk scene scale that
		// adjust_size_of_ui_coin_text multiplies from.
		m_gold_coin_count_text_default_size = m_gold_coins_text.transform.localScale.x;
		m_gift_coin_count_text_default_size = m_gift_coins_text.transform.localScale.x;
		update_ui_gold_coin_amount();
		update_ui_gift_coin_amount();
		
		Set_Rendering();
		
		// Scales the prize wait by State.unpaused_game_speed; Update compares elapsed Time.time
		// against this value.
		PRIZE_WAIT_TIME = PRIZE_WAIT_TIME * State.unpaused_game_speed;
		
		
		// Saved first-prize progress is loaded before Set_Bonus_Count_Requirement reads it below.
		if( Platforms.platform == Platform.Google || Platforms.platform == Platform.Android )
		{
			m_got_prize_once = PlayerPrefs.GetInt("got_prize_once", 0);
		}
		else if( Platforms.platform == Platform.Mac )
		{
			m_spawned_ever = PlayerPrefs.GetInt ("m_spawned_ever", 0);
		}
	
		Set_Bonus_Count_Requirement();
		
		if( Platforms.platform == Platform.Mac )
		{
			m_gamecenter_objects_collected = PlayerPrefs.GetInt("gc_obj_collected", 0);
		}
		
		if( PlayHavenScript.playhaven_supported )
		{
			PlayHavenManager.instance.OnRewardGiven += handle_playhaven_reward;
		}
	}
	
	/// <summary>
	/// A new session restarts the count toward the zero-coins interstitial.
	/// </summary>
	void on_application_resume( bool start_new_session )
	{
		if (start_new_session)
		{
			m_count_times_hit_zero_coins = 0;
		}
	}
	
	/// <summary>
	/// Draws the income popup in render queue 10000, after ordinary scene geometry, in black.
	/// </summary>
	public void Set_Rendering()
	{
		TEXT_COIN_INCOME_POPUP.renderer.material.renderQueue = 10000;
		TEXT_COIN_INCOME_POPUP.renderer.material.color = Color.black;
	}
	
	/// <summary>
	/// Records prize spawns for the reduced early requirement: Mac counts up to 2 and saves each
	/// step, other platforms set the once flag, and the requirement is then recomputed.
	/// </summary>
	public void Spawned_First_Prize()
	{
		if( Platforms.platform == Platform.Mac )
		{
			if( m_spawned_ever < 2 )
			{
				++m_spawned_ever;
				PlayerPrefs.SetInt("m_spawned_ever", m_spawned_ever);
			}
		} else
		{
			if( m_got_prize_once == 0 )
			{
				m_got_prize_once = 1;
				PlayerPrefs.SetInt("got_prize_once", 1);
			}
		}
		Set_Bonus_Count_Requirement();
	}
	/// <summary>
	/// Mac: 48 until two prizes have spawned, then 90. Google/Android: 40 until the first prize,
	/// then 90. Other platforms keep the current value.
	/// </summary>
	public void Set_Bonus_Count_Requirement()
	{
		if( Platforms.platform == Platform.Mac )
		{
			if( m_spawned_ever < 2 )
			{
				m_bonus_count_requirement = 48;
			} else
			{
				m_bonus_count_requirement = 90;
			}
		}
		else if( Platforms.platform == Platform.Google || Platforms.platform == Platform.Android )
		{
			if( m_got_prize_once == 0 )
			{
				m_bonus_count_requirement = 40;
			} else
			{
				m_bonus_count_requirement = 90;
			}
		}
	}
	
	#endregion
	
	public int Get_GC_Objects_Collected()
	{
		return m_gamecenter_objects_collected;
	}
	
	/// <summary>
	/// The Coin component check and the Trinket/Puzzle tag checks run independently for every
	/// object that enters.
	/// </summary>
	public void OnTriggerEnter( Collider other_collider )
	{
		
		// On Android a null collider is dropped before its gameObject is read below.
		if( Platforms.platform == Platform.Android && ! other_collider )
		{
			return;
		}
		
		GameObject c_obj_collided = other_collider.gameObject;
		
		Coin coin_collided = c_obj_collided.GetComponent<Coin>();
		if( coin_collided )
		{
			if( coin_collided.is_coin_type( Coin.Type.Gold ) )
			{
				State.progression_script.Add_XP( Progression.basic_coin_xp );
			}
			else
			{
				Special_Coin_Effect( coin_collided.CoinType ) ;
				
				//XP Gaining happens here so the special_coin_effect function calls have already happened.
				if( coin_collided.is_coin_type( Coin.Type.Silver ) )
				{
					State.progression_script.Add_XP( Progression.silver_coin_xp );
				}
				else if( coin_collided.IsCategoryXpCoin )
				{
					State.progression_script.Add_XP( Progression.special_non_silver_coin_xp, false );
				}
				else
				{
					State.progression_script.Add_XP( Progression.special_non_silver_coin_xp );
				}

				// With an XP bonus active, adds bonus + 1 extra XP; for example a bonus of 2
				// grants 3 more.
				if( State.Get_XP_Bonus() > 0 ) {
					State.progression_script.Add_XP( State.Get_XP_Bonus() + 1 );
				}
			}
			
			// Every coin, gold or special, adds one coin here; any special payout was already
			// credited by Special_Coin_Effect above.
			add_coin_to_player(COINS_TO_ADD_ON_COLLECTION, true);
			
			State.sound_script.play_collision_sfx("new_coin");
			
			// Unregisters the coin from the spawner and halts it before the combo and special-coin
			// save steps.
			State.spawner_script.remove_coin(c_obj_collided);
			c_obj_collided.rigidbody.velocity = new Vector3(0f, 0f, 0f);
			
			// Combos only build on the main screen.
			if( State.menus_script.get_screen() == ScreenType.Main )
			{
				coin_drop_bonus(coin_collided.CoinType);
			}
			// Special coins prompt the spawner to save its special coins after this one has been
			// removed from its tracking.
			if( ! coin_collided.is_coin_type( Coin.Type.Gold ) )
			{
				State.spawner_script.save_special_coins_in_game();
			}
		}
		
		// Trinkets grant prize XP, go to the collections manager, and start the prize message
		// animation.
		if( c_obj_collided.tag == "Trinket" )
		{
			State.progression_script.Add_XP( Progression.prize_coin_xp );
			
			if( State.Get_XP_Bonus() > 0 ) {
				State.progression_script.Add_XP( State.Get_XP_Bonus() + 1 );
			}
			
			State.collections_manager_script.trinket_recieved(c_obj_collided);
			
			State.sound_script.play_character_sfx("prize_recieved");
			Prize_Message_Start();
			State.collections_manager_script.Set_Collectable_Counts_Display();
		} else if( c_obj_collided.tag == "Puzzle" )
		{
			State.puzzle_manager_script.score_puzzle_piece( c_obj_collided );	
		}
	}
	
	public void pop_up_coin_income( int amount )
	{
		StartCoroutine( pop_up_coin_income_coroutine( amount ) );	
	}
	
	int pop_up_count = 0;
	[SerializeField] TextMesh TEXT_COIN_INCOME_POPUP;
	/// <summary>
	/// Shows "+amount" for 3 seconds, and is skipped while any friend-coin gift is held.
	/// Overlapping popups share one text: pop_up_count lets only the last one to finish clear it,
	/// so a newer amount stays for its full 3 seconds.
	/// </summary>
	private System.Collections.IEnumerator pop_up_coin_income_coroutine(int amount)
	{
		GiftManager gm = GiftManager.get_instance();
		if( gm.get_gift_count_by_type( GiftManager.GiftType.FriendCoin ) > 0 )
		{
			yield break;
		}
		
		++pop_up_count;
		TEXT_COIN_INCOME_POPUP.text = "+" + amount;
		EMITTER_PLUS_COIN_FX.emit = true;
		yield return new WaitForSeconds(3);
		--pop_up_count;
		if(pop_up_count <= 0)
		{
			TEXT_COIN_INCOME_POPUP.text = string.Empty;
			EMITTER_PLUS_COIN_FX.emit = false;
		}
	}
	
	/// <summary>
	/// True while a deferred total_coins save is waiting, so later deferred calls skip scheduling
	/// another.
	/// </summary>
	bool m_updating_coins_pref;
	public void add_coin_to_player(int amount, bool update_pref_now)
	{
		StartCoroutine( add_coin_to_player_coroutine( amount, update_pref_now ) );
	}
	/// <summary>
	/// amount may be negative to spend coins; zero is ignored entirely and fires no event.
	/// </summary>
	System.Collections.IEnumerator add_coin_to_player_coroutine(int amount, bool update_pref_now)
	{
		if( amount != 0 )
		{
			State.player_coins = State.player_coins + amount;
			FlurryData.register_ending_coins( State.player_coins );
			if( on_coin_updated_event != null )
			{
				on_coin_updated_event( State.player_coins );
			}
			
			CoinDropLimiter coin_drop_limiter = m_coin_drop_limiter.GetComponent<CoinDropLimiter>();
			if( coin_drop_limiter != null ) 
			{
				coin_drop_limiter.update_indicator_limit();
			}
			
			update_ui_gold_coin_amount();
			
			
			// Any coin change stops the shop sparkle that no_coins_effect turned on.
			if( State.sgame_script && State.sgame_script.FX_COIN_SHOP_SPARKLE )
			{
				State.sgame_script.FX_COIN_SHOP_SPARKLE.emit = false;
			}
			
			//sometimes we're changing coins rapidly See: Auto-Collect, and in this case just wait a second before updating the preference
			if( update_pref_now )
			{
				PlayerPrefs.SetInt( "total_coins", State.player_coins );	
			}
			else
			{
				// Debounce: the first deferred call waits 1.5 s and saves whatever the total is
				// then. Calls arriving during the wait return here after their coins and UI are
				// already applied, and skip the resource bar refresh.
				if( m_updating_coins_pref )
				{
					yield break;
				}
				m_updating_coins_pref = true;
				yield return new WaitForSeconds(1.5f);
				m_updating_coins_pref = false;
				PlayerPrefs.SetInt( "total_coins", State.player_coins );	
			}
			
			State.dozer_dollar_resource_bar_script.update_resource_bar();
		}
	}
	/// <summary>
	/// Non-positive amounts are ignored; the gift record lives in GiftManager and only the display
	/// is refreshed here.
	/// </summary>
	public void add_gift_coin_to_player(int amount)
	{
		if( amount <= 0 )
		{
			return;
		}
		
		GiftManager gm = GiftManager.get_instance();
		gm.record_gift_received( GiftManager.GiftType.FriendCoin, amount );
		
		update_ui_gift_coin_amount();
	}
	
	/// <summary>
	/// Non-positive amounts are ignored, as in add_gift_coin_to_player.
	/// </summary>
	public void subtract_gift_coin_from_player(int amount)
	{
		if( amount <= 0 )
		{
			return;
		}
		
		GiftManager gm = GiftManager.get_instance();
		gm.consume_gift_by_type( GiftManager.GiftType.FriendCoin, amount );
		
		update_ui_gift_coin_amount();
	}
	
	/// <summary>
	/// Fallback text scales, replaced by the scene values in start_pan_player.
	/// </summary>
	static float m_gold_coin_count_text_default_size = 0.7373726f;
	static float m_gift_coin_count_text_default_size = 0.7373726f;
	
	static float COIN_TEXT_3_DIGIT_SCALE = 0.8f;
	static float COIN_TEXT_4_DIGIT_SCALE = 0.65f;
	
	/// <summary>
	/// Also hides the whole gift UI group when the friend-coin count is 0.
	/// </summary>
	public void update_ui_gift_coin_amount()
	{
		GiftManager gm = GiftManager.get_instance();
		int gift_count = gm.get_gift_count_by_type( GiftManager.GiftType.FriendCoin );
	
		m_gift_coins_text.text = gift_count.ToString();
		m_gift_coins_text.renderer.material.color = Color.black;
		adjust_size_of_ui_coin_text( m_gift_coins_text.gameObject, gift_count, m_gift_coin_count_text_default_size );
	
		m_gift_coin_ui_elements.SetActiveRecursively( gift_count > 0 );
	}
	
	public void update_ui_gold_coin_amount()
	{
		m_gold_coins_text.text = State.player_coins.ToString();
		m_gold_coins_text.renderer.material.color = Color.black;
		adjust_size_of_ui_coin_text( m_gold_coins_text.gameObject, State.player_coins, m_gold_coin_count_text_default_size );
	}
	
	/// <summary>
	/// Shrinks the number for 3 and 4+ digits. Example with default 0.7373726: 250 gives about
	/// 0.590 and 1234 gives about 0.479; below 100 the default scale is restored.
	/// </summary>
	void adjust_size_of_ui_coin_text( GameObject text_object, int coin_count, float default_text_size )
	{
		if( coin_count >= 1000 )
		{
			float new_text_size = default_text_size * COIN_TEXT_4_DIGIT_SCALE;
			text_object.transform.localScale = new Vector3(new_text_size, new_text_size, new_text_size);
		}
		else if( coin_count >= 100 )
		{
			float new_text_size = default_text_size * COIN_TEXT_3_DIGIT_SCALE;
			text_object.transform.localScale = new Vector3(new_text_size, new_text_size, new_text_size);
		}
		else
		{
			text_object.transform.localScale = new Vector3(default_text_size, default_text_size, default_text_size);
		}
	}
	
	#region Particle FX
	/// <summary>
	/// Number of running no_coins_effect coroutines, so only the first captures the normal scale
	/// and only the last restores it.
	/// </summary>
	int m_no_coins_effect_coroutine_population = 0;
	Vector3 coin_text_original_scale;
	
	public void no_coins_effect(  )
	{
		StartCoroutine( no_coins_effect_coroutine() );
	}
	
	/// <summary>
	/// Flashes the coin total big and red for 0.2 s, half size on Mac, and turns on the shop
	/// sparkle, which stays on until coins next change. Example: two calls 0.1 s apart raise the
	/// count to 2; the first to finish only decrements, and the second restores scale and colour.
	/// </summary>
	System.Collections.IEnumerator no_coins_effect_coroutine()
	{
		if( m_no_coins_effect_coroutine_population < 1 )
		{
			coin_text_original_scale = m_gold_coins_text.transform.localScale;
		}
		++m_no_coins_effect_coroutine_population;
		
		State.sgame_script.FX_COIN_SHOP_SPARKLE.emit = true;
		
		Vector3 big_red_text_size;
		if( Platforms.platform == Platform.Mac )
		{
			big_red_text_size = new Vector3(0.5f, 0.5f, 0.5f);
		}
		else
		{
			big_red_text_size = new Vector3(1f, 1f, 1f);
		}
		m_gold_coins_text.transform.localScale = big_red_text_size;
		m_gold_coins_text.renderer.material.color = Color.red;
		yield return new WaitForSeconds(0.2f);
		
		if( m_no_coins_effect_coroutine_population <= 1 )
		{
			m_gold_coins_text.transform.localScale = coin_text_original_scale;
			m_gold_coins_text.renderer.material.color = Color.black;
			m_no_coins_effect_coroutine_population -= 1;
		} else
		{
			m_no_coins_effect_coroutine_population -= 1;
		}
	}
	#endregion
	
	#region UI Popups

	/// <summary>
	/// Extends the combo and its timer. Once the count passes the message array length it is held
	/// at the maximum and no new message is shown, though the timer still refreshes.
	/// </summary>
	public void coin_drop_bonus( Coin.Type coin_type )
	{
		m_time_of_last_coin = Time.time;
		m_coin_bonus_count++;
		if( m_coin_bonus_count > TRANS_BONUS_MESSAGES.Length )
		{
			m_coin_bonus_count = TRANS_BONUS_MESSAGES.Length;
		} else
		{
			display_coin_bonus( m_coin_bonus_count, coin_type );
		}
	}
	
	/// <summary>
	/// Swaps the visible combo message to the one for count. The previous step's message is parked
	/// off-screen, and the new one continues from its height or jumps to the top height when the
	/// tutorial check returns true.
	/// </summary>
	public void display_coin_bonus( int count, Coin.Type coin_type )
	{
		if( State.menus_script.get_screen() != ScreenType.Main )
		{
			return;	
		}
		
		bool display_special_coin_message = tutorial_popup_script.Check_Tutorial( count );

		if( count >= 1 )
		{
			m_floating_bonus_message_up = true;
			

			if( count == 1 )
			{
				// A first coin that is not a basic coin gets no visible combo message: it is
				// pushed out of view and not floated.
				TransformUtil.set_y_pos( TRANS_BONUS_MESSAGES[count - 1], BONUS_MSG_START_POS_Y );
				if( ! Coin.is_category_basic_coin( coin_type ) )
				{
					m_floating_bonus_message_up = false;
					TransformUtil.translate_y( TRANS_BONUS_MESSAGES[count - 1], -50f );
				}
			}
			else
			{				
				if( display_special_coin_message )
				{
					TransformUtil.set_y_pos( TRANS_BONUS_MESSAGES[count - 1], BONUS_MSG_MAX_POS_Y );
				}
				else
				{
					TransformUtil.set_y_pos( TRANS_BONUS_MESSAGES[count - 1], TRANS_BONUS_MESSAGES[count - 2].localPosition.y );
				}
				TransformUtil.set_y_pos( TRANS_BONUS_MESSAGES[count - 2], -50f );
			}
		}
		
		// Time.timeScale 0 freezes Time.time and deltaTime, which also halts the combo timer and
		// all message animations in Update until the scale is restored.
		if( display_special_coin_message )
		{
			Time.timeScale = 0;
		}
	}
	
	/// <summary>
	/// A new special message inherits the current one's height, and the old one is parked at y 50;
	/// with none showing, it starts at the bottom height. The display timer restarts either way.
	/// </summary>
	public void Display_Special_Message( Transform transform_to_display )
	{
		if( State.menus_script.get_screen() != ScreenType.Main )
		{
			return;	
		}
		
		if( m_special_recieved_message_trans )
		{
			TransformUtil.set_y_pos( transform_to_display, m_special_recieved_message_trans.localPosition.y );
			TransformUtil.set_y_pos( m_special_recieved_message_trans, 50f );
		}
		else
		{
			TransformUtil.set_y_pos( transform_to_display, BONUS_MSG_START_POS_Y );
		}

		m_special_recieved_message_trans = transform_to_display;
		
		m_floating_special_message_up = true;
		m_time_of_special_message_start = Time.time;
	}
	
	/// <summary>
	/// Converts a finished combo into bonus points, with counts clamped to 0..6. Example: count 5
	/// adds 65 and, being above 3, turns a random coin silver; if the total then reaches 90 minus
	/// the drop-frequency modifier, it resets to 0 and a bonus drop is chosen.
	/// </summary>
	public void Apply_Coin_Bonus( int count )
	{

		count = Mathf.Clamp( count, 0, a_bonus_increments.Length - 1 );
		m_bonus_count += a_bonus_increments[count];
		
		if( count > 3 )
		{
			State.spawner_script.convert_random_coin_to_specific_special( Coin.Type.Silver );
		}
		
		if( m_bonus_count >= m_bonus_count_requirement - State.BONUS_SPECIAL_DROP_FREQUENCY_MODIFIER[ State.drop_frequency_bonus_index] )
		{
			m_bonus_count = 0;
			Determine_Bonus_Type();
		}
	}
	
	/// <summary>
	/// Chooses a drop from the persisted counter, which defaults to 2 when unsaved. Counter 0 or 1
	/// with fewer than four non-silver specials converts a coin to a special; counter 2 with
	/// trinket room spawns a trinket; anything else makes a silver coin. Every path advances the
	/// counter mod 3, so a trinket slot lost to a full board is skipped, not retried.
	/// </summary>
	public void Determine_Bonus_Type()
	{
		// True when there is room for another trinket, meaning fewer than MAX_TRINKETS_IN_PLAY are
		// on the board.
		bool room_for_trinket = State.collections_manager_script.a_obj_trinkets_in_play_area.Count < MAX_TRINKETS_IN_PLAY;
		
		int non_silver_special_coins_in_play = 0;
		int red_special_coins_in_play = 0;
		foreach( GameObject in_game_coin in State.spawner_script.get_special_coins_in_game() )
		{
			Coin in_game_coin_script = in_game_coin.GetComponent<Coin>();
			if( ! in_game_coin_script.is_coin_type( Coin.Type.Silver ) )
			{
				++non_silver_special_coins_in_play;
			}
			
			if( in_game_coin_script.is_coin_type( Coin.Type.Red ) )
			{
				++red_special_coins_in_play;
			}
		}
		bool max_non_silver_special_coins_not_in_play = ( non_silver_special_coins_in_play < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY );
		
		int special_counter = PlayerPrefs.GetInt("special_drop_counter", 2);
		if( max_non_silver_special_coins_not_in_play && special_counter != TRINKET_DROP_FREQUENCY - 1 )
		{
			// Above 70 coins on Mac or 60 elsewhere, a red coin is forced if none is already in
			// play.
			int total_coins_in_play = State.spawner_script.get_total_coins();
			int max_coins_in_play;
			if( Platforms.platform == Platform.Mac )
			{
				max_coins_in_play = 70;
			} else
			{
				max_coins_in_play = 60;
			}
			
			if( total_coins_in_play > max_coins_in_play && red_special_coins_in_play <= 0 )
			{
				State.spawner_script.convert_random_coin_to_specific_special( Coin.Type.Red );
			} else
			{
				State.spawner_script.convert_random_coin_to_random_special( );
			}
			++special_counter;
		}
		else if( room_for_trinket && special_counter == TRINKET_DROP_FREQUENCY - 1 )
		{
			State.collections_manager_script.Spawn_Random_Trinket( false, true );
			++special_counter;
		} else
		{	
			State.spawner_script.convert_random_coin_to_specific_special( Coin.Type.Silver );
			++special_counter;
		}
		
		special_counter = special_counter % TRINKET_DROP_FREQUENCY;
		PlayerPrefs.SetInt( "special_drop_counter", special_counter );
	}
	
	/// <summary>
	/// Runs one special coin's effect and payout. Payouts come from State tables indexed by
	/// special_coin_value_bonus_index plus flat per-type extras; types not listed pay nothing.
	/// </summary>
	public void Special_Coin_Effect( Coin.Type coin_type )
	{
		int coins_to_drop = 0;
		
		if( coin_type == Coin.Type.Blue )
		{
			coins_to_drop += State.BONUS_BLUE_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];	
			State.spawner_script.coin_shower();
			Display_Special_Message( TRANS_BLUE_COIN_MESSAGE );
		} 
		else if( coin_type == Coin.Type.Red )
		{
			coins_to_drop += State.BONUS_RED_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sgame_script.drop_giant_coin();
			Display_Special_Message( TRANS_RED_COIN_MESSAGE );
		}
		else if( coin_type == Coin.Type.Teal )
		{
			coins_to_drop += State.BONUS_LIGHTBLUE_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			GameObject coin_wall = GameObject.Find( CoinWall.COIN_WALL_ID );
			if( coin_wall != null )
			{
				CoinWall coin_wall_script = coin_wall.GetComponent<CoinWall>();
				if( coin_wall_script != null )
				{
					coin_wall_script.activate();
				}
			}
			
			Display_Special_Message( TRANS_TEAL_COIN_MESSAGE );
		}
		else if( coin_type == Coin.Type.Silver )
		{
			coins_to_drop += State.BONUS_SILVER_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			// Silver pays one coin more than its table value.
			coins_to_drop += 1;
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_SILVER_COIN_MESSAGE );
		}
		else if( coin_type == Coin.Type.Orange )
		{
			coins_to_drop += State.BONUS_GC_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.spawner_script.apply_gift_coin_effect();
			Display_Special_Message( TRANS_ORANGE_COIN_MESSAGE );
		}
		else if( coin_type == Coin.Type.GameCenter )
		{
			//This is Mac-Only
			if( Platforms.platform == Platform.Mac )
			{
				// GameCenter coins pay the GC table value plus 2 and advance the persisted count
				// with its popup.
				coins_to_drop += State.BONUS_GC_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
				coins_to_drop += 2;
				game_center_object_recieved();
				Display_Special_Message( TRANS_GC_COIN_MESSAGE );
			} else
			{
				Debug.Log ("This should never have happened.");
			}
		}
		else if( coin_type == Coin.Type.XP15 )
		{
			coins_to_drop += State.BONUS_XP_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_BONUS_XP_MESSAGE );
			State.progression_script.Add_XP(15, false);
			// Google and Android add one coin for XP15, XP30 and XP50 only; XP75 and XP100 pay the
			// table value alone.
			if( Platforms.platform == Platform.Google || Platforms.platform == Platform.Android )
			{
				coins_to_drop += 1;
			}
		}
		else if( coin_type == Coin.Type.XP30 )
		{
			coins_to_drop += State.BONUS_XP_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_BONUS_XP_MESSAGE );
			State.progression_script.Add_XP(30, false);
			if( Platforms.platform == Platform.Google || Platforms.platform == Platform.Android )
			{
				coins_to_drop += 1;
			}
		}
		else if( coin_type == Coin.Type.XP50 )
		{
			coins_to_drop += State.BONUS_XP_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_BONUS_XP_MESSAGE );
			State.progression_script.Add_XP(50, false);
			if( Platforms.platform == Platform.Google || Platforms.platform == Platform.Android )
			{
				coins_to_drop += 1;
			}
		}
		else if( coin_type == Coin.Type.XP75 )
		{
			coins_to_drop += State.BONUS_XP_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_BONUS_XP_MESSAGE );
			State.progression_script.Add_XP(75, false);
		}
		else if( coin_type == Coin.Type.XP100 )
		{
			coins_to_drop += State.BONUS_XP_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_BONUS_XP_MESSAGE );
			State.progression_script.Add_XP(100, false);
		}
		else if( coin_type == Coin.Type.Giant )
		{
			coins_to_drop += State.BONUS_GIANT_COIN_VALUE_INCREASE[ State.special_coin_value_bonus_index ];
		
			// Flat giant-coin extra per platform: 4 on Google and Mac, 7 on Android, none on any
			// other platform.
			if( Platforms.platform == Platform.Google )
			{
				coins_to_drop += 4;
			}
			else if( Platforms.platform == Platform.Android )
			{
				coins_to_drop += 7;
			}
			else if( Platforms.platform == Platform.Mac )
			{
				coins_to_drop += 4;
			}
			else
			{
				Debug.Log ("Could not find platform.");
			}
			
			State.sound_script.play_menu_sfx("sell");
			Display_Special_Message( TRANS_SILVER_COIN_MESSAGE );
			
			// The prize and any bonus special coins each get a child copy of the giant-coin FX; a
			// null prize is skipped by AttachSpecialFXToParent.
			GameObject prize_to_spawn = null;
			if( UnityHelper.get_random_chance_from_percentage( State.CHANCE_TO_SPAWN_PRIZE_WHEN_COLLECTING_GIANT_COIN[ State.giant_coin_prize_bonus_index ] ) )
			{
				prize_to_spawn = State.collections_manager_script.Spawn_Random_Trinket(true);
			}

			List<GameObject> special_coins_created = new List<GameObject>();
			if( State.spawner_script )
			{
				State.spawner_script.bonus_special_coins_from_giant_coin( special_coins_created );
			}
			AttachSpecialFXToParent( prize_to_spawn, m_fx_for_giant_coin_bonus_coins );
			
			foreach( GameObject special_coin in special_coins_created )
			{
				AttachSpecialFXToParent( special_coin, m_fx_for_giant_coin_bonus_coins );
			}
		}
		else
		{
			coins_to_drop = 0;
		}
		
		//because giant coins? the coins produced by making giant coins? the XP?? can possibly not produce any coins i need to check for that
		if( coins_to_drop > 0 )
		{
			add_coin_to_player( coins_to_drop, true );
			
			// Shows one more than the payout, matching the collection coin that OnTriggerEnter
			// adds after this call.
			pop_up_coin_income(coins_to_drop + 1);
		}
	}
	
	/// <summary>
	/// Parents a new prefab instance to parent at its local origin with no rotation, so it follows
	/// the object; does nothing if either argument is missing.
	/// </summary>
	public void AttachSpecialFXToParent( GameObject parent, GameObject prefab  )
	{
		if( ! prefab )
		{
			return;
		}
		if( ! parent )
		{
			return;
		}
		
		GameObject all_coins_giant_coin_fx = (GameObject)UnityEngine.Object.Instantiate( prefab );
		all_coins_giant_coin_fx.transform.parent = parent.transform;
		all_coins_giant_coin_fx.transform.localPosition = Vector3.zero;
		all_coins_giant_coin_fx.transform.localRotation = Quaternion.identity;
	}
	
	public void game_center_object_recieved()
	{
		StartCoroutine( game_center_object_recieved_coroutine() );
	}
	
	/// <summary>
	/// Shows the running count for four 0.4 s steps, about 1.6 s, as the loop counts 6 down and
	/// exits once it reaches 2 after a wait. On an achievement total it then shows the unlock text
	/// for 2 s, grants 10 coins through the IAP path, and waits 1 s before hiding the panel.
	/// </summary>
	System.Collections.IEnumerator game_center_object_recieved_coroutine()
	{
		++m_gamecenter_objects_collected;
		
		PlayerPrefs.SetInt("gc_obj_collected", m_gamecenter_objects_collected);

		GC_OBJS_BACK.SetActiveRecursively(true);
		TEXT_GC_OBJS.text = m_gamecenter_objects_collected + " GC Coins Collected";
		
		State.sound_script.play_collision_sfx("new_coin");	
		
		//check achievements
		State.game_center_script.updateCoinAchievements( m_gamecenter_objects_collected, false );
		bool gc_achievement_achieved = GC_Coin_Achievement_Reached();
		
		m_gc_obj_message_count = 6;
		
		if( m_gc_obj_message_count <= 6 )
		{
			while( m_gc_obj_message_count > 1 )
			{
				// Queues 10000 and 10001 draw the text after its backing, both after ordinary
				// scene geometry.
				GC_OBJS_BACK.renderer.material.renderQueue = 10000;
				RENDERER_GC_OBJS_TEXT.material.color = Color.black;
				RENDERER_GC_OBJS_TEXT.material.renderQueue = 10001;
				m_gc_obj_message_count--;
				yield return new WaitForSeconds(0.4f);
				
				if( m_gc_obj_message_count <= 2 )
				{
					if( gc_achievement_achieved )
					{
						State.sound_script.play_character_sfx("prize_recieved");
						TEXT_GC_OBJS.text = "Achievement Unlocked!";
						yield return new WaitForSeconds(2);
						State.IAP_script.apply_purchase("+10 Coins!", 10, Products.Coins);
						yield return new WaitForSeconds(1);
					}
					m_gc_obj_message_count = 0;
					GC_OBJS_BACK.SetActiveRecursively(false);
					yield break;
				}
			}
		}
	}
	/// <summary>
	/// Only exact totals match, so each achievement reward fires on the single collection that
	/// reaches it.
	/// </summary>
	public bool GC_Coin_Achievement_Reached()
	{
		int totals = m_gamecenter_objects_collected;
		return( totals == 5 || totals == 10 || totals == 50 || totals == 100 || totals == 200 || totals == 300 || totals == 400 || totals == 500 );
	}
	
	/// <summary>
	/// Restarts the prize animation below the screen at small scale, resetting every phase flag so
	/// a prize arriving mid-animation starts over.
	/// </summary>
	public void Prize_Message_Start()
	{
		if( State.menus_script.get_screen() != ScreenType.Main )
		{
			return;	
		}
		
		m_prize_message_floating_up = true;
		m_prize_message_expanding = true;
		m_prize_message_floating_to_button = false;
        m_prize_message_shrinking = false;
		m_prize_waiting = false;
		EMMITER_PRIZE_MESSAGE.emit = true;
		TRANS_PRIZE_MESSAGE.localPosition = new Vector3(0f, -0.61f, 0.81f);
        TRANS_PRIZE_MESSAGE.localScale = new Vector3(0.25f, 0.08f, 0.25f);
	}
	
	/// <summary>
	/// Drives three independent animations each frame: the combo message, the special-coin message
	/// and the prize message.
	/// </summary>
	public void Update()
	{
		Transform floating_special_msg_trans = m_special_recieved_message_trans;
		
		float t = 0;
		if( m_coin_bonus_count > 0 )
		{
			// Floats the current combo message up at 0.5 units/s, capped at -0.1; from -0.3 that
			// takes 0.4 s.
			floating_special_msg_trans = TRANS_BONUS_MESSAGES[ m_coin_bonus_count - 1 ];
			if( m_floating_bonus_message_up )
			{
				t = Time.deltaTime * BONUS_MESSAGE_SPEED;
				Vector3 pos = floating_special_msg_trans.localPosition;
				pos.y = Mathf.Min( floating_special_msg_trans.localPosition.y + t, BONUS_MSG_MAX_POS_Y);
				floating_special_msg_trans.localPosition = pos;
			}
			
			// After 1 s without another coin, the combo is applied, its message parked off-screen
			// and the count reset.
			if( Time.time - m_time_of_last_coin > MAX_DELAY_BETWEEN_COINS )
			{
				Apply_Coin_Bonus( m_coin_bonus_count );
				TransformUtil.translate_y( floating_special_msg_trans, -50.0f );
				m_coin_bonus_count = 0;
				m_floating_bonus_message_up = false;
			}
		} 
		
		// The special message rises like the combo one and is parked after
		// m_special_message_display_time seconds; clearing the transform lets the next one start
		// from the bottom.
		if( m_floating_special_message_up ) 
		{
            t = Time.deltaTime * BONUS_MESSAGE_SPEED;
			TransformUtil.set_y_pos( m_special_recieved_message_trans, Mathf.Min( m_special_recieved_message_trans.localPosition.y + t, BONUS_MSG_MAX_POS_Y ) );
			
			if( Time.time - m_time_of_special_message_start > m_special_message_display_time ) 
			{
				TransformUtil.set_y_pos( m_special_recieved_message_trans, -50.0f );
				m_floating_special_message_up = false;
				m_special_recieved_message_trans = null;
			}
		}
		
		
        if (m_prize_message_floating_up)
        {
            // At 0.9 units/s the message rises from -0.61 to 0.18 in about 0.88 s, then switches
            // to waiting.
            t = Time.deltaTime * PRIZE_MESSAGE_SPEED;
			TransformUtil.set_y_pos( TRANS_PRIZE_MESSAGE, Mathf.Min(MIDSCREEN_PRIZE_MESSAGE_POS_Y, TRANS_PRIZE_MESSAGE.localPosition.y + t) );
            if (TRANS_PRIZE_MESSAGE.localPosition.y >= MIDSCREEN_PRIZE_MESSAGE_POS_Y)
            {
                m_prize_wait_start_time = Time.time;
                m_prize_message_floating_up = false;
				m_prize_waiting = true;
            }
        }
        else if (m_prize_message_floating_to_button)
        {
            t = Time.deltaTime * PRIZE_MESSAGE_SPEED;
            float new_x = TRANS_PRIZE_MESSAGE.localPosition.x + (t * DIRECTION_TO_PRIZE_BUTTON.x);
            // Arrival is judged on x alone; the message is then parked at y -30 and shrinking
            // stops.
            if ( new_x >= PRIZE_FINAL_POS_X )
            {
				TransformUtil.set_x_pos( TRANS_PRIZE_MESSAGE, 0 );
				TransformUtil.set_y_pos( TRANS_PRIZE_MESSAGE, -30f );
				m_prize_message_floating_to_button = false;
                m_prize_message_shrinking = false;
            }
            else
            {
                TransformUtil.translate_x(TRANS_PRIZE_MESSAGE, t * DIRECTION_TO_PRIZE_BUTTON.x);
                TransformUtil.translate_y(TRANS_PRIZE_MESSAGE, t * DIRECTION_TO_PRIZE_BUTTON.y);
            }

        }
        else if (m_prize_waiting && Time.time - m_prize_wait_start_time > PRIZE_WAIT_TIME)
        {
            m_prize_message_floating_to_button = true;
            m_prize_message_shrinking = true;
            m_prize_waiting = false;
            EMMITER_PRIZE_MESSAGE.emit = false;
        }
        
        float scale_change = 0;
        if (m_prize_message_expanding)
        {
            // Growth is deltaTime*1.45 of the current scale per frame, roughly exponential: 0.25
            // to 0.9 takes about ln(3.6)/1.45, near 0.88 s. The frame that crosses 0.9 is still
            // applied, so x can end slightly above it.
            scale_change = Time.deltaTime * PRIZE_MSG_EXPAND_SPEED;
            Vector3 size = TRANS_PRIZE_MESSAGE.localScale + (TRANS_PRIZE_MESSAGE.localScale * scale_change);
            if ((size.x) >= MAX_PRIZE_SCALE_X)
            {
                m_prize_message_expanding = false;
            }
            TRANS_PRIZE_MESSAGE.localScale = size;
        }
        else if (m_prize_message_shrinking)
        {
            // Shrinking runs three times as fast and lasts only while the message travels to the
            // button.
            scale_change = Time.deltaTime * PRIZE_MSG_EXPAND_SPEED * 3;
            TRANS_PRIZE_MESSAGE.localScale = TRANS_PRIZE_MESSAGE.localScale - (TRANS_PRIZE_MESSAGE.localScale * scale_change);
        }
	}
	
	#endregion
	
	#region Cheats
	/// <summary>
	/// Sets coins directly and saves them, without firing on_coin_updated_event.
	/// </summary>
	public void FORCE_1_COIN_CHEAT()
	{
		State.player_coins = 1;
		update_ui_gold_coin_amount();
		PlayerPrefs.SetInt("total_coins", State.player_coins);
	}
	
	public void FORCE_1_GIFT_COIN_CHEAT()
	{
		GiftManager gm = GiftManager.get_instance();
		// Consumes 1000000 friend coins before recording one, then refreshes the gift display.
		gm.consume_gift_by_type( GiftManager.GiftType.FriendCoin, 1000000 );
		gm.record_gift_received( GiftManager.GiftType.FriendCoin, 1 );
		
		update_ui_gift_coin_amount();
	}
	
	public void PLUS_10_GIFT_COINS()
	{
		GiftManager gm = GiftManager.get_instance();
		gm.record_gift_received( GiftManager.GiftType.FriendCoin, 10 );
		
		update_ui_gift_coin_amount();
	}
	
	#endregion
	
	// Playhaven
	public void handle_playhaven_reward( int request_id, PlayHaven.Reward reward )
	{
		// Coin rewards are credited and saved immediately; dozer dollars go through State with a
		// source label.
		switch( reward.name )
		{
			case PLAYHAVEN_REWARD_COINS:
			{
				add_coin_to_player( reward.quantity, true );
				break;
			}
			case PLAYHAVEN_REWARD_DOZER_DOLLARS:
			{
				State.add_dozer_dollars( reward.quantity, "PlayHaven Reward" );
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Counts updates where the total lands on exactly 0; at the fifth this session it shows the
	/// zero-coins interstitial and starts counting again.
	/// </summary>
	void call_playhaven_zero_coins_placement( int amount )
	{
		if( amount == 0 )
		{
			++m_count_times_hit_zero_coins;
		}
		if( m_count_times_hit_zero_coins >= 5 )
		{
			m_count_times_hit_zero_coins = 0;
			State.ad_system_script.show_playhaven_interstitial( AppIDs.PlayHavenZeroCoinsFiveTimes, false, true );
		}
	}
	
	/// <summary>
	/// Gathers the colliders of every Coin and every Trinket- or Puzzle-tagged object first, then
	/// feeds each through OnTriggerEnter so XP, payouts, combos and removal happen as in a real
	/// collection.
	/// </summary>
	public void COLLECT_FIELD_CHEAT()
	{
		List<Collider> coins_to_collect = new List<Collider>();
		Coin[] coin_things = FindObjectsOfType(typeof(Coin)) as Coin[];
		foreach( Coin coin in coin_things )
		{
			if( coin.gameObject && coin.gameObject.collider )
			{
				coins_to_collect.Add( coin.gameObject.collider );
			}
		}
		
		GameObject[] trinket_things = GameObject.FindGameObjectsWithTag("Trinket");
		foreach( GameObject trinket in trinket_things )
		{
			if( trinket.collider )
			{
				coins_to_collect.Add( trinket.collider );
			}
		}
		
		GameObject[] puzzle_things = GameObject.FindGameObjectsWithTag("Puzzle");
		foreach( GameObject puzzle in puzzle_things )
		{
			if( puzzle.collider )
			{
				coins_to_collect.Add( puzzle.collider );
			}
		}
		
		foreach( Collider c in coins_to_collect )
		{
			OnTriggerEnter( c );
		}
		
	}
}
