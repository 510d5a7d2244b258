/*
 * Moves the object's y position back and forth between the min and max amplitude on a repeating
 * cycle.
 */
using UnityEngine;


public class PulsateBehavior : MonoBehaviour
{
	[SerializeField]
	private float m_min_amplitude;
	[SerializeField]
	private float m_pulse_interval = 1.75f;
	[SerializeField]
	private float m_max_amplitude = 0.5f;

	
	void Update()
	{
		// t is a triangle wave. With a 1.75 interval, time 0 gives t 1, time 0.875 gives t 0 (the
		// minimum height), and time 1.75 gives t 1 again.
		var t = Mathf.Abs(((Time.time % m_pulse_interval)/m_pulse_interval - 0.5f)*2.0f);
		TransformUtil.set_y_pos(gameObject.transform, m_min_amplitude + (m_max_amplitude - m_min_amplitude)*t);
	}
}
