/*
 * Tilts the prize transforms with the device. On the Prize screen, each frame stores the latest
 * accelerometer reading in a ring buffer, averages the buffer into a direction, and rotates each
 * prize away from its start rotation by that direction's offset from a baseline. Start must run
 * before reset_accelerometer or Update, because it builds the buffer and records the start
 * rotations. reset_accelerometer restores those rotations, clears the buffer and captures a new
 * baseline.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;


 
public class RotatingPrizes : MonoBehaviour
{
	[SerializeField]
	private Transform[] m_rotating_prizes;

    private List<Vector3> m_initial_rotations = new List<Vector3>();
	/// <summary>
	/// This is the baseline the smoothed direction is compared against. It points down until
	/// reset_accelerometer captures a live reading.
	/// </summary>
	private Vector3 m_accelerometer_base_state = Vector3.down;

	private List<Vector3> m_accelerometer_dir_buffer;		// this buffer will contain n most recent accelerometer readings
	private int m_cur_accelerometer_buffer_index = 0;		// current index to write into next

	
	
	
	private void validity_checks()
	{
	}
	
	
	
	
	public void Awake()
	{
		validity_checks();
	}

	#region Unity Lifecycle

	public void Start()
	{
		if(Platforms.platform == Platform.IPHONE4S || Platforms.platform == Platform.IPHONE)
		{
			// The buffer length sets how many frames are smoothed: 16 on iPhones, 32 on the large
			// Amazon tablet, and 8 otherwise.
			m_accelerometer_dir_buffer = Enumerable.Repeat(Vector3.zero, 16).ToList();
		}
		else if(Platforms.platform == Platform.AMAZON_XLARGE)	// fire tablet
		{
			m_accelerometer_dir_buffer = Enumerable.Repeat(Vector3.zero, 32).ToList();
		}
		else
		{
			m_accelerometer_dir_buffer = Enumerable.Repeat(Vector3.zero, 8).ToList();
			
			Debug.LogWarning("No Matching Platform");
		}
		
		foreach(var prize in m_rotating_prizes)
		{
			// Rotations are stored in the same order as m_rotating_prizes, and later loops pair
			// them by index.
			m_initial_rotations.Add(prize.rotation.eulerAngles);
		}
	}

	
	public void reset_accelerometer()
	{
		for(var i = 0; i < m_rotating_prizes.Length; i++)
		{
			m_rotating_prizes[i].rotation = Quaternion.Euler(m_initial_rotations[i]);
		}
		
		for(var i = 0; i < m_accelerometer_dir_buffer.Count; i++)
		{
			m_accelerometer_dir_buffer[i] = Vector3.zero;
		}
		
		m_accelerometer_base_state = get_acceleration();
	}
	

	public void Update()
	{
		// The update is skipped only when a menus script exists and shows another screen; without
		// a menus script, it always runs.
		if(State.menus_script && State.menus_script.get_screen() != ScreenType.Prize) { return; }
		
		update_acceleration_buffer();
		process_new_acceleration_data(m_accelerometer_base_state - get_acceleration_from_buffer());
	}
	
	#endregion
	
	
	
	
	private void update_acceleration_buffer()
	{
		// The code writes first and then wraps. With 8 slots, writing index 7 moves the index to
		// 8, which is then reset to 0.
		m_accelerometer_dir_buffer[m_cur_accelerometer_buffer_index++] = get_acceleration();
		
		if(m_cur_accelerometer_buffer_index >= m_accelerometer_dir_buffer.Count)
		{
			m_cur_accelerometer_buffer_index = 0;
		}
	}
	
	
	
	
	private Vector3 get_acceleration()
	{
		Vector3 acceleration = Input.acceleration;
		
		if(Platforms.platform == Platform.IPHONE4S || Platforms.platform == Platform.IPHONE)
		{
			// Axes are swapped and negated on these platforms; other platforms use the raw
			// reading.
			acceleration = new Vector3(-acceleration.y, acceleration.x, acceleration.z);
		}
		else if(Platforms.platform == Platform.AMAZON_XLARGE)
		{
			acceleration = new Vector3(-acceleration.x, -acceleration.y, acceleration.z);
		}

        return acceleration;
	}
	
	
	
	
	
	private Vector3 get_acceleration_from_buffer()
	{
		Vector3 acceleration = Vector3.zero;
		
		foreach(var accel in m_accelerometer_dir_buffer)
		{
			acceleration += accel;
		}

        // The sum is normalized, so only the averaged direction counts. Leftover zero slots after
        // a reset do not shrink the result, and an all-zero buffer gives zero.
        return acceleration.normalized;
	}
	
	
	
	
	
	
	private void process_new_acceleration_data(Vector3 acceleration_values)
	{
		// A difference of 1 on x or y turns the prize up to 180 degrees, and z is dropped. For
		// example, (0.1, 0, 0.3) adds 18 degrees about x and none about z.
		acceleration_values.Scale(new Vector3(180.0f, 180.0f, 0.0f));	

		for(var i = 0; i < m_rotating_prizes.Length; i++)
		{
            m_rotating_prizes[i].rotation = Quaternion.Euler(m_initial_rotations[i] + acceleration_values);
		}
	}
}
