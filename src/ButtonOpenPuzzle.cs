/*
 * Forwards a button release to its puzzle board's open handler, doing nothing when no board is
 * assigned.
 */
using UnityEngine;

public class ButtonOpenPuzzle : ButtonCallback {
	
	[SerializeField] private PuzzleBoard m_puzzle_board;
	
	void Awake()
	{
		validity_check();
	}
	
	private void validity_check()
	{
	}
	
	public override void button_up(GameObject touched_object)
	{
		if (m_puzzle_board)
		{
			m_puzzle_board.on_open_button();
		}
	}
}
