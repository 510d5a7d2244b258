/*
 * Runs a yes/no sale popup: yes dismisses it and opens the Shop screen, no only dismisses it, and
 * both paths run the social-screen gift check as the dismissal starts.
 */
using UnityEngine;

public class PopupWindowIAPSale : PopupWindowYesNoQuestionBase
{
	public PopupWindowIAPSale()
	{

	}

    protected override void button_hit_yes()
    {
        dismiss();
		State.menus_script.set_screen(ScreenType.Shop, false);
    }

    protected override void button_hit_no()
    {
        dismiss();
    }

    protected override void on_dismiss_start()
    {
        State.menus_script.show_social_screen_on_has_gifts(); 
    }
}
