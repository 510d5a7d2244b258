// Stand-in for the Unity engine's GameObject (the engine is not available here): components, activation,
// tags and layers, messages and the scene searches by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal bool m_active_self = true;
		[NonSerialized] internal bool m_prefab;
		[NonSerialized] internal string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_name = name;
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			Scene.objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is stored, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is stored as the tag, while Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_active_self; } }

		public bool activeInHierarchy
		{
			get { var p = m_transform.m_parent; return m_active_self && ((object)p == null || p.m_game_object.activeInHierarchy); }
		}

		/// <summary>The engine's old flag: reads activeInHierarchy, sets as SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value) { Scene.change_activation(this, () => m_active_self = value); }

		public void SetActiveRecursively(bool state)
		{
			Scene.change_activation(this, () => { foreach (var go in Scene.subtree(this)) go.m_active_self = state; });
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType) { return Scene.add_component(this, componentType, true); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in m_components)
				if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in m_components)
				if (c.GetType().Name == type && !c.m_destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() { return collect<T>(false, false); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var found = collect<T>(true, includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return collect<T>(true, includeInactive); }

		T[] collect<T>(bool children, bool include_inactive) { return (T[])collect(typeof(T), children, include_inactive); }

		/// <summary>Components of the type on this object (and, depth first, its children), in an array of that type.</summary>
		Array collect(Type type, bool children, bool include_inactive)
		{
			var list = new List<Component>();
			foreach (var go in children ? Scene.subtree(this) : new List<GameObject> { this })
			{
				if (children && !include_inactive && !go.activeInHierarchy) continue;
				foreach (var c in go.m_components)
					if (type.IsInstanceOfType(c) && !c.m_destroyed) list.Add(c);
			}
			var result = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) result.SetValue(list[i], i);
			return result;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.to_object(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active object with the name; a name with '/' is a path ("/Root/Child" from a root).</summary>
		public static GameObject Find(string name)
		{
			bool absolute = name.StartsWith("/");
			var path = name.Trim('/').Split('/');
			foreach (var go in Scene.live())
			{
				if (!go.activeInHierarchy) continue;
				var t = go.m_transform;
				int i = path.Length - 1;
				for (; i >= 0 && (object)t != null && t.m_game_object.m_name == path[i]; i--) t = t.m_parent;
				if (i < 0 && (!absolute || (object)t == null)) return go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			var all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in Scene.live())
				if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}
}
