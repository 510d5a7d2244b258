/*
 * Extends the yes/no popup with a cost label. A PuzzleBoard parameter supplies the unlock cost,
 * which is stored for derived classes and displayed. No dismisses the popup and asks the manager
 * to re-show the previous popup once it is destroyed.
 */
using UnityEngine;

public class PopupWindowSpendDozerDollarsBase : PopupWindowYesNoQuestionBase
{
	// Fields.
	[SerializeField] TextMesh m_cost_textmesh;

	// Member variables.
	protected int 	m_dozer_dollar_cost;
	protected bool  m_show_last_popup_on_dismiss;


	protected override void validity_checks()
	{ /* Implemented in derived class. */ }

	protected override void button_hit_no()
	{
		m_show_last_popup_on_dismiss = true;
		dismiss();
	}

	protected override void on_dismiss_end()
	{
		if (m_show_last_popup_on_dismiss)
		{
			if (State.popup_window_manager)
			{
                State.popup_window_manager.show_last_popup();
			}
		}
	}

	protected override void handle_parameter(PopupWindowParam param)
	{
		// The base call runs first so shared parameter types are handled; the base switch ignores
		// PuzzleBoard.
		base.handle_parameter(param);

        switch (param.get_type())
        {
            case PopupWindowParam.Type.PuzzleBoard:
                if (param.get_object() is PuzzleBoard)
				{
					register_dozer_dollar_cost((param.get_object() as PuzzleBoard).get_unlock_cost());
				}
				else
				{
					DebugManager.LogError("PuzzleBoard param is not a puzzle board with timer");
				}
                break;
        }
    }

	protected void register_dozer_dollar_cost(int cost)
	{
		m_dozer_dollar_cost = cost;

		if (m_cost_textmesh)
		{
			// Example: a cost of 25 displays as "x 25".
			m_cost_textmesh.text = "x " + cost;
		}
	}
}
