using UnityEngine;

/// <summary>
/// A simple data holder that allows us to kick pieces and track where they should be.
/// </summary>
public class PuzzleTrinket : MonoBehaviour
{
	/// <summary>
	/// Identifies which board and piece this physics trinket belongs to.
	/// </summary>
	public int m_board_id;
	public int m_puzzle_id;
	public bool m_is_heavy_piece;
	public bool m_is_ride_piece;
}
