using UnityEngine;

/// <summary>
/// Broadcasts app pause, resume and quit to listeners through static events.
/// </summary>
public class SessionManager : MonoBehaviour
{
	public static event System.Action<bool> on_application_pause_event;
	public static event System.Action<bool> on_application_resume_event;
	public static event System.Action		on_application_quit_event;
	
    private static SessionManager s_instance;
	public static SessionManager instance
	{
		get
		{
			if (s_instance == null)
			{
				// The scene's own, else one on a new GameObject, so pause, resume and quit
				// messages reach it.
				s_instance = (SessionManager)FindObjectOfType(typeof(SessionManager));
				if (s_instance == null)
				{
					s_instance = new GameObject("SessionManager").AddComponent<SessionManager>();
				}
			}
			return s_instance;
		}
	}
	
	/// <summary>
	/// Whether a new session is started when the application resumes.
	/// The flag resets to true after each resume.
	/// </summary>
	/// <param name="on_off">If set to <c>true</c> on_off.</param>
	private static bool m_start_new_session_on_next_resume = true;
	public static void set_start_new_session_on_resume(bool on_off)
	{
		m_start_new_session_on_next_resume = on_off;
	}
	
	public void OnApplicationPause(bool paused)
	{
		if(paused)
		{
            if (on_application_pause_event != null)
                on_application_pause_event(m_start_new_session_on_next_resume);
		}
		else
		{
			// The flag is read then reset before listeners run, so a suppressed new session
			// applies to one resume only.
			bool start_new_session = m_start_new_session_on_next_resume;
			m_start_new_session_on_next_resume = true;
			
            if (on_application_resume_event != null)
                on_application_resume_event(start_new_session);
		}
	}
	
	public void OnApplicationQuit()
	{
        if (on_application_quit_event != null)
            on_application_quit_event();

        // Flurry data is sent on quit only on iOS, after quit listeners have run.
        if(Platforms.platform == Platform.IOS)
            FlurryData.send_flurry_data();
    }
}
