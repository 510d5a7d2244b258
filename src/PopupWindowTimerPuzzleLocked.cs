/*
 * Tells the player a timed puzzle is locked and offers to pay to unlock it. The PuzzleBoard param
 * supplies the locked board. Yes hides this window and opens pay_to_unlock_popup with that same
 * board as its PuzzleBoard param; no dismisses the window.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleLocked : PopupWindowTimerPuzzleBase
{
    // references
	[SerializeField] private GameObject pay_to_unlock_popup;
	
	// variables
	private PuzzleBoardLockedByDozerDollars m_puzzle_board;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	
	protected override void button_hit_yes ()
	{
		hide();
		show_pay_to_unlock_popup();
	}
	
	
	protected override void button_hit_no ()
	{
		dismiss();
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
		// A null board is logged but still stored, which replaces any earlier board.
		// show_pay_to_unlock_popup checks for null again before using it.
		if (puzzle_board == null)  // can be != null but still broken
		{
			Debug.LogError("puzzle_board is null");
		}
		
		m_puzzle_board = puzzle_board;
	}
	
	
	private void show_pay_to_unlock_popup ()
	{
		if (m_puzzle_board == null)  // can be != null but still broken
		{
			Debug.LogError("m_puzzle_board is null");
			return;
		}
		
		// show popup window
		if (State.popup_window_manager)
		{
			// create puzzle board param
			PopupWindowParam puzzle_board_param = ScriptableObject.CreateInstance<PopupWindowParam>();
			puzzle_board_param.init(PopupWindowParam.Type.PuzzleBoard,
									m_puzzle_board);
			
			// The param is destroyed right after show_popup_window returns, so the pay-to-unlock
			// popup must take the board during that call.
			State.popup_window_manager.show_popup_window(pay_to_unlock_popup,
														  new PopupWindowParam[] {puzzle_board_param});
			
			// destroy param
			Destroy(puzzle_board_param);
		}
	}
}
