// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode (the engine is not available here):
// what the host delivers through Engine.touch, Engine.key_up and Engine.shake holds for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode { None = 0, Escape = 27, Menu = 319 }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		internal static readonly Vector3 resting = new Vector3(0f, 0f, -1f);
		internal static bool s_touching;
		internal static GameObject s_touch_target;
		internal static Touch s_touch;
		internal static HashSet<KeyCode> s_keys_up = new HashSet<KeyCode>();
		internal static Vector3 s_acceleration = resting;

		public static int touchCount { get { return s_touching ? 1 : 0; } }
		public static Touch[] touches { get { return s_touching ? new[] { s_touch } : new Touch[0]; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static Vector3 acceleration { get { return s_acceleration; } }
		public static bool GetKeyUp(KeyCode key) { return s_keys_up.Contains(key); }

		/// <summary>The end of a frame: the touch, key releases and shake it delivered are over.</summary>
		internal static void clear()
		{
			s_touching = false;
			s_touch_target = null;
			s_keys_up.Clear();
			s_acceleration = resting;
		}
	}
}
