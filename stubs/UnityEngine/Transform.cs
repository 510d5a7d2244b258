// Stand-in for the Unity engine's Transform (the engine is not available here): the hierarchy with local
// and world position, rotation and scale, parenting that keeps the world pose, and the child searches.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		[NonSerialized] internal Vector3 m_local_position = Vector3.zero;
		[NonSerialized] internal Quaternion m_local_rotation = Quaternion.identity;
		[NonSerialized] internal Vector3 m_local_scale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; } }
		public Quaternion localRotation { get { return m_local_rotation; } set { m_local_rotation = value; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { m_local_position = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return m_local_rotation.eulerAngles; } set { m_local_rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>Setting it keeps the world position, rotation and scale, as the engine does.</summary>
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (!alive(parent)) parent = null;
			for (var t = parent; (object)t != null; t = t.m_parent)
				if (ReferenceEquals(t, this)) return;
			var p = position; var r = rotation; var s = lossyScale;
			Scene.change_activation(m_game_object, () =>
			{
				if ((object)m_parent != null) m_parent.m_children.Remove(this);
				m_parent = parent;
				if ((object)parent != null) parent.m_children.Add(this);
				if (!worldPositionStays) return;
				position = p;
				rotation = r;
				var ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_local_scale = new Vector3(div(s.x, ps.x), div(s.y, ps.y), div(s.z, ps.z));
			});
		}

		static float div(float a, float b) { return b == 0f ? 0f : a / b; }

		/// <summary>A child by name, or a path of names separated by '/'; inactive children are found too.</summary>
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.m_children.Find(c => c.m_game_object.m_name == part);
				if ((object)t == null) return null;
			}
			return t;
		}

		/// <summary>
		/// This enumerates a copy of the child list taken when enumeration starts, so children that
		/// are added, removed or reparented during a loop do not change it. Unity's Transform
		/// enumerator instead reads childCount and GetChild live on each step.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { m_local_rotation = m_local_rotation * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle)); }

		public Vector3 TransformPoint(Vector3 position)
		{
			var v = m_local_rotation * Vector3.Scale(m_local_scale, position) + m_local_position;
			return (object)m_parent == null ? v : m_parent.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			var v = (object)m_parent == null ? position : m_parent.InverseTransformPoint(position);
			v = Quaternion.Inverse(m_local_rotation) * (v - m_local_position);
			return new Vector3(div(v.x, m_local_scale.x), div(v.y, m_local_scale.y), div(v.z, m_local_scale.z));
		}
	}
}
