// Stand-in for Unity's player loop: the registries of objects, behaviours and coroutines, the
// lifecycle calls and messages found by name whatever their access, scene loading, and the
// copying of fields behind Instantiate. The host drives it one frame at a time through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<GameObject> built = new List<GameObject>();
		internal static bool building;
		internal static int frame;
		static int lastId;

		internal static int NextId() => ++lastId;

		// ---- messages ----

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						found = m;
						break;
					}
				if (found != null) break;
			}
			methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the method with the argument where it takes one, without where it takes none.</summary>
		internal static object Call(MonoBehaviour target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			// A name that no method answers to is skipped silently here, whereas Unity's
			// SendMessage by default logs an error that the message has no receiver.
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return null;
			try
			{
				return m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
				return null;
			}
		}

		/// <summary>Calls a message; one written as an IEnumerator runs as a coroutine.</summary>
		internal static void Invoke(MonoBehaviour target, string name, object arg)
		{
			if (Call(target, name, arg) is IEnumerator routine) StartCoroutine(target, routine, null);
		}

		internal static void Send(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Invoke(mb, name, arg);
		}

		internal static void Report(Exception e)
		{
			string where = e.StackTrace?.Split('\n')[0].Trim() ?? "";
			Host.Print($"{e.GetType().Name}: {e.Message} {where}");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Host.Print($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Report(e);
				c.done = true;
				return;
			}
			c.lastFrame = frame;
			// Only WaitForSeconds delays the coroutine here. Any other yielded value, a yielded
			// Coroutine included, resumes it on the next frame, whereas Unity waits for a yielded
			// coroutine to finish.
			c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : float.NegativeInfinity;
		}

		internal static void RunCoroutines()
		{
			int count = coroutines.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine c = coroutines[i];
				if (c.done) continue;
				if (!c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
					continue;
				}
				if (c.lastFrame < frame && Time.time + 1e-5f >= c.resumeAt) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- lifecycle ----

		internal static List<(GameObject, bool)> ActiveStates(Transform root)
		{
			var list = new List<(GameObject, bool)>();
			void Walk(Transform t)
			{
				list.Add((t.gameObject, t.gameObject.activeInHierarchy));
				foreach (Transform child in t.children) Walk(child);
			}
			Walk(root);
			return list;
		}

		/// <summary>Runs Awake and OnEnable, or OnDisable, where the active state changed.</summary>
		internal static void ApplyActivation(List<(GameObject, bool)> before)
		{
			if (building) return;
			foreach (var (go, was) in before)
			{
				bool now = go.activeInHierarchy;
				if (was == now) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is MonoBehaviour mb)) continue;
					if (now)
						Awaken(mb);
					else
					{
						if (mb.enabled && mb.awoken) Invoke(mb, "OnDisable", null);
						foreach (Coroutine co in coroutines)
							if (ReferenceEquals(co.owner, mb)) co.done = true;
					}
				}
			}
		}

		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Invoke(mb, "Awake", null);
			}
			if (mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable", null);
		}

		internal static void Awaken(Transform root)
		{
			foreach (var (go, _) in ActiveStates(root))
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && go.activeInHierarchy) Awaken(mb);
		}

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					mb.started = true;
					Invoke(mb, "Start", null);
				}
		}

		internal static void CallAll(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy && FindMethod(mb.GetType(), name) != null)
					Invoke(mb, name, null);
		}

		internal static void Destroy(GameObject go)
		{
			go.transform.parentField?.children.Remove(go.transform);
			go.transform.parentField = null;
			DestroyTree(go);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (active && mb.enabled) Invoke(mb, "OnDisable", null);
					Invoke(mb, "OnDestroy", null);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner.gameObject, go)) co.done = true;
		}

		internal static void Purge()
		{
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>
		/// Destroys every root object not kept with DontDestroyOnLoad, builds the scene, wakes what
		/// it built, then names it the loaded level.
		/// </summary>
		internal static void LoadScene(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentField == null && !go.dontDestroy) Destroy(go);
			Purge();
			built.Clear();
			building = true;
			try
			{
				Application.scenes[index].build();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject go in built.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb) Awaken(mb);
			built.Clear();
			Application.loadedLevel = index;
			Application.loadedLevelName = Application.scenes[index].name;
			Host.Print("scene " + Application.loadedLevelName);
		}

		// ---- Instantiate ----

		/// <summary>
		/// Copies the fields Unity would keep, pointing references into the original at their copies
		/// and giving arrays and lists their own copies.
		/// </summary>
		internal static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private fields and fields of types Unity cannot serialize are copied as
					// well. Unity's Instantiate carries over only serialized fields, while here
					// only NonSerialized and delegate fields are left out.
					if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other reference, such as an instance of a plain serializable class, is shared by
			// the original and the copy here, whereas Unity's serialization gives the copy its own
			// instance.
			return value;
		}
	}
}
