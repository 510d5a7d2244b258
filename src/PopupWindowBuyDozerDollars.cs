/*
 * Runs a yes/no popup that offers to buy dozer dollars and shows the resource bar while it is
 * visible. Yes hides the popup, keeping it registered, and opens the dozer dollar screen. No
 * dismisses it and asks the manager to re-show the previous popup.
 */
using UnityEngine;

public class PopupWindowBuyDozerDollars : PopupWindowYesNoQuestionBase
{
	// Member variables.
	bool m_show_last_popup_on_dismiss = false;


	/// <summary>
	/// hide, not dismiss, keeps this popup in the manager's list, so returning from DozerDollars to
	/// Puzzle or Prize re-shows it through show_last_popup.
	/// </summary>
	protected override void button_hit_yes()
    {
        hide();

		if (State.dozer_dollar_screen_script)
		{
			State.dozer_dollar_screen_script.show_screen();
		}
    }

	protected override void button_hit_no()
	{
		// The flag is set before dismiss because on_dismiss_end only runs later, from OnDestroy.
		m_show_last_popup_on_dismiss = true;
		dismiss();
	}

	/// <summary>
	/// By the time this runs, the manager has already unregistered this popup, so show_last_popup
	/// shows a different, earlier popup.
	/// </summary>
	protected override void on_dismiss_end()
	{
		State.dozer_dollar_resource_bar_script.hide_resource_bar();

		if (m_show_last_popup_on_dismiss)
		{
			if (State.popup_window_manager)
			{
				State.popup_window_manager.show_last_popup();
			}
		}
	}

    protected override void on_show_end()
    {
		State.dozer_dollar_resource_bar_script.show_resource_bar();
    }

    protected override void on_hide_end()
	{
		State.dozer_dollar_resource_bar_script.hide_resource_bar();
	}
}
