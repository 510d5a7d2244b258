/*
 * Runs the prize-collection screen and the trinkets that drop into the play area. Trinkets are
 * spawned as rigidbody prefabs and tracked in two parallel lists, one of objects and one of (set,
 * member) index pairs; they are saved to PlayerPrefs and restored, and when a trinket is received
 * its per-item count is credited under a "collectable"+set+member key. Touch events scroll the
 * collections menu with momentum and spring it back to per-platform limits. Tapping a prize or
 * lock icon shows a preview, bonus text, and sell or upgrade controls. Saving stays blocked until
 * Load_Trinkets_In_Game has run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CollectionsManager : MonoBehaviour
{
	/// <summary>
	/// Index constants into A_COLLECTION_SCRIPTS. The same number is the set value in the
	/// "collectable" PlayerPrefs keys and in saved trinket index pairs, so reordering the array
	/// changes which saved counts each collection reads.
	/// </summary>
	public const int BEARS_INDEX	= 0;
	public const int DICE_INDEX 	= 1;
	public const int GEMS_INDEX 	= 2;
	public const int HEARTS_INDEX 	= 3;
	public const int WHISTLES_INDEX	= 4;
	public const int YOYOS_INDEX 	= 5;
	public const int UMBRELLAS_INDEX= 6;
	public const int SUNGLASSES_INDEX= 7;
	public const int FISH_INDEX		= 8;
	public const int PUPPY_INDEX	= 9;
	public const int CARS_INDEX		= 10;
	
	/// <summary>
	/// One Collection per set, indexed by the constants above. Set_best_y_location_for_collections
	/// writes directly to slots 0 through 10, so the array needs at least eleven entries.
	/// </summary>
	public Collection[]     A_COLLECTION_SCRIPTS;
	
	private Transform		TRANS_COLLECTIONS_MENU;
	
	/// <summary>
	/// Members per collection. Every loop over items and every "collectable" key assumes this
	/// count, and Spawn_Trinket rejects member indices at or above it.
	/// </summary>
	private int 			COLLECTION_SIZE = 4;
	/// <summary>
	/// Upper scroll limit. get_scrolling_max_y uses slot 0 while internal banner ads show and slot
	/// 1 otherwise; set_scrolling_max_y overwrites both slots per platform.
	/// </summary>
	private float[]			MAX_Y = { 3.5f, 3.5f };
	/// <summary>
	/// Menu velocity, in local units per second, applied by Scrolling. Every touch event zeroes it,
	/// and the release of a fast swipe sets it.
	/// </summary>
	private float 			m_scrolling_momentum = 0;
	/// <summary>
	/// Lower scroll limit, set per platform and aspect by set_scroll_limits. It is also copied as
	/// the best visibility position for the lowest collections.
	/// </summary>
	private	float 			MIN_Y = 0;
	/// <summary>
	/// Spring-back speed, in units per second, used when the menu rests past a limit with no
	/// momentum. At 60 fps each frame moves 2.5 / 60 ≈ 0.042 units.
	/// </summary>
	private float 			RETURN_SPEED = 2.5f;
	
	
	public Transform		TRANS_SELECTION_BOX;
	public Transform		TRANS_SELECTED_LOCK_BOX;
	
	public Texture2D[]		TEXTURE_LOCK_AND_TIERS;	
	public Texture2D[]		TEXTURE_LOCK_AND_TIERS_EXTRA;
	
	public GameObject		PREFAB_FX_NEW_TRINKET_SPARKLE;
	public ParticleEmitter	EMITTER_SPARKLE;
	
	/// <summary>
	/// Sum of absolute vertical movement during the current touch. A touch whose total stays at or
	/// under m_max_delta_y_for_button_press counts as a tap and reaches Button_Up.
	/// </summary>
	private float 			m_delta_y_position_total_this_touch;
	/// <summary>
	/// Pixel threshold that separates a tap from a drag. It is tested against each two-event delta
	/// and against the running total of the touch.
	/// </summary>
	private float 			m_max_delta_y_for_button_press = 11;
	
	/// <summary>
	/// Positions from the last three touch events. Deltas span two events (this one minus the one
	/// before last), which smooths the drag.
	/// </summary>
	private Vector2			m_position_frame_before_last	= new Vector2(0,0);
	private Vector2			m_position_last_frame			= new Vector2(0,0);
	private Vector2			m_position_this_frame			= new Vector2(0,0);
	
	/// <summary>
	/// Set once a drag passes the threshold, so later small moves in the same touch keep scrolling.
	/// It is cleared when the touch ends.
	/// </summary>
	private bool			m_scrolling = false;
	
	/// <summary>
	/// Parallel lists: entry i of the object list is the trinket whose (set, member) pair is entry
	/// i of the index list. Every add and every removal must change both lists at the same index,
	/// because receiving and saving look up a trinket's pair by its position.
	/// </summary>
	[NonSerialized]
	public List<GameObject> 		a_obj_trinkets_in_play_area = new List<GameObject>();
	private List<Vector2> 			a_indices_trinkets_in_play_area 	= new List<Vector2>();
	
	public GameObject		OBJ_T_SELLING_WILL_LOCK;
	public GameObject		OBJ_PRIZE_INFO_AREA;
	public GameObject		OBJ_B_SELL;
	public GameObject		OBJ_B_UPGRADE;
	
	public Transform		TRANS_SELECTED_SPAWN_POINT;
	
	public GameObject		OBJ_LINE_1_COLLECTION_BONUS;
	public TextMesh			TEXT_LINE_2_BONUS_MESSAGE;
	public TextMesh         TEXT_LINE_2_BONUS_MESSAGE_OTHER;
	public TextMesh			TEXT_LINE_3_TRADE_MESSAGE;
	
	public ParticleEmitter	EMITTER_PRIZES_FX;
	
	/// <summary>
	/// Number of prize-received effects still running. The emitter stops only when the last
	/// overlapping one finishes.
	/// </summary>
	private int				m_prizes_recieved_queue = 0;
	
	/// <summary>
	/// PlayerPrefs key incremented each time a prize preview is shown from the menu.
	/// </summary>
	public static string PLAYER_PREF_PRIZES_TAPPED_COUNTER = "PrizesTapped";
	
	/// <summary>
	/// Preview copy of the tapped prize and the Collection it came from. The preview is replaced on
	/// each trinket tap and destroyed when a lock icon is tapped.
	/// </summary>
	private GameObject		m_object_being_displayed					= null;
	private Collection 		m_collection_script_of_object_being_displayed = null;
	
	
	/// <summary>
	/// Y position of the prize info area: slot 0 when a banner shows, slot 1 otherwise.
	/// set_sell_info_area_values overwrites both slots.
	/// </summary>
	private float[] PRIZE_INFO_AREA_POS_Y 	= { 0,-0.12661216f };
	
	/// <summary>
	/// True while the tier-unlock animation plays. Update and touch handling both return early, so
	/// the menu stays where the animation placed it.
	/// </summary>
	private bool m_unlocking_display = false;
	
	public GameObject		OBJ_REWARD_UNLOCKED;
	public TextMesh			TEXT_UNLOCKED;
	public GameObject		OBJ_UNLOCKED_TEXT_BACKGROUND;
	
	/// <summary>
	/// Static so Get_Selected_Collection can read it without an instance. Tapping a lock icon sets
	/// it, and the upgrade button reads it; it is 0 until the first lock tap.
	/// </summary>
	private static int m_selected_collection;
	
	public Transform		TRANS_TRINKET_SPAWN;
	
	public RotatingPrizes m_rotating_prizes_script = null;
	
	/// <summary>
	/// Captured at the end of start_collections_manager. Per-collection offsets and scales can then
	/// be applied to the bonus text and undone by reset_collection_bonus_text.
	/// </summary>
	private float       m_original_bonus_text_position_y = 0;
    private Vector3     m_original_bonus_text_scale;
    
    /// <summary>
    /// Overrides for PRIZE_INFO_AREA_POS_Y, matched by aspect on Android and by platform on iPhone.
    /// The defaults apply when no entry matches.
    /// </summary>
    [SerializeField]
    private AspectSpecificValueVector2[]    m_info_area_values_by_aspect;
    [SerializeField]
    private Vector2                         m_info_area_values_by_aspect_default;
    
    [SerializeField]
    private PlatformSpecificValueVector2[]  m_info_area_values_by_platform;
    [SerializeField]
    private Vector2                         m_info_area_values_by_platform_default;    
    
    /// <summary>
    /// Overrides for MAX_Y: x goes to slot 0 and y to slot 1. There is no default; a miss logs a
    /// warning and keeps the previous values.
    /// </summary>
    [SerializeField]
    private AspectSpecificValueVector2[]    m_scrolling_max_y_by_aspect;
    
    [SerializeField]
    private PlatformSpecificValueVector2[]  m_scrolling_max_y_by_platform;
    
    [SerializeField]
    private Transform                       m_upgrade_button_transition_start;
    [SerializeField]
    private GameObject                      m_popup_window_prize_tier_upgrade;	
		
	
	public static int EXTRA_TIER_UNLOCK_COST = 10;
	/// <summary>
	/// Save guard. save_trinkets writes nothing until Load_Trinkets_In_Game sets this flag, so a
	/// pause or quit before loading cannot overwrite the stored trinkets with an empty list.
	/// </summary>
	private bool m_loaded_saved_trinkets = false;
	
	/// <summary>
	/// Last value passed to TurnOnTierBadges; it starts true.
	/// </summary>
	private bool m_badge_active = true;
	
	/// <summary>
	/// World-space box that a restored trinket must lie in, with inclusive bounds.
	/// Destroy_If_Out_Of_Bounds removes any loaded trinket that falls outside it on any axis.
	/// </summary>
	[NonSerialized]
	public float  LOAD_MIN_X = -1.3f;
	[NonSerialized]
	public float  LOAD_MAX_X = 1.3f;
	[NonSerialized]
	public float  LOAD_MIN_Y = -1.10f;
	[NonSerialized]
	public float  LOAD_MAX_Y = 1.5f;
	[NonSerialized]
	public float  LOAD_MIN_Z = -4.5f;
	[NonSerialized]
	public float  LOAD_MAX_Z = 1.6f;

	/// <summary>
	/// Registers this instance in State so the later explicit awake and start calls and other
	/// scripts can reach it. It also subscribes to pause, quit and touch events and caches the
	/// transform that scrolling moves.
	/// </summary>
	public void Awake()
	{
		State.collections_manager_script = this;
		
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event   += on_application_quit;
		
		InputManager.on_game_object_touched_event += on_touched_event;
		
		TRANS_COLLECTIONS_MENU = transform;
	}
	
	
	private void validity_checks()
	{	
		
	}
	
	/// <summary>
	/// Lets each collection initialise, then subscribes to screen changes so tier badges toggle on
	/// entering or leaving the prize screen.
	/// </summary>
	public void awake_collections_manager()
	{
		validity_checks();
		
		for(int i=0; i < A_COLLECTION_SCRIPTS.Length; i++)
		{
			A_COLLECTION_SCRIPTS[i].awake_collection();
		}
		Menus.on_screen_change_event += on_screen_change_event;
	}
	
	/// <summary>
	/// The order of steps matters. The counts display assigns each Collection its
	/// m_collection_index, which patch_bears_cars_index reads to build its keys. Bonus indexes are
	/// set after the patch. Platform values come after the collections start, and the original
	/// bonus text position and scale are captured last.
	/// </summary>
	public void start_collections_manager()
	{
		set_collectable_counts_display_start();
	
		// Render queues layer the info area (4000) under its text lines (6000) and the sell button
		// (7000), because higher queues draw later.
		OBJ_PRIZE_INFO_AREA.renderer.material.renderQueue = 4000;
		OBJ_LINE_1_COLLECTION_BONUS.renderer.material.renderQueue = 6000;
		TEXT_LINE_2_BONUS_MESSAGE.renderer.material.renderQueue = 6000;
		TEXT_LINE_2_BONUS_MESSAGE_OTHER.renderer.material.renderQueue = 6000;
		TEXT_LINE_3_TRADE_MESSAGE.renderer.material.renderQueue = 6000;
		OBJ_B_SELL.renderer.material.renderQueue = 7000;
		OBJ_T_SELLING_WILL_LOCK.renderer.material.renderQueue = 6000;
		
		patch_save_data();
		
		State.Set_All_Bonus_Indexes();
		
		for(int i=0; i < A_COLLECTION_SCRIPTS.Length; i++)
		{
			A_COLLECTION_SCRIPTS[i].start_collection();
		}
		
		setup_platform_specific_values();
        
        m_original_bonus_text_position_y = TEXT_LINE_2_BONUS_MESSAGE.gameObject.transform.localPosition.y;
        m_original_bonus_text_scale = TEXT_LINE_2_BONUS_MESSAGE.gameObject.transform.localScale;
	}
	
	/// <summary>
	/// Applies only to Android builds where Platforms.isAmazon is false; every other platform
	/// returns at once. Even there, the patch runs only on a new version whose previous version
	/// equals version_to_patch exactly.
	/// </summary>
	private void patch_save_data()
	{
		// incompatible save data patching:
		float version_to_patch = -1f;
		if ( Platforms.platform == Platform.ANDROID && Platforms.isAmazon == false )
		{
			// introduced bears and cars bonuses in version 4.6
			version_to_patch = 4.5f;
		}else
		{
			return;
		}
		
		if ( sGame.is_new_version() && sGame.get_previous_version() == version_to_patch )
		{
			// connect bears to cars and recalculate bonus levels to catch cases
			// where one tier of bears of cars was upgraded
			patch_bears_cars_index();
		}
	}
	
	/// <summary>
	/// Tier flags use keys such as "Set10::TierUnlock" for m_collection_index 10. If either flag is
	/// 1, both are set to 1, and then both bonus levels are recomputed from the saved counts.
	/// </summary>
	private void patch_bears_cars_index()
	{
		if ( !A_COLLECTION_SCRIPTS[BEARS_INDEX] || !A_COLLECTION_SCRIPTS[CARS_INDEX] )
		{
			Debug.LogError("patch_bears_cars_index()--->null");
			return;
		}
		string bears_tier_key = "Set" + A_COLLECTION_SCRIPTS[BEARS_INDEX].m_collection_index + "::TierUnlock";
		string cars_tier_key = "Set" + A_COLLECTION_SCRIPTS[CARS_INDEX].m_collection_index + "::TierUnlock";
		bool is_bears_unlocked = PlayerPrefs.GetInt( bears_tier_key, 0 ) == 1;
		bool is_cars_unlocked = PlayerPrefs.GetInt( cars_tier_key, 0 ) == 1;
		if ( is_bears_unlocked || is_cars_unlocked )
		{
			// give players both by unlocking both:
			PlayerPrefs.SetInt( bears_tier_key, 1 );
			PlayerPrefs.SetInt( cars_tier_key, 1 );
		}
		// now recalculate the bonus from the prizes that the players have.
		recalculate_bonus_level( BEARS_INDEX, "bears_cbonus" );
		recalculate_bonus_level( CARS_INDEX, "cars_cbonus" );
	}
	
	/// <summary>
	/// The bonus level is the smallest count among the collection's COLLECTION_SIZE items, capped
	/// by the starting value Collection.MAX_TIER. For example, counts 3, 1, 5, 2 give 1. If every
	/// count is at least MAX_TIER, MAX_TIER is kept.
	/// </summary>
	private void recalculate_bonus_level(int collection_index, string player_pref_bonus_string)
	{
		// find the small number for each collection to get the bonus
		if ( !A_COLLECTION_SCRIPTS[collection_index] )
		{
			Debug.LogError("recalculate_bonus_level()--->null");
			return;
		}
		int bonus_level_for_collection = Collection.MAX_TIER;
		for( int i = 0; i < COLLECTION_SIZE; ++i )
		{
			// Two numbers are concatenated with no separator, so set 1 member 2 becomes
			// "collectable12". Add_To_Collection uses the same scheme.
			string collection_key = "collectable"+collection_index+i;
			int count = PlayerPrefs.GetInt(collection_key,0);
			if ( count < bonus_level_for_collection )
			{
				// bonus level becomes the current smallest value:
				bonus_level_for_collection = count;
			}
		}
		
		// Writes only when the computed level differs from the stored one, which defaults to 0.
		if ( bonus_level_for_collection != PlayerPrefs.GetInt( player_pref_bonus_string, 0 ) )
		{
			// update bonus if it was not set:
			PlayerPrefs.SetInt( player_pref_bonus_string, bonus_level_for_collection );
		}
		
	}

	
	/// <summary>
	/// Scroll limits are set first. Set_best_y_location_for_collections copies MIN_Y and calls
	/// get_scrolling_max_y, so both limits must be current before it runs.
	/// </summary>
	public void setup_platform_specific_values()
	{
		set_scroll_limits();
		set_scrolling_max_y();
		Set_best_y_location_for_collections();
		set_sell_info_area_values();
	}
	
	public float get_scrolling_max_y()
	{
		return MAX_Y[ AdSystem.should_show_internal_banner_ads() ? 0 : 1 ];
	}
    
    /// <summary>
    /// iPhone builds match by platform and Android builds by aspect ratio; the first match wins.
    /// Other platforms keep the field initializer values.
    /// </summary>
    public void set_scrolling_max_y()
    {
    	if( Platforms.platform == Platform.IPHONE || Platforms.platform == Platform.IPHONE_RETINA )
    	{
    		for( int i = 0; i < m_scrolling_max_y_by_platform.Length; ++i )
    		{
    			if( m_scrolling_max_y_by_platform[i].m_Platform == Platforms.platform )
    			{
    				MAX_Y[0]	= m_scrolling_max_y_by_platform[i].m_value.x;
					MAX_Y[1]	= m_scrolling_max_y_by_platform[i].m_value.y;
    				return;
    			}
    		}
    		Debug.LogWarning( "set_scrolling_max_y(): Could not find matching platform" );
    	}
    	else if( Platforms.platform == Platform.ANDROID )
		{
			for( int i = 0; i < m_scrolling_max_y_by_aspect.Length; ++i )
			{
				if( m_scrolling_max_y_by_aspect[i].m_aspect_ratio == AspectRatios.GetAspectRatio() )
				{
					MAX_Y[0]	= m_scrolling_max_y_by_aspect[i].m_value.x;
					MAX_Y[1]	= m_scrolling_max_y_by_aspect[i].m_value.y;
					return;
				}
			}
			Debug.LogWarning( "set_scrolling_max_y(): Could not find matching platform" );
		}
    }
    
    
    /// <summary>
    /// Same matching as set_scrolling_max_y, but a miss falls back to the serialized default
    /// instead of keeping the old values. Other platforms leave the array unchanged.
    /// </summary>
    public void set_sell_info_area_values()
    {
        if( Platforms.platform == Platform.IPHONE || Platforms.platform == Platform.IPHONE_RETINA )
        {
            for( int i = 0; i < m_info_area_values_by_platform.Length; ++i )
            {
                if( m_info_area_values_by_platform[i].m_Platform == Platforms.platform )
                {
                    PRIZE_INFO_AREA_POS_Y[0]    = m_info_area_values_by_platform[i].m_value.x;
                    PRIZE_INFO_AREA_POS_Y[1]    = m_info_area_values_by_platform[i].m_value.y;
                    return;
                }
            }
            PRIZE_INFO_AREA_POS_Y[0]    = m_info_area_values_by_platform_default.x;
            PRIZE_INFO_AREA_POS_Y[1]    = m_info_area_values_by_platform_default.y;
        }
        else if( Platforms.platform == Platform.ANDROID )
        {
            for( int i = 0; i < m_info_area_values_by_aspect.Length; ++i )
            {
                if( m_info_area_values_by_aspect[i].m_aspect_ratio == AspectRatios.GetAspectRatio() )
                {
                    PRIZE_INFO_AREA_POS_Y[0]    = m_info_area_values_by_aspect[i].m_value.x;
                    PRIZE_INFO_AREA_POS_Y[1]    = m_info_area_values_by_aspect[i].m_value.y;
                    return;
                }
            }
            PRIZE_INFO_AREA_POS_Y[0]    = m_info_area_values_by_aspect_default.x;
            PRIZE_INFO_AREA_POS_Y[1]    = m_info_area_values_by_aspect_default.y;
        }
    }
	
	/// <summary>
	/// Both iPhone platforms use one value. Android starts from a general value and replaces it for
	/// the listed aspects, so an unlisted aspect keeps the general value. Any other platform leaves
	/// MIN_Y at its current value.
	/// </summary>
	public void set_scroll_limits()
	{
		if (Platforms.platform == Platform.IPHONE)
		{
			MIN_Y = -0.7522419f;
		}
		else if (Platforms.platform == Platform.IPHONE_RETINA)
		{
			MIN_Y = -0.7522419f;
		}
		else if (Platforms.platform == Platform.ANDROID)
		{
			MIN_Y= -0.7280747f;
			MPTKAspectRatio aspect_ratio = AspectRatios.GetAspectRatio();
			if(aspect_ratio == MPTKAspectRatio.a_2_x_3)
			{
				MIN_Y = -0.7866383f;
			}
			else if(aspect_ratio == MPTKAspectRatio.a_3_x_5)
			{
				MIN_Y = -0.56f;
			}
			else if(aspect_ratio == MPTKAspectRatio.a_9_x_16)
			{
				MIN_Y = -0.6272846f;
			}
			else if(aspect_ratio == MPTKAspectRatio.a_600_x_1024)
			{
				MIN_Y = -0.6573536f;
			}
			else if(aspect_ratio == MPTKAspectRatio.a_10_x_16)
			{
				MIN_Y = -0.7107061f;
			}
			else if(aspect_ratio == MPTKAspectRatio.a_800_x_1232 
				|| aspect_ratio == MPTKAspectRatio.a_240_x_320
				|| aspect_ratio == MPTKAspectRatio.a_3_x_4
				|| aspect_ratio == MPTKAspectRatio.a_4_x_5
			)
			{
				MIN_Y = -0.7532578f;
			}
		}
	}
	
	/// <summary>
	/// Physics per collection on Android. Only angularDrag differs between sets here. An index
	/// outside the cases leaves the body unchanged. Spawn_Trinket reads mass and drag after this
	/// call as the values to restore later.
	/// </summary>
	public void SetRigidBodyPropertiesAndroid(int collection_index, Rigidbody rb)
	{
		switch(collection_index)
		{
			case BEARS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case DICE_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case GEMS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case HEARTS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f ;
				break;
			case WHISTLES_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case YOYOS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case UMBRELLAS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case SUNGLASSES_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.05f;
				break;
			case FISH_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.05f;
				break;
			case PUPPY_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.05f;
				break;
			case CARS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
		}
	}
	
	public void SetRigidBodyPropertiesiPhone(int collection_index, Rigidbody rb)
	{
		
	}
	
	/// <summary>
	/// Table used for IPHONE_RETINA. It differs from the Android one in puppy mass and cars angular
	/// drag.
	/// </summary>
	public void SetRigidBodyPropertiesiPad	(int collection_index, Rigidbody rb)
	{
		switch(collection_index)
		{
			case BEARS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case DICE_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case GEMS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f;
				break;
			case HEARTS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.1f ;
				break;
			case WHISTLES_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case YOYOS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case UMBRELLAS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.1f;
				break;
			case SUNGLASSES_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f  ;
				rb.angularDrag 	= 0.05f;
				break;
			case FISH_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.05f;
				break;
			case PUPPY_INDEX:
				rb.mass 		= 0.8f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.05f;
				break;
			case CARS_INDEX:
				rb.mass 		= 1.0f;
				rb.drag			= 4.0f;
				rb.angularDrag 	= 0.05f;
				break;
		}
	}
	
	/// <summary>
	/// Chooses the table by platform; IPHONE_RETINA uses the iPad table.
	/// </summary>
	public void SetRigidBodyProperties(int collection_index, Rigidbody rb)
	{
		if( Platforms.platform == Platform.ANDROID )
		{
			SetRigidBodyPropertiesAndroid(collection_index, rb);
		}
		else if( Platforms.platform == Platform.IPHONE )
		{
			SetRigidBodyPropertiesiPhone(collection_index, rb);
		}
		else if( Platforms.platform == Platform.IPHONE_RETINA )
		{
			SetRigidBodyPropertiesiPad(collection_index, rb);
		}
		else
		{
			Debug.Log("Unknown platform");
		}
	}
	
	
	public void TurnOnTierBadges(bool on_off)
	{
		// An unchanged value returns early, so collections are not told to show or hide badges
		// again on every screen change.
		if( m_badge_active == on_off)
		{
			return;
		}
		
		m_badge_active = on_off;
		// Null collection slots are skipped.
		for(int i=0; i < A_COLLECTION_SCRIPTS.Length; i++)
		{
			if( A_COLLECTION_SCRIPTS[i] ) A_COLLECTION_SCRIPTS[i].show_tier_badges(on_off);
		}
	}
	
	/// <summary>
	/// Sums Get_Tier over every non-null collection.
	/// </summary>
	public int number_of_tiers_unlocked()
	{
		int num_tiers = 0;
		for(int i=0; i < A_COLLECTION_SCRIPTS.Length; i++)
		{
			if ( A_COLLECTION_SCRIPTS[i] ) 
			{
				num_tiers += A_COLLECTION_SCRIPTS[i].Get_Tier();
			}
		}
		return num_tiers;
	}
	
	/// <summary>
	/// Returns null, and spawns nothing, when either index is out of range. Otherwise it
	/// instantiates the prefab at the spawn point, applies platform physics, then makes the body
	/// light (mass and drag 0.05) with a z velocity of -1.15 so it slides in. A coroutine restores
	/// the real values after a delay. The trinket is recorded in both lists and saved.
	/// </summary>
	public GameObject Spawn_Trinket(bool giant_coin_bonus, int collection_index, int item_index)
	{
		if(collection_index >= A_COLLECTION_SCRIPTS.Length)
		{
			Debug.Log("Invalid argument: collection_index in function CollectionsManager:Spawn_Trinket()");
			return (null);
		}
		else if(collection_index < 0)
		{
			Debug.Log("Invalid argument: collection_index in function CollectionsManager:Spawn_Trinket()");
			return (null);
		}
		
		if(item_index >= COLLECTION_SIZE)
		{
			Debug.Log("Invalid argument: item_index passed into function CollectionsManager:Spawn_Trinket()");
			return (null);
		}
		else if(item_index < 0)
		{
			Debug.Log("Invalid argument: item_index passed into function CollectionsManager:Spawn_Trinket()");
			return (null);
		}
		
		// With the giant coin bonus, the State table value times 0.08 raises the spawn point and
		// pulls it back in z by 0.75 times that amount. A table value of 2 gives 0.16: y rises by
		// 0.16 and z drops by 0.12.
		float spawn_point_berth_multiplier = 0;
		if(giant_coin_bonus)
		{
			spawn_point_berth_multiplier = State.GIANT_COIN_PRIZE_SPAWN_DISTANCE_MULTIPLIER[State.giant_coin_prize_bonus_index];			
			spawn_point_berth_multiplier *= 0.08f;
		}
			
		GameObject spawn_item = A_COLLECTION_SCRIPTS[collection_index].A_TRINKET_PREFABS[item_index];
		
		GameObject item_spawned = (GameObject) Instantiate(spawn_item, TRANS_TRINKET_SPAWN.position, TRANS_TRINKET_SPAWN.rotation);
		Rigidbody item_spawned_rigidbody = item_spawned.rigidbody;
		
		SetRigidBodyProperties(collection_index, item_spawned_rigidbody);
		
		// Captured after SetRigidBodyProperties, so the coroutine restores the platform values and
		// not the prefab defaults.
		float original_mass = item_spawned_rigidbody.mass;
		float original_drag = item_spawned_rigidbody.drag;
		
		item_spawned_rigidbody.mass = 0.05f;
		item_spawned_rigidbody.drag = 0.05f;
		
		Vector3 spawned_velocity = item_spawned_rigidbody.velocity;
		spawned_velocity.z = -1.15f;
		item_spawned_rigidbody.velocity = spawned_velocity;
		
		Transform item_spawned_trans = item_spawned.transform;
		Vector3 spawn_location = item_spawned_trans.position;
		spawn_location.z -= 0.75f * spawn_point_berth_multiplier;
		spawn_location.y += spawn_point_berth_multiplier;
		// Replaces x rather than offsetting it, with a uniform value in [-0.3, 0.3].
		spawn_location.x = UnityEngine.Random.Range(-0.3f, 0.3f);
		item_spawned_trans.position = spawn_location;

		// Integer Random.Range excludes its maximum, giving 0 to 359. Puppies and cars keep fixed
		// pitch and roll and get a yaw from 270 to 449. Other sets reroll one angle and use it on
		// all three axes.
		int spawn_angle_x_and_z = UnityEngine.Random.Range(0, 360);
		
		if(collection_index == PUPPY_INDEX)
		{
			int spawn_angle_y = 270 + UnityEngine.Random.Range(0, 180);
			item_spawned_trans.eulerAngles = new Vector3(270, spawn_angle_y, 0);
		}
		else if(collection_index == CARS_INDEX)
		{
			int spawn_angle_y = 270 + UnityEngine.Random.Range(0, 180);
			item_spawned_trans.eulerAngles = new Vector3(0, spawn_angle_y, 0);
		}
		else
		{
			spawn_angle_x_and_z = UnityEngine.Random.Range(0, 360);
			item_spawned_trans.eulerAngles = new Vector3(spawn_angle_x_and_z, spawn_angle_x_and_z, spawn_angle_x_and_z);
		}
		
		// Both lists are appended together to keep their indices aligned.
		a_obj_trinkets_in_play_area.Add(item_spawned);
		a_indices_trinkets_in_play_area.Add( new Vector2(collection_index, item_index));
		
		State.sound_script.play_character_sfx("new_prize_appears");
		
		// The sparkle is parented to the trinket so it follows it; the coroutine stops its
		// emission after the delay.
		GameObject new_prize_sparkle = (GameObject)Instantiate(PREFAB_FX_NEW_TRINKET_SPARKLE, item_spawned_trans.position, item_spawned_trans.rotation);
		new_prize_sparkle.transform.parent = item_spawned_trans;
		
		State.pan_player_script.Spawned_First_Prize();
		
		adjust_trinket_properties(item_spawned, new_prize_sparkle, original_mass, original_drag);
		
		// Saves immediately, so a pause right after the spawn still keeps the new trinket.
		save_trinkets();
		
		return item_spawned;
	}
	
	public void adjust_trinket_properties(GameObject new_trinket, GameObject new_sparkle, float original_mass, float original_drag)
	{
		StartCoroutine( adjust_trinket_properties_coroutine(new_trinket, new_sparkle, original_mass, original_drag ) );
	}

	/// <summary>
	/// Waits one second scaled by State.unpaused_game_speed. If the trinket has been destroyed
	/// meanwhile, the Unity null check skips the rest. Mass becomes the original plus 0.1 per
	/// initial bonus. Drag gets 0.3 per bonus on retina and 0.5 on Android or iPhone; any other
	/// platform keeps the 0.05 spawn drag. Example on Android with 2 bonuses, mass 1 and drag 4:
	/// mass 1.2, drag 5.0.
	/// </summary>
	private IEnumerator adjust_trinket_properties_coroutine(GameObject new_trinket, GameObject new_sparkle, float original_mass, float original_drag)
	{
		yield return new WaitForSeconds( 1.0f * State.unpaused_game_speed);
		
		if(new_trinket)
		{
			new_trinket.rigidbody.mass	= original_mass + State.initial_bonuses_unlocked * 0.1f;
			
			if(Platforms.platform == Platform.IPHONE_RETINA)
			{
				new_trinket.rigidbody.drag	= original_drag + State.initial_bonuses_unlocked * 0.3f;			
			}	
			else if(Platforms.platform == Platform.ANDROID || Platforms.platform == Platform.IPHONE)
			{
				new_trinket.rigidbody.drag	= original_drag + State.initial_bonuses_unlocked * 0.5f;			
			}
			
			new_sparkle.particleEmitter.emit = false;
		}
	}
    
    /// <summary>
    /// Outside the giant coin bonus, it first asks the puzzle manager whether this drop is a puzzle
    /// piece. In that case it returns null and spawns no trinket.
    /// </summary>
    public GameObject Spawn_Random_Trinket(bool giant_coin_bonus, bool increment_prize_counter = false)
	{
		bool is_puzzle_piece = false;
		
		// Size calculation done before attempt to spawn trinket to keep parity between spawned prizes and
		// shown prizes even if the puzzle was shown.
		if(giant_coin_bonus == false && State.puzzle_manager_script.can_spawn_puzzle_piece())
		{
			is_puzzle_piece = State.puzzle_manager_script.increment_puzzle_counter();
		}					
						
		if(!is_puzzle_piece)
		{
			// Spawn a prize from the collection game object controller.
			int random_collection_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			int random_member_index		= UnityEngine.Random.Range(0, COLLECTION_SIZE);
			
			// The first random spawn ever is forced to a car, using the "spanwed_car" flag; the
			// member stays random.
			if ( PlayerPrefs.GetInt( "spanwed_car", 0 ) == 0 )
			{
				// spawn a car instead:
				random_collection_index = CARS_INDEX;
				PlayerPrefs.SetInt( "spanwed_car", 1 );
			}
			
			// extra random for sides bonus:
			if(random_collection_index == WHISTLES_INDEX && State.save_from_sides_bonus_index > 0 && UnityEngine.Random.Range(0,2) == 1)
			{
				// When whistles come up with the sides bonus active, or fish with the coin bonus
				// active, a coin flip rerolls the collection once. The reroll can land on the same
				// set again, so those sets become less frequent but never impossible.
				random_collection_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			}			
			// extra random for coin bonus
			else if(random_collection_index == FISH_INDEX && State.giant_coin_prize_bonus_index > 0 && UnityEngine.Random.Range(0,2) == 1)
			{
				random_collection_index = UnityEngine.Random.Range(0, A_COLLECTION_SCRIPTS.Length);
			}
			
			return (Spawn_Trinket(giant_coin_bonus, random_collection_index, random_member_index));
		}
		else
		{
			return(null);
		}		
	}
        
	/// <summary>
	/// Disabling the component stops Update, so momentum and spring-back scrolling halt.
	/// </summary>
	public void Close_Collections_Menu()
	{
		if ( enabled != false )
		{
			enabled = false;
		}
	}
	
	/// <summary>
	/// Runs the tier-unlock sequence as a coroutine. The waits are longer on IPHONE at each step.
	/// </summary>
	public void unlocking_display(int collection_index, int tier)
	{
		StartCoroutine( unlocking_display_coroutine(collection_index, tier) );
	}
	/// <summary>
	/// Sets up the interstitial ad and waits. It then refreshes the counts, switches to the prize
	/// screen and jumps the menu to the collection's best visibility y. The banner fades in, then
	/// the sound plays and the sparkle moves to the lock icon while the tier icon switches. The
	/// banner then fades out and the scroll freeze is released.
	/// </summary>
	private IEnumerator unlocking_display_coroutine(int collection_index, int tier)
	{
		if( State.ad_system_script )
		{
			State.ad_system_script.show_interstitial_on_back_button_press();
			State.ad_system_script.set_playhaven_placement_id(AppIDs.PlayHavenInterstitialContentID01);
		}
		
		if (Platforms.platform == Platform.IPHONE)
		{
			yield return new WaitForSeconds(1.75f);
		}
		else
		{
			yield return new WaitForSeconds(0.45f);		
		}
		
		Collection collection_script = A_COLLECTION_SCRIPTS[collection_index];
		
		Set_Collectable_Counts_Display();
		
		State.menus_script.set_screen(ScreenType.Prize, true);
		
		TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU.transform, collection_script.BEST_VISIBILITY_POS_Y );
		
		// Set before enabling the component, so the first Update and any touch return early
		// instead of moving the menu away from the position just set.
		m_unlocking_display = true;
		
		enabled	= true;
		
		if (Platforms.platform == Platform.IPHONE)
		{
			yield return new WaitForSeconds(1.25f);
		}
		else
		{
			yield return new WaitForSeconds(0.35f);		
		}
		
		OBJ_REWARD_UNLOCKED.SetActiveRecursively(true);
		// Tier 2 with a tier limit of 3 reads "Tier 2 of 3 unlocked!".
		TEXT_UNLOCKED.text = "Tier " + tier + " of " +  collection_script.get_tier_limit() + " unlocked!";
		
		
		OBJ_REWARD_UNLOCKED.renderer.material.renderQueue = 20000;
		TEXT_UNLOCKED.renderer.material.renderQueue = 20000;
		
		Color color = OBJ_REWARD_UNLOCKED.renderer.material.color;
		color.a = 1;
		OBJ_REWARD_UNLOCKED.renderer.material.color = color;
		
		// Fades alpha up from 0 in steps of 0.1. Each wait lasts at least one frame, so the fade's
		// duration depends on the frame rate.
		for(float i = 0; i <= 1; i += 0.1f)
		{
			color.a = i;
			OBJ_REWARD_UNLOCKED.renderer.material.color = color;
			yield return new WaitForSeconds(0.01f);
		}
		
		if (Platforms.platform == Platform.IPHONE)
		{
			yield return new WaitForSeconds(1.13f);
		}
		else
		{
			yield return new WaitForSeconds(0.25f);		
		}
		
		State.sound_script.play_menu_sfx("collection_unlocked");
		
		if (Platforms.platform == Platform.IPHONE)
		{
			yield return new WaitForSeconds(2.15f);
		}
		else
		{
			yield return new WaitForSeconds(0.25f);		
		}
		
		EMITTER_SPARKLE.emit = true;

		collection_script.Switch_Tier_Icon(tier);
		
		// The sparkle starts at the lock icon and is then offset slightly up, left and toward the
		// camera.
		EMITTER_SPARKLE.transform.position = collection_script.OBJ_LOCK.transform.position;
		TransformUtil.translate( EMITTER_SPARKLE.transform, -0.1f, 0.14f, -0.3f );
		
		yield return new WaitForSeconds(0.4f);
		
		// Fades out in steps of 0.05, about 21 steps.
		for(float i = 1; i >= 0; i -= 0.05f)
		{
			color.a = i;
			OBJ_REWARD_UNLOCKED.renderer.material.color = color;
			
			if (Platforms.platform == Platform.IPHONE)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				yield return new WaitForSeconds(0.01f);
			}
		}
		
		OBJ_REWARD_UNLOCKED.active = false;
		
		m_unlocking_display = false;
		
		yield return new WaitForSeconds(0.15f);
		
		EMITTER_SPARKLE.emit = false;
		
		yield return new WaitForSeconds(1.0f);
		OBJ_UNLOCKED_TEXT_BACKGROUND.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Starts the receive coroutine so its effects can outlast this call.
	/// </summary>
	public void trinket_recieved(GameObject trinket)
	{
		StartCoroutine( trinket_recieved_coroutine(trinket) );
	}
	
	/// <summary>
	/// Finds the trinket's slot, credits that collection and member, and removes both list entries
	/// before destroying the trinket. The effect counter, save and delayed ad still run even if the
	/// trinket was not found.
	/// </summary>
	private IEnumerator trinket_recieved_coroutine(GameObject trinket)
	{	
		for(int i = 0; i < a_obj_trinkets_in_play_area.Count; ++i)
		{
			if(trinket == a_obj_trinkets_in_play_area[i])
			{
				Vector2 trinket_values = a_indices_trinkets_in_play_area[i];
				
				int set_value 	= (int)trinket_values.x;
				int member_value= (int)trinket_values.y;
				
				Add_To_Collection(set_value, member_value);
				
				a_obj_trinkets_in_play_area.RemoveAt(i);
				a_indices_trinkets_in_play_area.RemoveAt(i);
				
				Destroy(trinket);
			}
			
		}
		
		// Raises the counter before turning on the emitter. The decrement two seconds later stops
		// the emitter only when no other receive is still pending.
		++m_prizes_recieved_queue;
		EMITTER_PRIZES_FX.emit = true;
		
		save_trinkets();
		
		yield return new WaitForSeconds(2.0f);
		
		--m_prizes_recieved_queue;
		if(m_prizes_recieved_queue <= 0)
		{
			EMITTER_PRIZES_FX.emit = false;
		}
		
		// After the effect, shows an interstitial ad if that ad system is supported.
		if(PlayHavenScript.playhaven_supported)
		{
			State.ad_system_script.show_playhaven_interstitial(AppIDs.PlayHavenPrizeReceived, false, true);
		}
	}
	
	/// <summary>
	/// Removes a trinket without crediting any collection, keeping both lists aligned.
	/// </summary>
	public void Remove_Trinket_From_Play(GameObject trinket)
	{
		for(int i = 0; i < a_obj_trinkets_in_play_area.Count; ++i)
		{
			if(trinket == a_obj_trinkets_in_play_area[i])
			{
				a_obj_trinkets_in_play_area.RemoveAt(i);
				a_indices_trinkets_in_play_area.RemoveAt(i);
				
				Destroy(trinket);
			}
		}
	}
	
	/// <summary>
	/// Increments the item's count, then has the collection re-evaluate its tier. For example, set
	/// 0 member 3 raises "collectable03" from 4 to 5.
	/// </summary>
	public void Add_To_Collection(int set_value, int member_value)
	{
		string collection_key	=	"collectable"+set_value+member_value;
		
		int num_collected		= 	PlayerPrefs.GetInt(collection_key, 0);
		PlayerPrefs.SetInt(collection_key, num_collected + 1);
		
		Collection collection	= 	A_COLLECTION_SCRIPTS[set_value];		
		collection.Update_Tier_Status();
		
	}
	
	/// <summary>
	/// Decrements the same key without asking the collection to update its tier status.
	/// </summary>
	public void Remove_From_Collection(int set_value, int member_value)
	{
		string collection_key	=	"collectable"+set_value+member_value;
		
		int num_collected		= 	PlayerPrefs.GetInt(collection_key, 0);
		PlayerPrefs.SetInt(collection_key, num_collected - 1);
	}
	
	/// <summary>
	/// Walks every (collection, member) pair with one counter.
	/// </summary>
	public void set_collectable_counts_display_start()
	{
		int total_count = A_COLLECTION_SCRIPTS.Length * COLLECTION_SIZE;
		
		for(int generic_counter = 0; generic_counter < total_count; ++generic_counter)
		{
			// Set is counter / COLLECTION_SIZE and member is the remainder. Counter 9 gives set 2,
			// member 1, key "collectable21".
			string collection_key	= 	"collectable"+(generic_counter/COLLECTION_SIZE)+""+(generic_counter - (generic_counter/COLLECTION_SIZE)*COLLECTION_SIZE);
			
			int num_collected		= 	PlayerPrefs.GetInt(collection_key, 0);
			
			int collection_index 	= generic_counter/COLLECTION_SIZE;
			
			Collection collection = A_COLLECTION_SCRIPTS[collection_index];
			// These calls run once per member, so four times per collection. They also assign
			// m_collection_index, which later key building depends on.
			collection.attach_lock_icon();
			
			collection.m_collection_index = collection_index;
			
			collection.A_COLLECTABLES_TEXT[generic_counter % COLLECTION_SIZE].text = "x" + num_collected;
			
			collection.Get_Tier();
		}
	}
	
	/// <summary>
	/// Same walk as the start version, but it only refreshes the "x" count labels.
	/// </summary>
	public void Set_Collectable_Counts_Display()
	{
		int total_count = A_COLLECTION_SCRIPTS.Length * COLLECTION_SIZE;
		
		for(int generic_counter = 0; generic_counter < total_count; ++generic_counter)
		{
			string collection_key	= 	"collectable"+(generic_counter/COLLECTION_SIZE)+""+(generic_counter - (generic_counter/COLLECTION_SIZE)*COLLECTION_SIZE);
			
			int num_collected		= 	PlayerPrefs.GetInt(collection_key, 0);
			
			int collection_index 	= generic_counter/COLLECTION_SIZE;
			
			A_COLLECTION_SCRIPTS[collection_index].A_COLLECTABLES_TEXT[generic_counter % COLLECTION_SIZE].text = "x" + num_collected;
		}
	}
	
	/// <summary>
	/// Slot 0 is used while a banner shows and slot 1 otherwise, matching PRIZE_INFO_AREA_POS_Y.
	/// </summary>
	public float get_sell_info_area_pos_y( bool is_banner_showing )
	{
		return PRIZE_INFO_AREA_POS_Y[ is_banner_showing ? 0 : 1 ];
	}
	
	public void set_sell_info_area_pos()
	{
		TransformUtil.set_y_pos( OBJ_PRIZE_INFO_AREA.transform, get_sell_info_area_pos_y( AdSystem.should_show_internal_banner_ads() ) );
	}
	
	/// <summary>
	/// Shows a static preview of a tapped collection item. Any previous preview is unclicked and
	/// destroyed first. The touched object's parent Collection supplies the prefab to show.
	/// </summary>
	public void Clicked_On_Trinket(GameObject touched_object)
	{
		if(OBJ_B_UPGRADE)
		{
			OBJ_B_UPGRADE.active = false;
		}
		
		set_sell_info_area_pos();
		
		// Destroy a previously spawned object if it exists.
		if(m_object_being_displayed)
		{
			m_collection_script_of_object_being_displayed.Unclick_Collectable();
			
			GameObject.Destroy(m_object_being_displayed);
		}
		
		// Assumes the tapped trinket's parent holds the Collection component.
		m_collection_script_of_object_being_displayed = touched_object.transform.parent.GetComponent<Collection>();
		
		GameObject selection_to_spawn	= m_collection_script_of_object_being_displayed.Clicked_Collectable(touched_object);
			
		// Spawn the new object
		GameObject object_spawned 	= (GameObject) Instantiate(selection_to_spawn, 
															   TRANS_SELECTED_SPAWN_POINT.position, 
															   TRANS_SELECTED_SPAWN_POINT.rotation);
		// Removing the rigidbody keeps the preview from falling.
		GameObject.Destroy( object_spawned.rigidbody );
		
		// Untagging keeps the preview itself from passing Button_Up's "Trinket" tag test.
		object_spawned.tag = "Untagged";
		
		Transform trans = object_spawned.transform;
		
		// Yo-yo and umbrella prefabs carry their renderer on a child, so the render queue is
		// raised there instead of on the root.
		Transform yo_yo 		= trans.Find("YoYo");
		Transform umbrella 		= trans.Find("Umbrella");
		if( yo_yo )
		{
			yo_yo.renderer.material.renderQueue = 10000;
			
			trans.localScale *= 1.1f;
		}
		else if( umbrella )
		{
			umbrella.renderer.material.renderQueue = 10000;
			
			trans.eulerAngles=	new Vector3( 0, 45, -90);
		}
		else
		{
			object_spawned.renderer.material.renderQueue = 10000;
		}
		
		
		// Each set gets its own orientation and scale. Platform scaling (×0.3 on retina, ×0.26
		// otherwise) and the aspect multiplier then stack on top. For example, hearts on Android
		// at 2:3 end at 1.25 × 0.26 × 0.88 ≈ 0.286 of the prefab scale.
		int collection_index	= m_collection_script_of_object_being_displayed.m_collection_index;
		
		if( collection_index == BEARS_INDEX )
		{
			trans.eulerAngles=	new Vector3( -45, 0, 0);			
			
			trans.localScale *= 0.95f;
		}
		else if( collection_index == SUNGLASSES_INDEX )
		{
			trans.eulerAngles=	new Vector3( 315, 180, 0);
		}
		else if( collection_index == HEARTS_INDEX )
		{
			trans.eulerAngles=	new Vector3( 0, 0, 0);	
			
			trans.localScale	= object_spawned.transform.localScale * 1.25f;
		}
		else if( collection_index == GEMS_INDEX )
		{
			trans.eulerAngles=	new Vector3( 180, 0, 0);		
		}
		else if( collection_index == WHISTLES_INDEX )
		{
			trans.eulerAngles=	new Vector3( 320, 145, 306 );		
		}
		else if( collection_index == PUPPY_INDEX )
		{
			trans.localEulerAngles	= trans.localEulerAngles + new Vector3(280, 0, 160);	
			trans.localScale		*= 0.9f;
		}
		else if( collection_index == CARS_INDEX )
		{
			trans.eulerAngles = new Vector3(45, 0, 0);
			trans.localScale *= 0.95f;
		}
		else if( collection_index == FISH_INDEX )
		{
			trans.localScale *= 0.75f;
			trans.eulerAngles = new Vector3( 305.507f, 0, 90 );
		}
		
		if(Platforms.platform == Platform.IPHONE_RETINA)
		{
			trans.localScale			= object_spawned.transform.localScale * 0.3f;
		}
		else
		{
			trans.localScale			= object_spawned.transform.localScale * 0.26f;
			
			// On non-retina platforms with no banner, the preview is pushed 0.02 in z.
			if( !AdSystem.should_show_internal_banner_ads() )
			{
				TransformUtil.translate_z( trans, 0.02f );
			}
		}
		MPTKAspectRatio aspect = AspectRatios.GetAspectRatio();
		if( aspect == MPTKAspectRatio.a_2_x_3)
		{
			trans.localScale	= object_spawned.transform.localScale * 0.88f;
		}
		else if( aspect == MPTKAspectRatio.a_3_x_5)
		{
			trans.localScale	= object_spawned.transform.localScale * 1.1f;
			TransformUtil.translate_z( trans, -0.05f );
		}
		else if( aspect == MPTKAspectRatio.a_10_x_16)
		{
			trans.localScale	= object_spawned.transform.localScale * 0.88f;
		}
		
		m_object_being_displayed		= object_spawned;
		
		trans.parent = State.menus_script.TRANS_MENUS;
		
		// Counts every prize preview shown, under PLAYER_PREF_PRIZES_TAPPED_COUNTER.
		Utility.increment_pref( PLAYER_PREF_PRIZES_TAPPED_COUNTER, 1 );
	}
	
	/// <summary>
	/// Handles a completed tap, dispatching by tag or by object identity: trinket preview, upgrade
	/// popup, sell, or lock icon selection.
	/// </summary>
	public void Button_Up(GameObject touched_object)
	{
		if(touched_object == null)
		{
			return;
		}
	
		if(touched_object.tag == "Trinket")
		{
			Clicked_On_Trinket(touched_object);
		}
		else if(touched_object == OBJ_B_UPGRADE )
		{
            // Opens the popup for the last lock-selected collection, which is index 0 until a lock
            // has been tapped.
            show_unlock_tiers_popup( A_COLLECTION_SCRIPTS[ m_selected_collection ] );
		}
		else if(touched_object == OBJ_B_SELL )
		{
			// Selling needs a shown preview. The warning is refreshed afterwards because the sale
			// changes the counts it checks.
			if(m_collection_script_of_object_being_displayed)
			{
				m_collection_script_of_object_being_displayed.Sell_Trinket();
				
				Sell_Warning_Text();
			}
		}
		else if(touched_object.tag == "Lock_Icon")
		{
			// Finds the collection whose OBJ_LOCK was tapped. It selects that collection, clears
			// any preview, and switches the info area from sell mode to bonus text.
			OBJ_T_SELLING_WILL_LOCK.active	= false;
			
			for(int i = 0; i < A_COLLECTION_SCRIPTS.Length; ++i)
			{
				if(touched_object == A_COLLECTION_SCRIPTS[i].OBJ_LOCK)
				{
					m_selected_collection = i;					
					
					set_sell_info_area_pos();
					
					if(m_object_being_displayed)
					{
						m_collection_script_of_object_being_displayed.Unclick_Collectable();
						
						GameObject.Destroy(m_object_being_displayed);
					}
					
					// The selection box sits on the lock, moved 0.001 in z so the two do not
					// overlap in depth.
					TRANS_SELECTED_LOCK_BOX.gameObject.active = true;
					TRANS_SELECTED_LOCK_BOX.position = touched_object.transform.position;
					TransformUtil.translate_z( TRANS_SELECTED_LOCK_BOX.transform, 0.001f );
					
					OBJ_B_SELL.active						= false;
					OBJ_LINE_1_COLLECTION_BONUS.active		= true;
					
					TEXT_LINE_3_TRADE_MESSAGE.text = "";
					
                    // Resets the text before applying this collection's tweaks, so scales do not
                    // compound. A 1.2 multiplier tapped twice would otherwise give 1.44.
                    reset_collection_bonus_text();
					
					TEXT_LINE_2_BONUS_MESSAGE.text		= A_COLLECTION_SCRIPTS[i].m_bonus_message;
					TEXT_LINE_2_BONUS_MESSAGE_OTHER.text = A_COLLECTION_SCRIPTS[i].m_bonus_message_other;
					
                    float bonus_text_y_modifier         = A_COLLECTION_SCRIPTS[i].m_bonus_text_y_pos_modifier;
                    // Only positive values are applied; zero or negative leaves the reset position
                    // or scale.
                    if( bonus_text_y_modifier > 0 )
                    {
                        TransformUtil.set_y_pos( TEXT_LINE_2_BONUS_MESSAGE.transform, m_original_bonus_text_position_y + bonus_text_y_modifier );
                    }
                    
                    float bonus_text_scale_multiplier   = A_COLLECTION_SCRIPTS[i].m_bonus_text_scale_multiplier;
                    if( bonus_text_scale_multiplier > 0 )
                    {
                        TEXT_LINE_2_BONUS_MESSAGE.gameObject.transform.localScale *= bonus_text_scale_multiplier;
                    }
					
                    show_popup_for_bonus_button_hit( A_COLLECTION_SCRIPTS[i] );
                    
					// Shows the upgrade button only when this collection's tier is still locked
					// and dozer dollars are unlocked.
					if(!A_COLLECTION_SCRIPTS[i].get_tier_unlocked() && State.is_dozer_dollars_unlocked() )
					{
						OBJ_B_UPGRADE.active			= true;
					}
					else
					{
						OBJ_B_UPGRADE.active			= false;
					}
					
					break;
				}
			}
			
			
			
		}
	}
	
	public static int Get_Selected_Collection()
	{
		return m_selected_collection;
	}
	
	/// <summary>
	/// Reads the displayed collection, so a preview must have been shown first.
	/// </summary>
	public void Sell_Warning_Text()
	{
		if(m_collection_script_of_object_being_displayed.Selling_Will_Lock_Bonus())
		{
			OBJ_T_SELLING_WILL_LOCK.active = true;
		}
		else
		{
			OBJ_T_SELLING_WILL_LOCK.active = false;
		}
	}
	
	/// <summary>
	/// Switches the info area into sell mode: the sell button and trade message are shown and the
	/// bonus lines are hidden.
	/// </summary>
	public void Set_Sell_Display_Text(string trade_message)
	{
		OBJ_B_SELL.active = true;
		OBJ_LINE_1_COLLECTION_BONUS.active = false;
		TEXT_LINE_2_BONUS_MESSAGE.text = "";
        TEXT_LINE_2_BONUS_MESSAGE_OTHER.text = "";
		TEXT_LINE_3_TRADE_MESSAGE.text = trade_message;
		
		Sell_Warning_Text();
	}
	
	/// <summary>
	/// Pause and quit both persist the trinkets currently in play.
	/// </summary>
	private void on_application_pause(bool session_ending)
	{
		save_trinkets();
	}
	
	private void on_application_quit()
	{
		save_trinkets();
	}
	
	/// <summary>
	/// Writes entry i for each tracked trinket: indices, position and euler angles, then the count.
	/// Entries beyond the new count stay in PlayerPrefs, but loading reads only up to
	/// "trinks_saved". The preview object is not saved.
	/// </summary>
	public void save_trinkets()
	{	
		if(m_loaded_saved_trinkets == false)
		{
			Debug.LogError("CollectionsManager: attempting to save unloaded data");
			return;
		}
		
		int present_trinks_saved = 0;
		//We only save trinkets in the scene currently, not the currently selected trinket.
		for(int i = 0; i < a_indices_trinkets_in_play_area.Count; ++i)
		{
			Vector2 indices = a_indices_trinkets_in_play_area[i];
			// Stops at the shorter list, so the saved count never exceeds the number of objects.
			if( i >= a_obj_trinkets_in_play_area.Count){
				Debug.Log("WARNING a_indices_trinkets_in_play_area.length > a_obj_trinkets_in_play_area.length");
				break;
			}
			GameObject trinket = a_obj_trinkets_in_play_area[i];
			Transform objtrans = trinket.transform;
			
			
			PlayerPrefs.SetInt("s_trink_set" + i, (int)indices.x);
			PlayerPrefs.SetInt("s_trink_member" + i, (int)indices.y);
			
			PlayerPrefs.SetFloat("s_trink_pos_x" + i, objtrans.position.x);
			PlayerPrefs.SetFloat("s_trink_pos_y" + i, objtrans.position.y);
			PlayerPrefs.SetFloat("s_trink_pos_z" + i, objtrans.position.z);
			
			PlayerPrefs.SetFloat("s_trink_angle_x" + i, objtrans.eulerAngles.x);
			PlayerPrefs.SetFloat("s_trink_angle_y" + i, objtrans.eulerAngles.y);
			PlayerPrefs.SetFloat("s_trink_angle_z" + i, objtrans.eulerAngles.z);
			
			
			present_trinks_saved += 1;
		}
		
		PlayerPrefs.SetInt("trinks_saved", present_trinks_saved );
	}
	
	/// <summary>
	/// Sets the save guard first, then restores each saved entry: it instantiates the prefab at the
	/// spawn point and moves it to the saved pose. Trinkets loaded outside the load box are removed
	/// at once.
	/// </summary>
	public void Load_Trinkets_In_Game()
	{
		m_loaded_saved_trinkets = true;
		int total_trinks_saved = PlayerPrefs.GetInt("trinks_saved", 0);
		
		//Spawn the number of trinks we saved
		for(int i = 0; i < total_trinks_saved; ++i)
		{
			int loaded_set, loaded_member;
			Vector2 indices;
			loaded_set = PlayerPrefs.GetInt("s_trink_set" + i, 0);
			loaded_member = PlayerPrefs.GetInt("s_trink_member" + i, 0);
			indices = new Vector2(loaded_set, loaded_member);

			// An entry out of range is skipped, and its index pair is not added, so both lists
			// stay at the same index.
			if((loaded_set+1) > A_COLLECTION_SCRIPTS.Length)
				continue;
			if(loaded_set < 0)
				continue;						
			// The member bound comes from the collection's prefab array length, not
			// COLLECTION_SIZE.
			if((loaded_member+1) > A_COLLECTION_SCRIPTS[loaded_set].A_TRINKET_PREFABS.Length)
				continue;
			if(loaded_member < 0)
				continue;
			a_indices_trinkets_in_play_area.Add(indices);
			
			GameObject load_object = A_COLLECTION_SCRIPTS[loaded_set].A_TRINKET_PREFABS[loaded_member];
			
			GameObject object_spawned = (GameObject) Instantiate(load_object, 
															   TRANS_TRINKET_SPAWN.position, 
															   TRANS_TRINKET_SPAWN.rotation);
			
			a_obj_trinkets_in_play_area.Add(object_spawned);
			Transform objtrans = object_spawned.transform;
			
			// Missing pose keys default to 1 on every axis.
			objtrans.position 	= new Vector3(PlayerPrefs.GetFloat("s_trink_pos_x" + i, 1), PlayerPrefs.GetFloat("s_trink_pos_y" + i, 1), PlayerPrefs.GetFloat("s_trink_pos_z" + i, 1));
			objtrans.eulerAngles 	= new Vector3(PlayerPrefs.GetFloat("s_trink_angle_x" + i, 1), PlayerPrefs.GetFloat("s_trink_angle_y" + i, 1), PlayerPrefs.GetFloat("s_trink_angle_z" + i, 1));
			
			// Must run after the object is added to both lists, since removal searches the object
			// list.
			Destroy_If_Out_Of_Bounds(objtrans);

		}
		
	}
	
	/// <summary>
	/// Any one axis outside its inclusive range is enough. The trinket is then removed from both
	/// lists and destroyed, without crediting its collection.
	/// </summary>
	public void Destroy_If_Out_Of_Bounds(Transform trinket_transform)
	{
		bool out_of_bounds = false;
		
		if(trinket_transform.position.x < LOAD_MIN_X || trinket_transform.position.x > LOAD_MAX_X)
		{
			out_of_bounds = true;
		}
		if(trinket_transform.position.y < LOAD_MIN_Y || trinket_transform.position.y > LOAD_MAX_Y)
		{
			out_of_bounds = true;
		}
		if(trinket_transform.position.z < LOAD_MIN_Z || trinket_transform.position.z > LOAD_MAX_Z)
		{
			out_of_bounds = true;
		}
		
		if(out_of_bounds)
		{
			Remove_Trinket_From_Play(trinket_transform.gameObject);
		}
	}
	/// <summary>
	/// Handles touch input for the menu. It is ignored during the unlock animation.
	/// </summary>
	private void on_touched_event( GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase )
	{
		if( m_unlocking_display )
		{
			return;
		}
		// Any touch event cancels coasting, so touching the menu stops it.
		m_scrolling_momentum = 0;
		
		m_position_frame_before_last			= m_position_last_frame;
		m_position_last_frame					= m_position_this_frame;
		m_position_this_frame					= touch_position;
		
		// On Began, the copies make the next event's two-event delta measure from where this touch
		// began rather than from the previous touch's positions.
		if(touch_phase == TouchPhase.Began)	// set the last frame so that they are not 0
		{
			m_position_frame_before_last		= m_position_last_frame;
			m_position_last_frame				= m_position_this_frame;
		}
		
		// The delta spans two events, so each movement is counted in two consecutive deltas. The
		// tap budget therefore covers roughly half as much real movement.
		Vector2 delta_position_v2		= m_position_this_frame - m_position_frame_before_last;
		
		if(touch_phase != TouchPhase.Began)
		{
			if(Mathf.Abs(delta_position_v2.y) > m_max_delta_y_for_button_press || m_scrolling)	// was too large
			{
				float delta_pos_y_raw		= delta_position_v2.y;
				float screen_height_raw		= Screen.height;
				// Converts pixels to menu units as a fraction of screen height times 0.85. A 100
				// px drag on a 1136 px screen moves about 0.075 units.
				float delta_pos_y_fixed		= (delta_pos_y_raw / screen_height_raw) * 0.85f;
				
				TransformUtil.translate_y( TRANS_COLLECTIONS_MENU, delta_pos_y_fixed );
				
				// A drag may overshoot either limit by at most 0.6. Scrolling then springs the
				// menu back.
				if(TRANS_COLLECTIONS_MENU.localPosition.y > get_scrolling_max_y() + 0.6f)
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, get_scrolling_max_y() + 0.6f );
				}
				else if(TRANS_COLLECTIONS_MENU.localPosition.y < MIN_Y - 0.6f)
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, MIN_Y - 0.6f );
				}
				
				m_scrolling = true;
			}
		}
		
		if(touch_phase == TouchPhase.Ended)
		{		
			if(Mathf.Abs(delta_position_v2.y) > m_max_delta_y_for_button_press)	// was too large
			{
				// A fast release turns the last delta into momentum at 0.04 units per pixel,
				// clamped to ±3. For example, 50 px gives 2.0 and 120 px gives 4.8, clamped to 3.
				m_scrolling_momentum		= delta_position_v2.y * 0.04f;
				float max_scroll_speed		= 3.0f;
				
				if(m_scrolling_momentum < 0)
				{
					m_scrolling_momentum	= Mathf.Clamp(m_scrolling_momentum, -max_scroll_speed, 0);
				}
				else if(m_scrolling_momentum > 0)
				{
					m_scrolling_momentum	= Mathf.Clamp(m_scrolling_momentum, 0, max_scroll_speed);
				}
			}
			
			m_scrolling = false;
		}
		
		if(touch_phase == TouchPhase.Began)
		{
			m_delta_y_position_total_this_touch	= 0;
		}
		else if(touch_phase == TouchPhase.Ended)
		{
			// The Ended event's own delta is not added before this test, so only the moves before
			// release count toward the tap budget.
			if(m_delta_y_position_total_this_touch <= m_max_delta_y_for_button_press)
			{
				Button_Up( touched_object );
			}
			
			m_delta_y_position_total_this_touch	= 0;
		}
		else
		{			
			// Moved and Stationary events accumulate absolute vertical movement.
			m_delta_y_position_total_this_touch += Mathf.Abs(delta_position_v2.y);
		}
	}
	
	/// <summary>
	/// Scrolling is frozen while the unlock animation controls the menu position.
	/// </summary>
	public void Update()
	{
		if( m_unlocking_display )
		{
			return;
		}
		
		Scrolling();
	}
	
	/// <summary>
	/// With momentum, the menu coasts and decays each frame: ×0.92 inside the limits and ×0.3 past
	/// them, so overshoot dies quickly. The decay is per frame, so it depends on frame rate.
	/// Starting from 3 inside the limits, it falls under 0.025 after about 58 frames. Without
	/// momentum, the menu springs back toward the nearer limit.
	/// </summary>
	public void Scrolling()
	{
		float trinket_y = TRANS_COLLECTIONS_MENU.localPosition.y;
		
		// Below 0.025, momentum is treated as stopped and the spring-back branch takes over.
		if(Mathf.Abs(m_scrolling_momentum) > 0.025f)
		{
			if(trinket_y > get_scrolling_max_y())
			{
				m_scrolling_momentum *= 0.3f;
			}
			else if(trinket_y < MIN_Y)
			{
				m_scrolling_momentum *= 0.3f;
			}
			else
			{
				m_scrolling_momentum *= 0.92f;
			}
			
			TransformUtil.translate_y( TRANS_COLLECTIONS_MENU, m_scrolling_momentum * Time.deltaTime );
		}
		else
		{
			if(trinket_y > get_scrolling_max_y())
			{
				// The menu snaps exactly to the limit once the next step would cross it, so it
				// never oscillates around it.
				float collections_y = trinket_y- RETURN_SPEED*Time.deltaTime;
				
				if(collections_y <= get_scrolling_max_y())
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, get_scrolling_max_y() );
				}
				else
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, collections_y );
				}
			}
			else if(trinket_y < MIN_Y)
			{
				float collections_y = trinket_y + RETURN_SPEED*Time.deltaTime;
				
				if(collections_y >= MIN_Y)
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, MIN_Y );
				}
				else
				{
					TransformUtil.set_y_pos( TRANS_COLLECTIONS_MENU, collections_y );
				}
			}
		}
	}
	
	/// <summary>
	/// Sets, per platform and aspect, the menu y that best shows each collection;
	/// unlocking_display_coroutine jumps to it. Collection 0 always sits at MIN_Y, and 5 sits at
	/// the upper limit read when this runs. Collection 9 also uses MIN_Y except on the 3:4 and 4:5
	/// aspects. Unlisted Android aspects leave the values unchanged.
	/// </summary>
	private void Set_best_y_location_for_collections()
	{
		if (Platforms.platform == Platform.IPHONE)
		{
			A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2749336f;
			A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2278081f;
			A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.7468127f;

			A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.183852f;

			A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.652196f;
			A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.124537f;
			A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.580616f;
			A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.06325f;
			A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
		}
		else if (Platforms.platform == Platform.IPHONE_RETINA)
		{
			A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
			A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2732935f;
			A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2221237f;
			A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8184919f;
			
			A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.299685f;
			A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.790367f;
			A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.322899f;
			A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.698313f;
			A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.234019f;
			
			A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();

		}
		else if (Platforms.platform == Platform.ANDROID)
		{
			MPTKAspectRatio aspect_ratio = AspectRatios.GetAspectRatio();
					
			if( aspect_ratio == MPTKAspectRatio.a_2_x_3)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.2527023f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.2787734f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8748701f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.373913f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.898934f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.375266f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.876408f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.361572f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_3_x_5)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.04696883f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4788091f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 1.04129f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.435265f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.927004f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.450471f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.87203f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.327941f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_9_x_16)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.03340504f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4831623f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9699066f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.440448f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.887614f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.418817f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.829427f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.408068f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_600_x_1024)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.06076985f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4857533f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 1.029979f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.458213f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.887343f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.391525f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.837351f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.345186f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_10_x_16)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.1162691f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.3960949f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8987902f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.384884f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.877406f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.315036f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.787392f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.322171f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_240_x_320)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = 0.05211912f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4533656f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9766563f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.426353f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.918649f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.407857f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.78988f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.296623f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_800_x_1232)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.1038133f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4039686f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.868152f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.345613f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.844479f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.303014f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.73911f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.295122f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_3_x_4)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				// On this aspect, collection 9 has its own position instead of MIN_Y.
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = -0.5135021f;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.05753689f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.4250505f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.9128577f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.364843f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.860034f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.308327f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.793452f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.246668f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
			else if( aspect_ratio == MPTKAspectRatio.a_4_x_5)
			{
				A_COLLECTION_SCRIPTS[0].BEST_VISIBILITY_POS_Y = MIN_Y;
				A_COLLECTION_SCRIPTS[9].BEST_VISIBILITY_POS_Y = -0.5679255f;
				A_COLLECTION_SCRIPTS[8].BEST_VISIBILITY_POS_Y = -0.07500508f;
				A_COLLECTION_SCRIPTS[7].BEST_VISIBILITY_POS_Y = 0.3608078f;
				A_COLLECTION_SCRIPTS[6].BEST_VISIBILITY_POS_Y = 0.8356723f;
				A_COLLECTION_SCRIPTS[CARS_INDEX].BEST_VISIBILITY_POS_Y = 1.368958f;
				A_COLLECTION_SCRIPTS[1].BEST_VISIBILITY_POS_Y = 1.831774f;
				A_COLLECTION_SCRIPTS[2].BEST_VISIBILITY_POS_Y = 2.230943f;
				A_COLLECTION_SCRIPTS[3].BEST_VISIBILITY_POS_Y = 2.748f;
				A_COLLECTION_SCRIPTS[4].BEST_VISIBILITY_POS_Y = 3.203122f;				
				A_COLLECTION_SCRIPTS[5].BEST_VISIBILITY_POS_Y = get_scrolling_max_y();
			}
		}
	}
	
	/// <summary>
	/// Marks dozer dollars unlocked. On the prize screen it refreshes every collection's badges and
	/// messages, then enables the dozer dollar button.
	/// </summary>
	public void unlocked_dozer_dollars()
	{	
		State.set_dozer_dollars_unlocked(true);
		
		if(State.menus_script && State.menus_script.get_screen() == ScreenType.Prize)
		{
			for(int i = 0; i < A_COLLECTION_SCRIPTS.Length; ++i)
			{
				A_COLLECTION_SCRIPTS[i].show_tier_badges();
				A_COLLECTION_SCRIPTS[i].Set_Messages();
			}
		}
		
		if(State.menus_script)
		{
			State.menus_script.activate_DD_button(true);
		}
		
		// The upgrade button shows only when no prize preview is displayed.
		if(m_object_being_displayed)
		{
			OBJ_B_UPGRADE.active = false;
		}
		else
		{
			OBJ_B_UPGRADE.active = true;
		}
	}

    /// <summary>
    /// Restores the bonus text's original y and scale captured at start.
    /// </summary>
    public void reset_collection_bonus_text()
    {
        TransformUtil.set_y_pos( TEXT_LINE_2_BONUS_MESSAGE.transform, m_original_bonus_text_position_y );
        TEXT_LINE_2_BONUS_MESSAGE.gameObject.transform.localScale = m_original_bonus_text_scale;
    }
	
	/// <summary>
	/// Forwards to the rotating prizes script when one is assigned.
	/// </summary>
	public void reset_accelerometer()
	{
		if( m_rotating_prizes_script )
		{
			m_rotating_prizes_script.reset_accelerometer();
		}
	}
	
	public Transform get_upgrade_button_transition_start()
	{
		return m_upgrade_button_transition_start;
	}
	
	/// <summary>
	/// The popup appears only when dozer dollars are unlocked, the collection's tier is still
	/// locked, and at least six days have passed since the last popup.
	/// </summary>
	public void show_popup_for_bonus_button_hit( Collection collection )
	{
		if( !collection )
		{
			Debug.LogError("collection is null");
			return;
		}
		
		if( !State.is_dozer_dollars_unlocked() )
		{
			return;
		}
		
		if( collection.get_tier_unlocked() )
		{
			return;
		}
		
		// Reads the last shown time from "tier_popup_time", passing DateTime.Now as the fallback
		// argument.
		DateTime last_shown = TimeUtility.get_date_from_key( "tier_popup_time", DateTime.Now );
		TimeSpan time_since_last_show = DateTime.Now.Subtract( last_shown );
		
		// Compares fractional days, so 5.9 days since the last popup still returns without showing
		// it.
		if( time_since_last_show.TotalDays < 6.0 )
		{
			return;
		}
		
		show_unlock_tiers_popup( collection );
	}
	
	/// <summary>
	/// Builds two parameter objects, one for the collection and one for the upgrade button
	/// transform the popup starts from, and hands them to the popup manager.
	/// </summary>
	public void show_unlock_tiers_popup( Collection collection )
    {
        if( !collection )
        {
            Debug.LogError("collection is null");
            return;
        }
        
        if( !State.popup_window_manager || !State.collections_manager_script )
        {
            return;
        }
		
		Transform transition_start = get_upgrade_button_transition_start();    
        if( !transition_start )
        {
            Debug.LogError("get_upgrade_button_transition_start returned null");
            return;
        }
        
		PopupWindowParam param_collection = PopupWindowParam.CreateInstance<PopupWindowParam>();
        param_collection.init( PopupWindowParam.Type.Collection, collection );
        
		PopupWindowParam param_transition_start = PopupWindowParam.CreateInstance<PopupWindowParam>();
        param_transition_start.init( PopupWindowParam.Type.TransitionStart, transition_start );
        
        State.popup_window_manager.show_popup_window( m_popup_window_prize_tier_upgrade, new PopupWindowParam[]{ param_collection, param_transition_start } );
		
		// Both parameter objects are destroyed right after show_popup_window returns.
		Destroy( param_collection );
		Destroy( param_transition_start );
		
		// The timestamp is saved on every path that shows the popup, including the upgrade button,
		// so any showing restarts the six-day wait.
		TimeUtility.save_date_with_key( "tier_popup_time", DateTime.Now);
    }
	
	/// <summary>
	/// Entering the prize screen shows badges and resets the accelerometer; any other screen hides
	/// the badges.
	/// </summary>
	private void on_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if(screen_after_change == ScreenType.Prize)
		{
			TurnOnTierBadges(true);
			
			reset_accelerometer();
		}
		else
		{
			TurnOnTierBadges(false);
		}
	}
	
	
	/// <summary>
	/// Adds num_of_prizes to every member of every collection through Add_To_Collection, so tier
	/// status is re-evaluated after each single increment. With 11 collections and 4 members, a
	/// call with 2 makes 88 calls.
	/// </summary>
	public void GIVE_MYSELF_ALL_PRIZES_CHEAT(int num_of_prizes)
	{
		for(int i = 0; i < A_COLLECTION_SCRIPTS.Length; ++i)
		{
			for(int j = 0; j < COLLECTION_SIZE; ++j)
			{
				for(int k = 0; k < num_of_prizes; ++k) {
					Add_To_Collection(i, j);
				}
			}
		}
	}
}
