/*
 * Maps a touch on the yes or no collider to a virtual handler and returns true when the touch was
 * consumed, so the manager stops searching. The default handlers only log a warning.
 */
using UnityEngine;

public class PopupWindowYesNoQuestionBase : PopupWindowBase
{
	// Fields.
	[SerializeField] GameObject m_yes_button_collider;
	[SerializeField] GameObject m_no_button_collider;


	protected override void validity_checks()
	{ /* Implemented in derived class. */ }

	public override bool button_up_popup_window(GameObject touched_object)
	{
		if (touched_object == m_yes_button_collider)
		{
			button_hit_yes();
			return true;
		}

		if (touched_object == m_no_button_collider)
		{
			button_hit_no();
			return true;
		}

		return false;
	}

	protected virtual void button_hit_yes()
	{
		Debug.LogWarning("button_hit_yes() should be overridden");
	}

	protected virtual void button_hit_no()
	{
		Debug.LogWarning("button_hit_no() should be overridden");
	}
}
