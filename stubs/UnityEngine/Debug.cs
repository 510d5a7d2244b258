// Stand-in for the Unity engine's Debug (the engine is not available here): each call writes one line to
// Engine.log; warnings and errors carry a prefix. isDebugBuild is Engine.development_build (the host's setting).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return Engine.development_build; } }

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
