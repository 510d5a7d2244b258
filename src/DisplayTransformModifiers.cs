using UnityEngine;

/// <summary>
/// Sits on a prefab shown as a display model and says how its copy is placed once it is parented
/// under the display: an offset, a turn and a scale on top of the copy's own local transform. Left
/// at their defaults they change nothing.
/// </summary>
public class DisplayTransformModifiers : MonoBehaviour
{
	[SerializeField] private Vector3 m_position_offset = Vector3.zero;
	[SerializeField] private Vector3 m_rotation_offset = Vector3.zero;
	[SerializeField] private float m_scale = 1.0f;

	public void apply_transform_modifiers()
	{
		transform.localPosition += m_position_offset;
		transform.localRotation = transform.localRotation * Quaternion.Euler(m_rotation_offset);
		transform.localScale = transform.localScale * m_scale;
	}
}
