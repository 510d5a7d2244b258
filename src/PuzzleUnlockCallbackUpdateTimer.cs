/*
 * Ignores the unlocked flag and asks the assigned timer board to refresh its timer status; with no
 * board assigned, call does nothing.
 */
using UnityEngine;

public class PuzzleUnlockCallbackUpdateTimer : PuzzleUnlockCallback
{
    [SerializeField] private PuzzleBoardWithTimer m_puzzle_board_with_timer = null;

    public void Awake()
    {
        validity_check();
    }

    public void validity_check()
    {
    }

    public override void call(bool is_unlocked)
    {
        if (m_puzzle_board_with_timer != null)
        {
            m_puzzle_board_with_timer.update_timer_status();
        }
    }

}
