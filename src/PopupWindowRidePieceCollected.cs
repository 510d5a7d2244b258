/*
 * Shows how many pieces of a ride puzzle have been collected, with one icon per piece. A
 * PuzzlePiece param in handle_parameter triggers show_number_of_collected_pieces. That method
 * gives each icon the collected or uncollected material of the piece's puzzle and destroys the
 * reward object once the count reaches PuzzleManager.RIDE_PUZZLE_MAX_TIERS. Touching the dismiss
 * collider closes the window through the base class.
 */
using UnityEngine;

public class PopupWindowRidePieceCollected : PopupWindowWithDismissButton
{
    // references
	[SerializeField] private GameObject m_reward_parent_object;
	[SerializeField] private Renderer[] m_ride_piece_icons;
	[SerializeField] private Material[] m_ride_piece_collected_textures;
	[SerializeField] private Material[] m_ride_piece_uncollected_textures;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	
	protected override void handle_parameter (PopupWindowParam param)
	{
		base.handle_parameter (param);
		
		switch (param.get_type())
		{
		case PopupWindowParam.Type.PuzzlePiece:
			if (param.get_object() is PuzzlePiece)
			{
				show_number_of_collected_pieces(param.get_object() as PuzzlePiece);
			}
			else
			{
				DebugManager.LogError("PuzzlePiece param is not a puzzle piece");
			}
			break;
		}
	}
	
	
	// methods
	public void show_number_of_collected_pieces (PuzzlePiece puzzle_piece)
	{
		if (puzzle_piece == null)
		{
			Debug.LogError("puzzle_piece is null");
			return;
		}
		
		if (m_ride_piece_icons == null || m_ride_piece_collected_textures == null || m_ride_piece_uncollected_textures == null)
		{
			return;
		}
		
		int pieces_collected = puzzle_piece.get_total_collected();
		
		// The count is tested with the inclusive helper against the icon count, since a count
		// equal to m_ride_piece_icons.Length simply marks every icon as collected in the loop
		// below. puzzle_id goes through within instead because it indexes the material arrays.
		if (!MathHelper.within_inclusive(pieces_collected,
										 0,
										 m_ride_piece_icons.Length))
		{
			Debug.LogError("ride pieces collected out of bounds");
			return;
		}

		int puzzle_id = puzzle_piece.get_puzzle_id();
		if (!MathHelper.within(puzzle_id,
							   0,
							   m_ride_piece_collected_textures.Length))
		{
			Debug.LogError("ride pieces collected out of bounds");
			return;
		}

		for (int i = 0; i < m_ride_piece_icons.Length; i++)
		{
			if (m_ride_piece_icons[i] == null || m_ride_piece_icons[i].material == null)
			{
				continue;
			}

		    // Icons before the count get the collected material: with 4 icons and 2 collected,
		    // icons 0 and 1 show collected and icons 2 and 3 show uncollected. Icons with no
		    // renderer or no material are skipped, and a null entry in the material arrays leaves
		    // that icon unchanged.
		    if (i < pieces_collected)
			{
				if (m_ride_piece_collected_textures[puzzle_id] != null)
				{
					m_ride_piece_icons[i].material = m_ride_piece_collected_textures[puzzle_id];
				}
			}
			else if (m_ride_piece_uncollected_textures[puzzle_id] != null)
			{
				m_ride_piece_icons[i].material = m_ride_piece_uncollected_textures[puzzle_id];
			}
		}
		
		if (pieces_collected == PuzzleManager.RIDE_PUZZLE_MAX_TIERS)
		{
            // The reward object is destroyed rather than hidden once the count equals
            // RIDE_PUZZLE_MAX_TIERS.
            Destroy(m_reward_parent_object);
		}
	}
}
