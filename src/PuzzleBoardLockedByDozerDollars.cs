using UnityEngine;

// A puzzle board that has a set of unlock conditions
// Which are satisfied by paying dozer dollars to a bunny
// Once the board is unlocked (by meeting conditions and paying those costs)
// Then the board is able to generate prizes inside it

// This board can also show a popup when it's active, allowing players to learn more about
// the mini app that it leads to
public class PuzzleBoardLockedByDozerDollars : PuzzleBoard
{
	// This puzzle can wake up a subsequent puzzle when it's complete
	// If we need this to wake up multiple puzzles, we can write another script
	// But its cheaper/simpler just to write one reference like this
	[SerializeField]
	private PuzzleBoardLockedByDozerDollars m_puzzle_to_wake_upon_unlock;
	
	public virtual void Awake()
	{
		// if there is no other puzzle board to wake upon unlock, then this puzzle is it!
		if( m_puzzle_to_wake_upon_unlock == null )
		{
			// With no target, unlocking wakes this board itself, so a subclass's on_wake_up runs
			// on its own board.
			m_puzzle_to_wake_upon_unlock = this;
		}
	}
	
	// Player taps the puzzle board to open the sub puzzle
	// This board will show a popup window (for locked or unlocked states) before opening the actual puzzle
	public override void button_up_open_puzzle( )
	{
		if( !State.popup_window_manager )
		{
			return;
		}

		// use lock popup window to take action when locked
		// else use unlocked popup window to take action when unlocked
		GameObject popup_window_to_show = null;
		
		// These three params live only for this call. They are destroyed right after show_popup,
		// so the popup must take what it needs from them while it is being shown.
		PopupWindowParam param_puzzle_info = ScriptableObject.CreateInstance< PopupWindowParam >();
		PopupWindowParam param_internal = ScriptableObject.CreateInstance< PopupWindowParam >();
		PopupWindowParam param_external = ScriptableObject.CreateInstance< PopupWindowParam >();
		
		param_puzzle_info.init( PopupWindowParam.Type.PuzzleBoard, this );
		param_external.init( PopupWindowParam.Type.ExternalUrl, get_external_url() );
		param_internal.init( PopupWindowParam.Type.InternalUrl, get_internal_url() );

		// A puzzle board can have an upgrade unlock state
		// This lets us decide which popup window to show
		if( are_conditions_satisfied() )
		{
			// Unlocked or locked is decided here, fresh on every tap, from the current conditions.
			popup_window_to_show = m_popup_window_puzzle_unlocked;
		}
		else
		{
			popup_window_to_show = m_popup_window_puzzle_locked;
		}

		State.popup_window_manager.show_popup_window(
			popup_window_to_show,
			param_puzzle_info,
			param_external,
			param_internal );

		// clean up memory
		Destroy( param_puzzle_info );
		// Destroy is deferred to the end of the frame, so the popup still sees valid params during
		// show_popup.
		Destroy( param_internal );
		Destroy( param_external );
	}
	
	// player taps to unlock this puzzle
	// pays dozer dollars to satisfy unlock conditions via bunny
	public void paid_to_unlock_puzzle_board()
	{		
		// Every entry must be an UnlockConditionDozerDollars, or this foreach cast throws.
		foreach( UnlockConditionDozerDollars unlock_condition in m_unlock_conditions )
		{
			unlock_condition.paid_dozer_dollars();
		}
	
		// wake up the next puzzle (if there is one)
		if( State.puzzle_manager_script && m_puzzle_to_wake_upon_unlock )
		{
			// Waking happens before update_unlock_status and open_sub_puzzle, and only when a
			// puzzle manager exists. A subclass's on_wake_up may rely on that manager.
			m_puzzle_to_wake_upon_unlock.on_wake_up();
		}	

		update_unlock_status();
		open_sub_puzzle();
	}
	
	public override void close_sub_puzzle(bool show_popup)
	{
		base.close_sub_puzzle(show_popup);
	
		// exit quietly
		if( !show_popup )
		{
			return;
		}
	
		// Closing with show_popup reopens the board's popup, which reflects the state after the
		// close.
		button_up_open_puzzle();
	}
	
	// for releasing mobile app
	public string get_internal_url()
	{
		string return_url = string.Empty;
	
		// Off mobile this returns an empty string without logging an error.
		if( Platforms.platform != Platform.MobileIos && Platforms.platform != Platform.MobileAndroid )
		{
			return return_url;
		}
		
		if( m_puzzle_board_id == PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX )
		{
			return_url = URLData.HorseFrenzyInternalURL;
		}
		else if( m_puzzle_board_id == PuzzleManager.PRIZE_CLAW_PUZZLE_INDEX )
		{
			return_url = URLData.PrizeClawInternalURL;
		}
		else if( m_puzzle_board_id == PuzzleManager.PAPLINKO_PUZZLE_INDEX || m_puzzle_board_id == PuzzleManager.NORTH_A_PUZZLE_INDEX )
		{
			// NORTH_A shares the Paplinko links; get_external_url must stay in step with this.
			return_url = URLData.PaplinkoInternalURL;
		}
		else
		{	
			Debug.LogError( "no internal url setup for puzzle board" );
		}
	
		return return_url;
	}
	
	public string get_external_url()
	{
		string return_url = string.Empty;
	
		if( m_puzzle_board_id == PuzzleManager.HORSE_FRENZY_PUZZLE_INDEX )
		{
			return_url = URLData.get_app_url( URLData.AppType.HorseFrenzy );
		}
		else if( m_puzzle_board_id == PuzzleManager.PRIZE_CLAW_PUZZLE_INDEX )
		{
			return_url = URLData.get_app_url( URLData.AppType.PrizeClaw );
		}
		else if( m_puzzle_board_id == PuzzleManager.PAPLINKO_PUZZLE_INDEX || m_puzzle_board_id == PuzzleManager.NORTH_A_PUZZLE_INDEX )
		{
			return_url = URLData.get_app_url( URLData.AppType.Paplinko );
		}
		else
		{	
			// An unmapped board id logs an error and yields an empty url rather than throwing.
			Debug.LogError( "no external url setup for puzzle board" );
		}
	
		return return_url;
	}

	// a puzzle can wake up another one upon unlocking
	public virtual void on_wake_up( )
	{
	}
}
