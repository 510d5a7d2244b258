// Stand-in for the Unity engine's Debug (the engine is not available here): each call writes one line to
// Engine.log; warnings and errors carry a prefix. This is a release build, so isDebugBuild is false.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { write("", message); }
		public static void Log(object message, Object context) { write("", message); }
		public static void LogWarning(object message) { write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { write("Warning: ", message); }
		public static void LogError(object message) { write("Error: ", message); }
		public static void LogError(object message, Object context) { write("Error: ", message); }

		static void write(string prefix, object message)
		{
			Engine.log.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
