/*
 * Runs the options menu: it registers itself in State, listens to InputManager touch events, and
 * tracks each press from start to end. on_touched_event tracks which object a touch began on in
 * m_down_button. It uses m_original_button_cancelled so that a press becomes Button_Up only if it
 * ends on that same object, and becomes Button_Cancel if the finger leaves it. Volume is chosen by
 * touching or dragging over A_VOLUME_COLLISION_OBJECTS, and the chosen index is written to
 * PlayerPrefs and State.game_volume. Button_Up dispatches to menu navigation, the notification
 * switch, the social panel, Facebook logout and the iPad Game Center toggle. Logout taps are
 * throttled by a block flag that a timed coroutine or a fresh login clears.
 */
using UnityEngine;
using System.Collections;

public class Options : MonoBehaviour
{
	/// <summary>
	/// Two x positions for the notification switch, indexed by the notifications_enabled pref:
	/// index 0 when it reads 0, index 1 when it reads 1, which is the default.
	/// </summary>
	private float[] m_notification_pos = { 0.09483521f, -0.09752466f };
	
	private GameObject m_down_button;
	/// <summary>
	/// Set by Button_Cancel and cleared by Button_Down, so a drag off the pressed object cancels it
	/// once, and dragging back presses it again.
	/// </summary>
	private bool m_original_button_cancelled;
	
	/// <summary>
	/// The array index of a touched object becomes the stored volume, so the volume range is 0 to
	/// Length - 1, and each object's x is where the sound knob is placed.
	/// </summary>
	[SerializeField] public GameObject[] A_VOLUME_COLLISION_OBJECTS;
	
	[SerializeField] public GameObject	OBJ_B_SOUND;
	[SerializeField] public Texture[] 	SOUND_BUTTON_TEXTURES;
	[SerializeField] public GameObject	OBJ_B_BACK_TO_GAME;
	[SerializeField] public GameObject  OBJ_S_NOTIFY; 
	[SerializeField] public GameObject	OBJ_B_NOTIFY;
	[SerializeField] public GameObject	BONUS_COINS_MENU_BUTTON;
	[SerializeField] GameObject			m_facebook_button;
	[SerializeField] GameObject			m_facebook_logout_button;
	
	[SerializeField] public GameObject	OBJ_B_GC;
	[SerializeField] public TextMesh	TEXT_GC_ON_OFF;
	
	[SerializeField] public GameObject	BONUS_COINS_MENU_BUTTON_BACK;

	[SerializeField] SocialScreen m_social_screen;	
	private int m_social_button_up_counter = 0;
	/// <summary>
	/// Whole seconds of Time.time at the last social panel open; 0 means no open has been recorded
	/// yet.
	/// </summary>
	private int m_social_button_up_time = 0;

	private const float LOGOUT_REQUEST_TIMEOUT_IN_SECONDS 	 	= 15f;
	private const float LOGOUT_REQUEST_TIMEOUT_COROUTINE_YIELD_TIME = 0.5f;
	
	/// <summary>
	/// While true, logout taps are ignored; it is cleared by the timeout coroutine or by the logout
	/// button being shown again.
	/// </summary>
	private bool m_block_logout_requests						= false;
	private bool m_logout_request_timeout_coroutine_active      = false;
	private float m_unblock_logout_requests_time				= 0f;

	public void Awake()
	{
		State.options_script = this;
		InputManager.on_game_object_touched_event += on_touched_event;
	}

	// Use this for initialization
	public void Start()
	{
		// A sound_onoff value of 0 becomes a stored volume of 0, and the key is deleted so this
		// happens only once; a nonzero value leaves the key in place.
		if (PlayerPrefs.HasKey("sound_onoff") && PlayerPrefs.GetInt("sound_onoff", 1) == 0) {
			PlayerPrefs.SetInt("volume", 0);

			PlayerPrefs.DeleteKey("sound_onoff");
		}
		
		// With no saved volume the game starts at step 7.
		State.game_volume = PlayerPrefs.GetInt("volume", 7);

		TransformUtil.set_x_pos(OBJ_B_NOTIFY.transform, m_notification_pos[PlayerPrefs.GetInt("notifications_enabled", 1)]);

		Set_Sound_Button_Texture();
		
		// A render queue of 10000 draws the knob after ordinary scene geometry, so it stays
		// visible over the slider.
		OBJ_B_SOUND.renderer.material.renderQueue = 10000;
		
		if (Platforms.platform == Platform.iPad)
		{
			Set_GC_Button_Text();
			TEXT_GC_ON_OFF.renderer.material.color = Color.black;
			TEXT_GC_ON_OFF.renderer.material.renderQueue = 10000;
		}
		
		// The component stays disabled until Open_Menu enables it.
		this.enabled = false;

		update_facebook_button_display();
	}

	public void Open_Menu()
	{
		Set_Sound_Button_Texture();
		
		State.menus_script.set_screen(ScreenType.Menu, false);
		
		this.enabled = true;

		set_facebook_logout_button_active(WelveRio.is_session_valid());
	}

	public void Close_Menu()
	{
		if(this.enabled)
			this.enabled = false;
	}
	
	public void Set_Sound_Button_Texture()
	{
		// The bounds check keeps the index inside the array, and only the knob move depends on it.
		// For example, a volume of 7 with 11 objects moves the knob to object 7's x. The texture
		// below is set either way.
		if(State.game_volume >= 0 && State.game_volume < A_VOLUME_COLLISION_OBJECTS.Length)
		{
			Vector3 temp = new Vector3(A_VOLUME_COLLISION_OBJECTS[(int)State.game_volume].transform.position.x, OBJ_B_SOUND.transform.position.y, OBJ_B_SOUND.transform.position.z);
			
			OBJ_B_SOUND.transform.position = temp;
		}
		
		int texture_index = 0;
		
		// Texture 0 means muted; any volume above 0 uses texture 1.
		if(State.game_volume > 0)
			texture_index = 1;
		
		OBJ_B_SOUND.renderer.material.mainTexture = SOUND_BUTTON_TEXTURES[texture_index];
		
	}
	
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		if (touch_phase == TouchPhase.Began)
		{
			// Save the object that began touching
			m_down_button = touched_object;
			Button_Down(touched_object);
		}
		else
		if (touch_phase == TouchPhase.Ended)
		{
			if (touched_object == m_down_button)
			{
				Button_Up(touched_object);
			}
			else
			{
				Button_Cancel(m_down_button);
			}
		}
		else
		{
			// Every phase other than Began and Ended lands here, so dragging across the volume
			// objects keeps changing the volume.
			Touching_Button(touched_object);
			
			if (touched_object != m_down_button)
			{
				if (!m_original_button_cancelled)
				{
					Button_Cancel(m_down_button);
				}
			}
			else
			{
				if (m_original_button_cancelled)
				{
					Button_Down(touched_object);
				}
			}
		}
	}
	
	public void Adjust_Volume(GameObject touched_object)
	{
		// The knob moves to any object passed in. The volume changes only if that object is in
		// A_VOLUME_COLLISION_OBJECTS.
		TransformUtil.set_x_pos(OBJ_B_SOUND.transform, touched_object.transform.position.x);

		for(int i = 0; i < A_VOLUME_COLLISION_OBJECTS.Length; i++)
		{
			if(touched_object == A_VOLUME_COLLISION_OBJECTS[i])
			{
				PlayerPrefs.SetInt("volume", i);
				State.game_volume = i;
				
				// The audio volume is one tenth of the step, so step 7 gives 0.7.
				State.sound_script.AUDIO_SOURCE.volume = State.game_volume * 0.1f;
				
				Set_Sound_Button_Texture();
			}
		}
	}

	public void Touching_Button(GameObject touched_object)
	{
		// A finger over empty space reports no object.
		if (touched_object != null && touched_object.tag == "volume")
		{
			Adjust_Volume(touched_object);
		}
	}
	
	public void Button_Down(GameObject touched_object)
	{
		if (touched_object == null)
		{
			return;
		}
		
		// A new press starts uncancelled, so a later drag off it can cancel it exactly once.
		m_original_button_cancelled = false;
		
		if (touched_object.tag == "volume")
		{
			Adjust_Volume(touched_object);
		}
	}

	public void ToggleNotificationSwitch()
	{
		NotificationsManager.toggle_notifications();

		TransformUtil.set_x_pos(OBJ_B_NOTIFY.transform, m_notification_pos[PlayerPrefs.GetInt("notifications_enabled", 1)]);
	}
	
	public void on_facebook_login()
	{
		set_facebook_logout_button_active(true);
	}
	
	public void on_facebook_logout()
	{
		set_facebook_logout_button_active(false);
	}
	
	public void update_facebook_button_display()
	{
		if (gameObject.active)
		{
			set_facebook_logout_button_active(WelveRio.is_session_valid());
		}
	}
	
	public void Button_Up(GameObject touched_object)
	{
		if (touched_object == null)
		{
			return;
		}
		
		// Button_Cancel marks the press finished before any action runs. While State.paused is
		// set, no button does anything.
		Button_Cancel(touched_object);
		
		if (State.paused)
		{
			return;
		}
		
		if (touched_object == OBJ_B_BACK_TO_GAME)
		{
			State.menus_script.set_screen(ScreenType.Main, false);
			
			Close_Menu();
		}
		else if (touched_object == BONUS_COINS_MENU_BUTTON)
		{
			if (State.progression_script)
			{
				// The count is incremented before it is read, so TotalTimesPressed includes this
				// press. The last field compares Time.time with 600 seconds.
				Utility.increment_pref("special_coins_menu_button_press_count", 1);
				FlurryData.send_flurry_event("SpecialCoinsButtonPressedEvent", 
											 "TotalTimesPressed", PlayerPrefs.GetInt("special_coins_menu_button_press_count", 0).ToString(), 
											 "LevelWhenPressed", State.progression_script.get_current_level().ToString(),
											 "PressedWithinFirst10Minutes", (Time.time < (10 * 60) ? "True" : "False"));
			}
			
			State.menus_script.set_screen(ScreenType.Info, false);
		}
		else if (touched_object == BONUS_COINS_MENU_BUTTON_BACK)
		{
			Open_Menu();
		}
		else if (touched_object == OBJ_S_NOTIFY)
		{
			ToggleNotificationSwitch(); 
		}
		else if (touched_object == m_facebook_button)
		{
			on_social_button_up();
		}
		else if (touched_object == m_facebook_logout_button)
		{
			on_facebook_logout_button_up();
		}
		else if (Platforms.platform == Platform.iPad && touched_object == OBJ_B_GC)
		{
			GC_On_Off();
		}
	}
	
	public void Button_Cancel(GameObject touched_object)
	{
		if (touched_object == null)
		{
			return;
		}

		m_original_button_cancelled = true;
	}
	
	public void GC_On_Off()
	{
		// With no network reachability the toggle is a silent no-op.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return;
		}
		
		if (GameCenterScript.m_gamecenter_enabled)
		{
			State.game_center_script.Enable_Game_Center(false);
			PlayerPrefs.SetInt("gc_on", 0);
			// Only switching off shows the restart notice; switching on does not.
			State.IAP_script.show_message("Restart for this setting to take effect");
		}
		else
		{
			State.game_center_script.Enable_Game_Center(true);
			PlayerPrefs.SetInt("gc_on", 1);
		}
		
		// The label shows whatever GameCenterScript.m_gamecenter_enabled holds after the
		// Enable_Game_Center call.
		Set_GC_Button_Text();
	}
	
	public void Set_GC_Button_Text()
	{
		if (GameCenterScript.m_gamecenter_enabled)
		{
			TEXT_GC_ON_OFF.text = "On";
		}
		else
		{
			TEXT_GC_ON_OFF.text = "Off";		
		}
	}

	private void on_facebook_logout_button_up()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			State.IAP_script.show_no_internet_message();
			return;
		}
		
		if (m_block_logout_requests == false)
		{
			// The deadline is written before the coroutine starts, so a loop that is already
			// running waits until this new deadline.
			m_unblock_logout_requests_time = Time.time + LOGOUT_REQUEST_TIMEOUT_IN_SECONDS;
			
			m_social_screen.facebook_logout();
			
			StartCoroutine(block_logout_requests_with_timeout_coroutine());
		}
	}
	
	private void on_social_button_up()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			State.IAP_script.show_no_internet_message();
			return;
		}
		
		m_social_screen.show_panel();
		
		register_metrics_social_screen_shown("PlayerInitiated");
	}
	
	public void on_social_screen_forced_open()
	{
		register_metrics_social_screen_shown("GiftInitiated");
	}
	
	private void register_metrics_social_screen_shown(string source)
	{
		int time_since_last_open = 0;
		
		// The first open reports an ElapsedTime of 0. Opens at 100 s and 130 s report an
		// ElapsedTime of 30 for the second, with a PanelOpenedCount of 1, because the count is
		// sent before it is incremented.
		if (m_social_button_up_time > 0)
		{
			time_since_last_open = (int)Time.time - m_social_button_up_time;
		}
		
		FlurryData.send_flurry_event("FacebookPanel::PanelOpened",
									 "PlayerInitiated", source,
									 "PanelOpenedCount", m_social_button_up_counter.ToString(),
									 "ElapsedTime", time_since_last_open.ToString());
		
		m_social_button_up_counter++;
		m_social_button_up_time = (int)Time.time;
	}
	
	private void set_facebook_logout_button_active(bool active)
	{
		m_facebook_logout_button.active = active;

		if(active == true)
		{
			// Showing the logout button again, as after a login, lifts the block at once, even if
			// a timeout loop is still waiting.
			m_block_logout_requests = false;
		}
	}
	
	private IEnumerator block_logout_requests_with_timeout_coroutine()
	{
		// Blocks first, so a tap while an earlier loop still runs is blocked too.
		m_block_logout_requests = true;

		// A second start only re-blocks and exits, and the loop that is already running honours
		// the pushed-back deadline.
		if (m_logout_request_timeout_coroutine_active == true)
			yield break;
		
		m_logout_request_timeout_coroutine_active = true;

		// Polling every 0.5 s means the unblock can come up to half a second after the deadline.
		while (m_unblock_logout_requests_time > Time.time)
		{
			yield return new WaitForSeconds(LOGOUT_REQUEST_TIMEOUT_COROUTINE_YIELD_TIME);
		}

		m_logout_request_timeout_coroutine_active = false;
		
		m_block_logout_requests = false;
	}
}
