// Stand-in for the Unity engine's scene and message machinery (the engine is not available here): the
// live objects in creation order, activation with Awake/OnEnable/OnDisable, Instantiate's copy, Destroy,
// coroutine and Invoke stepping, and messages found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Components are tracked on their GameObject and, for behaviours, also in the behaviours list.
	/// Destroy only queues the object; destroy_pending, at the frame's end, is what removes it.
	/// Instantiate copies a subtree in two passes: it first makes and maps every object and
	/// component, then copies serialized fields with references into the copy remapped, and only
	/// then wakes the new behaviours. A behaviour counts as running only when it is awake, enabled,
	/// not a prefab's, and active in the hierarchy.
	/// </summary>
	internal static class Scene
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		static List<Object> s_pending = new List<Object>();
		static List<KeyValuePair<Object, float>> s_timed = new List<KeyValuePair<Object, float>>();

		internal static void clear()
		{
			foreach (var go in objects)
			{
				go.m_destroyed = true;
				foreach (var c in go.m_components) c.m_destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); s_pending.Clear(); s_timed.Clear();
		}

		/// <summary>The scene's objects that are neither destroyed nor prefabs, in creation order.</summary>
		internal static List<GameObject> live() { return objects.FindAll(go => !go.m_destroyed && !go.m_prefab); }

		/// <summary>The object and all below it, depth first.</summary>
		internal static List<GameObject> subtree(GameObject root)
		{
			var list = new List<GameObject>();
			preorder(root.m_transform, list);
			return list;
		}

		static void preorder(Transform t, List<GameObject> list)
		{
			list.Add(t.m_game_object);
			foreach (var c in t.m_children) preorder(c, list);
		}

		internal static bool runs(MonoBehaviour b)
		{
			var go = b.m_game_object;
			return !b.m_destroyed && b.m_enabled && b.m_awake && !go.m_prefab && go.activeInHierarchy;
		}

		internal static Component add_component(GameObject go, Type type, bool send)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && (object)go.GetComponent(need) == null) add_component(go, need, send);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_game_object = go;
			go.m_components.Add(c);
			var b = c as MonoBehaviour;
			if ((object)b != null)
			{
				behaviours.Add(b);
				if (send) awaken(b);
			}
			return c;
		}

		/// <summary>Awake then OnEnable, once, for a behaviour of an active scene object outside loading.</summary>
		internal static void awaken(MonoBehaviour b)
		{
			var go = b.m_game_object;
			if (Engine.loading || go.m_prefab || b.m_awake || b.m_destroyed || !go.activeInHierarchy) return;
			b.m_awake = true;
			Messages.send(b, "Awake", null, false);
			if (b.m_enabled && !b.m_destroyed && go.activeInHierarchy) Messages.send(b, "OnEnable", null, false);
		}

		/// <summary>Runs a change to activeSelf or the parent, then sends the messages for every object whose activeInHierarchy changed.</summary>
		internal static void change_activation(GameObject root, Action change)
		{
			var all = subtree(root);
			var before = all.ConvertAll(go => go.activeInHierarchy);
			change();
			for (int i = 0; i < all.Count; i++)
			{
				var go = all[i];
				bool now = go.activeInHierarchy;
				if (now == before[i] || go.m_destroyed) continue;
				foreach (var c in go.m_components.ToArray())
				{
					var b = c as MonoBehaviour;
					if ((object)b == null || b.m_destroyed) continue;
					if (now) awaken_or_enable(b);
					else
					{
						b.StopAllCoroutines();
						if (b.m_awake && b.m_enabled && !Engine.loading && !go.m_prefab) Messages.send(b, "OnDisable", null, false);
					}
				}
			}
		}

		static void awaken_or_enable(MonoBehaviour b)
		{
			if (!b.m_awake) awaken(b);
			else if (b.m_enabled && !Engine.loading && !b.m_game_object.m_prefab) Messages.send(b, "OnEnable", null, false);
		}

		internal static Object instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (!Object.alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original is Component ? ((Component)original).m_game_object : null);
			if ((object)source == null)
			{
				// A plain Object is copied member by member, so lists, arrays and class instances
				// in its fields are shared with the original, unlike Unity, which copies the
				// serialized data.
				var copy = original is Material ? new Material((Material)original) : (Object)s_memberwise_clone.Invoke(original, null);
				copy.m_id = ++Object.s_next_id;
				copy.m_destroyed = false;
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			foreach (var s in subtree(source))
			{
				var d = new GameObject(s.m_name) { m_tag = s.m_tag, layer = s.layer, m_active_self = s.m_active_self };
				var st = s.m_transform; var dt = d.m_transform;
				map[s] = d; map[st] = dt;
				if (!ReferenceEquals(s, source))
				{
					dt.m_parent = (Transform)map[st.m_parent];
					dt.m_parent.m_children.Add(dt);
				}
				dt.m_local_position = st.m_local_position; dt.m_local_rotation = st.m_local_rotation; dt.m_local_scale = st.m_local_scale;
				foreach (var c in s.m_components)
				{
					if (c is Transform || c.m_destroyed) continue;
					var dc = (Component)Activator.CreateInstance(c.GetType(), true);
					dc.m_game_object = d;
					d.m_components.Add(dc);
					if (dc is MonoBehaviour) behaviours.Add((MonoBehaviour)dc);
					map[c] = dc;
				}
				made.Add(d);
			}
			var root = made[0];
			root.m_name = source.m_name + "(Clone)";
			root.m_transform.m_local_position = position ?? source.m_transform.position;
			root.m_transform.m_local_rotation = position.HasValue ? rotation : source.m_transform.rotation;
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) copy_fields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			foreach (var go in made)
				foreach (var c in go.m_components.ToArray())
					if (c is MonoBehaviour) awaken((MonoBehaviour)c);
			return map[original];
		}

		static MethodInfo s_memberwise_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Copies what the engine serializes: public or [SerializeField] fields of serializable types
		/// (every field of the engine's own components), with references into the copied hierarchy remapped.</summary>
		static void copy_fields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					bool engine = t.Namespace == "UnityEngine";
					if (!engine && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !serializable(f.FieldType))) continue;
					f.SetValue(dst, copy_value(f.GetValue(src), map, depth));
				}
		}

		static bool serializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object copy_value(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if ((object)o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			var a = v as Array;
			if (a != null)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(copy_value(a.GetValue(i), map, depth), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) r.Add(copy_value(x, map, depth));
				return r;
			}
			if (depth >= 7 || !serializable(t)) return v;
			var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			copy_fields(v, copy, t, map, depth + 1);
			return copy;
		}

		internal static void destroy(Object o, float t)
		{
			if (!Object.alive(o)) return;
			if (o is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			if (t > 0f) s_timed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
			else if (!s_pending.Contains(o)) s_pending.Add(o);
		}

		/// <summary>The end of the frame: destroys what Destroy asked for and what is now due.</summary>
		internal static void destroy_pending()
		{
			foreach (var p in s_timed.FindAll(p => p.Value <= Time.time)) s_pending.Add(p.Key);
			s_timed.RemoveAll(p => p.Value <= Time.time);
			while (s_pending.Count > 0)
			{
				var o = s_pending[0];
				s_pending.RemoveAt(0);
				destroy_now(o, true);
			}
		}

		/// <summary>OnDisable and OnDestroy to the awoken behaviours, then the object (with its children) is gone.</summary>
		internal static void destroy_now(Object o, bool messages)
		{
			if (!Object.alive(o)) return;
			var go = o as GameObject;
			var comp = o as Component;
			if ((object)go == null && (object)comp == null) { o.m_destroyed = true; return; }
			if (comp is Transform) { destroy(comp, 0f); return; }
			var doomed = new List<Component>();
			var gos = (object)go != null ? subtree(go) : new List<GameObject>();
			if ((object)go != null) foreach (var g in gos) doomed.AddRange(g.m_components);
			else doomed.Add(comp);
			foreach (var c in doomed)
			{
				var b = c as MonoBehaviour;
				if (!messages || (object)b == null || !b.m_awake || b.m_destroyed || b.m_game_object.m_prefab) continue;
				if (b.m_enabled && b.m_game_object.activeInHierarchy) Messages.send(b, "OnDisable", null, false);
				Messages.send(b, "OnDestroy", null, false);
			}
			if ((object)go != null)
			{
				var parent = go.m_transform.m_parent;
				if ((object)parent != null) parent.m_children.Remove(go.m_transform);
				foreach (var g in gos) g.m_destroyed = true;
				objects.RemoveAll(g => g.m_destroyed);
			}
			else comp.m_game_object.m_components.Remove(comp);
			foreach (var c in doomed) c.m_destroyed = true;
			behaviours.RemoveAll(b => b.m_destroyed);
		}

		internal static void run_invokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (!Object.alive(i.owner)) { invokes.Remove(i); continue; }
				if (i.time > Time.time) continue;
				if (i.repeat < 0f) invokes.Remove(i);
				else i.time += i.repeat;
				if (!Messages.send(i.owner, i.method, null, false))
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		/// <summary>Resumes the coroutines whose wait is over: those on null, WaitForSeconds and finished
		/// coroutines (end_of_frame false) or those on WaitForEndOfFrame (true).</summary>
		internal static void run_coroutines(bool end_of_frame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (!Object.alive(c.m_owner)) { c.m_done = true; continue; }
				var w = c.m_wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = end_of_frame;
				else if (end_of_frame) ready = false;
				else if (w is Coroutine) ready = ((Coroutine)w).m_done;
				else ready = c.m_frame < Time.frameCount && (!(w is WaitForSeconds) || Time.time >= c.m_until);
				if (ready) step(c);
			}
			coroutines.RemoveAll(c => c.m_done);
		}

		/// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested until it ends. When it
		/// ends, the coroutines that yielded it go on at once.</summary>
		internal static void step(Coroutine c)
		{
			while (!c.m_done)
			{
				if (c.m_stack.Count == 0)
				{
					c.m_done = true;
					foreach (var w in coroutines.ToArray())
						if (!w.m_done && w.m_wait == c) step(w);
					return;
				}
				var e = c.m_stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { c.m_done = true; Engine.report(ex); return; }
				if (c.m_done) return;
				if (!more) { c.m_stack.Pop(); continue; }
				var y = e.Current;
				if (y is IEnumerator) { c.m_stack.Push((IEnumerator)y); continue; }
				c.m_wait = y;
				c.m_frame = Time.frameCount;
				if (y is WaitForSeconds) c.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
				return;
			}
		}
	}

	/// <summary>Messages by name: the most derived declaration at any access level, cached per type.</summary>
	internal static class Messages
	{
		static Dictionary<Type, Dictionary<string, MethodInfo[]>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		internal static MethodInfo find(Type type, string name, bool has_arg)
		{
			Dictionary<string, MethodInfo[]> by_name;
			if (!s_cache.TryGetValue(type, out by_name)) s_cache[type] = by_name = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!by_name.TryGetValue(name, out found))
			{
				found = new MethodInfo[0];
				for (var t = type; t != null && t.Namespace != "UnityEngine" && found.Length == 0; t = t.BaseType)
					found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
				by_name[name] = found;
			}
			foreach (var m in found)
				if (m.GetParameters().Length == (has_arg ? 1 : 0)) return m;
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>Calls the message on the target if it has one; an exception is reported, not thrown. True when found.</summary>
		internal static bool send(Object target, string name, object arg, bool has_arg)
		{
			if (target.m_destroyed) return false;
			var m = find(target.GetType(), name, has_arg);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				var pt = ps[0].ParameterType;
				args = new[] { has_arg ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				var routine = m.Invoke(target, args) as IEnumerator;
				if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
			}
			catch (Exception e) { Engine.report(e); }
			return true;
		}

		/// <summary>The message to every behaviour of an active scene object. True when one had it.</summary>
		internal static bool to_object(GameObject go, string name, object arg, bool has_arg)
		{
			if (go.m_destroyed || go.m_prefab || !go.activeInHierarchy) return false;
			bool found = false;
			foreach (var c in go.m_components.ToArray())
				if (c is MonoBehaviour) found |= send(c, name, arg, has_arg);
			return found;
		}
	}
}
