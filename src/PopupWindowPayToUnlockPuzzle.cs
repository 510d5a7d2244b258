/*
 * Confirms a dozer-dollar payment that unlocks a puzzle board locked behind dozer dollars. The
 * board arrives through a PuzzleBoard param in handle_parameter. The price is m_dozer_dollar_cost,
 * which this class never sets itself, and button_hit_yes refuses to act while it is zero or less.
 * On yes with enough funds, the board is unlocked, the cost is spent under an "UnlockPuzzle::"
 * tag, and every popup is dismissed. Otherwise this window hides and the insufficient-funds popup
 * opens with no params.
 */
using UnityEngine;

public class PopupWindowPayToUnlockPuzzle : PopupWindowSpendDozerDollarsBase
{
    // references
	[SerializeField] private GameObject m_popup_window_insufficient_dd;
	
	// variables
	private PuzzleBoardLockedByDozerDollars m_puzzle_board;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	
	protected override void button_hit_yes ()
	{
		if (m_puzzle_board == null)  // can be != null but still broken
		{
			Debug.LogError("m_puzzle_board is null");
			return;
		}
		
		if (m_dozer_dollar_cost <= 0)
		{
			Debug.LogError("m_dozer_dollar_cost <= 0");
			return;
		}
		
		if (State.has_enough_dozer_dollars(m_dozer_dollar_cost))
		{
			// The board is unlocked before the dollars are spent; both happen only after the
			// balance check has passed.
			m_puzzle_board.paid_to_unlock_puzzle_board();
			
			// create transaction string | do this before we take the dozer dollars
			string transaction = "";
			if (string.IsNullOrEmpty(m_puzzle_board.get_display_name()))
			{
				Debug.LogError("can't create transaction string");
				transaction = "NULL";
			}
			else
			{
				// Spaces are stripped, so a board named "Old Mill" gives "UnlockPuzzle::OldMill".
				transaction = "UnlockPuzzle::" + m_puzzle_board.get_display_name().Replace(" ",
																					       string.Empty);
			}
			
			State.spend_dozer_dollars(m_dozer_dollar_cost, 
									  transaction);
			
			State.sound_script.play_menu_sfx("tier_upgrade");
			
			State.popup_window_manager.dismiss_all_popup_windows();
		}
		else
		{
			hide();
			show_insufficient_dozer_dollar_popup();
		}
	}
	
	
    protected override void on_dismiss_end ()
    {
        base.on_dismiss_end();

        State.dozer_dollar_resource_bar_script.hide_resource_bar();
    }
	
	
	/// <summary>
	/// The resource bar follows the window: it is shown at show end and hidden at hide end and at
	/// dismiss end.
	/// </summary>
	protected override void on_show_end ()
	{
		State.dozer_dollar_resource_bar_script.show_resource_bar();
	}
	
	
	protected override void on_hide_end ()
	{
		State.dozer_dollar_resource_bar_script.hide_resource_bar();
	}
	
	
	protected override void handle_parameter (PopupWindowParam param)
	{
		base.handle_parameter (param);
		
		switch (param.get_type())
		{
		case PopupWindowParam.Type.PuzzleBoard:
			if (param.get_object() is PuzzleBoardLockedByDozerDollars)
			{
				register_puzzle_board(param.get_object() as PuzzleBoardLockedByDozerDollars);
			}
			else
			{
				DebugManager.LogError("PuzzleBoard param is not a puzzle board locked by dozer dollars");
			}
			break;
		}
	}
	
	
	// methods
	private void register_puzzle_board (PuzzleBoardLockedByDozerDollars puzzle_board)
	{
		if (puzzle_board == null)  // can be != null but still broken
		{
			Debug.LogError("puzzle_board is null");
			return;
		}
		
		m_puzzle_board = puzzle_board;
	}
	
	
	private void show_insufficient_dozer_dollar_popup ()
	{
		if (State.popup_window_manager)
		{
			State.popup_window_manager.show_popup_window(m_popup_window_insufficient_dd);
		}
	}
}
