/*
 * Collects per-session game statistics in static fields and reports them to Flurry through
 * FlurryAndroid, along with button press events. init starts a Flurry session once, and the
 * string-based event senders call it when no session has been started. Game code fills the
 * statistics through the four register methods. When SessionManager reports a pause that ends the
 * session, send_flurry_data logs them as one "Session" event and ends the Flurry session, and
 * reset then clears them. A resume starts a new Flurry session. All state is static, and the
 * single kept instance survives scene loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlurryData : MonoBehaviour
{
	static int m_starting_coins = 0;
	static int m_ending_coins = 0;
	static int m_ending_level = 0;
	static int m_total_coins_droped = 0;
	static int m_combo_1 = 0;
	static int m_combo_2 = 0;
	static int m_combo_3 = 0;
	static int m_combo_4 = 0;
	static int m_combo_5_plus = 0;
	
	static bool m_loaded_starting_coins = false;
	static bool m_loaded_ending_coins = false;
	static bool m_loaded_ending_level = false;
	static bool m_loaded_coin_drops = false;
	
	static bool m_initialized = false;
	
	/// <summary>
	/// Only the first instance is kept, and only that instance subscribes to the session events, so
	/// each pause and resume is handled once.
	/// </summary>
	static FlurryData s_instance = null;
	
	// Event and parameter names of the button press events; other scripts spell the same names out.
	public const string SHOP_BUTTON_PRESSED_EVENT = "ShopButtonPressedEvent";
	public const string MENU_BUTTON_BUTTON_PRESSED_EVENT = "MenuButtonPressedEvent";
	public const string FREE_COINS_BUTTON_PRESSED_EVENT = "FreeCoinsButtonPressedEvent";
	public const string PUZZLE_SCREEN_BUTTON_PRESSED_EVENT = "PuzzleScreenButtonPressedEvent";
	public const string TOTAL_TIMES_PRESSED = "TotalTimesPressed";
	public const string LEVEL_WHEN_PRESSED = "LevelWhenPressed";
	public const string PRESSED_WITHIN_FIRST_10_MINUTES = "PressedWithinFirst10Minutes";
	public const string TRUE = "True";
	public const string FALSE = "False";
	
	[Serializable]
	public class FlurryEvent {
		public string Name;
		public FlurryParameter[] Parameters;
	}
	
	[Serializable]
	public class FlurryParameter {
		public string Name;
		public string Value;
	}
	
	public void Awake (){
		
		// A later copy destroys its whole GameObject on Awake, so the first instance, which
		// DontDestroyOnLoad keeps across scenes, stays the only one.
		if(s_instance == null){
			s_instance = this;
			DontDestroyOnLoad(gameObject.transform.gameObject);
			SessionManager.on_application_pause_event += on_application_pause;
			SessionManager.on_application_resume_event += on_application_resume;
		}
		else{
			Debug.LogWarning("Flurry: more than one Flurry object in the scene (" +
								Application.loadedLevel + ")!\nDestroying myself, There can only be one!");
			Destroy(gameObject.transform.gameObject);
		}
	}
	
	public static FlurryData get_instance(){
		return s_instance;
	}
	
	//You call this if you want to initialize Flurry FROM YOUR C# CODE
    public static void init ()
    {
		// Repeated calls do nothing; on_application_resume clears m_initialized first so that a
		// resumed app starts a new Flurry session.
		if(m_initialized == true){
			return;
		}
		
		m_initialized = true;
		FlurryAndroid.enableAppCircle ("com.example.CoinDozer");
        FlurryAndroid.onStartSession (AppIDs.FlurryApiKey);
		// Sets the device's unique identifier as the Flurry user ID, then tells
		// NotificationsManager, when one exists, that Flurry has started.
		FlurryAndroid.setUserID(SystemInfo.deviceUniqueIdentifier);
		
		NotificationsManager notifications_manager = NotificationsManager.get_instance();
		if(notifications_manager != null){
			notifications_manager.set_flurry_inited();
		}
		
	}
	
	/// <summary>
	/// Although this is an instance method, it clears the static counters and all four loaded
	/// flags, so send_flurry_data will not report again until every register method has been called
	/// again.
	/// </summary>
	public void reset(){
		m_starting_coins = 0;
		m_ending_coins = 0;
		m_ending_level = 0;
		m_total_coins_droped = 0;
		m_combo_1 = 0;
		m_combo_2 = 0;
		m_combo_3 = 0;
		m_combo_4 = 0;
		m_combo_5_plus = 0;
		
		m_loaded_starting_coins = false;
		m_loaded_ending_coins = false;
		m_loaded_ending_level = false;
		m_loaded_coin_drops = false;
	}
		
	public static void register_starting_coins(int start_coins){
		m_starting_coins = start_coins;
		m_loaded_starting_coins = true;
	}
	
	public static void register_ending_coins(int ending_coins){
		m_ending_coins = ending_coins;
		m_loaded_ending_coins = true;
	}
	public static void register_ending_level(int end_level){
		m_ending_level = end_level;
		m_loaded_ending_level = true;
	}
	
	public static void register_coin_drops(int coins_dropped, int drop_combo_1, int drop_combo_2, int drop_combo_3, int drop_combo_4, int drop_combo_5_plus){
		m_total_coins_droped = coins_dropped;
		
		m_combo_1 = drop_combo_1;
		m_combo_2 = drop_combo_2;
		m_combo_3 = drop_combo_3;
		m_combo_4 = drop_combo_4;
		m_combo_5_plus = drop_combo_5_plus;
		
		m_loaded_coin_drops = true;
	}
	
	public static void send_flurry_event(FlurryData.FlurryEvent flurry_event)
	{
		if(!validity_check(flurry_event)){
			return;
		}
		
		// An empty Parameters array passes validity_check and is logged as a plain event without
		// parameters.
		if(flurry_event.Parameters.Length == 0){
			log_event(flurry_event.Name);
			return;
		}
		
		Dictionary<string,string> event_parameters = new Dictionary<string, string>();			
		for(int param_index = 0; param_index < flurry_event.Parameters.Length; ++param_index){
				
			// Dictionary.Add throws ArgumentException when two parameters share a name, so the
			// parameter names within one event must be distinct.
			event_parameters.Add(flurry_event.Parameters[param_index].Name, flurry_event.Parameters[param_index].Value);
		}
		
		log_event_with_parameters(flurry_event.Name, event_parameters);
    }
	
    public static void send_flurry_event(string event_name)
    {
		if(m_initialized == false){
			init();
		}
		
		if(event_name == null || event_name == string.Empty){
			Debug.LogError("event_name is null or empty");
			return;
		}
		
		log_event(event_name);
    }
	
	/// <summary>
	/// Expects the event name first, followed by key and value pairs, so the count must be odd and
	/// at least three; a call with only a name binds to the single-string overload instead.
	/// </summary>
	public static void send_flurry_event(params string[] event_data){
		
		if(m_initialized == false){
			init();
		}
		
		if(event_data == null){
			Debug.LogError("event_data == NULL");
			return;
		}
		
		if(event_data.Length < 3 || event_data.Length % 2 == 0){
			
			Debug.LogError("send_flurry_event() has an unexpected number of strings");
			if(event_data != null){
				
				for(int string_index = 0; string_index < event_data.Length; ++string_index){
					if(string.IsNullOrEmpty(event_data[string_index]) == false){
						Debug.LogError("event_data[" + string_index +"]: " + event_data[string_index]);
					}
				}
			}
			return;
		}
		
		Dictionary<string,string> event_parameters = new Dictionary<string, string>();			
		// Steps through the pairs by their value index. For {"ShopButtonPressedEvent",
		// "5dozerDollars", "5dozerDollars"}, the loop runs once with param_index 2, taking its key
		// from event_data[1] and its value from event_data[2].
		for(int param_index = 2; param_index < event_data.Length; param_index += 2){
			
			string parameter_key = "NULL";
			// A null or empty key or value is logged and replaced by "NULL", and the pair is still
			// kept; if two pairs' keys both become "NULL", Add throws on the second one.
			if(string.IsNullOrEmpty(event_data[param_index-1])){
				Debug.LogError("event_data[" + (param_index-1) + "] is null");
				parameter_key = "NULL";
			}
			else{
				parameter_key = event_data[(param_index - 1)];
			}
			
			string parameter_value = "NULL";
			if(string.IsNullOrEmpty(event_data[param_index])){
				Debug.LogError("event_data[" + (param_index) + "] is null");
				parameter_value = "NULL";
			}
			else{
				parameter_value = event_data[(param_index)];
			}
			
			event_parameters.Add(parameter_key, parameter_value);
		}
		
		log_event_with_parameters(event_data[0], event_parameters);
	}
	
	private void on_application_pause (bool session_ending){
		// Only a pause that ends the session sends and clears the statistics; any other pause
		// leaves them in place for the ongoing session.
		if(session_ending == true){
			send_flurry_data();
			reset();
		}
	}
	
	private void on_application_resume(bool start_new_session){
		m_initialized = false;
		init();
	}
	
	public static void send_flurry_data (){
		
		if(m_initialized == false){
			init();
		}
		
		// All four register methods must have run since the last reset; otherwise the report is
		// skipped, and this method does not end the Flurry session.
		if(m_loaded_starting_coins == false ||
			m_loaded_ending_coins == false ||
			m_loaded_ending_level == false ||
			m_loaded_coin_drops == false){
			
			Debug.LogError("FlurryData: Data is incomplete\n" +
							"m_loaded_starting_coins: " + m_loaded_starting_coins + "\n" +
							"m_loaded_ending_coins: " + m_loaded_ending_coins + "\n" +
							"m_loaded_ending_level: " + m_loaded_ending_level + "\n" +
							"m_loaded_coin_drops: " + m_loaded_coin_drops);
			return;
		}
			
		Dictionary<string,string> event_params = new Dictionary<string, string>();
			
		event_params.Add("StartCoins", m_starting_coins.ToString());
		event_params.Add("EndCoins", m_ending_coins.ToString());
		event_params.Add("EndLevel", m_ending_level.ToString());
		event_params.Add("CoinsDropped", m_total_coins_droped.ToString());
			
		event_params.Add("DropCombo1", m_combo_1.ToString());
		event_params.Add("DropCombo2", m_combo_2.ToString());
		event_params.Add("DropCombo3", m_combo_3.ToString());
		event_params.Add("DropCombo4", m_combo_4.ToString());
		event_params.Add("DropCombo5+", m_combo_5_plus.ToString());
		
		log_event_with_parameters ("Session", event_params);
		
		// Runs after the summary event, so the "Session" event is logged before the session
		// closes.
		FlurryAndroid.onEndSession ();
    }
	
	public static void show_catalog(string hook){
		// When there is no network connection at all, the catalog is not opened.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		
		FlurryAndroid.openCatalog (hook);
	}
	
	static void log_event_with_parameters(String event_name, Dictionary<string, string> parameters) {
		FlurryAndroid.logEvent(event_name, parameters);
	}
	 
	 static void log_event(String event_name) {
		FlurryAndroid.logEvent(event_name);
	}
	
	public static bool validity_check (FlurryEvent flurry_event){
		if(flurry_event == null){
			Debug.LogWarning("flurry_event is null");
			return false;
		}
		if(string.IsNullOrEmpty(flurry_event.Name) == true){
			Debug.LogWarning("Name is empty");
			return false;
		}
		if(flurry_event.Parameters == null){
			Debug.LogWarning("Parameters is null");
			return false;
		}
		
		// One parameter with an empty name or value rejects the whole event, and a warning says
		// which part was empty.
		foreach(FlurryParameter parameter in flurry_event.Parameters){
			if(string.IsNullOrEmpty(parameter.Name) == true){
				Debug.LogWarning("Name is empty");
				return false;
			}
			if(string.IsNullOrEmpty(parameter.Value) == true){
				Debug.LogWarning("Value is empty");
				return false;
			}
		}
		
			
		return true;
	}
}
