/*
 * Spins its object around the y axis and can replace its displayed child with a new instance of a
 * prefab. The instance is parented here, centred, adjusted by its DisplayTransformModifiers, then
 * stripped of non-visual components and children.
 */
using UnityEngine;

public class RotatingObject : MonoBehaviour
{
    // Fields.
    [SerializeField] GameObject m_child_3d_object;

    float degrees_per_second = 50.0f;


    public void FixedUpdate()
    {
        var vec = transform.rotation.eulerAngles;
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep; with a 0.02 s step, that
        // is 1 degree per step.
        vec.y += degrees_per_second * Time.deltaTime;
        transform.rotation = Quaternion.Euler(vec);
    }

	public void create_display_object(GameObject prefab)
	{
		if (!prefab)
		{
			Debug.LogError("prefab is null");
			return;
		}

		// The previous child is removed before the new one is created, so only one display object
		// exists at a time.
		Destroy(m_child_3d_object);

		m_child_3d_object = (GameObject)Instantiate(prefab);
		if (!m_child_3d_object)
		{
			Debug.LogError("Instantiate " + prefab.name + " failed");
			return;
		}

		UnityHelper.set_parent_preserve_scale(m_child_3d_object.transform, transform);
		m_child_3d_object.transform.position = transform.position;

		DisplayTransformModifiers modifiers = m_child_3d_object.GetComponent<DisplayTransformModifiers>();
		if (!modifiers)
		{
			Debug.LogError("no DisplayTransformModifiers component");
		}
		else
		{
			modifiers.apply_transform_modifiers();
		}

		// The object is stripped only after the modifiers have run.
		UnityHelper.destroy_non_visual_components(m_child_3d_object);
		UnityHelper.destroy_children(m_child_3d_object);
	}
}
