/*
 * Passes releases of the Escape key (the hardware back button) and the Menu key to the social
 * screen while it is visible, and to State.menus_script otherwise. Escape is checked first, so
 * only one key is handled per frame.
 */
using UnityEngine;

public class HardwareButtonInputManager : MonoBehaviour
{
	[SerializeField] private SocialScreen m_social_screen;
	
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape)) // 27
		{
			on_hardware_back_button_up();
		}
		else if (Input.GetKeyUp(KeyCode.Menu)) // 319
		{
			on_hardware_menu_button_up();
		}
	}
	
	private void on_hardware_back_button_up ()
	{
		if (m_social_screen.SocialScreenVisible)
		{
			m_social_screen.hardware_back_button_up();
		}
		else
		{
			State.menus_script.hardware_back_button();
		}
	}
	
	private void on_hardware_menu_button_up ()
	{
		if (m_social_screen.SocialScreenVisible)
		{
			m_social_screen.hardware_menu_button_up();
		}
		else
		{
			State.menus_script.hardware_menu_button();
		}
	}
}
