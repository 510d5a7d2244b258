// Stand-in for the Unity engine's Object and ScriptableObject (the engine is not available here):
// identity, names, null-equality of destroyed objects, Instantiate, Destroy and the scene searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Instance ids come from one static counter, and ==, Equals and the bool conversion all treat
	/// a destroyed object as null.
	/// </summary>
	public class Object
	{
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal string m_name = string.Empty;
		[NonSerialized] internal int m_id = ++s_next_id;
		internal static int s_next_id;

		public string name
		{
			get { var c = this as Component; return (object)c != null && (object)c.m_game_object != null ? c.m_game_object.m_name : m_name; }
			set { var c = this as Component; if ((object)c != null && (object)c.m_game_object != null) c.m_game_object.m_name = value; else m_name = value; }
		}

		public int GetInstanceID() { return m_id; }

		public override int GetHashCode() { return m_id; }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal static bool alive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool a_null = !alive(a), b_null = !alive(b);
			if (a_null || b_null) return a_null && b_null;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return alive(o); }

		public static Object Instantiate(Object original) { return Scene.instantiate(original, null, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Scene.instantiate(original, position, rotation); }

		public static void Destroy(Object obj) { Scene.destroy(obj, -1f); }

		public static void Destroy(Object obj, float t) { Scene.destroy(obj, t); }

		/// <summary>
		/// Does nothing in this stub, whereas Unity keeps the target alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object FindObjectOfType(Type type)
		{
			var found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>Active scene objects of the type; the array's own type is type[], as the engine's is.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Scene.objects.ToArray())
			{
				if (go.m_prefab || go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (var c in go.m_components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			}
			var result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), list.Count);
			for (int i = 0; i < list.Count; i++) result[i] = list[i];
			return result;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.send(o, "Awake", null, false);
			Messages.send(o, "OnEnable", null, false);
			return o;
		}
	}
}
