// Stand-in for the Unity engine's Application, Screen, SystemInfo, Handheld and QualitySettings (the engine
// is not available here): an Android phone in portrait whose network, quitting and level loading are the
// host's (see Engine).
namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { English = 10, Korean = 23, Unknown = 40 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return Engine.reachability; } }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = string.Empty;

		public static void Quit() { Engine.quit_requested = true; }

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void LoadLevel(int index) { load(index, index >= 0 && index < Engine.levels.Length ? Engine.levels[index] : string.Empty); }

		public static void LoadLevel(string name) { load(System.Array.IndexOf(Engine.levels, name), name); }

		/// <summary>The host's loader builds the level once the frame is over; with none, or a level it does not list, the request is only logged.</summary>
		static void load(int index, string name)
		{
			if (Engine.load_level == null || index < 0)
			{
				Debug.Log("LoadLevel: " + (string.IsNullOrEmpty(name) ? index.ToString() : name));
				return;
			}
			Engine.pending_level = index;
		}
	}

	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Android Phone"; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
}
