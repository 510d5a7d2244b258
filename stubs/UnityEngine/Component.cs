// Stand-in for the Unity engine's Component and Behaviour (the engine is not available here): the link to
// the owning GameObject, the shortcuts that pass through to it, and the enabled flag with its messages.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_game_object;

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return m_game_object.m_transform; } }
		public string tag { get { return m_game_object.tag; } set { m_game_object.tag = value; } }
		public bool CompareTag(string tag) { return m_game_object.CompareTag(tag); }

		public Renderer renderer { get { return m_game_object.renderer; } }
		public Collider collider { get { return m_game_object.collider; } }
		public Rigidbody rigidbody { get { return m_game_object.rigidbody; } }
		public ParticleEmitter particleEmitter { get { return m_game_object.particleEmitter; } }

		public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_game_object.GetComponent(type); }
		public Component GetComponent(string type) { return m_game_object.GetComponent(type); }
		public T[] GetComponents<T>() { return m_game_object.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_game_object.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_game_object.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_game_object.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_game_object.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_game_object.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_game_object.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		/// <summary>Turning it on or off sends OnEnable or OnDisable while the object is active.</summary>
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				var mb = this as MonoBehaviour;
				if ((object)mb == null || !mb.m_awake || Engine.loading || m_game_object.m_prefab || !m_game_object.activeInHierarchy) return;
				Messages.send(this, value ? "OnEnable" : "OnDisable", null, false);
			}
		}
	}
}
