// Stand-in for the Unity engine's player loop (the engine is not available here): the driver that host/ and
// the tests use to reset the scene, load it, run frames and deliver input, contacts and app events. The
// game's code never calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine
{
	public static class Engine
	{
		public static string prefs_path;
		public static float frame_seconds = 1f / 30f;
		public static int exceptions;
		public static List<Exception> errors = new List<Exception>();
		public static bool quit_requested;
		public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static TextWriter log = Console.Out;
		/// <summary>The host's builder of a level's objects, by build index.</summary>
		public static Action<int> load_level;
		/// <summary>The level that Application.LoadLevel asked for, loaded once the frame is over as the engine does; -1 for none.</summary>
		internal static int pending_level = -1;
		/// <summary>The levels in build order, so that Application.LoadLevel(name) finds the index it passes to load_level.</summary>
		public static string[] levels = new string[0];
		/// <summary>A development build (Debug.isDebugBuild); a release build unless the host sets it.</summary>
		public static bool development_build;
		internal static bool loading;

		/// <summary>Unity's domain reload and an empty scene: all objects gone, engine state back to its start,
		/// every static field of the game's classes back to its initial value, PlayerPrefs read from the file.</summary>
		public static void reset(string prefs_path)
		{
			Scene.clear();
			Input.clear();
			Time.reset();
			Physics.gravity = Physics.default_gravity;
			AudioListener.volume = 1f;
			quit_requested = false;
			loading = false;
			pending_level = -1;
			exceptions = 0;
			errors.Clear();
			reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.loadedLevel = 0;
			Application.loadedLevelName = string.Empty;
			Engine.prefs_path = prefs_path;
			PlayerPrefs.load(prefs_path);
			foreach (var type in typeof(Engine).Assembly.GetTypes())
			{
				if (type.Namespace == "UnityEngine" || type.ContainsGenericParameters) continue;
				try
				{
					foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
					if (type.TypeInitializer != null) rerun(type.TypeInitializer);
				}
				catch (Exception) { }
			}
		}

		/// <summary>Runs a static constructor again. ConstructorInfo.Invoke does not re-run one on this
		/// runtime, so a small dynamic method calls it.</summary>
		static void rerun(ConstructorInfo type_initializer)
		{
			var method = new DynamicMethod("rerun", typeof(void), Type.EmptyTypes, type_initializer.Module, true);
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Call, type_initializer);
			il.Emit(OpCodes.Ret);
			((Action)method.CreateDelegate(typeof(Action)))();
		}

		/// <summary>One frame: Start, FixedUpdate, Update, Invokes, coroutines, LateUpdate, end-of-frame
		/// coroutines, then the destroyed objects go and the frame's input is over. What started in it then
		/// hears that the app is in the foreground, as the device tells each object as it starts (so the
		/// scene that a launch ends in hears it once), and a level that was asked for is loaded.</summary>
		public static void frame()
		{
			Time.deltaTime = frame_seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += frame_seconds;
			Time.frameCount++;
			var started = new List<MonoBehaviour>();
			for (int i = 0; i < Scene.behaviours.Count; i++)
			{
				var b = Scene.behaviours[i];
				if (!b.m_started && Scene.runs(b))
				{
					b.m_started = true;
					started.Add(b);
					Messages.send(b, "Start", null, false);
				}
			}
			if (Time.deltaTime > 0f) each("FixedUpdate");
			each("Update");
			Scene.run_invokes();
			Scene.run_coroutines(false);
			each("LateUpdate");
			Scene.run_coroutines(true);
			Scene.destroy_pending();
			Input.clear();
			foreach (var b in started)
				if (Scene.runs(b)) Messages.send(b, "OnApplicationPause", false, true);
			if (pending_level >= 0) load(pending_level);
		}

		/// <summary>A level load: the scene's objects are replaced by the level's; PlayerPrefs and static fields stay.</summary>
		public static void load(int level)
		{
			pending_level = -1;
			Scene.clear();
			Application.loadedLevel = level;
			Application.loadedLevelName = levels[level];
			begin_load();
			load_level(level);
			end_load();
		}

		static void each(string message)
		{
			foreach (var b in Scene.behaviours.ToArray())
				if (b.m_started && Scene.runs(b)) Messages.send(b, message, null, false);
		}

		/// <summary>A message's exception: logged as the engine does, and kept for the host and tests.</summary>
		internal static void report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions++;
			errors.Add(e);
			Debug.LogError(e.ToString());
		}

		/// <summary>During the next frame there is one touch in this phase at the screen's centre (dy pixels above it), and a
		/// raycast hits target's collider (one is added if it has none); with no target it hits nothing.</summary>
		public static void touch(GameObject target, TouchPhase phase, float dy = 0f)
		{
			Input.s_touching = true;
			Input.s_touch_target = target;
			Input.s_touch = new Touch { phase = phase, position = new Vector2(Screen.width / 2, Screen.height / 2 + dy) };
			if (Object.alive(target)) collider_of(target);
		}

		/// <summary>PlayerPrefs read again from the file, as the app finds them on disk when it comes back.</summary>
		public static void reload_prefs() { PlayerPrefs.load(prefs_path); }

		public static void key_up(KeyCode key) { Input.s_keys_up.Add(key); }

		public static void shake(Vector3 acceleration) { Input.s_acceleration = acceleration; }

		public static void pause(bool paused)
		{
			foreach (var b in Scene.behaviours.ToArray())
				if (Scene.runs(b)) Messages.send(b, "OnApplicationPause", paused, true);
		}

		public static void quit()
		{
			foreach (var b in Scene.behaviours.ToArray())
				if (b.m_awake && !b.m_destroyed && !b.m_game_object.m_prefab) Messages.send(b, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
		}

		public static void trigger_enter(GameObject trigger, GameObject other)
		{
			Messages.to_object(trigger, "OnTriggerEnter", collider_of(other), true);
			Messages.to_object(other, "OnTriggerEnter", collider_of(trigger), true);
		}

		public static void collide(GameObject a, GameObject b)
		{
			Messages.to_object(a, "OnCollisionEnter", new Collision { collider = collider_of(b) }, true);
			Messages.to_object(b, "OnCollisionEnter", new Collision { collider = collider_of(a) }, true);
		}

		internal static Collider collider_of(GameObject go) { return go.GetComponent<Collider>() ?? go.AddComponent<BoxCollider>(); }

		public static IEnumerable<GameObject> all_objects() { return Scene.live(); }

		public static void begin_load() { loading = true; }

		public static void end_load()
		{
			loading = false;
			for (int i = 0; i < Scene.behaviours.Count; i++) Scene.awaken(Scene.behaviours[i]);
		}

		public static GameObject prefab(GameObject go)
		{
			foreach (var g in Scene.subtree(go)) g.m_prefab = true;
			return go;
		}
	}
}
