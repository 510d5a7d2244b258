/*
 * Confirms a dozer-dollar payment that spawns a puzzle piece early on a timed puzzle board.
 * handle_parameter must first receive a PuzzleBoard param, which stores the board and sets the
 * price from the board's timer-skip cost. On yes with enough funds, the board is told it was paid,
 * the cost is spent under a transaction tag, and all popups are dismissed. Without enough funds,
 * this window hides and the insufficient-funds popup opens with this window's display texture. The
 * dozer dollar bar is shown while the window is up and hidden when it hides or is dismissed.
 */
using UnityEngine;

public class PopupWindowPayToSpawnPuzzlePiece : PopupWindowSpendDozerDollarsBase
{
    // references
	[SerializeField] private GameObject m_popup_window_insufficient_dd;
	[SerializeField] private GameObject m_display_area_texture;
	
	// variables
	private PuzzleBoardWithTimer m_puzzle_board;
	
	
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
		
		// The balance is only checked here; the deduction itself happens later in
		// State.spend_dozer_dollars, after the board has already been notified.
		if (State.has_enough_dozer_dollars(m_dozer_dollar_cost))
		{
			m_puzzle_board.paid_to_spawn_puzzle();
			
			// create transaction string | do this before we take the dozer dollars
			string transaction = "";
			if (string.IsNullOrEmpty(m_puzzle_board.get_display_name()))
			{
				Debug.LogError("can't create transaction string");
				transaction = "NULL";
			}
			else
			{
				// Spaces are removed from the display name, so a board named "Big Wheel" gives
				// "SpawnPuzzlePiece::BigWheel".
				transaction = "SpawnPuzzlePiece::" + m_puzzle_board.get_display_name().Replace(" ", 
																					           string.Empty);
			}
			
			State.spend_dozer_dollars(m_dozer_dollar_cost, 
									  transaction);
			
			State.sound_script.play_menu_sfx("tier_upgrade");
			
			// The flag is set before dismiss_all_popup_windows runs, so it is already in place
			// during that dismissal.
			m_show_last_popup_on_dismiss = true;
			if (State.popup_window_manager)
			{
				State.popup_window_manager.dismiss_all_popup_windows();
			}
		}
		else
		{
			// The window hides rather than dismisses, and the insufficient-funds popup opens right
			// after.
			hide();
			show_insufficient_dozer_dollar_popup();
		}
	}
	
	
    protected override void on_dismiss_end ()
    {
        base.on_dismiss_end();

        State.dozer_dollar_resource_bar_script.hide_resource_bar();
    }
	
	
	protected override void on_show_end ()
	{
		base.on_show_end();
		
		State.dozer_dollar_resource_bar_script.show_resource_bar();
	}
	
	
	protected override void on_hide_end ()
	{
		base.on_hide_end();
		
		State.dozer_dollar_resource_bar_script.hide_resource_bar();
	}
	
	
	protected override void handle_parameter (PopupWindowParam param)
	{
		base.handle_parameter (param);
		
		switch (param.get_type())
		{
		case PopupWindowParam.Type.PuzzleBoard:
			if (param.get_object() is PuzzleBoardWithTimer)
			{
				register_puzzle_board(param.get_object() as PuzzleBoardWithTimer);
				// This runs only after register_puzzle_board stored the board. The price becomes
				// the board's m_timer_skip_DD_cost, which button_hit_yes requires to be above
				// zero.
				register_dozer_dollar_cost(m_puzzle_board.m_timer_skip_DD_cost);
			}
			else
			{
				DebugManager.LogError("PuzzleBoard param is not a puzzle board with timer");
			}
			break;
		}
	}
	
	
	// methods
	private void register_puzzle_board (PuzzleBoardWithTimer puzzle_board)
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
			if (m_display_area_texture == null)  // can be != null but still broken
			{
				Debug.LogError(gameObject.name + ": m_display_area_texture is null");
				return;
			}
			
			// create texture param
			Texture texture = UnityHelper.get_texture(m_display_area_texture.gameObject);
			PopupWindowParam texture_param = ScriptableObject.CreateInstance<PopupWindowParam>();
			texture_param.init(PopupWindowParam.Type.DisplayTexture, 
							   texture);
			
			State.popup_window_manager.show_popup_window(m_popup_window_insufficient_dd,
														  new PopupWindowParam[] {texture_param});
			
			// The param is destroyed as soon as show_popup_window returns, so the shown window
			// must read it during that call.
			Destroy(texture_param);
		}
	}
}
