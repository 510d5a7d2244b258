/*
 * Turns touches on this button into a "more games" action: opening a full screen, showing an
 * interstitial ad, or sending an analytics event. on_touched_event tracks one press across touch
 * phases with m_down_button and m_original_button_cancelled, and only a release on the object that
 * was pressed reaches Button_Up. Button_Up then picks one outcome in a fixed order of checks. The
 * input subscription is made in Awake only when Platforms.isAmazon is false, and it is removed in
 * OnDestroy.
 */
using UnityEngine;

public class MoreGamesButtonBehavior : MonoBehaviour 
{
	private GameObject m_down_button;
	private bool 	m_original_button_cancelled;

	[SerializeField] private GameObject m_parent_object;

	[SerializeField] private more_games_button_placement m_placement = more_games_button_placement.total_length;

	private void validity_checks()
	{
	}

	private void OnDestroy()
	{
		InputManager.on_game_object_touched_event -= on_touched_event;
	}

	private void Awake()
	{
		validity_checks();

		if( !Platforms.isAmazon )
		{
			InputManager.on_game_object_touched_event += on_touched_event;
		}
	}
	
	private void Start()
	{
		if( !PlayHavenScript.playhaven_supported )
		{
			Destroy( m_parent_object );
		}
	}
	
	/// <summary>
	/// The event fires for whatever object was touched, not just this button. A press that is
	/// dragged off is cancelled once, and re-armed if it drags back before Ended. Releasing on a
	/// different object cancels the press instead of activating it.
	/// </summary>
	private void on_touched_event( GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase 	touch_phase )
	{
		if( touch_phase == TouchPhase.Began )
		{
			m_down_button = touched_object;
			Button_Down( touched_object );
		}
		else if( touch_phase == TouchPhase.Ended )
		{
			if( touched_object == m_down_button )
			{
				Button_Up( touched_object );
			}
			else
			{
				Button_Cancel( m_down_button );
			}
		}
		else
		{
			if( touched_object != m_down_button )
			{
				if( !m_original_button_cancelled )
				{
					Button_Cancel( m_down_button );
				}
			}
			else
			{
				if( m_original_button_cancelled )
				{
					Button_Down( touched_object );
				}
			}
		}
	}

	private void Button_Down( GameObject touched_object )
	{
		if( touched_object == null )
			return;
		
		m_original_button_cancelled = false;
	}
	
	private void Button_Up( GameObject touched_object )
	{
		if( touched_object == null )
			return;

		if( touched_object != this.gameObject )
			return;

		// Marking the press finished here means later Moved or Stationary phases do not re-arm it.
		Button_Cancel( touched_object );
		
		// check for internet connection
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			if( State.IAP_script )
			{
				State.IAP_script.show_no_internet_message();
			}
			return;
		}

		// Checks run in order: no network shows a message; a completed spending quota opens the
		// full screen; an ad or offerwall already up does nothing.
		if( State.get_spending_quota_complete() )
		{
			MoreGamesScreenBehavior.show_screen();
			return;
		}

		// do not show ad if interstitial is already active or tapjoy is already up
		if(AdSystem.is_interstitial_active() || TapjoyScript.is_tj_offerwall_active())
		{
			return;
		}

		// Analytics are sent only when the interstitial reports it was not shown.
		bool ad_shown = State.ad_system_script.show_more_games_interstitial(m_placement);

		if( !ad_shown )
		{
			send_flurry_events_for_button_press();
		}
	}

	private void Button_Cancel( GameObject touched_object )
	{
		if( touched_object == null )
			return;

		m_original_button_cancelled = true;
	}

	private void send_flurry_events_for_button_press()
	{
		if( !State.progression_script )
		{
			Debug.LogError( "Progression script not hooked up." );
			return;
		}
		
		// Menu presses and all other placements keep separate counters and event names.
		if( m_placement == more_games_button_placement.menu )
		{
			// The counter is incremented before it is read back, so the first press ever reports a
			// total of 1. Time.time counts seconds since launch, so 600 marks ten minutes.
			Utility.increment_pref( "more_games_button_press_count_menu", 1 );
			
			FlurryData.send_flurry_event( 
				"MoreGamesFromMenuButtonPressedEvent", 
				"TotalTimesPressed", 	PlayerPrefs.GetInt( "more_games_button_press_count_menu", 0 ).ToString(), 
				"LevelWhenPressed", 	State.progression_script.get_current_level().ToString(), 
				"PressedWithinFirst10Minutes", 	Time.time < 600.0f ? "True" : "False" 
			);
		}
		else
		{
			Utility.increment_pref( "more_games_button_press_count", 1 );
			
			FlurryData.send_flurry_event( 
				"MoreGamesButtonPressedEvent", 
				"TotalTimesPressed", 	PlayerPrefs.GetInt( "more_games_button_press_count", 0 ).ToString(), 
				"LevelWhenPressed", 	State.progression_script.get_current_level().ToString(), 
				"PressedWithinFirst10Minutes", 	Time.time < 600.0f ? "True" : "False" 
			);
		}
	}

}
