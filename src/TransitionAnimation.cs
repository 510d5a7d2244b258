/*
 * Grows popups in and shrinks them out using coroutines. animate_in starts at the start position
 * with minimum scale, adds a share of the original scale each step and moves toward the parent's
 * origin, then snaps to full size. animate_out starts at the end position with full scale, shrinks
 * toward the start position and then destroys the popup. A single flag prevents overlapping runs
 * and is reported by is_popup_animating.
 */
using UnityEngine;
using System.Collections;

public class TransitionAnimation : MonoBehaviour
{
	// Fields.
	[SerializeField] Vector3 m_start_position = Vector3.zero;
	[SerializeField] Vector3 m_end_position = Vector3.zero;
	[SerializeField] Vector3 m_minimum_scale = new Vector3(0.01f, 0.01f, 0.01f);
	/// <summary>
	/// Roughly the animation length in seconds, as the step ratio below shows.
	/// </summary>
	[SerializeField] float m_time_modifer = 0.15f;

	// Member variables.
	Vector3 m_original_scale;
	Vector3 m_original_position;
	bool m_animation_coroutine_active = false;

	
	// --------------------------------------------------
	// Initialize.
	// --------------------------------------------------
	public void init()
	{
		m_original_scale = transform.localScale;
		// The resting position is the parent's origin, not the position at init time.
		m_original_position = Vector3.zero;
	}

	public void set_start_position(Vector3 position)
	{
		m_start_position = position;
	}

	public void set_end_position(Vector3 position)
	{
		m_end_position = position;
	}

	public bool is_popup_animating()
	{
		return m_animation_coroutine_active;
	}

	public void animate_in()
	{
		StartCoroutine(animate_in_coroutine(m_start_position));
	}

	IEnumerator animate_in_coroutine(Vector3 start_position)
	{
		if (!m_animation_coroutine_active)
		{
			m_animation_coroutine_active = true;
		
			transform.localPosition = start_position;
			transform.localScale = m_minimum_scale;

            float distance_to_center_x = (transform.localPosition.x * -1.0f);
            float distance_to_center_y = (transform.localPosition.y * -1.0f);

            while (m_animation_coroutine_active)
			{
				yield return new WaitForSeconds(0.01f);

				if (!m_animation_coroutine_active)
				{	//! When callng  waitforseconds(x), the coroutine gets killed off make sure it is supposed to be killed off.
					yield break;
				}

                // Example: 0.15 / 0.015 gives a ratio of 10, so each step adds a tenth of the
                // original scale and covers a tenth of the distance, taking about 10 steps.
                float time_delta_ratio = m_time_modifer / Time.deltaTime;

				Vector3 scale_to_add_this_frame = new Vector3((m_original_scale.x / time_delta_ratio), (m_original_scale.y / time_delta_ratio), (m_original_scale.z / time_delta_ratio));
				transform.localScale += scale_to_add_this_frame;

                Vector3 distance_to_travel_this_frame = new Vector3((distance_to_center_x / time_delta_ratio), (distance_to_center_y / time_delta_ratio), 0.0f);
                transform.localPosition += distance_to_travel_this_frame;

				// Because scale starts at the minimum rather than zero, it reaches full size
				// slightly before the full distance is covered; restore_original_size closes that
				// gap.
				if ((transform.localScale.x >= m_original_scale.x)
				|| (transform.localScale.y >= m_original_scale.y)
				|| (transform.localScale.z >= m_original_scale.z)
				)
				{
					m_animation_coroutine_active = false;
				}
			}
		}

		// This also runs when another animation already holds the flag, which snaps the popup to
		// its rest state at once.
		restore_original_size();
	}

	public void animate_out()
	{
		StartCoroutine(animate_out_coroutine(m_start_position, m_end_position));
	}

	IEnumerator animate_out_coroutine(Vector3 start_position, Vector3 end_position)
	{
		if (!m_animation_coroutine_active)
		{
			transform.localPosition = end_position;
			transform.localScale = m_original_scale;

            float distance_to_center_x = (start_position.x - transform.localPosition.x);
            float distance_to_center_y = (start_position.y - transform.localPosition.y);

			m_animation_coroutine_active = true;
			while (m_animation_coroutine_active)
			{
                float time_delta_ratio = m_time_modifer / Time.deltaTime;

                Vector3 scale_to_add_this_frame = new Vector3((m_original_scale.x / time_delta_ratio), (m_original_scale.y / time_delta_ratio), (m_original_scale.z / time_delta_ratio));
				transform.localScale -= scale_to_add_this_frame;

                Vector3 distance_to_travel_this_frame = new Vector3((distance_to_center_x / time_delta_ratio), (distance_to_center_y / time_delta_ratio), 0.0f);
                transform.localPosition += distance_to_travel_this_frame;

                if ((transform.localScale.x <= m_minimum_scale.x)
				|| (transform.localScale.y <= m_minimum_scale.y)
				|| (transform.localScale.z <= m_minimum_scale.z)
				)
				{
					m_animation_coroutine_active = false;
				}

				yield return new WaitForSeconds(0.01f);
			}
		}

		// This destroy runs even when the loop was skipped, and it triggers
		// PopupWindowBase.OnDestroy.
		Destroy(gameObject);
	}

	public void restore_original_size()
	{
		transform.localScale = m_original_scale;
		transform.localPosition = m_original_position;
	}
}
