using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the collectible puzzle pieces that drop onto the playfield. It decides when a piece drops,
/// keeps the list of pieces in play and saves and restores it through PlayerPrefs. It also credits
/// collected pieces and drives the popups and board glow that follow. Awake registers this instance
/// in State and subscribes to the session pause and quit events, so the field is saved whenever the
/// app leaves the foreground.
/// </summary>
public class PuzzleManager : MonoBehaviour
{
	#region Serialized variables
	
	[SerializeField] private PuzzleBoard[] m_puzzle_boards;
	[SerializeField] private GameObject m_puzzle_piece_fx;
	[SerializeField] private GameObject POPUP_PUZZLE_COMPLETE;
	[SerializeField] private ParticleEmitter POPUP_PUZZLE_COMPLETE_EMITTER;
	[SerializeField] private GameObject POPUP_PUZZLE_COLLECTED;
	[SerializeField] private ParticleEmitter POPUP_PUZZLE_COLLECTED_EMITTER;
	[SerializeField] private GameObject m_popup_ride_puzzle_piece;
	[SerializeField] private GameObject back_prizes_puzzle_bar;
	
	#endregion
	
	// tracks what puzzle boards are on the field.
	private List<GameObject> m_spawned_puzzle = new List<GameObject>();
	
	// when set, the puzzle progression requirements are ignored.
	public static bool m_ignore_requirements = false;
	
	// requirement to spawn the puzzle piece
	private int m_puzzle_counter = 0;
	private int m_ride_puzzle_counter = 0;
	private int m_ride_puzzle_counter_limit = 0;
	
	// track if loaded
	private bool m_loaded_field = false;
	private bool m_loaded_status = false;
	
	// public variable used to identify the index of our Ride Puzzle in our m_puzzle_boards array.
	public static int RIDE_PUZZLE_INDEX = 0;
	public static int COIN_DOZER_PUZZLE_INDEX = 1;
	public static int FROG_TOSS_PUZZLE_INDEX = 2;
	public static int HORSE_FRENZY_PUZZLE_INDEX = 3;
	public static int PRIZE_CLAW_PUZZLE_INDEX = 4;
	public static int PAPLINKO_PUZZLE_INDEX = 5;
	public static int NORTH_A_PUZZLE_INDEX = 6;
	public static int RIDE_PUZZLE_MAX_TIERS = 5;
	
	// used to override the floor.
	private static string MACHINE_FLOOR_NAME = "MBP_Floor";
	private static string MACHINE_FLOOR_EXPLOSION_NAME = "MBP_Floor_Explosion";
	
	// spawn tuning
	private const int MAX_NUMBER_OF_PULLS_FOR_RIDE_PUZZLE = 20;
	private const int INITIAL_PULLS_FOR_RIDE = 20;
	private const float SPAWN_POSITION_VARIANCE_X = 0.3f;
	private const float ADDITIONAL_PUZZLE_PIECE_Z_VELOCITY = 1.15f;
	
	// save key suffixes for spawned puzzle pieces
	private const string SPAWN_PUZZLE_BOARD_VAR = "_board";
	private const string SPAWN_PUZZLE_ID_VAR = "_piece";
	private const string SPAWN_PUZZLE_POS_X_VAR = "_pos_x";
	private const string SPAWN_PUZZLE_POS_Y_VAR = "_pos_y";
	private const string SPAWN_PUZZLE_POS_Z_VAR = "_pos_z";
	private const string SPAWN_PUZZLE_ANGLE_X_VAR = "_angle_x";
	private const string SPAWN_PUZZLE_ANGLE_Y_VAR = "_angle_y";
	private const string SPAWN_PUZZLE_ANGLE_Z_VAR = "_angle_z";
	
#region Initialization

	public void Awake()
	{
		State.puzzle_manager_script = this;
		
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event += on_application_quit;
	}

	public void awake_puzzle_manager()
	{
		Menus.on_screen_change_event += on_screen_change_event;
	}

	public void start_puzzle_manager()
	{
		// The order matters. Loading the field first sets m_loaded_field, and load_status sets
		// m_loaded_status. Until both have run, save_puzzles_on_field and save_counters refuse to
		// write, so the default values cannot overwrite the saved ones.
		load_puzzle_on_field();
		init_puzzle_boards ();
		load_status();
	}
	
#endregion	

	// this function lets us know if we're in a spot to spawn a puzzle.
	public bool can_spawn_puzzle_piece()
	{
		// check if a puzzle is spawned
		if( is_puzzle_piece_spawned() )
		{
			return false;
		}
		
		// find out which puzzle_board we should spawn for
		PuzzleBoard puzzle_board = get_next_puzzle_board();
		if( puzzle_board == null )
		{
			return false;
		}
		
		PuzzlePiece puzzle = puzzle_board.get_next_puzzle_piece();
		if( puzzle == null )
		{
			return false;
		}
		
		return true;
	}
	
	// Checks to see if puzzle piece is already on the field, if not, increments the current timer.
	// Output: true, if we need to spawn a puzzle : false Not time to spawn yet
	public bool increment_puzzle_counter()
	{
		if( is_puzzle_piece_spawned() )
		{
			return false;
		}
		
		// find out which puzzle_board we should spawn for
		PuzzleBoard puzzle_board = get_next_puzzle_board();
		if( puzzle_board == null )
		{
			return false;
		}
		
		// this board is next in line, but still may not be active.
		if( !puzzle_board.are_conditions_satisfied() )
		{
			return false;
		}
		
		// doesn't have pending puzzle, increment puzzle counter
		m_puzzle_counter += 1;
		
		// also increment our ride_puzzle_counter here.
		m_ride_puzzle_counter += 1;
		
		// Base amount of tickets needed to spawn a puzzle, this number should increase with each puzzle collected.
		int number_of_puzzles_collected = puzzle_board.get_number_of_puzzles_collected();

		// Get our count_modifier
		int count_modifier = puzzle_board.get_count_modifier();

		// add 2 to the number of puzzle pieces collected, plus the drop frequency bonus, plus count_modifier for special bosses.
		int minimum_count = 3 + (2 * number_of_puzzles_collected) + State.drop_frequency_bonus_index + count_modifier;		

		// have enough pulls happened to drop a puzzle?
		if( m_puzzle_counter > minimum_count )
		{
			spawn_puzzle (puzzle_board);
			
			// if we spawn a regular puzzle piece, but are on the verge of spawning a ride_puzzle.
			// Condition should spawn a puzzle piece the next time that requirements are met.
			if( m_ride_puzzle_counter >= m_ride_puzzle_counter_limit )
			{
				// A regular piece just used this drop. If the ride counter had already reached its
				// limit (20 at first), it is pulled back 5 below it, so a ride piece needs at least
				// 5 more counted pulls instead of firing on the very next one.
				m_ride_puzzle_counter = m_ride_puzzle_counter_limit - 5;
			}
			
			m_puzzle_counter = 0;
			save_counters();
			return true;
		}

		// check here if it we should spawn a ride ride
		// this condition will be met after each m_ride_puzzle_counter_limit pulls.
		if( should_spawn_ride_puzzle_piece() && m_ride_puzzle_counter >= m_ride_puzzle_counter_limit )
		{
			// first check if m_puzzle_boards[RIDE_PUZZLE_INDEX] is unlocked and not complete.
			// if it's unlocked and is not complete, then spawn that puzzle.
			if( m_puzzle_boards[RIDE_PUZZLE_INDEX] != null && 
				m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && 
				!m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() )
			{
				spawn_puzzle( m_puzzle_boards[RIDE_PUZZLE_INDEX] );
				
				// reset here, so we can start collecting pulls for our spawn.
				m_ride_puzzle_counter = 0;
				
				save_counters();
				return true;
			}

			// else check if our m_puzzle_boards[NORTH_A_PUZZLE_INDEX] is unlocked and not complete
			else if( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] != null  && 
					m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && 
					! m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() )
			{
				spawn_puzzle( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] );
				
				// reset here, so we can start collecting pulls for our spawn.
				m_ride_puzzle_counter = 0;
				
				save_counters();
				return true;
			}
		}
		
		// The counters are persisted on every counted pull, whether or not anything dropped.
		save_counters();
		return false;
	}
	
	// are any pieces active on the field that haven't been scored yet?
	public bool is_puzzle_piece_spawned()
	{
		// Every spawn path checks this first. Apart from the exception for
		// PuzzleBoardLockedByDozerDollars in spawn_puzzle_coroutine, at most one piece is normally
		// on the field.
		return m_spawned_puzzle.Count > 0;
	}
	
	public List<GameObject> get_all_spawned_puzzle_pieces()
	{
		return m_spawned_puzzle;
	}
	
	// puzzle pieces end up here when gutter.
	public void gutter_puzzle(GameObject puzzle_piece)
	{
		// Sanity check
		if( puzzle_piece == null || ! is_puzzle_piece_spawned() )
		{
			// A piece that reaches here unregistered is still destroyed, so it cannot stay on the
			// field untracked.
			Debug.LogError("PuzzleManager: puzzle reference or gameobject is null.");
			Destroy( puzzle_piece );		// destroy just in case
			return;
		}
		
		if( is_this_puzzle_on_the_field( puzzle_piece ) == false )
		{
			Debug.LogError("PuzzleManager: m_spawned_puzzle could not find " + puzzle_piece.name );
			Destroy( puzzle_piece );		// destroy just in case
			return;
		}
		
		// data check, make sure this puzzle_piece has the necessary component
		PuzzleTrinket trinket = puzzle_piece.GetComponent<PuzzleTrinket>();
		if( trinket != null )
		{
			// if this was a ride puzzle and it was gutted, then set our counter to half of the ride counter limit. 
			// If we aren't going to match requirements right away, don't reset it all the way to Zero.
			if( trinket.m_is_ride_piece )
			{
				// A guttered ride piece does not restart the count at zero. With the starting
				// limit of 20, the counter goes to 10. Each collected ride piece raises the limit
				// by 2, so after three collections the limit is 26 and a gutter sets the counter
				// to 13.
				m_ride_puzzle_counter = m_ride_puzzle_counter_limit / 2;
			}
		}
		else
		{
			Debug.LogError("PuzzleManager: " + puzzle_piece.name + " doesn't have a PuzzleTrinket component" );
		}
		
		// remove puzzle which indicates that puzzle is no longer spawned.
		m_spawned_puzzle.Remove( puzzle_piece );
		
		// at this point, this puzzle piece is saved and never should be loaded again
		Destroy( puzzle_piece );
		
		// update s_puzzle_timer
		update_puzzle_board_timer_status();
		
		// only need to save the state of where puzzle pieces sit on the field
		save_puzzles_on_field();
	}
	
	// Checks our list to see if this puzzle_piece is currently active on the field 
	public bool is_this_puzzle_on_the_field( GameObject puzzle_piece )
	{
		for( int i = 0; i < m_spawned_puzzle.Count; ++i )
		{
			if( m_spawned_puzzle[i] == puzzle_piece )
			{
				return true;
			}
		}
		
		return false;
	}
	
	// called from puzzle_trigger
	public void score_puzzle_piece( GameObject puzzle_piece )
	{
		// check validity
		if( puzzle_piece == null || ! is_puzzle_piece_spawned() )
		{
			Debug.LogError("PuzzleManager: puzzle reference or gameobject is null.");
			Destroy( puzzle_piece );		// destroy just in case
			return;
		}
		
		if( is_this_puzzle_on_the_field( puzzle_piece ) == false )
		{
			Debug.LogError("PuzzleManager: m_spawned_puzzle could not find " + puzzle_piece.name );
			Destroy( puzzle_piece );		// destroy just in case
			return;
		}
		
		// data check, make sure this puzzle_piece has the necessary component
		PuzzleTrinket trinket = puzzle_piece.GetComponent<PuzzleTrinket>();
		if( trinket == null )
		{
			Debug.LogError("PuzzleManager: " + puzzle_piece.name + " doesn't have a PuzzleTrinket component" );
			Destroy( puzzle_piece );		// destroy just in case
			return;
		}
		
		// data check, make sure this trinket has all the information needed to properly score the puzzle
		if( puzzle_id_bounds_check( trinket.m_board_id, trinket.m_puzzle_id ) )
		{
			// get current level and coins for flurry log when puzzle completed
			int current_level = State.progression_script.get_current_level();
			// The level and coin count are read before score_piece, so the completion event
			// records the values from just before this piece was credited.
			int player_coins = State.player_coins;
			
			// give credit to player, mark this puzzle as collected
			bool completed = m_puzzle_boards[trinket.m_board_id].score_piece( trinket.m_puzzle_id );
			
			// completed indicates that this was the final piece to complete the puzzle
			if( completed )
			{
				// log flurry that puzzle was completed
				State.log_flurry_event_completed_puzzle_board(m_puzzle_boards[trinket.m_board_id].get_display_name(), current_level, player_coins);
				show_popup_fade_in( POPUP_PUZZLE_COMPLETE, POPUP_PUZZLE_COMPLETE_EMITTER, "collection_unlocked", m_puzzle_boards[trinket.m_board_id] );
			}
			else
			{
				show_popup_fade_in( POPUP_PUZZLE_COLLECTED, POPUP_PUZZLE_COLLECTED_EMITTER, "prize_recieved", m_puzzle_boards[trinket.m_board_id] );
			}
			
			// only update our ride_puzzle limit only when the player has collected the puzzle piece.
			if( trinket.m_is_ride_piece )
			{
				// The limit grows only when a ride piece is collected, not when it is guttered. It
				// is saved under its own key, apart from the counters.
				m_ride_puzzle_counter_limit += 2;
				save_ride_counter_limit();
			}
			
			// Show offerwall (or a different interstitial) after this happens
			if(State.ad_system_script != null)
			{
				State.ad_system_script.show_interstitial_on_back_button_press();
				State.ad_system_script.set_playhaven_placement_id(AppIDs.PlayHavenInterstitialContentID03);
			}
		}
		
		// remove puzzle which indicates that puzzle is finished and no longer spawned.
		m_spawned_puzzle.Remove( puzzle_piece );
		
		// at this point, this puzzle piece is saved and never should be loaded again
		Destroy( puzzle_piece );
		
		// update s_puzzle_timer
		update_puzzle_board_timer_status();
		
		// only need to save the state of where puzzle pieces sit on the field
		save_puzzles_on_field();
		
		// Glow and unlock status are refreshed after scoring, because score_piece may have
		// completed a board.
		update_glow_effects ();
		
		// update unlock statuses for all puzzle_boards
		update_unlock_statuses ();
	}

	// will attempt to spawn the next valid puzzle piece
	public void spawn_puzzle( PuzzleBoard puzzle_board )
	{
		// This runs as a coroutine because rotation stays frozen for one scaled second after the
		// drop. Callers return before the piece exists, so is_puzzle_piece_spawned stays false
		// until the coroutine reaches the Add below.
		StartCoroutine( spawn_puzzle_coroutine(puzzle_board) );
	}

	private IEnumerator spawn_puzzle_coroutine( PuzzleBoard puzzle_board )
	{
		// data check
		if( puzzle_board == null )
		{
			yield break;
		}
		
		// check if we already have a spawned puzzle, (if conditions are satisfied, there can only be one spawned puzzle_piece)
		if( is_puzzle_piece_spawned() == true && puzzle_board as PuzzleBoardLockedByDozerDollars == null)
		{
			Debug.LogWarning("PuzzleManager: A puzzle piece is already spawned.");
			yield break;
		}
		
		// get next puzzle_piece within current puzzle_board
		PuzzlePiece puzzle = puzzle_board.get_next_puzzle_piece();
		if( puzzle == null )
		{
			Debug.LogWarning("PuzzleManager: no more puzzles to spawn?");
			yield break;
		}
		
		// data check
		GameObject puzzle_prefab = puzzle.get_prefab();
		if( puzzle_prefab == null )
		{
			Debug.LogError("PuzzleManager: puzzle_prefab is null.");
			yield break;
		}

		// data check
		if( State.collections_manager_script.TRANS_TRINKET_SPAWN == null )
		{
			Debug.LogError ("PuzzleManager: TRANS_TRINKET_SPAWN is null.");
			yield break;
		}
		
		// spawn location, to pull the puzzle from
		Quaternion spawn_rotation = puzzle_prefab.transform.rotation;
		Vector3 spawn_position = State.collections_manager_script.TRANS_TRINKET_SPAWN.position;
		// This replaces x rather than offsetting it. The piece lands anywhere from -0.3 to 0.3 in
		// world x, whatever the x of the spawn transform.
		spawn_position.x = Random.Range( -SPAWN_POSITION_VARIANCE_X, SPAWN_POSITION_VARIANCE_X );
		
		// if we are to spawn a ride puzzle, find our defined floor mesh
		if( puzzle_board.spawns_ride_pieces() )
		{
			// show puzzle popup
			if( State.popup_helper_script != null && m_popup_ride_puzzle_piece != null )
			{
				State.popup_helper_script.show_popup_expanding( m_popup_ride_puzzle_piece );
			}
			
			//  play a sound
			if( State.sound_script != null )
			{
				State.sound_script.play_character_sfx("giant_coin_falling");
			}
			
			// ride pieces drop from higher up
			spawn_position.y += 2.5f;
			spawn_position.z -= 0.2f;
			
			// find the machine floor
			GameObject orig_floor = GameObject.Find( MACHINE_FLOOR_NAME );
			if( orig_floor != null )
			{
				// replace the machine floor for animationm
				GameObject new_floor = (GameObject) Instantiate( orig_floor, orig_floor.transform.position, orig_floor.transform.rotation );
				if( new_floor != null )
				{
					new_floor.name = MACHINE_FLOOR_EXPLOSION_NAME;
					new_floor.layer = 8;
				}
			}
		}
		else
		{
			// play honky tonk bell sounds here
			if( State.sound_script != null )
			{
				State.sound_script.play_character_sfx("new_prize_appears");
			}
		}
		
		// found the next valid puzzle to spawn, add it to scene
		GameObject spawned_piece = (GameObject) Instantiate( puzzle_prefab, spawn_position, spawn_rotation );

		if( spawned_piece == null )
		{
			Debug.LogError("PuzzleManager: spawned_piece is null.");
			yield break;
		}
		
		// keep reference of this piece
		m_spawned_puzzle.Add( spawned_piece );
		
		// data record on spawned puzzle
		PuzzleTrinket trinket = spawned_piece.AddComponent<PuzzleTrinket>();
		if( trinket == null )
		{
			Debug.LogError("PuzzleManager: could not add PuzzleTrinket component to spawned puzzle piece" );
			yield break;
		}
		
		trinket.m_board_id = puzzle_board.m_puzzle_board_id;
		trinket.m_puzzle_id = puzzle.get_puzzle_id();
		trinket.m_is_heavy_piece = puzzle.get_is_heavy_piece();
		trinket.m_is_ride_piece = puzzle.get_is_ride_piece();
		
		// if we're spawning a ride puzzle, attach a RidePieceEffect script to it
		if( puzzle.get_is_ride_piece() )
		{
			spawned_piece.AddComponent<RidePieceEffect>();
			spawned_piece.layer = 8;
		}
		
		// data check initial movement
		Rigidbody puzzle_rigidbody = spawned_piece.rigidbody;
		if( puzzle_rigidbody == null )
		{
			Debug.LogError("PuzzleManager: No rigid body attached to puzzle piece.");
			yield break;
		}
		
		puzzle_rigidbody.freezeRotation = true;
		Vector3 new_velocity = puzzle_rigidbody.velocity;
		
		// Any z velocity from the prefab is overwritten with a fixed push of -1.15. The x and y
		// velocity are kept.
		new_velocity.z = -ADDITIONAL_PUZZLE_PIECE_Z_VELOCITY;
		
		puzzle_rigidbody.velocity = new_velocity;
		
		Transform puzzle_transform = spawned_piece.transform;
		
		// data check
		if( m_puzzle_piece_fx == null )
		{
			Debug.LogError("PuzzleManager: TRINKET sparkle prefab is null." );
			yield break;
		}			

		GameObject new_puzzle_piece_fx = (GameObject) Instantiate( m_puzzle_piece_fx, puzzle_transform.position, puzzle_transform.rotation );
		if( new_puzzle_piece_fx == null )
		{
			Debug.LogError("PuzzleManager: new_puzzle_piece_fx is null.");
			yield break;
		}
		
		// save the currently spawned puzzles
		save_puzzles_on_field();
		
		// check timer status
		update_puzzle_board_timer_status();

		new_puzzle_piece_fx.transform.parent = puzzle_transform;
		
		// wait until it is on screen before we free rotation (else we do not see it)
		yield return new WaitForSeconds( 1.0f * State.unpaused_game_speed );
		// The piece may have been scored or guttered during the wait, so every reference is
		// checked again before rotation is unfrozen.
		if( spawned_piece != null && new_puzzle_piece_fx != null && puzzle_rigidbody != null )
		{
			puzzle_rigidbody.freezeRotation = false;
		}
	}

	// funcction finds the next puzzle_board worth spawning, this can't be private because PuzzleBoard has access to this function.
	public PuzzleBoard get_next_puzzle_board()
	{
		// There can only be 2 puzzle boards within the pachinko puzzle boards list.
		if( m_puzzle_boards.Length < 2 )
		{
			Debug.LogWarning("Should m_puzzle_boards only have 2 elements?");
			return null;
		}
		
		// this checks boards other than the ride puzzle first
		if( m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX].are_conditions_satisfied() && 
			! m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return m_puzzle_boards[COIN_DOZER_PUZZLE_INDEX];
		}
		else if( m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX].are_conditions_satisfied() && 
			! m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return m_puzzle_boards[FROG_TOSS_PUZZLE_INDEX];
		}
		else if( m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && ! m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return m_puzzle_boards[RIDE_PUZZLE_INDEX];
		}
		else if( m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && ! m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return m_puzzle_boards[NORTH_A_PUZZLE_INDEX];
		}
		
		// could not find a puzzle to spawn
		return null;
	}
	
	/// <summary>
	/// This is true when either the ride board or the NORTH_A board could still take a piece. It
	/// matches the two targets tried in increment_puzzle_counter.
	/// </summary>
	public bool should_spawn_ride_puzzle_piece()
	{
		if( m_puzzle_boards[RIDE_PUZZLE_INDEX] != null && 
			m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && 
			! m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return true;
		}
		else if( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] != null && 
				m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && 
				! m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			return true;
		}
		
		return false;
	}
	
#region board functions

	// init pachinko puzzle boards, used to record their timer status
	public void init_puzzle_boards()
	{
		for( int puzzle_board_index = 0; puzzle_board_index < m_puzzle_boards.Length; ++puzzle_board_index )
		{
			if( m_puzzle_boards[ puzzle_board_index ] != null )
			{
				m_puzzle_boards[puzzle_board_index].init();
			}
		}
	}

	public void update_puzzle_board_timer_status()
	{
		foreach( PuzzleBoard puzzle_board in m_puzzle_boards )
		{
			// using the type, we can see if the puzzle board is of 'PuzzleBoardWithTimer'
			if( puzzle_board.GetType() == typeof( PuzzleBoardWithTimer ) )
			{
				PuzzleBoardWithTimer board_with_timer = puzzle_board as PuzzleBoardWithTimer;
				
				// check if this cast was successful
				if( board_with_timer != null )
				{
					board_with_timer.update_timer_status();
				}
			}
		}
	}

#endregion

#region saving and loading

	// saves the puzzle timer and puzzle_counter
	public void save_counters()
	{
		// safety check
		if( m_loaded_status == false )
		{
			Debug.LogError("PuzzleManager: save_counters() attempting to save before it load" );
			return;
		}
		
		PlayerPrefs.SetInt( "puzzle_spawn_counter", m_puzzle_counter );
		PlayerPrefs.SetInt( "Ride_Puzzle_spawn_counter", m_ride_puzzle_counter );
	}

	// Save this value separately.
	public void save_ride_counter_limit()
	{
		// safety check
		if( m_loaded_status == false )
		{
			Debug.LogError ("PuzzleManager: save_ride_counter_limit() attempting to save before load" );
			return;
		}
		
		PlayerPrefs.SetInt( "Ride_Puzzle_spawn_counter_limit", m_ride_puzzle_counter_limit );
	}

	// load the value stored from PlayerPrefs
	public void load_status()
	{
		m_puzzle_counter = PlayerPrefs.GetInt( "puzzle_spawn_counter", 0 );
		m_ride_puzzle_counter = PlayerPrefs.GetInt( "Ride_Puzzle_spawn_counter", 0 );
		// The ride limit starts at INITIAL_PULLS_FOR_RIDE (20) when nothing has been saved yet.
		m_ride_puzzle_counter_limit = PlayerPrefs.GetInt( "Ride_Puzzle_spawn_counter_limit", INITIAL_PULLS_FOR_RIDE );
		
		// Load is flag to unlock puzzle
		m_ignore_requirements = PlayerPrefs.GetInt( "No_Puzzle_Requirements", 0 ) == 1;

		// handle platform transitions.
		// if we're android, but not amazon
		if( Platforms.platform == Platform.ANDROID && ! Platforms.isAmazon && ! State.is_first_app_session && sGame.get_previous_version() <= 3.2f )
		{
			m_ignore_requirements = true;
		}
		// if it's a kindle device
		else if( Platforms.platform == Platform.KINDLE && ! State.is_first_app_session && sGame.get_previous_version() <= 9.1f )
		{
			m_ignore_requirements = true;
		}
		// if it's a windows promo
		else if( Platforms.platform == Platform.WINDOWS_PROMO && ! State.is_first_app_session && sGame.get_previous_version() <= 5.0f )
		{
			m_ignore_requirements = true;
		}

		m_loaded_status = true;
	}
	
#endregion	
	
#region save and load animations

	// below is to store and save the positions of the spawned puzzle pieces that are on screen
	private void on_application_pause(bool session_ending)
	{
		save();
	}

	private void on_application_quit()
	{
		save();
	}

	private void save()
	{
		save_puzzles_on_field();
		
		// also save the state of timers on puzzle boards
		foreach( PuzzleBoard puzzle_board in m_puzzle_boards )
		{
			// using the type, we can see if the puzzle board is of 'PuzzleBoardWithTimer'
			if( puzzle_board.GetType() == typeof( PuzzleBoardWithTimer ) )
			{
				PuzzleBoardWithTimer board_with_timer = puzzle_board as PuzzleBoardWithTimer;
				
				// check if this cast was successful
				if( board_with_timer != null )
				{
					board_with_timer.save_timer();
				}
			}
		}
	}

	// save the spawned
	public void save_puzzles_on_field()
	{
		// safety
		if( m_loaded_field == false )
		{
			Debug.LogError("PuzzleManager: attempting to save field before it loaded" );
			return;
		}
		
		// if there isn't a spawned puzzle, we don't need to save anything
		if( is_puzzle_piece_spawned() == false )
		{
			// A zero count is enough for load_puzzle_on_field to skip all per-piece keys. Stale
			// per-piece keys can stay in PlayerPrefs because nothing reads them.
			PlayerPrefs.SetInt("puzzles_saved", 0 );
			return;
		}
		
		string puzzle_key = "s_puzzle";
		for( int i = 0; i < m_spawned_puzzle.Count; ++ i )
		{
			// safety if one of the *m_spawned_puzzles If's were deleted, remove current entry.
			if( m_spawned_puzzle[i] == null )
			{
				// A destroyed piece compares equal to null in Unity. It is dropped from the list,
				// and i is stepped back so the entry that moved into this slot is not skipped.
				m_spawned_puzzle.RemoveAt(i);
				--i;
				continue;
			}
			
			// put spawned puzzle in indexed slot if there is more than 1
			if( i > 0 )
			{
				// The first piece uses the bare key "s_puzzle" and later ones use "s_puzzle[1]",
				// "s_puzzle[2]" and so on. load_puzzle_on_field builds keys the same way, so the
				// two must change together.
				puzzle_key = "s_puzzle[" + i.ToString() + "]";
			}
			
			// data for our spawned puzzle transform
			Transform puzzle_transform = m_spawned_puzzle[i].transform;
			if( puzzle_transform == null )
			{
				Debug.LogError("PuzzleManager: puzzle_transform is null" );
			}
			
			// data for this puzzle trinket
			PuzzleTrinket trinket = m_spawned_puzzle[i].GetComponent<PuzzleTrinket>();
			if( trinket != null )
			{
				PlayerPrefs.SetInt( puzzle_key + SPAWN_PUZZLE_BOARD_VAR, trinket.m_board_id );
				PlayerPrefs.SetInt( puzzle_key + SPAWN_PUZZLE_ID_VAR, trinket.m_puzzle_id );
				
				// save inside of data, need to save here to reconstitute puzzle_piece when app is loaded
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_POS_X_VAR, puzzle_transform.position.x );
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_POS_Y_VAR, puzzle_transform.position.y );
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_POS_Z_VAR, puzzle_transform.position.z );
				
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_X_VAR, puzzle_transform.eulerAngles.x );
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_Y_VAR, puzzle_transform.eulerAngles.y );
				PlayerPrefs.SetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_Z_VAR, puzzle_transform.eulerAngles.z );
			}
			else
			{
				Debug.LogError("PuzzleManager: Puzzle can't be saved because it is missing a PuzzleTrinket component" );
			}
		}

		// save the number of puzzle_pieces spawned, used to set_for loaded
		PlayerPrefs.SetInt("puzzles_saved", m_spawned_puzzle.Count );
	}
	
	// load the spawned puzzle_pieces
	public void load_puzzle_on_field()
	{
		int puzzles_saved = PlayerPrefs.GetInt("puzzles_saved", 0 );
		
		// nothing to load, all required data has been initialized to default values
		if( puzzles_saved <= 0 )
		{
			m_loaded_field = true;
			return;
		}
		
		// load spawned puzzle pieces from PlayerPrefs
		string puzzle_key = "s_puzzle";
		// Each error below returns from the whole load, so the later saved pieces are skipped.
		// m_loaded_field then stays false, and every later field save is refused.
		for( int i = 0; i < puzzles_saved; ++i )
		{
			// load in different keys, so we can read each seperately
			if( i > 0 )
			{
				puzzle_key = "s_puzzle[" + i.ToString() + "]";
			}
			
			// read in the following data
			int board_pos = PlayerPrefs.GetInt( puzzle_key + SPAWN_PUZZLE_BOARD_VAR , -1 );
			int puzzle_id = PlayerPrefs.GetInt( puzzle_key + SPAWN_PUZZLE_ID_VAR , -1 );
			
			// data check
			if( board_pos < 0 || puzzle_id < 0 )
			{
				Debug.LogError("load_puzzle_on_field(), Invalid ID's [ " + board_pos + ", " + puzzle_id + "]" );
				return;
			}
			
			if( puzzle_id_bounds_check( board_pos, puzzle_id ) )
			{
				GameObject puzzle_prefab = m_puzzle_boards[board_pos].m_puzzle_pieces[puzzle_id].get_prefab();

				if( puzzle_prefab == null )
				{
					Debug.LogError("PuzzleManager: puzzle_prefab is null" );
				}

				// found the next valid puzzle to spawn, add it to scene
				GameObject spawned_puzzle_piece = (GameObject) Instantiate( puzzle_prefab );
			
				if( spawned_puzzle_piece == null )
				{
					Debug.LogError("PuzzleManager: saved_puzzle_piece is null" );
					return;
				}
			
				m_spawned_puzzle.Add( spawned_puzzle_piece );
			
				// data record on spawned puzzle
				PuzzleTrinket puzzle_trinket = spawned_puzzle_piece.AddComponent<PuzzleTrinket>();
				if( puzzle_trinket == null )
				{
					Debug.LogError("PuzzleManager: could not add PuzzleTrinket component to the loaded puzzle piece" );
					return;
				}
			
				puzzle_trinket.m_board_id = board_pos;
				puzzle_trinket.m_puzzle_id = puzzle_id;
				puzzle_trinket.m_is_heavy_piece = m_puzzle_boards[board_pos].m_puzzle_pieces[puzzle_id].get_is_heavy_piece();
				puzzle_trinket.m_is_ride_piece = m_puzzle_boards[board_pos].m_puzzle_pieces[puzzle_id].get_is_ride_piece();
			
				// spawn the puzzle, at its previously recorded position
				Transform puzzle_transform = spawned_puzzle_piece.transform;

				// data check, to make sure our keys exist.
				if( puzzle_transform == null )
				{
					Debug.LogError("PuzzleManager: puzzle_transform is null" );
				}
			
				// data check, this error should never happen unless data is missing for some reason.
				if( PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_POS_X_VAR ) == false ||
			    	PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_POS_Y_VAR ) == false || 
			   		PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_POS_Z_VAR ) == false ||
			    	PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_ANGLE_X_VAR ) == false ||
			    	PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_ANGLE_Y_VAR ) == false ||
			    	PlayerPrefs.HasKey( puzzle_key + SPAWN_PUZZLE_ANGLE_Z_VAR ) == false )
				{
					Debug.LogError("load_puzzle_on_field() [" + i + "] Missing Keys for transform data" );
					return;
				}
			
				puzzle_transform.position = new Vector3( PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_POS_X_VAR, 1 ),
					                                     PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_POS_Y_VAR, 1 ), 
					                                     PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_POS_Z_VAR, 1 ) );
			
				puzzle_transform.eulerAngles = new Vector3( PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_X_VAR, 1 ), 
					                                        PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_Y_VAR, 1 ), 
					                                        PlayerPrefs.GetFloat( puzzle_key + SPAWN_PUZZLE_ANGLE_Z_VAR, 1 ) );
			
				// do a quick check before parenting the special effect
				puzzle_bounds_check( puzzle_transform );
			
				// data check
				if( m_puzzle_piece_fx == null )
				{
					Debug.LogError("PuzzleManager: TRINKET sparkle prefab is null." );
					return;
				}
			
				GameObject new_puzzle_piece_fx = (GameObject) Instantiate( m_puzzle_piece_fx, puzzle_transform.position, puzzle_transform.rotation );
				if( new_puzzle_piece_fx == null )
				{
					Debug.LogError("PuzzleManager: new_puzzle_piece_fx is null.");
					return;
				}
			
				new_puzzle_piece_fx.transform.parent = puzzle_transform;
			}
		}
		
		m_loaded_field = true;
	}

	// get whether or not this puzzle id is in bounds.
	public bool puzzle_id_bounds_check( int board_id, int puzzle_id )
	{
		// Both ids must index real data: a board within m_puzzle_boards and a piece within that
		// board's m_puzzle_pieces.
		if( board_id >= 0 && board_id < m_puzzle_boards.Length && puzzle_id >= 0 && puzzle_id < m_puzzle_boards[board_id].m_puzzle_pieces.Count )
		{
			return true;
		}
		
		// board position was out of bounds
		Debug.LogError ("PuzzleManager: loaded puzzle is out of range! " + board_id + " , " + puzzle_id );
		
		return false;
	}
	
	// do a quick check on the saved position vs our collections manager bounds check
	public void puzzle_bounds_check( Transform puzzle_transform )
	{
		// bounds check, if out of bounds, then delete
		if( puzzle_transform.position.x < State.collections_manager_script.LOAD_MIN_X || puzzle_transform.position.x > State.collections_manager_script.LOAD_MAX_X )
		{
			Destroy( puzzle_transform.gameObject );
			return;
		}
		
		// bounds check, if out of bounds, then delete
		if( puzzle_transform.position.y < State.collections_manager_script.LOAD_MIN_Y || puzzle_transform.position.y > State.collections_manager_script.LOAD_MAX_Y )
		{
			Destroy( puzzle_transform.gameObject );
			return;
		}
		
		// bounds check, if out of bounds, then delete
		if( puzzle_transform.position.z < State.collections_manager_script.LOAD_MIN_Z || puzzle_transform.position.z > State.collections_manager_script.LOAD_MAX_Z )
		{
			Destroy( puzzle_transform.gameObject );
			return;
		}
	}
		
	public void show_popup_fade_in( GameObject popup, ParticleEmitter emitter, string sound_to_play, PuzzleBoard board )
	{
		StartCoroutine( show_popup_fade_in_coroutine( popup, emitter, sound_to_play, board ) );
	}

	private IEnumerator show_popup_fade_in_coroutine( GameObject popup, ParticleEmitter emitter, string sound_to_play, PuzzleBoard board )
	{
		// data check
		if( popup == null )
		{
			Debug.LogError("PuzzleManager: show_popup_fade_in() ---> popup is NULL" );
			yield break;
		}
		
		if( emitter == null )
		{
			Debug.LogError( popup.name + ": ParticleEmitter is NULL" );
			yield break;
		}
		
		// wait for backgrounds to fade in before popup appears.
		yield return new WaitForSeconds( 0.25f );
		
		// A call with an empty sound name skips the sound but keeps the same timing.
		if( sound_to_play != string.Empty )
		{
			State.sound_script.play_character_sfx( sound_to_play );
			State.sound_script.play_menu_sfx( sound_to_play );
		}
		
		// wait before showing popup.
		yield return new WaitForSeconds( 0.25f );
		
		popup.active = true;
		// The material starts fully opaque black before the fade. Each step then sets alpha from 0
		// upward in steps of 0.1. Because the sum is a float, the last step may fall just short of
		// 1.0.
		popup.renderer.material.SetColor("_Color",  new Color( 0.0f, 0.0f, 0.0f, 1.0f ));
		
		// fade in popup
		for( float i = 0.0f; i <= 1.0f; i += 0.1f )
		{
			popup.renderer.material.SetColor("_Color",  new Color( 0.0f, 0.0f, 0.0f, i ));
			yield return new WaitForSeconds( 0.01f );
		}
		
		// turn on our emitters and wait for the y rotation effect to happen
		emitter.gameObject.active = true;
		emitter.emit = true;

		// wait
		yield return new WaitForSeconds( 1.5f );
		emitter.emit = false;
		
		// With the emitter stopped, any open sub puzzle closes, the puzzle screen opens and this
		// board's sub puzzle is shown, all while the popup is still visible.
		PuzzleScreen.close_sub_puzzle ( false );
		State.menus_script.set_screen( ScreenType.Puzzle, true );
		State.puzzle_screen_script.opened_puzzle_screen();
		board.open_sub_puzzle();

		// hide popup
		yield return new WaitForSeconds( 1.0f );
		for( float i = 1.0f; i >= 0.0f; i -= 0.1f )
		{
			popup.renderer.material.SetColor("_Color",  new Color( 0.0f, 0.0f, 0.0f, i ));
			yield return new WaitForSeconds( 0.01f );
		}

		popup.active = false;
		// After five more seconds the popup is switched off again and the emitter object is
		// hidden, so its particles have time to finish.
		yield return new WaitForSeconds( 5.0f );
		popup.active = false;
		emitter.gameObject.active = false;
	}

#endregion
	
#region button up listened
	
	/// <summary>
	/// The touch goes to each board in array order. The first board that claims it stops the
	/// search.
	/// </summary>
	public bool Button_Up( GameObject touched_object )
	{
		for( int board_index = 0; board_index < m_puzzle_boards.Length; ++ board_index )
		{
			if( m_puzzle_boards[board_index].Button_Up( touched_object ) )
			{
				// we found a valid button_up
				return true;
			}
		}
		
		// could not find a match with current touched object
		return false;
	}
	
#endregion

#region helper functions

	// called when the puzzle screen is opened, show's which machines 
	public void update_glow_effects()
	{
		// notify the puzzle boards that it's OK to glow
		for( int board_index = 0; board_index < m_puzzle_boards.Length; ++board_index )
		{
			if( m_puzzle_boards[board_index] == null )
			{
				continue;
			}
			
			GameObject button = m_puzzle_boards[board_index].get_open_button();
			if( button != null && button.transform.parent != null )
			{
				// show glow if board is ready
				button.transform.parent.SendMessage( "enable_glow", m_puzzle_boards[board_index].is_button_glowing(), SendMessageOptions.RequireReceiver );
			}
		}
	}
	
	private void update_unlock_statuses()
	{
		foreach( PuzzleBoard puzzle_board in m_puzzle_boards )
		{
			if( puzzle_board != null )
			{
				puzzle_board.update_unlock_status();
			}
		}
	}
	
	private void on_screen_change_event( ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition )
	{
		// set the state of visible puzzle boards when screen opens
		if( screen_after_change == ScreenType.Puzzle )
		{
			// Glow only changes on entering the puzzle screen and after a piece is scored.
			update_glow_effects();
		}
	}

#endregion
	
#region cheats

	// debug free puzzle piece
	public void SPAWN_PUZZLE_CHEAT()
	{
		// This skips the pull counters and the conditions check in spawn_puzzle_coroutine. The
		// single-piece check still applies.
		if( get_next_puzzle_board() != null )
		{
			spawn_puzzle( get_next_puzzle_board() );
		}
	}
	
	public void SPAWN_RIDE_PUZZLE_CHEAT()
	{
		if( m_puzzle_boards[RIDE_PUZZLE_INDEX].are_conditions_satisfied() && ! m_puzzle_boards[RIDE_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			spawn_puzzle( m_puzzle_boards[RIDE_PUZZLE_INDEX] );
		}		
		else if( m_puzzle_boards[NORTH_A_PUZZLE_INDEX].are_conditions_satisfied() && ! m_puzzle_boards[NORTH_A_PUZZLE_INDEX].is_puzzle_board_complete() )
		{
			spawn_puzzle( m_puzzle_boards[NORTH_A_PUZZLE_INDEX] );
		}
	}
	
	// ignores the puzzle progression
	public void UNLOCK_PUZZLE_SCREEN_CHEAT()
	{
		m_ignore_requirements = true;
		// The flag is persisted and read back in load_status, so it lasts across sessions.
		PlayerPrefs.SetInt("No_Puzzle_Requirements", 1 );
	}
	
#endregion
}
