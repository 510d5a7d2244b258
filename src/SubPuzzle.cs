using UnityEngine;

public class SubPuzzle : MonoBehaviour
{
	/// <summary>
	/// Opening animation lasts about 0.15 seconds regardless of frame rate.
	/// </summary>
	private float m_total_travel_duration = 0.15f; //time in seconds
	private Vector3 m_starting_scale = new Vector3(0.2f, 0.2f, 0.1f);
	
	private float m_starting_distance_to_center_x = 0;
	private float m_starting_distance_to_center_y;
	private float m_original_scale_to_add_x = 0;
	private float m_original_scale_to_add_y;
	
	private bool m_is_open = false;
	private bool m_opening_puzzle;
	private Vector3 m_original_scale;	
	
	public GameObject m_background_blocker = null;
	
	public void Start()
	{
		m_original_scale = transform.localScale;
	}
	
	public void Open_Sub_Puzzle( Vector3 starting_position, PuzzleBoard puzzle_board )
	{
		if (State.popup_window_manager)
		{
			State.popup_window_manager.dismiss_all_popup_windows();
		}
		
		// A second open while animating or while another sub puzzle is open is ignored, though
		// popups are still dismissed.
		if( m_opening_puzzle )
		{
			return;
		}
		if( PuzzleScreen.get_is_sub_puzzle_open() )
		{
			return;
		}
		
		PuzzleScreen.set_is_puzzle_open(true);
		PuzzleScreen.set_puzzle_board_opened(puzzle_board);
		
		m_opening_puzzle = true;
		
		transform.position = starting_position;
		transform.localScale = m_starting_scale;
		
		// Distances are measured to local origin and scale 1, so the animation assumes the parent
		// places the open puzzle at (0,0) with unit scale.
		m_starting_distance_to_center_x = 0 - transform.localPosition.x;
		m_starting_distance_to_center_y = 0 - transform.localPosition.y;
		m_original_scale_to_add_x = 1 - transform.localScale.x;
		m_original_scale_to_add_y = 1 - transform.localScale.y;
	}
	
	public void Finish_Opening_Subpuzzle()
	{
		m_opening_puzzle = false;
		
		transform.localPosition = new Vector3(0.0f,0.0f,+0.7f);
		transform.localScale = m_original_scale;
		show_background_blocker(true);
	}
	
	public void Close_Sub_Puzzle()
	{
		if (State.popup_window_manager)
		{
			State.popup_window_manager.dismiss_all_popup_windows();
		}
		
		PuzzleScreen.set_is_puzzle_open(false);
		m_opening_puzzle = false;
		
		// Closing parks the sub puzzle at y -2 instead of disabling it.
		TransformUtil.set_y_pos( transform, -2f );
		transform.localScale = m_original_scale;
		show_background_blocker( false );
	}
	
	public void Update()
	{
		if( m_opening_puzzle )
		{
			float frame_time = Time.deltaTime;
			// Each frame moves distance*deltaTime/duration, so the total travel spreads evenly
			// over the duration.
			float iterations_in_duration = (m_total_travel_duration / frame_time);
			
			float movement_to_add_x = m_starting_distance_to_center_x / iterations_in_duration;
			float movement_to_add_y = m_starting_distance_to_center_y / iterations_in_duration;
			TransformUtil.translate( transform, movement_to_add_x, movement_to_add_y, 0 );

			float scale_to_add_x = m_original_scale_to_add_x / iterations_in_duration;
			float scale_to_add_y = m_original_scale_to_add_y / iterations_in_duration;
			transform.localScale = transform.localScale + new Vector3( scale_to_add_x, scale_to_add_y,0 );
			
			//If we've passed this threshold, we've hit our desired x-position. But also check scale. 
			if(m_starting_distance_to_center_x > 0)
			{
				if( transform.localPosition.x >= 0 )
				{
					//If we've passed this threshold, we've hit our desired x-position
					Finish_Opening_Subpuzzle();
					return;
				}
			}
			if(m_starting_distance_to_center_x < 0)
			{
				if( transform.localPosition.x <= 0 )
				{
					//If we've passed this threshold, we've hit our desired x-position
					Finish_Opening_Subpuzzle();
					return;
				}
			}
			if(m_starting_distance_to_center_y > 0)
			{
				if( transform.localPosition.y >= 0 )
				{
					//If we've passed this threshold, we've hit our desired y-position
					Finish_Opening_Subpuzzle();
					return;
				}
			}
			if(m_starting_distance_to_center_y < 0)
			{
				if( transform.localPosition.y <= 0 )
				{
					//If we've passed this threshold, we've hit our desired y-position
					Finish_Opening_Subpuzzle();
					return;
				}
			}

			// Scale finishes only when it reaches 1; if the original scale differs from 1 the snap
			// jumps to it.
			if( transform.localScale.x >= 1f )
			{
				//If we've passed this threshold, we've hit our desired x-scale
				Finish_Opening_Subpuzzle();
			}
			else if( transform.localScale.y >= 1f )
			{
				//If we've passed this threshold, we've hit our desired y-scale
				Finish_Opening_Subpuzzle();
			}
		}
	}
		
	public void show_background_blocker( bool show )
	{
		m_background_blocker.SetActive( show );
	}
	
	public bool get_is_open()
	{
		return m_is_open;
	}
	
	public void set_is_open( bool flag )
	{
		m_is_open = flag;
	}
}
