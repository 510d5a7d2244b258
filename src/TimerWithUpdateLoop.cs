/*
 * Counts the TimerBase time down every frame in real seconds, raising text updates only when the
 * whole-second value changes and saving on elapsed time.
 */
using UnityEngine;

public class TimerWithUpdateLoop : TimerBase
{
	private int m_time_left_last_frame = 0;
	
	public void Update()
	{
		if (!m_timer_active)
		{
			return;
		}
		
		// Dividing by timeScale undoes the scaling in deltaTime.
		float delta_time = Time.deltaTime / Time.timeScale;
		add_time(-delta_time);
		if (get_time() <= 0)
		{
			timer_ran_out();
		}
		else
		{
			int time = (int)get_time();
			if (m_time_left_last_frame != time)
			{
				update_timer_text();
				m_time_left_last_frame = time;
			}
			
			m_time_until_next_save -= delta_time;
			if (m_time_until_next_save <= 0)
			{
				m_time_until_next_save = m_player_pref_saving_interval;
				save_timer();
			}
		}
	}
}
