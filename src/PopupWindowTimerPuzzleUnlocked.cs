/*
 * Shows an unlocked timed puzzle: its percent complete, a live countdown, and either a spawn-now
 * option or a plain OK button. register_puzzle_board stores the board, subscribes update_timer to
 * the timer's text event, and fills in the percent text; on_dismiss_end removes that subscription.
 * update_spawn_now_ui chooses which controls are visible from can_spawn_more_pieces and runs both
 * on register and at every show end. Yes hides the window and opens the pay-to-spawn popup with
 * the board and the display texture. Open-puzzle hides the window and opens the sub-puzzle; no and
 * OK dismiss it.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleUnlocked : PopupWindowTimerPuzzleBase
{
    // references
	[SerializeField] private GameObject m_open_puzzle_button;
	[SerializeField] private GameObject m_timer_parent_gameobject;
	[SerializeField] private GameObject m_spawn_now_button_setup_parent_gameobject;
	[SerializeField] private GameObject m_ok_button;
	[SerializeField] private TextMesh   m_percent_complete_textmesh;
	[SerializeField] private TextMesh   m_timer_textmesh;
	[SerializeField] private GameObject m_display_area_texture;
	[SerializeField] private GameObject m_popup_window_pay_to_spawn_puzzle;
	
	// variables
	private PuzzleBoardWithTimer m_puzzle_board;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	
	public override bool button_up_popup_window (GameObject touched_object)
	{
		// The base class tests its own buttons first, and only if it declines are the open-puzzle
		// and OK buttons checked. The method returns false when nothing matched.
		if (base.button_up_popup_window(touched_object))
		{
			return true;
		}
		else if (touched_object == m_open_puzzle_button)
		{
			button_hit_open_puzzle();
			return true;
		}
		else if (touched_object == m_ok_button)
		{
			button_hit_ok();
			return true;
		}
		
		return false;
	}
	
	
	protected override void button_hit_yes ()
	{
		hide();
		show_pay_to_spawn_puzzle_popup();
	}
	
	
	protected override void button_hit_no ()
	{
		dismiss();
	}
	
	
	protected void button_hit_ok ()
	{
		dismiss();
	}
	
	
	protected void button_hit_open_puzzle ()
	{
		if (m_puzzle_board == null)  // can be != null but still broken
		{
			Debug.LogError("m_puzzle_board is null");
			return;
		}
		
		hide();
		m_puzzle_board.open_sub_puzzle();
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
			}
			else
			{
				DebugManager.LogError("PuzzleBoard param is not a puzzle board with timer");
			}
			break;
		}
	}
	
	
    protected override void on_dismiss_end ()
    {
        if (m_puzzle_board)
		{
			PuzzleTimer timer_component = m_puzzle_board.TimerComponent;
			if (timer_component != null)
			{
				// Removes the handler added in register_puzzle_board, so the timer stops writing
				// into this window's text mesh once it is dismissed.
				timer_component.on_timer_text_update_event -= update_timer;
			}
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
		
		PuzzleTimer timer_component = m_puzzle_board.TimerComponent;
		if (timer_component != null)
		{
			timer_component.on_timer_text_update_event += update_timer;
			// Asks the timer to produce its text straight away, so the countdown can appear before
			// the next timer update.
			timer_component.update_timer_text();
		}
		
		// register on the percent complete and timer 
		if (m_percent_complete_textmesh)
		{
			// For example, a board reporting 40 gives "40%".
			m_percent_complete_textmesh.text = m_puzzle_board.get_percent_complete().ToString() + "%";
		}
		
		update_spawn_now_ui();
	}
	
	
	protected override void on_show_end ()
	{
		// This runs again each time the window finishes showing, so the controls are refreshed
		// when it returns after being hidden, such as after the pay-to-spawn popup.
		update_spawn_now_ui();
	}
	
	
	public void update_spawn_now_ui ()
	{
		if (m_puzzle_board == null)
		{
			return;  // can be != null but still broken
		}
		
		// Exactly one set of controls is active: the timer and spawn-now controls while more
		// pieces can spawn, otherwise only the OK button.
		if (m_puzzle_board.can_spawn_more_pieces())
		{
			m_timer_parent_gameobject				.SetActiveRecursively(true);
			m_spawn_now_button_setup_parent_gameobject.SetActiveRecursively(true);
			
			m_ok_button.SetActiveRecursively(false);
		}
		else
		{
			m_timer_parent_gameobject				.SetActiveRecursively(false);
			m_spawn_now_button_setup_parent_gameobject.SetActiveRecursively(false);
			
			m_ok_button.SetActiveRecursively(true);
		}
	}
	
	
	public void update_timer (string time)
	{
		if (m_timer_textmesh == null)  // can be != null but still broken
		{
			return;
		}
		
		m_timer_textmesh.text = time;
	}
	
	
	private void show_pay_to_spawn_puzzle_popup ()
	{
		if (m_puzzle_board == null)
		{
			Debug.LogError("m_puzzle_board is null");
			return;
		}
		
		if (m_display_area_texture == null)  // can be != null but still broken
		{
			Debug.LogError("m_display_area_texture is null");
			return;
		}
		
		if (State.popup_window_manager)
		{
			// create puzzle board param
			PopupWindowParam puzzle_board_param = ScriptableObject.CreateInstance<PopupWindowParam>();
			puzzle_board_param.init(PopupWindowParam.Type.PuzzleBoard, 					
										    m_puzzle_board);
			
			// create texture param
			Texture texture = UnityHelper.get_texture(m_display_area_texture.gameObject);
			PopupWindowParam texture_param = ScriptableObject.CreateInstance<PopupWindowParam>();
			texture_param.init(PopupWindowParam.Type.DisplayTexture, 
							   texture);
			
			// Both params are destroyed right after show_popup_window returns, so the pay-to-spawn
			// popup must take the board and texture during that call.
			State.popup_window_manager.show_popup_window(m_popup_window_pay_to_spawn_puzzle,
														  new PopupWindowParam[] {puzzle_board_param, 
														  					   texture_param});
			// destroy param
			Destroy(puzzle_board_param);
			Destroy(texture_param);
		}
	}
}
