using UnityEngine;

// A sub Puzzle board that handles counting down a timer
// When it reaches 0, the Puzzle goes active, spawning a prize game inside it

// This class will automatically attach a PuzzleTimer component to the object that has this PuzzleBoard attached
public class PuzzleBoardWithTimer : PuzzleBoardLockedByDozerDollars
{
	public int m_timer_skip_DD_cost;
	
	// each board will have a timer attached
	private PuzzleTimer m_timer = null;
	
	public override void Awake()
	{
		base.Awake();
	
		// This runs after base.Awake so the wake target is already resolved before the timer is
		// set up.
		init_timer();
	}
	
	public override void init()
	{
		base.init();
		
		update_timer_status();
	}
	
	private void init_timer()
	{
		m_timer = GetComponent< PuzzleTimer >();
		
		if( !m_timer )
		{
			Debug.LogError( gameObject.name + ": PuzzleBoard has no Timer to attach to" );
			
			return;
		}
	
		m_timer.init();
	}
	
	//------------------------------------------------
	// PuzzleTimer functions
	// pass calls to its components

	public PuzzleTimer TimerComponent
	{
		get { return m_timer; }
	}

	public void save_timer()
	{
		if( m_timer )
		{
			m_timer.save_timer();
		}
		else
		{
			Debug.LogError( "m_timer is null" );
		}
	}
	
	public void update_timer_text()
	{
		if( m_timer )
		{
			m_timer.update_timer_text();
		}
	}
	
	public void paid_to_spawn_puzzle()
	{
		if( m_timer )
		{
			m_timer.skip_timer();
		}
		else
		{
			Debug.LogError( "m_timer is null" );
		}
	}
	
	public void reset_timer()
	{
		// There is no null check here, so a board without a PuzzleTimer throws when this is called
		// or woken.
		m_timer.reset_timer();
	}

	public override void on_wake_up( )
	{
		// The prize game spawns first, then the timer restarts its countdown.
		State.puzzle_manager_script.spawn_puzzle( this );
		reset_timer();
	}

	// in case we changed from between the finished state and unfinished state
	// the timer should start/stop appropriately
	public void update_timer_status( )
	{
		if( !m_timer )
		{
			Debug.LogError( "m_timer is null" );
			return;
		}
	
		// don't run the timer if it's still locked
		if( !are_conditions_satisfied() )
		{
			// A locked board leaves the timer in whatever state it already has.
			return;
		}
	
		if( is_puzzle_board_complete( ) )
		{
			m_timer.set_timer_active( false );
		}
		else
		if( State.puzzle_manager_script && State.puzzle_manager_script.is_puzzle_piece_spawned() )
		{
			// While the manager reports a spawned piece, this timer stays paused so it does not
			// spawn another.
			m_timer.set_timer_active( false );
		}
		else
		{
			m_timer.set_timer_active( true );
		}
	}
}
