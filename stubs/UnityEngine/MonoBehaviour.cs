// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions (the engine is not
// available here): StartCoroutine, StopAllCoroutines, Invoke and InvokeRepeating. The frame loop in
// Scene.cs steps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_frame;
		internal float m_until;
		internal bool m_done;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awake;
		[NonSerialized] internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine) { return start(routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.find(GetType(), methodName, value != null);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var e = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator;
			return e == null ? null : start(e);
		}

		Coroutine start(IEnumerator routine)
		{
			if (!m_game_object.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = this };
			c.m_stack.Push(routine);
			Scene.coroutines.Add(c);
			Scene.step(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Scene.coroutines)
				if (ReferenceEquals(c.m_owner, this)) c.m_done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scene.invokes.Add(new Scene.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });
		}
	}
}
