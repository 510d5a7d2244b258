using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that, on startup and resume, turns received local notifications into queued analytics
/// events and rewards, and schedules new ones inside allowed hours.
/// </summary>
public class NotificationsManager : MonoBehaviour
{
	private const string NOTIFICATIONS_REWARD_DOZER_DOLLAR_FUNCTION_NAME = "notifications_add_dozer_dollars";
	private const string GAME_NAME = "Coin Dozer";
	
	private const string PREF_STARTUP_YEAR = "startup_year";
	private const string PREF_STARTUP_MONTH = "startup_month";
	private const string PREF_STARTUP_DAY = "startup_day";
	private const string PREF_STARTUP_HOUR = "startup_hour";
	private const string PREF_STARTUP_MINUTE = "startup_minute";
	public const string PREF_NOTIFICATIONS_ENABLED = "notifications_enabled";
	private const string PREF_NOTIFICATIONS_COUNT = "notifications_count";
	private const string PREF_NOTIFICATION_PARAMS = "notification_params_";
	
	private const string PARAM_EVENT_NAME = "event_name";
	private const string PARAM_PARAMETER_NAME = "parameter_name";
	private const string PARAM_SENT_VALUE = "sent_value";
	private const string PARAM_SUCCESS_VALUE = "success_value";
	private const string PARAM_REWARDS_DOZER_DOLLAR = "rewards_dozer_dollar";
	private const string PARAM_FIRE_DATE = "fire_date";
	
	[SerializeField] private ManagedNotification[] m_notifications; // defined in inspector
    [SerializeField] private string m_minimum_notification_time_weekday; // defined in inspector
    [SerializeField] private string m_maximum_notification_time_weekday; // defined in inspector
	[SerializeField] private string m_minimum_notification_time_weekend; // defined in inspector
	[SerializeField] private string m_maximum_notification_time_weekend; // defined in inspector
	private static bool s_notifications_enabled = true;
	
	// flurry event queue stuff
	private class QueuedEvent
	{
		public string name = string.Empty;
		public Dictionary<string, string> parameters = null;
		
		public QueuedEvent( string name )
		{
			this.name = name;
		}
		
		public QueuedEvent( string name, Dictionary<string, string> parameters )
		{
			this.name = name;
			this.parameters = parameters;
		}
	}
	
	private Queue<QueuedEvent> m_event_queue = new Queue<QueuedEvent>();
	private DateTime m_startup_time; // time this app was opened
	private bool m_flurry_session_started = false;
	private static NotificationsManager s_instance;
	
	private bool m_logging_events = false; // it seems that flurry has a problem was with multiple sessions when there is no time in between sending calls
	
	[Serializable]
	private class ManagedNotificationParameters
	{
		public string  alertBody =	string.Empty;
		public string  sentValue =	string.Empty;
		public string  successValue = string.Empty;
		public bool rewardsDozerDollar = false;
	}
	
	[Serializable]
	private class ManagedNotification
	{
		public ManagedNotificationParameters[] parameters;
		/// <summary>
		/// Parsed with TimeSpan.Parse, for example "1.02:30:00" is 1 day, 2 hours and 30 minutes.
		/// </summary>
		public string timeOffset = string.Empty;
		public string eventName = string.Empty;
		public string parameterName = string.Empty;
		public bool onlyAfterMaxRegen = false;
		public NotificationType 	type = NotificationType.Timed;
		public bool clampTimeRange = false;
	}
	
	private enum NotificationType
	{
		MaxRegen,
		Timed
	}
	
	public void Awake()
	{
		// validate singleton
		if( !s_instance )
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError( "More than one NotificationsManager in scene." );
			// A duplicate returns before subscribing to pause and resume, so only the first
			// instance handles them.
			return;
		}
		
		// clamp range for weekends and weekdays
		if( string.IsNullOrEmpty( m_minimum_notification_time_weekday ) )
		{
			m_minimum_notification_time_weekday = "00:00:00";
			Debug.LogWarning( "m_minimum_notification_time_weekday not set, defaulting to " + m_minimum_notification_time_weekday );
		}
		
		if( string.IsNullOrEmpty( m_maximum_notification_time_weekday ) )
		{
			m_maximum_notification_time_weekday = "23:59:59";
			Debug.LogWarning( "m_maximum_notification_time_weekday not set, defaulting to " + m_maximum_notification_time_weekday );
		}
		
		
		if( string.IsNullOrEmpty( m_minimum_notification_time_weekend ) )
		{
			m_minimum_notification_time_weekend = "00:00:00";
			Debug.LogWarning( "m_minimum_notification_time_weekday not set, defaulting to " + m_minimum_notification_time_weekend );
		}
		
		if( string.IsNullOrEmpty( m_maximum_notification_time_weekend ) )
		{
			m_maximum_notification_time_weekend = "23:59:59";
			Debug.LogWarning( "m_maximum_notification_time_weekday not set, defaulting to " + m_maximum_notification_time_weekend );
		}
		
		// check for existence of startup date, else set it to now
		// save to prefs the year/month/day/hour/minute of startup (WHEN YOU FIRST START THE APP, NOT WHEN YOU SCHEDULE NOTIFICATIONS)
		int startup_year = PlayerPrefs.GetInt( PREF_STARTUP_YEAR, DateTime.Now.Year );
		int startup_month = PlayerPrefs.GetInt( PREF_STARTUP_MONTH, DateTime.Now.Month );
		int startup_day = PlayerPrefs.GetInt( PREF_STARTUP_DAY, DateTime.Now.Day );
		int startup_hour = PlayerPrefs.GetInt( PREF_STARTUP_HOUR, DateTime.Now.Hour );
		int startup_minute = PlayerPrefs.GetInt( PREF_STARTUP_MINUTE, DateTime.Now.Minute );
		
		if( !PlayerPrefs.HasKey( PREF_STARTUP_DAY ) || startup_day != DateTime.Now.Day || startup_month != DateTime.Now.Month )
		{
			m_startup_time = DateTime.Now;
			PlayerPrefs.SetInt( PREF_STARTUP_YEAR, m_startup_time.Year );
			PlayerPrefs.SetInt( PREF_STARTUP_MONTH, m_startup_time.Month );
			PlayerPrefs.SetInt( PREF_STARTUP_DAY, m_startup_time.Day );
			PlayerPrefs.SetInt( PREF_STARTUP_HOUR, m_startup_time.Hour );
			PlayerPrefs.SetInt( PREF_STARTUP_MINUTE, m_startup_time.Minute );
		}
		else
		{
			m_startup_time = new DateTime( startup_year, startup_month, startup_day, startup_hour, startup_minute, 0 );	
		}
		
		// Missing pref means enabled (default 1).
		s_notifications_enabled = PlayerPrefs.GetInt( PREF_NOTIFICATIONS_ENABLED, 1 ) == 1;
		
		// hook into application pause/resume
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_resume_event += on_application_resume;
	}

	public void Start()
	{
		process_local_notifications();
    }
	
	public static NotificationsManager get_instance()
	{
		return s_instance;
	}
	
	public static bool are_notifications_on()
	{
		return s_notifications_enabled;
	}

	public static void toggle_notifications()
	{
        s_notifications_enabled = !s_notifications_enabled;
        
        PlayerPrefs.SetInt( NotificationsManager.PREF_NOTIFICATIONS_ENABLED, s_notifications_enabled ? 1 : 0 );
	}
	
	
	
	// check for pending notifications and alert flurry, adding dozer dollars as appropriate
	// note: this method is flawed because notifications could be sent after this point and would not be processed until re-processing happened
	public void process_local_notifications()
	{
		LocalNotificationAndroid[] notifications = LocalNotificationsAndroid.GetAllRecievedLocalNotifications();
		// Received notifications are read before everything is cleared; clearing first would lose
		// them.
		clear_scheduled_notifications();
		
		for( int i = 0; i < notifications.Length; ++i )
		{			
			TimeSpan time_since_firing = System.DateTime.Now - notifications[i].fireDate;
			
			// Only notifications whose fire date is already past count as sent.
			if( time_since_firing.TotalMinutes > 0 )
			{
				// grab parameter collection
				if( notifications[i].userInfo != null )
				{
					string event_name = (string)notifications[i].userInfo[PARAM_EVENT_NAME];
					string parameter_name = (string)notifications[i].userInfo[PARAM_PARAMETER_NAME];
					string sent_value = (string)notifications[i].userInfo[PARAM_SENT_VALUE];
					string success_value = (string)notifications[i].userInfo[PARAM_SUCCESS_VALUE];
					
					bool rewards_dozer_dollar = false;
					try
					{
						// The value is stored as bool.ToString(), so "True" or "False"; anything
						// else leaves it false.
						rewards_dozer_dollar = Convert.ToBoolean(notifications[i].userInfo[PARAM_REWARDS_DOZER_DOLLAR]);
					}
					catch( Exception e )
					{
						Debug.Log( "rewards_dozer_dollar is in incorrect format: " + e.ToString() );
					}

					// queue sent event since we are guaranteed to have sent it
					if( !string.IsNullOrEmpty( parameter_name ) && !string.IsNullOrEmpty( sent_value ) )
					{
						Dictionary<string, string> param = new Dictionary<string, string>();
						param.Add( parameter_name, sent_value );
						
						QueuedEvent sent_event = new QueuedEvent( event_name, param );
						m_event_queue.Enqueue( sent_event );
					}
					
					// check to see if we are within the hour time limit for it to count for success/rewards
					if( time_since_firing.TotalMinutes <= 60 )
					{
						// queue success event
						if( !string.IsNullOrEmpty( parameter_name ) && !string.IsNullOrEmpty( success_value ) )
						{
							Dictionary<string, string> param = new Dictionary<string, string>();
							param.Add( parameter_name, success_value );
							
							QueuedEvent success_event = new QueuedEvent( event_name, param );
							m_event_queue.Enqueue( success_event );

							if( rewards_dozer_dollar )
							{
								// Grants 1 through a message to the main camera; nothing happens
								// if no component there handles that name.
								Camera.main.SendMessage( NOTIFICATIONS_REWARD_DOZER_DOLLAR_FUNCTION_NAME, 1 );	
							}
						}
					}
				}
			}
		}
		
		// now that we've validated our notifications, log any if there are any
		if( m_event_queue.Count > 0 )
		{
			log_queued_events();
		}
	}
	
	/// <summary>
	/// clears the scheduled and received notifications
	/// </summary>
	public static void clear_scheduled_notifications()
	{
		LocalNotificationsAndroid.CancelAllLocalNotifications();
        LocalNotificationsAndroid.ClearLocalNotifications();
	}
	
	// notification time offset parameter is based on postback time - that is why fire dates are not being used for flurry events
	private void schedule_notification( ManagedNotification managed_notification, bool time_offset_from_startup )
	{
		// grab a random parameter object that is good for this event
		int random_index = UnityEngine.Random.Range( 0, managed_notification.parameters.Length );
	
		string text = string.Empty;

		Hashtable parameters = new Hashtable();

		text = managed_notification.parameters[random_index].alertBody;
		parameters.Add( PARAM_EVENT_NAME, managed_notification.eventName );
		parameters.Add( PARAM_PARAMETER_NAME, managed_notification.parameterName );
		parameters.Add( PARAM_SENT_VALUE, managed_notification.parameters[random_index].sentValue );
		parameters.Add( PARAM_SUCCESS_VALUE, managed_notification.parameters[random_index].successValue );
		parameters.Add( PARAM_REWARDS_DOZER_DOLLAR, managed_notification.parameters[random_index].rewardsDozerDollar.ToString() );
		
		// figure out fire date by using time offset
		DateTime fireDate = DateTime.MinValue;
        try
        {
            if( time_offset_from_startup )
            {
            	fireDate = m_startup_time.Add( TimeSpan.Parse( managed_notification.timeOffset ) );
            }
            else
            {
				fireDate = DateTime.Now.Add( TimeSpan.Parse( managed_notification.timeOffset ) );
            }
            
 			if( managed_notification.clampTimeRange )
			{
				// clamp new fireDate
				DateTime minimum_time_weekday = new DateTime( fireDate.Year, fireDate.Month, fireDate.Day ).Add( TimeSpan.Parse( m_minimum_notification_time_weekday ) );
				DateTime maximum_time_weekday = new DateTime( fireDate.Year, fireDate.Month, fireDate.Day ).Add( TimeSpan.Parse( m_maximum_notification_time_weekday ) );
				
				DateTime minimum_time_weekend = new DateTime( fireDate.Year, fireDate.Month, fireDate.Day ).Add( TimeSpan.Parse( m_minimum_notification_time_weekend ) );
				DateTime maximum_time_weekend = new DateTime( fireDate.Year, fireDate.Month, fireDate.Day ).Add( TimeSpan.Parse( m_maximum_notification_time_weekend ) );
				
				// weekday min
				if( fireDate.DayOfWeek != DayOfWeek.Saturday && fireDate.DayOfWeek != DayOfWeek.Sunday && fireDate < minimum_time_weekday )
				{
					fireDate = minimum_time_weekday;
				}
				// weekday max
				else if( fireDate.DayOfWeek != DayOfWeek.Friday && fireDate.DayOfWeek != DayOfWeek.Saturday && fireDate > maximum_time_weekday )
				{
					fireDate = maximum_time_weekday;
				}
				// weekend min
				else if( ( fireDate.DayOfWeek == DayOfWeek.Saturday || fireDate.DayOfWeek == DayOfWeek.Sunday ) && fireDate < minimum_time_weekend )
				{
					fireDate = minimum_time_weekend;
				}
				// weekend max
				else if( ( fireDate.DayOfWeek == DayOfWeek.Friday || fireDate.DayOfWeek == DayOfWeek.Saturday ) && fireDate > maximum_time_weekend )
				{
					fireDate = maximum_time_weekend;
				}
			}
        }
        catch( Exception e )
        {
        	Debug.Log( "Error setting notification fireDate: " + e.ToString() );
        	// with no fire date there is nothing to schedule
        	if( fireDate == DateTime.MinValue )
        	{
        		return;
        	}
        }
        
        LocalNotificationsAndroid.ScheduleLocalNotification(
        		new LocalNotificationAndroid {
						alertTitle = GAME_NAME,
						tickerText = text,
						fireDate = fireDate,
						alertBody = text,						
						userInfo = parameters
				} );
	}
	
	/// <summary>
	/// Schedules max regen notifications that are triggered at/after the maximum energy level is reached in-app
	/// </summary>
	public void schedule_max_regen_notification( int minutes_left_until_max, int regen_limit )
	{
		for( int i = 0; i < m_notifications.Length; ++i )
		{
			if( m_notifications[i].type == NotificationType.MaxRegen ) 
			{
				ManagedNotification max_regen_notification = m_notifications[i];
				// the scene's own offset and text, put back once scheduled so the next pause starts from them
				string time_offset = max_regen_notification.timeOffset;
				string[] alert_bodies = Array.ConvertAll( max_regen_notification.parameters, parameter => parameter.alertBody );

				for( int j = 0; j < max_regen_notification.parameters.Length; ++j )
				{
					// update alert body parameters with correct max regen limit
					max_regen_notification.parameters[j].alertBody = max_regen_notification.parameters[j].alertBody.Replace( "{0}", regen_limit.ToString() );
				}
				
				try
				{
					// update time offset to offset from in-app max regen rather than generic startup (approximately)
					max_regen_notification.timeOffset = TimeSpan.FromMinutes( (double)minutes_left_until_max).Add( TimeSpan.Parse( max_regen_notification.timeOffset ) ).ToString();
				}
				catch( Exception e )
				{
					Debug.Log( e.ToString() );
				}
				
				schedule_notification( max_regen_notification, false );
				max_regen_notification.timeOffset = time_offset;
				for( int j = 0; j < alert_bodies.Length; ++j )
				{
					max_regen_notification.parameters[j].alertBody = alert_bodies[j];
				}
			}
		}
	}
	
	/// <summary>
	/// Schedules timed notifications offset from app startup
	/// </summary>
	public void schedule_timed_notification( bool after_max_regen )
	{
		for( int i = 0; i < m_notifications.Length; ++i )
		{
			if( m_notifications[i].type == NotificationType.Timed && m_notifications[i].onlyAfterMaxRegen == after_max_regen )
			{
				schedule_notification( m_notifications[i], true );	
			}
		}
	}
	
	// flurry event handling
	private void on_application_pause( bool session_ending )
	{
		// Events queued while paused wait until set_flurry_inited reports a new session.
		m_flurry_session_started = false;
	}
	
	private void on_application_resume( bool start_new_session )
	{
		if( s_notifications_enabled )
		{
			process_local_notifications();
			
			// check for new day
			if( m_startup_time.Day != DateTime.Now.Day || m_startup_time.Month != DateTime.Now.Month )
			{
				m_startup_time = DateTime.Now;
				PlayerPrefs.SetInt( PREF_STARTUP_YEAR, m_startup_time.Year );
				PlayerPrefs.SetInt( PREF_STARTUP_MONTH, m_startup_time.Month );
				PlayerPrefs.SetInt( PREF_STARTUP_DAY, m_startup_time.Day );
				PlayerPrefs.SetInt( PREF_STARTUP_HOUR, m_startup_time.Hour );
				PlayerPrefs.SetInt( PREF_STARTUP_MINUTE, m_startup_time.Minute );
			}
		}
	}
	
	/// <summary>
	/// Sends events only after the session has started; before that they stay queued. The flag
	/// keeps a nested call from draining the queue a second time.
	/// </summary>
	public void log_queued_events()
	{
		if( m_logging_events )
		{
			return;
		}
		
		m_logging_events = true;
		
		if( m_flurry_session_started )
		{
			while( m_event_queue.Count > 0 )
			{
				// A null entry is removed and skipped so the loop cannot stall on it.
				if( m_event_queue.Peek() != null )
				{
					QueuedEvent event_obj = m_event_queue.Dequeue();
					
					if( event_obj.parameters == null )
					{
						FlurryData.send_flurry_event( event_obj.name );
					}
					else
					{
						List<string> parameters = new List<string>();
						
						parameters.Add( event_obj.name );
						
						// Flattened as name, key, value, key, value, and so on, for the variadic
						// analytics call.
						foreach( KeyValuePair<string,string> entry in event_obj.parameters )
						{
							parameters.Add( entry.Key );
							parameters.Add( entry.Value );
						}
							
						FlurryData.send_flurry_event( parameters.ToArray() );
					}
				}
				else
				{
					m_event_queue.Dequeue(); // clean null value off of queue
					Debug.LogWarning( "Event queue is not empty but event object is being passed as null" );
				}
			}
		}
		
		m_logging_events = false;
	}
	
	// accessor for flurry script callback
	public void set_flurry_inited()
	{
		m_flurry_session_started = true;
		
		// if events are queued and are ready to be handled
		if( m_event_queue.Count > 0 )
		{
			log_queued_events();
		}
	}
}
