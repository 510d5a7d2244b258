/*
 * Pulses the alpha of the renderer material's _Color between m_alpha_min and m_alpha_max as a
 * triangle wave repeating every m_pulse_interval seconds. The glow material is assigned when the
 * component is enabled, and the renderer is switched off on two listed device models.
 */
using UnityEngine;

public class GlowPulse : MonoBehaviour
{
	[SerializeField] Material m_glow_material;
	[SerializeField] float m_pulse_interval = 1.75f;
	[SerializeField] float m_alpha_min = 0.0f;
	[SerializeField] float m_alpha_max = 0.5f;
	
	void Start ()
	{
		if (SystemInfo.deviceModel.Contains("Desire") || SystemInfo.deviceModel.Contains("X10i"))
		{
			Debug.Log("This device does not support Transparent/VertexLit Shaders >>> " + SystemInfo.deviceModel);
			renderer.enabled = false;
		}
	}
	
	void Update ()
	{
		// With an interval of 1.75, time 0 gives 1, time 0.875 gives 0 and time 1.75 gives 1
		// again.
		float alpha_value = Mathf.Abs(((Time.time % m_pulse_interval / m_pulse_interval) - 0.5f) * 2); // 1.0f-0.0f
		float glow_alpha = m_alpha_min + (m_alpha_max - m_alpha_min) * alpha_value;
		set_glow_alpha(glow_alpha);
	}
	
	void OnEnable ()
	{
		// assign on-demand
		if (m_glow_material)
		{
			renderer.material = m_glow_material;
		}
		else
		{
			Debug.LogError(gameObject + " is missing m_glow_material");
		}
	}
	
	void enable_glow (bool enable)
	{
		// trigger calling of update loop
		enabled = enable;
		
		if (!enabled)
		{
			clear_glow();
		}
	}
	
	void set_glow_alpha (float alpha)
	{
		if (renderer && renderer.enabled)
		{
			renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alpha));
		}
	}
	
	void clear_glow ()
	{
		set_glow_alpha(0f);
	}
}
