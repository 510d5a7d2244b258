/*
 * Met when every assigned puzzle board is complete; null entries are skipped, so an empty or
 * all-null list passes.
 */
using UnityEngine;

public class PrerequisitePuzzle : Prerequisite
{
	[SerializeField] private PuzzleBoard[] m_puzzle_board;
	
	public override bool are_conditions_satisfied()
	{
		for (int i = 0; i < m_puzzle_board.Length; ++i)
		{
			if (m_puzzle_board[i] && !m_puzzle_board[i].is_puzzle_board_complete())
			{
				return false;
			}
		}
		return true;
	}
	
	public override string get_prereq_display_value()
	{
		if (m_puzzle_board.Length < 1)
		{
			Debug.LogError("m_puzzle_board is empty");
		}
		
		// Joins the names of non-null boards with commas, e.g. "Beach, Cave"; if none adds text it
		// logs and returns "NULL".
		string return_str = string.Empty;
		for (int i = 0; i < m_puzzle_board.Length; ++i)
		{
			if (m_puzzle_board[i])
			{
				if (return_str != string.Empty)
				{
					return_str += ", ";
				}
				return_str += m_puzzle_board[i].get_display_name();
			}
		}
		if (return_str == string.Empty)
		{
			Debug.LogError("PrerequisitePuzzle: Could not create display string");
			return "NULL";
		}
		return return_str;
	}
}
