/*
 * Runs a one-time, three-step tutorial of tap-to-advance prompts. The component registers itself
 * in State and subscribes to InputManager touches on Awake. show_shake_tutorial reads a
 * PlayerPrefs flag: on the first run it sets the flag at once and shows the small prompt, and on
 * later runs it hides every prompt and disables itself. Each finished touch on any prompt moves
 * the display from small to medium to large, then tears everything down.
 */
using UnityEngine;

public class ShakeTutorial : MonoBehaviour
{
	[SerializeField] private ArrowPrompt m_small_shake_prompt;
	[SerializeField] private ArrowPrompt m_medium_shake_prompt;
	[SerializeField] private ArrowPrompt m_large_shake_prompt;

	/// <summary>
	/// PlayerPrefs key holding 1 once the tutorial has started; an absent key reads as the default
	/// 0.
	/// </summary>
	private string SHAKE_TUTORIAL_PLAYED_PLAYER_PREF = "shake_tutorial";
	
	public void Awake ()
	{
		State.shake_tutorial_script = this;
		
		InputManager.on_game_object_touched_event += on_touched_event;
	}
	
	public void awake_shake_tutorial ()
	{
	}
	
	void OnDestroy ()
	{
		InputManager.on_game_object_touched_event -= on_touched_event;
	}
	
	public void show_shake_tutorial ()
	{
		bool played_once_before = PlayerPrefs.GetInt( SHAKE_TUTORIAL_PLAYED_PLAYER_PREF, 0 ) == 1;
	
		if (played_once_before == false)
		{
			PlayerPrefs.SetInt( SHAKE_TUTORIAL_PLAYED_PLAYER_PREF, 1 );
			
			m_small_shake_prompt.display( true );
		}
		else
		{
			delete_all_prompts();
			
			// Disable this script
			enabled = false;
		}
	}
	
	/// <summary>
	/// The checks run in order, so whichever prompt is active decides the step.
	/// </summary>
	private void advance_phase ()
	{
		if (m_small_shake_prompt.is_active() == true)
		{
			m_small_shake_prompt.hide( false );
			
			m_medium_shake_prompt.display( true );
		}
		else if (m_medium_shake_prompt.is_active() == true)
		{
			m_medium_shake_prompt.hide( false );
			
			m_large_shake_prompt.display( true );
		}	
		else if (m_large_shake_prompt.is_active() == true)
		{
			delete_all_prompts();
			
			// Disable this script
			enabled = false;
		}
	}
	
	private void delete_all_prompts ()
	{
		if (m_large_shake_prompt)
		{
			m_large_shake_prompt.hide( true );
		}
		
		if (m_medium_shake_prompt)
		{
			m_medium_shake_prompt.hide( true );
		}
		
		if (m_small_shake_prompt)
		{
			m_small_shake_prompt.hide( true );
		}
		
		
		// Disabling the component does not stop event callbacks, so this unsubscribe is what ends
		// touch handling. OnDestroy removing it again does nothing.
		InputManager.on_game_object_touched_event -= on_touched_event;
	}
	
	private void on_touched_event (GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		if (touched_object == null)
		{
			return;
		}
		
		// Only Ended counts, so one tap advances one step rather than one per touch phase.
		if (touch_phase == TouchPhase.Ended)
		{
			if (touched_object == m_small_shake_prompt.gameObject || touched_object == m_medium_shake_prompt.gameObject || touched_object == m_large_shake_prompt.gameObject)
			{
				advance_phase();
			}
		}
	}
}
