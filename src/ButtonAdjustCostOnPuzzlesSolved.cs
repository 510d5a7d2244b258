/*
 * Prices a linked puzzle board's unlock in dozer dollars when this button is released, using the
 * solved price only if every listed board is complete.
 */
using UnityEngine;

public class ButtonAdjustCostOnPuzzlesSolved : ButtonCallback
{
	[SerializeField] private PuzzleBoard m_puzzle_board_to_price;
	[SerializeField] private PuzzleBoard[] m_puzzle_boards;
	[SerializeField] private int m_cost_if_unsolved = 10;
	[SerializeField] private int m_cost_if_solved = 5;
	[SerializeField] private bool m_multiple_of_five_under_curr_dollars = true;
	
	void Awake()
	{
		validity_check();
	}
	
	private void validity_check()
	{
	}
	
	public override void button_up(GameObject touched_object)
	{
		bool is_puzzle_board_complete = true;
		if (m_puzzle_boards != null)
		{
			foreach (PuzzleBoard board in m_puzzle_boards)
			{
				if (!board.is_puzzle_board_complete())
				{
					is_puzzle_board_complete = false;
					break;
				}
			}
		}
		int new_cost = m_cost_if_unsolved;
		if (is_puzzle_board_complete)
		{
			new_cost = m_cost_if_solved;
			if (m_multiple_of_five_under_curr_dollars)
			{
				// Replaces the solved price with the player's dozer dollars rounded down to a
				// multiple of five, capped at the unsolved price, then raised to at least 1: 7
				// dollars gives 5, 3 gives 1.
				new_cost = Mathf.Min(m_cost_if_unsolved, State.get_dozer_dollars() - (State.get_dozer_dollars()%5));
				new_cost = Mathf.Max(new_cost, 1);
			}
		}
		
		if (m_puzzle_board_to_price != null)
		{
			m_puzzle_board_to_price.set_unlock_cost(new_cost);
		}
	}
}
