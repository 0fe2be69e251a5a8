// Stand-in for the Unity engine's player loop: lifecycle messages, the frame order, coroutines,
// Instantiate, Destroy and scene loading. EngineHost is the small part that Unity keeps inside and
// that a host (the example, the tests) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> all = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
		internal static bool loading;
		internal static int frame;
		internal static bool inEndOfFrame;
		internal static int pendingScene = -1;
		internal static int activeScene;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (var child in go.tr.children.ToList())
				foreach (var g in Subtree(child.go)) yield return g;
		}

		internal static IEnumerable<GameObject> SceneObjects() { return roots.ToList().SelectMany(Subtree); }

		internal static Component Attach(GameObject go, Component c)
		{
			c.go = go;
			InitSerialized(c);
			go.components.Add(c);
			all.Add(c);
			return c;
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
				methods[key] = m;
			}
			return m;
		}

		/// <summary>Calls a message by name, private ones too; an exception is logged, as Unity does.</summary>
		internal static void Send(Component c, string message)
		{
			var m = FindMethod(c.GetType(), message, 0);
			if (m == null) return;
			// The method's return value is dropped, so a Start written as an IEnumerator runs none
			// of its body; Unity runs such a Start as a coroutine.
			try { m.Invoke(c, null); }
			catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException); }
		}

		internal static void Activate(Component c)
		{
			if (c.destroyed || !c.go.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				if (c is MonoBehaviour) Send(c, "Awake");
			}
			if (c is Behaviour b && b.isEnabled && !b.live && c.go.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			b.live = true;
			if (b is MonoBehaviour) Send(b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			b.live = false;
			if (b is MonoBehaviour) Send(b, "OnDisable");
		}

		/// <summary>Applies a change of activity or parent and sends the messages it calls for.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			var before = Subtree(go).Where(g => g.activeInHierarchy).ToList();
			change();
			if (loading) return;
			foreach (var g in before.Where(g => !g.activeInHierarchy))
				foreach (var c in g.components.ToList())
				{
					if (c is Behaviour b && b.live) Disable(b);
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			ActivateAll(Subtree(go).Where(g => !before.Contains(g)));
		}

		/// <summary>Awake and OnEnable for the components of those objects that are active in the scene.</summary>
		static void ActivateAll(IEnumerable<GameObject> objects)
		{
			foreach (var g in objects.Where(g => g.activeInHierarchy).ToList())
				foreach (var c in g.components.ToList()) Activate(c);
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
				&& !(f.FieldType.IsArray && f.FieldType.GetElementType().IsArray)
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		static readonly HashSet<Type> coreTypes = new HashSet<Type> {
			typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				if (!coreTypes.Contains(t))
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (IsSerialized(f)) yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string);
		}

		/// <summary>Unity's loader never leaves a serialized array, UnityEvent or [Serializable] class null.</summary>
		static void InitSerialized(object target)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (typeof(UnityEventBase).IsAssignableFrom(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(target, Activator.CreateInstance(t, true));
				else if (IsSerializableClass(t))
				{
					var o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
					InitSerialized(o);
					f.SetValue(target, o);
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
				case string _: return v;
				case UnityEventBase e: return e.CloneWith(o => (Object)CopyValue(o, map));
				case Array a:
					var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
					return copy;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var item in l) list.Add(CopyValue(item, map));
					return list;
			}
			// An object of a class without [Serializable] is handed over as is, so the original
			// and the clone share it; Unity does not serialize such a field, and the clone keeps
			// the value its own constructor gave.
			if (!IsSerializableClass(v.GetType())) return v;
			var obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, obj, map);
			return obj;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false) { active = source.active };
			map[source] = go;
			foreach (var c in source.components.Where(c => !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Attach(go, copy);
				if (copy is Transform t) go.tr = t;
				map[c] = copy;
			}
			go.tr.localPosition = source.tr.localPosition;
			go.tr.localRotation = source.tr.localRotation;
			go.tr.localScale = source.tr.localScale;
			go.tr.parentTransform = parent;
			if (parent != null) parent.children.Add(go.tr);
			foreach (var child in source.tr.children) CloneTree(child.go, go.tr, map);
			return go;
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			var source = original is GameObject g ? g : ((Component)original).go;
			var map = new Dictionary<Object, Object>();
			var pos = source.tr.position;
			var rot = source.tr.rotation;
			var root = CloneTree(source, parent, map);
			if (parent == null) roots.Add(root);
			root.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component c)
				{
					CopyFields(c, pair.Value, map);
					if (c is Behaviour b) ((Behaviour)pair.Value).isEnabled = b.isEnabled;
					if (c is RectTransform r) ((RectTransform)pair.Value).sizeDelta = r.sizeDelta;
				}
			if (worldPositionStays)
			{
				root.tr.position = pos;
				root.tr.rotation = rot;
			}
			if (!loading) ActivateAll(Subtree(root));
			return map[original];
		}

		static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				ChangeHierarchy(go, () => go.active = false);
				foreach (var g in Subtree(go).ToList())
				{
					foreach (var c in g.components.ToList()) DestroyComponent(c);
					g.destroyed = true;
				}
				if (go.tr.parentTransform != null) go.tr.parentTransform.children.Remove(go.tr);
				roots.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && b.live) Disable(b);
				DestroyComponent(c);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (c.awoken) Send(c, "OnDestroy");
			}
			c.destroyed = true;
			all.Remove(c);
		}

		internal static void LoadScene(int index)
		{
			foreach (var go in roots.ToList()) ChangeHierarchy(go, () => go.active = false);
			foreach (var go in roots.ToList()) DestroyNow(go);
			pendingDestroy.Clear();
			all.Clear();
			activeScene = index;
			loading = true;
			// A build index with no registered builder throws KeyNotFoundException after the old
			// scene has already been destroyed; Unity logs an error for a scene that is not in the
			// build settings and keeps the current one.
			try { builders[index](); }
			finally { loading = false; }
			ActivateAll(SceneObjects());
		}

		static List<T> Live<T>() where T : Behaviour { return all.OfType<T>().Where(b => b.live).ToList(); }

		static void Call(string message)
		{
			foreach (var b in Live<MonoBehaviour>())
				if (b.live && b.started) Send(b, message);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			foreach (var c in coroutines.ToList())
				if (!c.done && c.endOfFrame == endOfFrame && c.IsReady()) c.Step();
			coroutines.RemoveAll(c => c.done);
			inEndOfFrame = false;
		}

		internal static void RunFrame()
		{
			// Every frame lasts exactly Step seconds (1/60), while Unity measures the real frame
			// time and caps deltaTime at maximumDeltaTime.
			Time.unscaledDeltaTime = EngineHost.Step;
			Time.deltaTime = EngineHost.Step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += EngineHost.Step;
			foreach (var b in Live<MonoBehaviour>())
				if (b.live && !b.started)
				{
					b.started = true;
					Send(b, "Start");
				}
			// FixedUpdate runs once a frame whenever time is not paused; Unity runs it on its own
			// fixed step, 0.02 seconds by default, so it can run zero, one or several times in a
			// frame.
			if (Time.timeScale > 0) Call("FixedUpdate");
			Call("Update");
			ResumeCoroutines(false);
			foreach (var a in Live<Animator>()) a.Tick(Time.deltaTime);
			// Every AudioSource is advanced, even a disabled one or one on an inactive object; in
			// Unity, disabling the source or deactivating its object stops the sound.
			foreach (var s in all.OfType<AudioSource>().ToList()) s.Tick(Time.unscaledDeltaTime);
			Call("LateUpdate");
			ResumeCoroutines(true);
			foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
			pendingDestroy.Clear();
			Input.pressed.Clear();
			frame++;
			if (pendingScene >= 0)
			{
				var index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
			}
		}
	}

	/// <summary>
	/// What a host does that Unity keeps inside: scene builders, prefabs, frames, player settings,
	/// the prefs file, the screen and key presses.
	/// </summary>
	public static class EngineHost
	{
		public const float Step = 1f / 60f;
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void RegisterScene(int buildIndex, Action build) { Engine.builders[buildIndex] = build; }
		public static void LoadScene(int buildIndex) { Engine.LoadScene(buildIndex); }
		public static void RunFrame() { Engine.RunFrame(); }

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds / Step); i > 0; i--) Engine.RunFrame();
		}

		/// <summary>A GameObject outside the scene: it gets no messages until a clone of it is made.</summary>
		public static GameObject CreatePrefab(string name, params Type[] components)
		{
			var go = new GameObject(name, components);
			Engine.roots.Remove(go);
			go.isPrefab = true;
			return go;
		}

		/// <summary>All GameObjects of the scene, depth first.</summary>
		public static IEnumerable<GameObject> SceneObjects() { return Engine.SceneObjects(); }

		public static void SetPlayerSettings(string bundleIdentifier, string companyName, string productName, int screenWidth, int screenHeight)
		{
			Application.bundleIdentifier = bundleIdentifier;
			Application.companyName = companyName;
			Application.productName = productName;
			Screen.width = screenWidth;
			Screen.height = screenHeight;
		}

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }

		/// <summary>Where PlayerPrefs.Save writes; setting it reads what the file holds.</summary>
		public static string PrefsFile { get { return PlayerPrefs.file; } set { PlayerPrefs.Load(value); } }

		public static void ReportException(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		/// <summary>Empties the scene and resets time, prefs and keys: a fresh start for a test.</summary>
		public static void Reset()
		{
			Engine.builders[-1] = () => { };
			Engine.LoadScene(-1);
			Engine.builders.Remove(-1);
			Engine.coroutines.Clear();
			Engine.pendingScene = -1;
			Time.time = Time.unscaledTime = 0;
			Time.timeScale = 1;
			AudioListener.volume = 1;
			PlayerPrefs.Load(null);
			Input.pressed.Clear();
			exceptions.Clear();
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitWhile : YieldInstruction
	{
		internal readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		internal bool endOfFrame;
		object waitingOn;
		int readyFrame;
		float readyTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool IsReady()
		{
			if (Engine.frame < readyFrame) return false;
			switch (waitingOn)
			{
				case WaitForSeconds _: return Time.time >= readyTime - 0.0001f;
				case WaitWhile w: return !w.predicate();
				case Coroutine c: return c.done;
				default: return true;
			}
		}

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e)
			{
				EngineHost.ReportException(e);
				more = false;
			}
			if (!more) done = true;
			if (done)
			{
				owner.coroutines.Remove(this);
				return;
			}
			waitingOn = routine.Current;
			endOfFrame = waitingOn is WaitForEndOfFrame;
			readyFrame = endOfFrame && !Engine.inEndOfFrame ? Engine.frame : Engine.frame + 1;
			if (waitingOn is WaitForSeconds s) readyTime = Time.time + s.seconds;
		}
	}
}
