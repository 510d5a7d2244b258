/*
 * Holds the remaining seconds, stores them as a whole-number PlayerPrefs int under a set key, and
 * sends mm:ss text to subscribers of on_timer_text_update_event; init does the one allowed load,
 * which saving needs first.
 */
using System;
using UnityEngine;

public class TimerBase : MonoBehaviour
{
	private float m_time = 0f;
	
	[SerializeField]
	private float m_default_time = 30.0f * 60.0f;
	
	[SerializeField]
	private string m_player_pref_key = string.Empty;
	
	[SerializeField]
	protected int m_player_pref_saving_interval = 60;
	protected float m_time_until_next_save = 0;
	
	protected bool m_timer_active = false;
	
	private bool m_loaded_data = false;
	
	public event Action<string> on_timer_text_update_event;
	
	public virtual void init()
	{
		m_time_until_next_save = m_player_pref_saving_interval;
		load_timer();
	}
	
	public void load_timer()
	{
		if (m_loaded_data)
		{
			Debug.LogError(this.gameObject.name + ": Trying to load timer more than once");
			return;
		}
		
		m_loaded_data = true;
		// A missing key loads as 0 seconds, not m_default_time.
		m_time = PlayerPrefs.GetInt(m_player_pref_key, 0);
		update_timer_text();
	}
	
	public void save_timer()
	{
		if (!m_loaded_data)
		{
			Debug.LogError(this.gameObject.name + ": Trying to save before load");
			return;
		}
		
		// The cast drops the fraction, so 12.9 seconds left is saved and later loaded as 12.
		int time_to_save = (int)get_time();
		PlayerPrefs.SetInt(m_player_pref_key, time_to_save);
	}
	
	public virtual void timer_ran_out()
	{
		reset_timer();
		set_timer_active(false);
		save_timer();
	}
	
	public float get_time()
	{
		return m_time;
	}
	
	/// <summary>
	/// True runs the countdown.
	/// </summary>
	public void set_timer_active(bool active)
	{
		m_timer_active = active;
	}
	
	public void reset_timer()
	{
		m_time = m_default_time;
		update_timer_text();
	}
	
	/// <summary>
	/// With zero time and the timer active, the next tick drops to or below zero and triggers the
	/// run-out path.
	/// </summary>
	public void skip_timer()
	{
		m_time = 0;
		set_timer_active(true);
	}
	
	public void add_time(float time_to_add)
	{
		if (time_to_add == 0f)
		{
			return;
		}
		
		m_time += time_to_add;
		update_timer_text();
	}
	
	public void update_timer_text()
	{
		if (on_timer_text_update_event != null)
		{
			string timer_text = format_seconds_to_4_digit_timer(get_time());
			on_timer_text_update_event(timer_text);
		}
	}
	
	public static string format_seconds_to_4_digit_timer(float seconds_float)
	{
		// Example: 125.7 becomes 125, so 2 minutes 5 seconds, giving 02:05.
		int seconds = (int)seconds_float;
		int minutes = seconds / 60;
		seconds %= 60;
		return minutes.ToString().PadLeft(2, "0"[0]) + ":" + seconds.ToString().PadLeft(2, "0"[0]);
	}
}
