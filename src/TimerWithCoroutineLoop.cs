/*
 * Counts the TimerBase time down by one whole second per coroutine tick while active; the
 * coroutine starts in init and saves after a set number of active ticks.
 */
using UnityEngine;
using System.Collections;

public class TimerWithCoroutineLoop : TimerBase
{
	private bool m_timer_coroutine_active = false;
	
	public override void init()
	{
		base.init();
		StartCoroutine(timer_coroutine());
	}
	
	private IEnumerator timer_coroutine()
	{
		if (m_timer_coroutine_active)
		{
			Debug.LogError("timer_coroutine is already active");
			yield break;
		}
		m_timer_coroutine_active = true;
		
		float real_second = 1.0f * Time.timeScale;
		while (true)
		{
			yield return new WaitForSeconds(real_second);
			if (m_timer_active)
			{
				add_time(-1);
				if (get_time() < 1)
				{
					base.timer_ran_out();
				}
				
				// The postfix decrement compares the old value, so with an interval of 60 the save
				// happens on every 61st active tick.
				if (m_time_until_next_save-- <= 0)
				{
					m_time_until_next_save = m_player_pref_saving_interval;
					save_timer();
				}
			}
		}
	}
}
