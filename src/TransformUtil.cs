/*
 * Static helpers that set, offset or scale a Transform in its local space, relative to the parent.
 * The single-axis forms copy the current local vector, change one component and write the whole
 * vector back, because a Transform's vector properties return copies.
 */
using UnityEngine;

public static class TransformUtil
{
	public static void set_rot(Transform transform, Vector3 rotation)
	{
		transform.localEulerAngles = rotation;
	}

	public static void set_rot(Transform transform, float x, float y, float z)
	{
		set_rot(transform, new Vector3(x, y, z));
	}

	/// <summary>
	/// Index 0, 1 and 2 select x, y and z; the public wrappers pass only these, and the Vector3
	/// indexer rejects any other.
	/// </summary>
	private static void set_rot_index(Transform transform, float val, int index)
	{
		// The other two angles come from localEulerAngles as Unity reports them, which can be
		// different numbers from those last set while describing the same rotation.
		Vector3 v = transform.localEulerAngles;
		v[index] = val;
		set_rot(transform, v);
	}

	public static void set_x_rot(Transform transform, float val)
	{
		set_rot_index(transform, val, 0);
	}

	public static void set_y_rot(Transform transform, float val)
	{
		set_rot_index(transform, val, 1);
	}

	public static void set_z_rot(Transform transform, float val)
	{
		set_rot_index(transform, val, 2);
	}

	public static void set_pos(Transform transform, Vector3 position)
	{
		transform.localPosition = position;
	}

	public static void set_pos(Transform transform, float x, float y, float z)
	{
		set_pos(transform, new Vector3(x, y, z));
	}

	private static void set_pos_index(Transform transform, float val, int index)
	{
		Vector3 v = transform.localPosition;
		v[index] = val;
		set_pos(transform, v);
	}

	public static void set_x_pos(Transform transform, float val)
	{
		set_pos_index(transform, val, 0);
	}

	public static void set_y_pos(Transform transform, float val)
	{
		set_pos_index(transform, val, 1);
	}

	public static void set_z_pos(Transform transform, float val)
	{
		set_pos_index(transform, val, 2);
	}

	/// <summary>
	/// The offset is added along the parent's axes, so this object's own rotation does not turn it.
	/// </summary>
	public static void translate(Transform transform, Vector3 translation)
	{
		transform.localPosition += translation;
	}

	public static void translate(Transform transform, float x, float y, float z)
	{
		translate(transform, new Vector3(x, y, z));
	}

	public static void translate_x(Transform transform, float val)
	{
		translate(transform, new Vector3(val, 0, 0));
	}

	public static void translate_y(Transform transform, float val)
	{
		translate(transform, new Vector3(0, val, 0));
	}

	public static void translate_z(Transform transform, float val)
	{
		translate(transform, new Vector3(0, 0, val));
	}

	public static void set_scale(Transform transform, Vector3 scale)
	{
		transform.localScale = scale;
	}

	public static void set_scale(Transform transform, float x, float y, float z)
	{
		set_scale(transform, new Vector3(x, y, z));
	}

	private static void set_scale_index(Transform transform, float val, int index)
	{
		Vector3 v = transform.localScale;
		v[index] = val;
		set_scale(transform, v);
	}

	public static void set_x_scale(Transform transform, float val)
	{
		set_scale_index(transform, val, 0);
	}

	public static void set_y_scale(Transform transform, float val)
	{
		set_scale_index(transform, val, 1);
	}

	public static void set_z_scale(Transform transform, float val)
	{
		set_scale_index(transform, val, 2);
	}

	/// <summary>
	/// Component-wise product: scale (2, 1, 1) multiplied by (0.5, 3, 1) becomes (1, 3, 1).
	/// </summary>
	public static void multiply_scale(Transform transform, Vector3 scale)
	{
		Vector3 new_scale = new Vector3(
			transform.localScale.x * scale.x,
			transform.localScale.y * scale.y,
			transform.localScale.z * scale.z
		);
		set_scale(transform, new_scale);
	}
}
