// Stand-in for the Unity engine's physics types (the engine is not available here): Physics, Ray,
// RaycastHit, Rigidbody, the colliders, Collision and PhysicMaterial. There is no simulation: a raycast
// answers the host's touch (Engine.touch), forces change only the velocity, contacts come from the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Ray normalizes its direction on every set, and Rigidbody turns each force into a velocity
	/// change by its ForceMode, scaled by mass and Time.fixedDeltaTime.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public struct Ray
	{
		Vector3 m_origin, m_direction;

		public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return (object)collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		internal static readonly Vector3 default_gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity { get; set; } = default_gravity;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity); }

		/// <summary>Hits what the host's touch of this frame is on (Engine.touch); nothing else is hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			var target = Input.s_touch_target;
			// The ray and the distance are never tested, and point is the target's position,
			// unlike Unity, which casts the ray against collider surfaces.
			if (!Input.s_touching || !Object.alive(target)) return false;
			var c = Engine.collider_of(target);
			hitInfo.collider = c;
			hitInfo.point = target.transform.position;
			hitInfo.distance = Vector3.Distance(ray.origin, hitInfo.point);
			return true;
		}

		/// <summary>
		/// layerMask is ignored here and in OverlapSphere, unlike Unity.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray, out hitInfo, distance); }

		/// <summary>The enabled colliders of active objects whose position lies within the radius.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var list = new List<Collider>();
			foreach (var go in Scene.live())
			{
				// Only the object's position is tested, unlike Unity, which tests each collider's
				// shape against the sphere.
				if (!go.activeInHierarchy || Vector3.Distance(go.transform.position, position) > radius) continue;
				foreach (var c in go.m_components)
					if (c is Collider && ((Collider)c).enabled && !c.m_destroyed) list.Add((Collider)c);
			}
			return list.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius); }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool freezeRotation { get; set; }
		public bool useConeFriction { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { velocity += change(force, mode); }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z), ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += change(torque, mode); }

		/// <summary>The velocity change a force makes over one fixed step.</summary>
		Vector3 change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Impulse: return f / mass;
				case ForceMode.VelocityChange: return f;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				default: return f / mass * Time.fixedDeltaTime;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		[NonSerialized] PhysicMaterial m_own_material;
		public PhysicMaterial sharedMaterial { get; set; }

		/// <summary>Reading it gives this collider its own copy of the shared material, as the engine does.</summary>
		public PhysicMaterial material
		{
			get
			{
				if ((object)m_own_material == null)
					sharedMaterial = m_own_material = (object)sharedMaterial == null ? new PhysicMaterial() : (PhysicMaterial)Instantiate(sharedMaterial);
				return m_own_material;
			}
			set { sharedMaterial = m_own_material = value; }
		}

		public Rigidbody attachedRigidbody { get { return gameObject.rigidbody; } }
		/// <summary>
		/// This ignores BoxCollider.size and rotation, unlike Unity's world-space bounds of the
		/// collider.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collision
	{
		public GameObject gameObject { get { return (object)collider == null ? null : collider.gameObject; } }
		public Collider collider { get; internal set; }
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return (object)collider == null ? null : collider.attachedRigidbody; } }
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { m_name = name; }

		public float dynamicFriction { get; set; } = 0.6f;
	}
}
