/*
 * Tracks how many times one puzzle piece has been collected on a board and keeps that count in
 * PlayerPrefs under a key built from the board id and piece id. load_puzzle must run before
 * save_puzzle, which refuses to write unloaded data or a count lower than the stored one.
 * increment_collected raises the count at once and, after a delay, flashes the piece's renderer
 * and leaves it hidden. setPuzzle_overlays switches off the glow and shine components, and
 * Button_Up maps a touched object back to this piece.
 */
using System.Collections;
using UnityEngine;

public class PuzzlePiece : MonoBehaviour
{
	[SerializeField] private int m_puzzle_id = 0;					// The ID is how we track which pieces the player gets. Keep this unique within a single puzzle.
	[SerializeField] private string m_display_name = string.Empty;
	[SerializeField] private bool m_is_heavy_piece = false;
	[SerializeField] private bool m_is_ride_piece = false;
	[SerializeField] private GameObject m_my_button = null;
	[SerializeField] private GameObject m_my_prefab = null;			// Prefab with the physics trinket model. 
    [SerializeField] private int m_reward_coins = 0;
    [SerializeField] private int m_reward_xp = 0;
    [SerializeField] private int m_reward_dozer_dollars = 0;
    [SerializeField] private int m_bonus_dozer_dollars_first_time_collected = 0;
    [SerializeField] private GameObject m_question_mark = null;
	
	/// <summary>
	/// Collection count for this piece, filled by load_puzzle; a loaded value above zero also hides
	/// the renderer.
	/// </summary>
	private int m_collected = 0;
	/// <summary>
	/// Set only by load_puzzle; save_puzzle refuses to write until it is true.
	/// </summary>
	private bool m_loaded_puzzle_pieces = false;
	
	public int get_puzzle_id() { return m_puzzle_id; }
	public string get_display_name() { return m_display_name; }
	public bool get_is_heavy_piece() { return m_is_heavy_piece; }
	public bool get_is_ride_piece() { return m_is_ride_piece; }
    public int get_reward_coins() { return m_reward_coins; }
    public int get_reward_xp() { return m_reward_xp; }

    public int get_reward_dozer_dollars()
    {
        int reward = m_reward_dozer_dollars;
        // The first-time bonus applies only while the count is zero. For example, reward 5 and
        // bonus 20 give 25 before any collection and 5 afterwards. Because increment_collected
        // raises the count before its delay, the bonus is gone as soon as collection starts.
        if (get_total_collected() == 0)
        {
            reward += m_bonus_dozer_dollars_first_time_collected;
        }
        return reward;
    }

    public void setPuzzle_overlays(int num_collected)
    {
        GlowPulse sl = this.GetComponent<GlowPulse>();
        LockedShine ls = this.GetComponent<LockedShine>();
        // A missing question mark stops here, before either component is touched.
        if (m_question_mark == null)
        {
            Debug.LogWarning( gameObject + " is missing m_question_mark" );
            return;
        }
        // Both branches switch off the glow and shine components; only reaching num_collected also
        // hides the question mark. With num_collected 1 and a count of 0, the question mark stays
        // visible.
        if(m_collected >= num_collected)
        {
            if(ls != null)
                ls.enabled = false;
            if(sl != null)
                sl.enabled = false;
            m_question_mark.SetActive(false);
        }
        else
        {
            if(sl != null)
                sl.enabled = false;
            if(ls != null)
                ls.enabled = false;
        }
    }
	
	/// <summary>
	/// Save the player's progress.
	/// </summary>
	/// <param name="board_id">Board id.</param>
	public void save_puzzle(int board_id)
	{
		if(!m_loaded_puzzle_pieces)
		{
			Debug.LogError( "PuzzlePiece[" + m_display_name + "]: attempting to save unloaded data" );	// Usually due to not calling load_puzzle() before attempting to call this
			return;
		}
		
		// A negative in-memory count is logged and clamped to zero before it is compared with the
		// stored value.
		if (m_collected < 0)
		{
			Debug.LogError( "Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> m_collected = " + m_collected );
			m_collected = 0;
		}
		// The key looks like "Puzzle_2_5" for board 2 and piece 5; an absent key reads as 0.
		int current_save_state = PlayerPrefs.GetInt( "Puzzle_" + board_id + "_" + m_puzzle_id, 0 );
		
		if (current_save_state < 0)
		{
			Debug.LogError( "Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> PlayerPref = " + current_save_state );
			current_save_state = 0;
		}
		// Saved progress never moves backwards. With a stored 3 and an in-memory 2, this logs and
		// returns without writing; an equal count rewrites the same value.
		if(m_collected < current_save_state)
		{
			Debug.LogError( "Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + "): tried to save progress lower then the PlayerPref" );
			return;
		}
		
		PlayerPrefs.SetInt( "Puzzle_" + board_id + "_" + m_puzzle_id, m_collected );
	}
	
	/// <summary>
	/// Load the player's progress.
	/// </summary>
	/// <returns>The puzzle.</returns>
	/// <param name="board_id">Board id.</param>
	public int load_puzzle(int board_id)
	{
		// A negative board id falls back to board 0, so that board's key is read instead.
		if(board_id < 0)
		{
			Debug.LogError( "Puzzle[" + m_puzzle_id + "] (" + gameObject.name + ") ---> board_id = " + board_id );
			board_id = 0;
		}
		m_collected = PlayerPrefs.GetInt( "Puzzle_" + board_id + "_" + m_puzzle_id, 0 );
		if (m_collected < 0)
		{
			Debug.LogError( "Puzzle[" + board_id + "][" + m_puzzle_id + "] (" + gameObject.name + ") ---> m_collected = " + m_collected );
			m_collected = 0;
		}
		else if (m_collected > 0)
		{
			// Pieces already collected start with their renderer hidden.
			renderer.enabled = false;
		}
		m_loaded_puzzle_pieces = true;
		
		return m_collected;
	}

	public void increment_collected()
	{
		StartCoroutine( increment_collected_coroutine() );
	}
	
	private IEnumerator increment_collected_coroutine()
	{
		// The count rises before the 2.7-second wait, so get_total_collected reflects the
		// collection immediately and only the flashing is delayed.
		m_collected++;
		
		yield return new WaitForSeconds(2.7f);
		
		collected_prize_effect_flashing();
	}

	public GameObject get_prefab() { return m_my_prefab; }

    public int get_total_collected()
    {
        return m_collected;
    }

    public void collected_prize_effect_flashing()
    {
        StartCoroutine( collected_prize_effect_flashing_coroutine() );
    }

    private IEnumerator collected_prize_effect_flashing_coroutine()
    {
        // Resets the material colour to opaque white before the blinking starts.
        gameObject.renderer.material.SetColor( "_Color", new Color( 1.0f,1.0f,1.0f,1f ) );
                
        // Runs 28 steps of 0.1 seconds each, about 2.8 seconds in total. Even steps show the
        // renderer and odd steps hide it, giving 14 on/off cycles.
        for( int i=0; i<28; i++ )
        {
            if( i % 2 != 0 )
            {
                renderer.enabled = false;
            }
            else
            {
                renderer.enabled = true;
            }

            yield return new WaitForSeconds(.1f);
        }
        // The piece always ends hidden, matching what load_puzzle does for collected pieces.
        renderer.enabled = false;
    }

	/// <summary>
	/// Returns this piece when the touched object is its button or a direct child of that button;
	/// deeper descendants and anything else return null.
	/// </summary>
	public PuzzlePiece Button_Up( GameObject touched_object, int puzzle_board )
	{
		if ( touched_object == m_my_button)
		{
			return this;
		}
		
		foreach ( Transform child in m_my_button.transform )
		{
			if ( touched_object == child.gameObject )
			{
				return this;
			}
		}
		
		return null;
	}
}
