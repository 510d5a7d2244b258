using UnityEngine;

/// <summary>
/// Scales its object toward m_target_scale over m_duration while the direction is forward, and back to
/// the scale it started with while the direction is reverse.
/// </summary>
public class UITweenScaleToggle : MonoBehaviour
{
	[SerializeField] Vector3 m_target_scale = Vector3.one;
	[SerializeField] float m_duration = 0.2f;
	
	private Vector3 m_start_scale;
	private float m_factor = 0.0f; // 0 at the start scale, 1 at the target scale
	private bool m_forward = false;
	
	void Awake()
	{
		m_start_scale = transform.localScale;
	}
	
	public void set_direction(bool forward)
	{
		m_forward = forward;
	}
	
	void Update()
	{
		m_factor = Mathf.Clamp(m_factor + (m_forward ? 1.0f : -1.0f) * Time.deltaTime / m_duration, 0.0f, 1.0f);
		transform.localScale = m_start_scale + (m_target_scale - m_start_scale) * m_factor;
	}
}
