/*
 * Ties a frame-driven countdown to the PuzzleBoard on the same GameObject; once the base run-out
 * reset and save finish, it asks the puzzle manager to spawn a puzzle there.
 */
using UnityEngine;

public class PuzzleTimer : TimerWithUpdateLoop
{
	private PuzzleBoard m_my_puzzle_board = null;
	
	public override void init()
	{
		base.init();
		m_my_puzzle_board = GetComponent<PuzzleBoard>();
		if (!m_my_puzzle_board)
		{
			Debug.LogError(this.gameObject.name + ": Timer has no PuzzleBoard to attach to");
		}
	}
	
	public override void timer_ran_out()
	{
		base.timer_ran_out();
		if (State.puzzle_manager_script && m_my_puzzle_board)
		{
			State.puzzle_manager_script.spawn_puzzle(m_my_puzzle_board);
		}
	}
}
