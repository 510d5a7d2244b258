/*
 * Adds a dismiss collider to a popup: touching it dismisses the window, and any other touched
 * object is reported as unhandled.
 */
using UnityEngine;

public class PopupWindowWithDismissButton : PopupWindowBase
{
    // references
	[SerializeField] private GameObject m_dismiss_window_collider;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	
	public override bool button_up_popup_window (GameObject touched_object)
	{
		if (touched_object == m_dismiss_window_collider)
		{
			button_hit_ok();
			return true;
		}
		
		return false;
	}
		
	
	// methods
	private void button_hit_ok ()
	{
		dismiss();
	}
}
