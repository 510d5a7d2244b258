/*
 * Tracks one puzzle board: its pieces' saved collection counts, the completion percentage, rewards
 * for scoring pieces and finishing the board, and whether it is unlocked. init must run once
 * first; it loads saved data, derives the lowest count, total and percentage, then caches the
 * Prerequisite and UnlockCondition components and pushes the unlock state to callbacks. Touches
 * reach it through Button_Up, which opens or closes the sub-puzzle, shows a popup for a touched
 * piece, or runs listed button callbacks. score_piece updates the same cached counts and display
 * after each collected piece.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleBoard : MonoBehaviour 
{
	#region Member Variables
	#region Prefabs
	[SerializeField] protected GameObject m_my_button_open;//puzzle
	/// <summary>
	/// Saved flags read by is_button_glowing: the first marks an open-button click at any time, the
	/// second one made while unlocked; both are written in set_glow_flags.
	/// </summary>
	protected bool m_first_time_click_open_subpuzzle_button;
	protected bool m_first_time_click_after_unlock_open_subpuzzle_button;
	[SerializeField] protected GameObject m_my_button_close;
	[SerializeField] private GameObject m_reward_text;
	[SerializeField] private GameObject m_pulsating_arrow;
	[SerializeField] private TextMesh m_completion_text;
	[SerializeField] private SubPuzzle m_sub_puzzle;
	[SerializeField] private int m_count_modifier;
	[SerializeField] private bool m_spawns_ride_pieces;
	public int m_xp_reward;
	public int m_coin_reward;
	public int m_dozer_dollar_reward;
	#endregion
	/// <summary>
	/// Truncated whole percent from update_percent_complete, capped at 100;
	/// is_puzzle_board_complete tests it for exactly 100.
	/// </summary>
	private int m_percent_complete;
	public int m_puzzle_board_id;
	/// <summary>
	/// Sum of collected counts across all pieces, refreshed together with the percentage.
	/// </summary>
	private int m_num_of_puzzles_collected;
	/// <summary>
	/// Smallest collected count among pieces; at 1 or more every piece has been collected at least
	/// once.
	/// </summary>
	private int m_lowest_num_collected;
	/// <summary>
	/// Guards load against running a second time.
	/// </summary>
	private bool m_loaded_puzzle_pieces;
	#region PopupWindow
	[SerializeField] protected GameObject m_popup_window_puzzle_locked;
	[SerializeField] protected GameObject m_popup_window_puzzle_unlocked;
	[SerializeField] protected GameObject m_popup_window_piece_collected;
	[SerializeField] protected GameObject m_popup_window_piece_uncollected;
	#endregion
	#region Unlocking
	[SerializeField] private ButtonCallback[] m_button_callbacks;
	[SerializeField] protected int m_dozer_dollar_unlock_cost;
	[SerializeField] public PuzzleScreen m_puzzle_screen;//null if command center
	[SerializeField] private PuzzleUnlockCallback[] m_unlock_callbacks;
	#endregion
	/// <summary>
	/// When false, the percentage text is not shown and the sub-puzzle never opens or closes from
	/// this board.
	/// </summary>
	[SerializeField] private bool m_i_have_a_button = true;
	[SerializeField] private string m_display_name = string.Empty;
	public List<PuzzlePiece> m_puzzle_pieces = new List<PuzzlePiece>();
	/// <summary>
	/// Times each piece can be collected toward 100 percent; the full board is the piece count
	/// times this.
	/// </summary>
	[SerializeField] private int m_max_tiers = 1;
	/// <summary>
	/// Both lists stay empty until init fills them from this GameObject's components;
	/// are_conditions_satisfied reads them.
	/// </summary>
	private List<Component> m_prerequisites = new List<Component>();
	protected List<Component> m_unlock_conditions = new List<Component>();
	/// <summary>
	/// Scrolling border index switched with the unlock state; a negative value leaves borders
	/// untouched.
	/// </summary>
	[SerializeField] public int m_scrolling_border_to_enable = -1;

	/// <summary>
	/// Order matters: saved counts must load before the lowest count, overlays and percentage are
	/// derived, and the version patch and reward text check read that fresh percentage.
	/// </summary>
	public virtual void init() //====================================================
	{
		load();
		update_lowest_num_collected();
		update_puzzle_overlays();
		update_percent_complete();
		display_percent_complete();
		if (sGame.is_new_version())
			version_patch();
		if (is_puzzle_board_complete() && m_reward_text)
		{
			m_reward_text.SetActiveRecursively(false);
		}
		// Cache the components to be checked later.
		m_prerequisites = new List<Component>(GetComponents<Prerequisite>());
		m_unlock_conditions = new List<Component>(GetComponents<UnlockCondition>());
		// Runs last, after the condition lists are cached, so callbacks receive the real unlock
		// result.
		update_unlock_status();
	}
	#endregion

	#region Basic Information Funcs
	public int get_count_modifier()
	{
		return m_count_modifier;
	}
	
	public int get_percent_complete()
	{
		return m_percent_complete;
	}
	
	public bool is_puzzle_board_complete()
	{
		return (get_percent_complete() == 100);	
	}
	
	public int get_number_of_puzzles_collected()
	{
		return m_num_of_puzzles_collected;
	}
	
	public string get_display_name()
	{
		return m_display_name;
	}
	
	/// <summary>
	/// Picks the first never-collected piece not already lying on the field, matching spawned
	/// trinkets by board id and piece id; returns null when the board is complete or every
	/// uncollected piece is spawned. Ride-piece boards use the random least-collected pick instead.
	/// </summary>
	public PuzzlePiece get_next_puzzle_piece()
	{
		if (is_puzzle_board_complete())
		{
			return null;
		}
		if (spawns_ride_pieces())
		{
			return get_next_piece_random_not_collected();
		}
		List<GameObject> spawned_puzzle_pieces = State.puzzle_manager_script.get_all_spawned_puzzle_pieces();
		List<PuzzleTrinket> puzzle_trinkets = new List<PuzzleTrinket>();
		
		foreach(GameObject puzzle_piece_object in spawned_puzzle_pieces)
		{
			if (puzzle_piece_object)
			{
				PuzzleTrinket this_trinket = puzzle_piece_object.GetComponent<PuzzleTrinket>();
				if (this_trinket)
				{
					puzzle_trinkets.Add(this_trinket);
				}
			}
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() == 0)
			{
				bool is_spawned = false;
				foreach(PuzzleTrinket trinket in puzzle_trinkets)
				{
					if (trinket.m_board_id == m_puzzle_board_id && trinket.m_puzzle_id == m_puzzle_pieces[i].get_puzzle_id())
					{
						is_spawned = true;
					}
				}
				
				if (!is_spawned)
				{
					return m_puzzle_pieces[i];
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Scans every spawned object carrying a PuzzleTrinket and reports whether one has this board's
	/// id and the given piece id.
	/// </summary>
	public bool is_piece_on_field(int piece_id)
	{
		List<GameObject> spawned_puzzle_pieces = State.puzzle_manager_script.get_all_spawned_puzzle_pieces();
		List<PuzzleTrinket> puzzle_trinkets = new List<PuzzleTrinket>();
		
		foreach(GameObject puzzle_piece_object in spawned_puzzle_pieces)
		{
			if (puzzle_piece_object)
			{
				PuzzleTrinket this_trinket = puzzle_piece_object.GetComponent<PuzzleTrinket>();
				if (this_trinket)
				{
					puzzle_trinkets.Add(this_trinket);
				}
			}
		}
		
		foreach(PuzzleTrinket trinket in puzzle_trinkets)
		{
			if (trinket.m_board_id == m_puzzle_board_id && trinket.m_puzzle_id == piece_id)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts this board's pieces currently on the field; a piece counts once however many matching
	/// trinkets exist.
	/// </summary>
	public int get_total_spawned_pieces_on_field()
	{
		int total_spawned = 0;
		foreach (PuzzlePiece piece in m_puzzle_pieces)
		{
			if (is_piece_on_field(piece.get_puzzle_id()))
			{
				++total_spawned;
			}
		}
		return total_spawned;
	}
	
	/// <summary>
	/// Sums every piece's collected count, repeats included.
	/// </summary>
	public int get_total_collected_pieces()
	{
		int total_collected = 0;
		foreach (PuzzlePiece piece in m_puzzle_pieces)
		{
			total_collected += piece.get_total_collected();
		}
		return total_collected;
	}
	
	//picks a random piece among those collected the fewest times
	public PuzzlePiece get_next_piece_random_not_collected()
	{
		// Relies on m_lowest_num_collected being current; with collected counts 2, 1, 1 the pick
		// is random between the two pieces at 1.
		List<PuzzlePiece> random_puzzle_pieces = new List<PuzzlePiece>();
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() == m_lowest_num_collected)
			{
				random_puzzle_pieces.Add(m_puzzle_pieces[i]);
			}
		}
		if (random_puzzle_pieces.Count < 1)
		{
			return null;
		}
		else
		{
			// Random.Range with int arguments excludes the upper bound, so the index stays in
			// range.
			return random_puzzle_pieces[Random.Range(0, random_puzzle_pieces.Count)];
		}
	}
	
	//this runs every time a new puzzle piece is scored
	public void update_percent_complete()
	{
		// With no pieces it logs and returns before dividing, leaving the previous percentage and
		// total in place.
		if (m_puzzle_pieces.Count == 0)
		{
			Debug.LogError(gameObject.name + ": I have no Puzzle Pieces?");
			return;
		}
		
		int total_collected = 0;
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i].get_total_collected() > 0)
			{
				total_collected += m_puzzle_pieces[i].get_total_collected();
			}
		}
		m_num_of_puzzles_collected = total_collected;
		// Float division then truncation: 4 pieces, 2 tiers and 5 collected give 5 / 8 * 100 =
		// 62.5, stored as 62.
		float max_puzzle_pieces = (m_puzzle_pieces.Count * m_max_tiers);
		float puzzle_pieces_collected = total_collected;
		int percentage_complete = (int)((puzzle_pieces_collected / max_puzzle_pieces) * 100.0f);
		
		// Counts beyond the tier total would exceed 100, so the value is clamped after logging.
		if (percentage_complete > 100)
		{
			Debug.LogError(gameObject.name + ": percentage complete is more than 100");
			percentage_complete = 100;
		}
		
		m_percent_complete = percentage_complete;
	}
	
	public void display_percent_complete()
	{
		if (!m_i_have_a_button) { return; }
		
		if (!m_completion_text)
		{
			Debug.Log("PuzzleBoard: m_completion_text is null");
			return;
		}
		
		m_completion_text.text = get_percent_complete().ToString() + "%";
	}
	#endregion
	
	#region Other member Funcs
	
	//CALL THIS IF PUZZLING PASSES
	public bool score_piece(int piece_id)
	{
		// Lookup fails for ids outside 0 to piece count minus 1 or with no matching piece.
		PuzzlePiece piece = get_piece(piece_id);
		if (!piece)
		{
			Debug.LogError("PuzzleManager: no PuzzlePiece component");
			return false;
		}
		// Rewards are paid before the count rises and is saved; the lowest count, percentage, text
		// and overlays are then refreshed in that order.
		give_puzzle_piece_rewards(piece);
		piece.increment_collected();
		piece.save_puzzle(m_puzzle_board_id);
		update_lowest_num_collected();
		update_percent_complete();
		display_percent_complete();
		update_puzzle_overlays();
		
		// Ride-piece boards never pay board rewards here and always report false.
		if (spawns_ride_pieces())
		{
			return false;
		}
		
		// True once every piece has been collected at least once after this score, and the board
		// rewards are paid whenever that holds.
		if (m_lowest_num_collected >= 1)
		{
			give_puzzle_board_rewards();
			if (m_reward_text)
			{
				m_reward_text.SetActiveRecursively(false);
			}
			return true;
		}
		
		return false;
	}
	
	public PuzzlePiece get_piece(int piece_id)
	{
		// Ids are only searched when below the piece count, so pieces must use ids 0 up to count
		// minus 1.
		if (piece_id >= 0 && piece_id < m_puzzle_pieces.Count) //check if in range
		{
			for (int i = 0; i < m_puzzle_pieces.Count; ++i)
			{
				if (m_puzzle_pieces[i].get_puzzle_id() == piece_id)
				{
					return m_puzzle_pieces[i];
				}
			}
		}
		
		Debug.LogError(gameObject.name + ": Couldn't find piece " + piece_id);
		return null;
	}
	
	public void load()
	{
		// A second call logs and returns without reloading.
		if (m_loaded_puzzle_pieces)
		{
			Debug.LogError("PuzzleBoard[" + m_display_name + "]: attempting to load data again");
			return;
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			if (m_puzzle_pieces[i] == null)
			{
				Debug.LogError("Puzzle[" + m_puzzle_board_id + "][" + i + "] (" +gameObject.name+") ---> puzzle = null");
				continue;
			}
			m_puzzle_pieces[i].load_puzzle(m_puzzle_board_id);
		}
		// Keys include the board id, so boards sharing an id would share these flags.
		m_first_time_click_open_subpuzzle_button = PlayerPrefs.GetInt("PuzzleBoard[" + m_puzzle_board_id + "]::open_button::first_time_click", 0) == 1;
		m_first_time_click_after_unlock_open_subpuzzle_button = PlayerPrefs.GetInt("PuzzleBoard[" + m_puzzle_board_id + "]::open_button::first_time_click_after_unlock", 0) == 1;
		
		// The shared flag set by open_sub_puzzle removes the pulsating arrow on each board that
		// loads afterwards.
		if (PlayerPrefs.GetInt("clicked_on_subpuzzle_icon", 0) == 1)
		{
			Object.Destroy(m_pulsating_arrow);
		}
		
		m_loaded_puzzle_pieces = true;
	}
	
	/// <summary>
	/// Glows until opened once while locked, and again after unlocking until opened once while
	/// unlocked.
	/// </summary>
	public bool is_button_glowing()
	{
		if (are_conditions_satisfied())
		{
			return !m_first_time_click_after_unlock_open_subpuzzle_button;
		}
		else
		{
			return !m_first_time_click_open_subpuzzle_button;
		}
	}
	//patch saved data from older versions: if the puzzle board was already complete, give the player its dozer dollar reward
	public void version_patch()
	{
		// The reward is granted only when the saved previous version is below a per-platform
		// threshold and the board is already complete; init calls this only when the game reports
		// a new version.
		if (Platforms.platform == Platform.WP8)
		{
			if (sGame.get_previous_version() < 10.0f && is_puzzle_board_complete())
			{
				State.add_dozer_dollars(m_dozer_dollar_reward, "PatchCode::" + sGame.get_previous_version().ToString());
			}
		}
		else if (Platforms.platform == Platform.IOS)
		{
			if (sGame.get_previous_version() < 6.0f && is_puzzle_board_complete())
			{
				State.add_dozer_dollars(m_dozer_dollar_reward, "PatchCode::" + sGame.get_previous_version().ToString());
			}
		}
		else if (Platforms.platform == Platform.Android)
		{
			//if they are amazon skip patch code
			if (!Platforms.isAmazon)
			{
				if (sGame.get_previous_version() < 4.1f && is_puzzle_board_complete())
				{
					State.add_dozer_dollars(m_dozer_dollar_reward, "PatchCode::Ver" + sGame.get_previous_version().ToString());
				}
			}
		}
	}
	/// <summary>
	/// Pays the board's coin, XP and dozer dollar rewards; each helper skips amounts of zero or
	/// less.
	/// </summary>
	public void give_puzzle_board_rewards()
	{
		give_reward_coins(m_coin_reward);
		give_reward_xp(m_xp_reward);
		give_reward_dozer_dollars(m_dozer_dollar_reward);
	}
	
	public void give_puzzle_piece_rewards(PuzzlePiece piece)
	{
		if (!piece)
		{
			Debug.LogError("give_puzzle_piece_rewards()--->Null reference");
			return;
		}
		give_reward_coins(piece.get_reward_coins());
		give_reward_xp(piece.get_reward_xp());
		give_reward_dozer_dollars(piece.get_reward_dozer_dollars());
	}
	
	public void give_reward_coins(int reward)
	{
		if (reward <= 0)
		{
			return;
		}
		// Coins and XP are dropped without a message when the receiving State script is missing.
		if (State.pan_player_script)
		{
			State.pan_player_script.add_coin_to_player(reward, true);
		}
	}
	
	public void give_reward_xp(int reward)
	{
		if (reward <= 0)
		{
			return;
		}
		
		if (State.progression_script)
		{
			State.progression_script.Add_XP(reward, true);
		}
	}
	
	public void give_reward_dozer_dollars(int reward)
	{
		if (reward <= 0)
		{
			return;
		}
		// The transaction label is "Puzzle::" plus the display name with spaces removed, e.g. "Big
		// Wheel" gives "Puzzle::BigWheel"; a missing name gives "NULL".
		string transaction;
		if (string.IsNullOrEmpty(get_display_name()))
		{
			Debug.LogError("can't create transaction string");
			transaction = "NULL";
		}
		else
		{
			transaction = "Puzzle::" + get_display_name().Replace(" ", string.Empty);
		}
		State.add_dozer_dollars(reward, transaction);
	}
	
	/// <summary>
	/// Keeps the minimum collected count over all pieces; with no pieces it logs and keeps the old
	/// value.
	/// </summary>
	public void update_lowest_num_collected()
	{
		if (m_puzzle_pieces.Count > 0)
		{
			m_lowest_num_collected = m_puzzle_pieces[0].get_total_collected();
			for (int i = 1; i < m_puzzle_pieces.Count; ++i)
			{
				if (m_puzzle_pieces[i].get_total_collected() < m_lowest_num_collected)
				{
					m_lowest_num_collected = m_puzzle_pieces[i].get_total_collected();
				}
			}
		}
		else
		{
			Debug.LogError("m_puzzle_pieces.Count< 0, trying to access an empty array");
		}
	}
	
	public void update_puzzle_overlays()
	{
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			m_puzzle_pieces[i].setPuzzle_overlays(1);
		}
	}
	
	/// <summary>
	/// Any satisfied UnlockCondition unlocks at once; otherwise all Prerequisites must pass, so a
	/// board with neither counts as unlocked, including before init caches them.
	/// </summary>
	public bool are_conditions_satisfied()
	{
		// The coin dozer board skips every check while the manager exists and requirements are
		// ignored.
		if(State.puzzle_manager_script && PuzzleManager.m_ignore_requirements && m_puzzle_board_id == PuzzleManager.COIN_DOZER_PUZZLE_INDEX)
			return true;
		if (m_unlock_conditions == null)
		{
			Debug.LogError("m_unlock_conditions is null");
			return false;
		}
		
		foreach (UnlockCondition unlock_condition in m_unlock_conditions)
		{
			if (unlock_condition.are_conditions_satisfied())
			{
				return true;
			}
		}
		
		if (m_prerequisites == null)
		{
			Debug.LogError("m_prerequisites is null");
			return false;
		}
		
		foreach (Prerequisite prereq in m_prerequisites)
		{
			if (!prereq.are_conditions_satisfied())
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Reads the cost from the first cached unlock condition, treated as a dozer dollar condition;
	/// an empty list gives 0.
	/// </summary>
	public int get_unlock_condition_dozer_dollar()
	{
		if (m_unlock_conditions == null)
		{
			Debug.LogError("m_unlock_conditions is null");
			return 0;
		}
		
		foreach (UnlockConditionDozerDollars dozer_dollar in m_unlock_conditions)
		{
			return dozer_dollar.get_cost_dozer_dollar();
		}
		
		return 0;
	}

	public GameObject get_open_button()
	{
		return m_my_button_open;
	}
	
	/// <summary>
	/// Turns the glow off on the open button's parent and records first-click flags; the
	/// after-unlock flag is set only while unlocked.
	/// </summary>
	protected void set_glow_flags()
	{
		if (m_my_button_open && m_my_button_open.transform.parent)
		{
			m_my_button_open.transform.parent.SendMessage("enable_glow", false);
		}
		if (m_first_time_click_open_subpuzzle_button == false)
		{
			m_first_time_click_open_subpuzzle_button = true;
			PlayerPrefs.SetInt("PuzzleBoard[" + m_puzzle_board_id + "]::open_button::first_time_click", m_first_time_click_open_subpuzzle_button? 1:0);
		}
		if (m_first_time_click_after_unlock_open_subpuzzle_button == false && are_conditions_satisfied())
		{
			m_first_time_click_after_unlock_open_subpuzzle_button = true;
			PlayerPrefs.SetInt("PuzzleBoard[" + m_puzzle_board_id + "]::open_button::first_time_click_after_unlock", m_first_time_click_after_unlock_open_subpuzzle_button? 1:0);
		}
	}
	
	/// <summary>
	/// This is called when the button to open a sub-puzzle is clicked.
	/// </summary>
	public void on_open_button()
	{
		// Ignored while any sub-puzzle is open; glow flags are written after the open attempt, so
		// a click on a locked board records only the first flag.
		if (PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}
		button_up_open_puzzle();
		set_glow_flags();
	}

	/// <summary>
	/// Routes a touch in priority order: open button, close button, this board's pieces, then
	/// listed button callbacks; returns true when one of them handled it.
	/// </summary>
	public bool Button_Up(GameObject touched_object)
	{
		//this block for stuff that does not have pieces
		if (touched_object == m_my_button_open)
		{
			on_open_button();
			return true;
			
		}
		else if (touched_object == m_my_button_close)
		{
			PuzzleScreen.close_sub_puzzle(true);
			return true;
		}
		
		for (int i = 0; i < m_puzzle_pieces.Count; ++i)
		{
			// Asks each piece whether the touch was on it; the first piece that claims it gets a
			// popup and ends the search.
			PuzzlePiece puzzle_clicked = m_puzzle_pieces[i].Button_Up(touched_object, m_puzzle_board_id);
			if (puzzle_clicked)
			{
				// Without a popup manager the touch is reported as unhandled.
				if (!State.popup_window_manager)
				{
					return false;
				}
				//if ride piece, only show that you have collected of this type, else show the other stuff
				GameObject popup_prefab = null;
				string window_text = string.Empty;
				// Temporary param objects are created for the popup and destroyed right after
				// show_popup_window returns.
				PopupWindowParam sprite_prefab = ScriptableObject.CreateInstance<PopupWindowParam>();
				PopupWindowParam string_param = ScriptableObject.CreateInstance<PopupWindowParam>();
				PopupWindowParam puzzle_piece_param = ScriptableObject.CreateInstance<PopupWindowParam>();
				PopupWindowParam[] popup_params = null;

				// Ride pieces show their collected count or a must-collect note, the piece param
				// added only when collected; other pieces show the board percentage or the prize
				// still needed.
				if (puzzle_clicked.get_is_ride_piece())
				{
					if (puzzle_clicked.get_total_collected() > 0)
					{
						// Plural suffix: 1 gives "Piece", 3 gives "Pieces".
						window_text = "You collected\n" + puzzle_clicked.get_total_collected() + " " + puzzle_clicked.get_display_name() + " Piece" + ((puzzle_clicked.get_total_collected() == 1) ? string.Empty: "s") + "!";
						popup_params = new PopupWindowParam[3] {sprite_prefab, string_param, puzzle_piece_param};
						popup_prefab = m_popup_window_piece_collected;
					}
					else
					{
						window_text = "\nYou must collect the\n" + puzzle_clicked.get_display_name() + " Piece\nto get the reward.\nThis piece is very heavy!\n\n\n\n\n";
						popup_params = new PopupWindowParam[2] {sprite_prefab, string_param};
						popup_prefab = m_popup_window_piece_uncollected;
					}
				}
				else //generic puzzle
				{
					if (puzzle_clicked.get_total_collected() > 0)
					{
						window_text = m_display_name + " Puzzle is\n" + get_percent_complete() + "% Complete!";
						popup_params = new PopupWindowParam[2] {sprite_prefab, string_param};
						popup_prefab = m_popup_window_piece_collected;
					}
					else if (puzzle_clicked.get_total_collected() == 0)
					{
						window_text = "You must collect the\n"  + puzzle_clicked.get_display_name() + " Prize";
						popup_params = new PopupWindowParam[2] {sprite_prefab, string_param};
						popup_prefab = m_popup_window_piece_uncollected;
					}
				}
				
				// All three params are filled even when the array holds only two.
				puzzle_piece_param.init(PopupWindowParam.Type.PuzzlePiece, puzzle_clicked);
				sprite_prefab.init(PopupWindowParam.Type.DisplayObject, puzzle_clicked.get_prefab());
				string_param.init(PopupWindowParam.Type.TextMain, window_text);
				State.popup_window_manager.show_popup_window(popup_prefab, popup_params);
				UnityEngine.Object.Destroy(sprite_prefab);
				UnityEngine.Object.Destroy(string_param);
				UnityEngine.Object.Destroy(puzzle_piece_param);
				return true;
			}
		}
	
		// Reached only when no piece claimed the touch.
		if (handle_buttons(touched_object))
		{
			return true;
		}
		
		return false;
	}
	
	#region Callback Functions
	
	/// <summary>
	/// A touch matches a listed callback's own GameObject or one of its direct children; every
	/// ButtonCallback on that GameObject then runs, and the first match returns true.
	/// </summary>
	public bool handle_buttons(GameObject touched_object)
	{
		if (m_button_callbacks == null)
		{
			return false;
		}
		
		foreach (ButtonCallback button in m_button_callbacks)
		{
			if (button)
			{
				bool matchFound = false;
				if (button.gameObject == touched_object)
					{ matchFound = true; Debug.Log("Clicked on button " + touched_object.name); }
				// Only immediate children are checked, not deeper descendants.
				foreach (Transform child in button.transform)
					{ if (child.gameObject == touched_object) {matchFound = true; Debug.Log("Clicked on button " + touched_object.name); } }
				if (matchFound)
				{
					ButtonCallback[] callbacks = button.GetComponents<ButtonCallback>();
					foreach (ButtonCallback callback in callbacks)
					{
						if (callback != null)
						{
							callback.button_up(touched_object);
						}
					}
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Opens the sub-puzzle when unlocked, otherwise shows the locked popup if both it and the
	/// manager exist, else logs.
	/// </summary>
	public virtual void button_up_open_puzzle()
	{
		if (are_conditions_satisfied())
		{
			open_sub_puzzle();
		}
		else if (State.popup_window_manager  && m_popup_window_puzzle_locked)
		{
			State.popup_window_manager.show_popup_window(m_popup_window_puzzle_locked);
		}
		else
		{
			Debug.LogError("No Case Setup for puzzle board " + gameObject.name + " with popup window puzzle locked set to " + m_popup_window_puzzle_locked +" !");
		}
	}
	
	#endregion
	
	public void open_sub_puzzle()
	{
		if (!m_i_have_a_button) { return; }
		if (!m_sub_puzzle)
		{
			Debug.LogError(gameObject.name + ": m_sub_puzzle is null");
			return;
		}
		
		if (PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}
		
		// The first open anywhere destroys this board's arrow and sets the shared flag, so other
		// boards drop theirs when they next load.
		if (PlayerPrefs.GetInt("clicked_on_subpuzzle_icon", 0) == 0)
		{
			Object.Destroy(m_pulsating_arrow);
			PlayerPrefs.SetInt("clicked_on_subpuzzle_icon", 1);
		}
		
		if (m_sub_puzzle)
		{
			// The sub-puzzle opens from the open button's world position and receives this board.
			m_sub_puzzle.Open_Sub_Puzzle(m_my_button_open.transform.position, this);
		}
	}
	
	/// <summary>
	/// Does nothing unless a sub-puzzle is open; glow effects are refreshed through the puzzle
	/// manager before closing.
	/// </summary>
	public virtual void close_sub_puzzle(bool show_popup)
	{
		if (!m_i_have_a_button) { return; }
		if (!m_sub_puzzle)
		{
			Debug.LogError(gameObject.name + ": m_sub_puzzle is null");
			return;
		}
		
		if (!PuzzleScreen.get_is_sub_puzzle_open())
		{
			return;
		}
		
		if (State.puzzle_manager_script)
		{
			State.puzzle_manager_script.update_glow_effects();
		}
		m_sub_puzzle.Close_Sub_Puzzle();
	}
	
	#region SpawnPieces
	/// <summary>
	/// Spawning stops only when collected plus on-field pieces equal exactly the tier total; e.g. 4
	/// pieces, 1 tier, 3 collected and 1 on field gives 4 = 4, so false.
	/// </summary>
	public bool can_spawn_more_pieces()
	{
		int collected_pieces = get_total_collected_pieces();
		int spawned_pieces = get_total_spawned_pieces_on_field();
		
		bool cannot_spawn = (m_max_tiers * m_puzzle_pieces.Count) == (collected_pieces + spawned_pieces);
		
		return !cannot_spawn;//Only want spawned pieces that you don't have
	}
	#endregion
	
	#region Unlocking
	/// <summary>
	/// Computes the unlock result once, then passes it to every PuzzleUnlockCallback on each listed
	/// callback's GameObject and, when a screen and border index are set, to that scrolling border.
	/// </summary>
	public void update_unlock_status()
	{
		bool are_conditions_satisfied = this.are_conditions_satisfied();
		
		if (m_unlock_callbacks != null)
		{
			foreach (PuzzleUnlockCallback listed_callback in m_unlock_callbacks)
			{
				PuzzleUnlockCallback[] callbacks = listed_callback.GetComponents<PuzzleUnlockCallback>();
				foreach (PuzzleUnlockCallback callback in callbacks)
				{
					if (callback != null)
					{
						callback.call(are_conditions_satisfied);
					}
				}
			}
		}
		if (m_puzzle_screen != null && m_scrolling_border_to_enable >= 0)
		{
			m_puzzle_screen.set_scrolling_borders_enabled(m_scrolling_border_to_enable, are_conditions_satisfied);
		}
	}
	
	public int get_unlock_cost()
	{
		return m_dozer_dollar_unlock_cost;
	}
	
	public void set_unlock_cost(int dozer_dollars_in)
	{
		// Negative costs are stored as 0.
		m_dozer_dollar_unlock_cost = Mathf.Max(0, dozer_dollars_in);
	}
	#endregion

	public bool spawns_ride_pieces()
	{
		return m_spawns_ride_pieces;
	}
	#endregion
}
