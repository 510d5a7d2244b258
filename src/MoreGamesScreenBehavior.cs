/*
 * Runs the "more games" screen: a panel of store buttons, a site button and a back button, driven
 * by the same touch-press state machine as the menu button. Awake registers the instance in
 * State.more_games_screen_script, hides the panel, fills the platform's store URLs and subscribes
 * to touches. The static show_screen and go_back_to_previous_screen reach the panel only through
 * that State reference, so they require Awake to have run first. A release on a button opens its
 * URL, or restores the screen that was active before the panel opened.
 */
using UnityEngine;

public class MoreGamesScreenBehavior : MonoBehaviour
{
	[SerializeField] private Collider m_game_01;
	[SerializeField] private Collider m_game_02;
	[SerializeField] private Collider m_game_03;
	[SerializeField] private Collider m_game_04;
	[SerializeField] private Collider m_game_05;
	[SerializeField] private Collider m_game_06;
	[SerializeField] private Collider m_dalratec;
	[SerializeField] private Collider m_back_button;

	private bool 		 m_original_button_cancelled;
	private GameObject   m_down_button;


	private enum GameIndex
	{	
		GAME01 = 0,
		GAME02,
		GAME03,
		GAME04,
		GAME05,
		GAME06,
		SIZE
	};

	/// <summary>
	/// GameIndex.SIZE sizes the array, giving six slots. Each slot is read by the matching game
	/// collider in Button_Up.
	/// </summary>
	private string[] urls = new string[(int)GameIndex.SIZE];

	/// <summary>
	/// The field is static, so it holds its value even though show_screen and
	/// go_back_to_previous_screen are static. It falls back to Main if the panel is closed without
	/// having been opened.
	/// </summary>
	private static ScreenType s_return_screen = ScreenType.Main;
		
	public void Awake()
	{
		State.more_games_screen_script = this;
		activate_screen( false );
		set_up_urls();
		InputManager.on_game_object_touched_event += on_touched_event;
	}
	
	void OnDestroy()
	{
		InputManager.on_game_object_touched_event -= on_touched_event;
	}
	
	public static void show_screen()
	{
		// The current menu screen is captured before switching, so the back button returns to
		// wherever the panel was opened from.
		s_return_screen = State.menus_script.get_screen();
		State.more_games_screen_script.activate_screen( true );
		State.menus_script.set_screen( ScreenType.MoreGames, false );
	}

	public static void go_back_to_previous_screen()
	{
		State.menus_script.set_screen( s_return_screen, false );
		State.more_games_screen_script.activate_screen( false );
	}
	
	private void activate_screen( bool active )
	{
		gameObject.SetActiveRecursively( active );	

		// This must follow the recursive activation, which would otherwise re-enable every child.
		// Android hides the sixth game button and other platforms hide the fifth, so only one of
		// the two is visible.
		special_case_button_adjustments();
	}

	private void special_case_button_adjustments()
	{
		if( Platforms.platform == Platform.Android )
		{
			if( m_game_06 )
			{
				m_game_06.gameObject.SetActiveRecursively( false );
			}
		}
		else
		{
			if( m_game_05 )
			{
				m_game_05.gameObject.SetActiveRecursively( false );
			}
		}
	}

	private void set_up_urls()
	{
		// Slots five and six are given the same link on each platform, because only one of those
		// buttons is shown at a time. Platforms not matched here leave every slot null.
		if( Platforms.platform == Platform.iOS )
		{
			urls[(int)GameIndex.GAME01] = "http://itunes.apple.com/us/app/coin-dozer-world-tour/id412840230?mt=8";
			urls[(int)GameIndex.GAME02] = "http://itunes.apple.com/us/app/cookie-dozer/id377624008?mt=8";
			urls[(int)GameIndex.GAME03] = "http://itunes.apple.com/us/app/prize-claw/id434800417?mt=8";
			urls[(int)GameIndex.GAME04] = "http://itunes.apple.com/us/app/horse-frenzy/id395317832?mt=8";
			urls[(int)GameIndex.GAME05] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
			urls[(int)GameIndex.GAME06] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
		}
		else if( Platforms.platform == Platform.iPad )
		{
			urls[(int)GameIndex.GAME01] = "http://itunes.apple.com/az/app/coin-dozer-world-tour-hd/id458642688?mt=8";
			urls[(int)GameIndex.GAME02] = "http://itunes.apple.com/us/app/cookie-dozer-for-ipad/id429974502?mt=8";
			urls[(int)GameIndex.GAME03] = "http://itunes.apple.com/us/app/prize-claw-hd/id454233285?mt=8";
			urls[(int)GameIndex.GAME04] = "http://itunes.apple.com/us/app/horse-frenzy-for-ipad/id413594876?mt=8";
			urls[(int)GameIndex.GAME05] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
			urls[(int)GameIndex.GAME06] = "http://itunes.apple.com/us/app/frog-toss!/id418202202?mt=8";
		}
		else if( Platforms.platform == Platform.Android )
		{
			urls[(int)GameIndex.GAME01] = "market://details?id=com.dalratec.CoinDozerWorld";
			urls[(int)GameIndex.GAME02] = "market://details?id=com.leftover.CookieDozer";
			urls[(int)GameIndex.GAME03] = "market://details?id=com.dalratec.PrizeClaw";
			urls[(int)GameIndex.GAME04] = "market://details?id=com.dalratec.HorseFrenzy";
			urls[(int)GameIndex.GAME05] = "market://details?id=com.dalratec.Paplinko";
			urls[(int)GameIndex.GAME06] = "market://details?id=com.dalratec.Paplinko";
		}
	}

	private void Button_Up( GameObject touched_object )
	{
		if( touched_object == null )
			return;

		Button_Cancel( touched_object );

		// Each collider is null-checked before its gameObject is compared, so unassigned buttons
		// are skipped. The first match wins, and the back button is checked last.
		if( m_game_01 && touched_object == m_game_01.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME01] );
		}
		else if( m_game_02 && touched_object == m_game_02.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME02] );
		}
		else if( m_game_03 && touched_object == m_game_03.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME03] );
		}
		else if( m_game_04 && touched_object == m_game_04.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME04] );
		}
		else if( m_game_05 && touched_object == m_game_05.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME05] );
		}
		else if( m_game_06 && touched_object == m_game_06.gameObject )
		{
			Application.OpenURL( urls[(int)GameIndex.GAME06] );
		}
		else if( m_dalratec && touched_object == m_dalratec.gameObject )
		{			
			Application.OpenURL("http://www.dalratec.com");
		}
		else if( m_back_button && touched_object == m_back_button.gameObject )
		{
			go_back_to_previous_screen();	
		}
	}

	/// <summary>
	/// A release activates a button only if the same object received the Began touch. Dragging away
	/// cancels the press once, and returning before release re-arms it.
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
			// The cancelled flag prevents repeated cancels on every Moved or Stationary event
			// while the finger stays off the button.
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

	private void Button_Cancel( GameObject touched_object )
	{
		if( touched_object == null )
			return;

		m_original_button_cancelled = true;
	}

}
