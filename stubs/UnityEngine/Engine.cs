// Stand-in for the Unity engine (UnityEngine): the host driver, the frame loop and messages, Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameTime = 0.02f;
		public static List<string> Lines = new List<string>();
		public static List<string> Errors = new List<string>();
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static List<Collider2D> Colliders = new List<Collider2D>();
		internal static List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
		internal static List<Object> Doomed = new List<Object>();
		internal static List<Coroutine> Routines = new List<Coroutine>();
		internal static List<(MonoBehaviour owner, string method, double at)> Invokes = new List<(MonoBehaviour, string, double)>();
		internal static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static string NextScene;
		internal static int Loading, FrameCount;
		static Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

		public static void Print(string line) { Lines.Add(line); Console.WriteLine(line); }
		internal static void Error(string line) { Errors.Add(line); Print(line); }
		internal static void Exception(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
			Error("[error] " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " " + at));
		}

		public static void Reset()
		{
			foreach (var g in Objects) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
			Objects.Clear(); Behaviours.Clear(); Colliders.Clear(); Bodies.Clear(); Doomed.Clear(); Routines.Clear(); Invokes.Clear(); Scenes.Clear();
			NextScene = null; Loading = 0; FrameCount = 0;
			SceneManager.s_Active = "";
			Time.now = 0; Time.deltaTime = Time.smoothDeltaTime = 0;
			Input.Reset();
			Random.rng = new System.Random(0);
			PlayerPrefs.Load();
			Lines.Clear(); Errors.Clear();
		}

		public static void RegisterScene(string name, Action build) => Scenes[name] = build;

		public static void Load(Action build)
		{
			Loading++;
			try { build(); }
			finally { Loading--; }
			if (Loading == 0) Wake(Objects.ToList());
		}

		public static GameObject Prefab(string name) => new GameObject(name) { m_Asset = true };

		public static void Frame()
		{
			FrameCount++;
			Time.now += FrameTime;
			Time.deltaTime = FrameTime;
			Time.smoothDeltaTime = Time.smoothDeltaTime == 0 ? FrameTime : Time.smoothDeltaTime + (FrameTime - Time.smoothDeltaTime) * 0.2f;
			Input.Step();
			Each("Start");
			// This stub runs exactly one FixedUpdate and one physics step per frame, whatever
			// FrameTime is; Unity runs as many fixed steps as elapsed time calls for, which can be
			// none or several in one frame.
			Time.deltaTime = Time.fixedDeltaTime;
			Each("FixedUpdate");
			Physics2D.Step(Time.fixedDeltaTime);
			Time.deltaTime = FrameTime;
			Input.SendMouse();
			Each("Start");
			Each("Update");
			foreach (var inv in Invokes.Where(i => i.at <= Time.now + 1e-6).ToList())
			{
				Invokes.Remove(inv);
				if (inv.owner != null) Send(inv.owner, inv.method);
			}
			foreach (var c in Routines.ToList())
				if (c.Due) c.Step();
			Routines.RemoveAll(c => c.m_Done);
			foreach (Animator a in Find(typeof(Animator)).ToList()) if (a.enabled) a.Step(Time.deltaTime);
			Each("LateUpdate");
			Each("OnGUI");
			while (Doomed.Count > 0)
			{
				var o = Doomed[0];
				Doomed.RemoveAt(0);
				Kill(o);
			}
			if (NextScene != null) SceneManager.Switch();
			Behaviours.RemoveAll(b => b.m_Destroyed);
			Colliders.RemoveAll(c => c.m_Destroyed);
			Bodies.RemoveAll(b => b.m_Destroyed);
		}

		public static void Run(float seconds)
		{
			double end = Time.now + seconds - 1e-6;
			while (Time.now < end) Frame();
		}

		public static void Press(Vector2 screen) => Input.Queue(1, screen);
		public static void Move(Vector2 screen) => Input.Queue(0, screen);
		public static void Release(Vector2 screen) => Input.Queue(2, screen);

		internal static IEnumerable<GameObject> Scene() => Objects.Where(g => g.Live).ToList();
		internal static IEnumerable<Object> Find(Type type) => Scene().SelectMany(g => g.m_Components).Where(type.IsInstanceOfType);
		internal static List<GameObject> Tree(GameObject g)
		{
			var all = new List<GameObject> { g };
			foreach (var c in g.transform.m_Children) all.AddRange(Tree(c.gameObject));
			return all;
		}

		static void Each(string message)
		{
			foreach (var b in Behaviours.ToArray())
				if (b.m_Awake && b.enabled && b.m_Started == (message != "Start") && b.gameObject.Live)
				{
					if (message == "Start") b.m_Started = true;
					Send(b, message);
				}
		}

		internal static void Wake(List<GameObject> objects)
		{
			foreach (var g in objects)
				foreach (var c in g.m_Components.ToList())
					if (!c.m_Destroyed) c.Wake();
		}

		// `off` deactivates before OnDisable is sent, so the objects read as inactive in it, as in Unity.
		internal static void Sleep(GameObject root, Action off = null)
		{
			var awake = Tree(root).Where(g => g.activeInHierarchy).ToList();
			off?.Invoke();
			foreach (var g in awake)
				foreach (var c in g.m_Components.ToList())
					if (c is MonoBehaviour b) Stop(b);
		}

		static void Stop(MonoBehaviour b)
		{
			b.StopAllCoroutines();
			if (b.m_OnEnabled) { b.m_OnEnabled = false; Send(b, "OnDisable"); }
		}

		internal static void Kill(Object o)
		{
			if ((object)o == null || o.m_Destroyed) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy && !g.IsAsset) Sleep(g);
				foreach (var x in Tree(g))
				{
					foreach (var c in x.m_Components)
					{
						if (c is MonoBehaviour b && b.m_Awake) Send(b, "OnDestroy");
						c.m_Destroyed = true;
					}
					x.m_Destroyed = true;
					Objects.Remove(x);
				}
				g.transform.m_Parent?.m_Children.Remove(g.transform);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b)
				{
					Stop(b);
					if (b.m_Awake) Send(b, "OnDestroy");
				}
				c.gameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else o.m_Destroyed = true;
			Invokes.RemoveAll(i => i.owner.m_Destroyed);
		}

		internal static object Send(Component c, string message, object arg = null)
		{
			var t = c.GetType();
			if (!s_Methods.TryGetValue((t, message), out var m))
			{
				for (var x = t; m == null && x != typeof(MonoBehaviour) && x != null; x = x.BaseType)
					m = x.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(y => y.Name == message && y.GetParameters().Length <= 1);
				s_Methods[(t, message)] = m;
			}
			if (m == null) return null;
			try
			{
				var r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException e) { Exception(e); return null; }
		}

		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			var src = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			var copy = Copy(src, null, map, made);
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, typeof(Component), map);
			copy.name = src.name + "(Clone)";
			if (position != null) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
			if (Loading == 0) Wake(made);
			return (T)map[original];
		}

		static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
			made.Add(g);
			map[src] = g;
			Transform from = src.transform, to = g.transform;
			map[from] = to;
			to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
			to.m_Parent = parent;
			parent?.m_Children.Add(to);
			foreach (var c in src.m_Components)
				if (!(c is Transform))
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					g.Attach(n);
					map[c] = n;
				}
			foreach (var child in from.m_Children) Copy(child.gameObject, to, map, made);
			return g;
		}

		static readonly object Skip = new object();

		static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != stop && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					// This stub copies a private field only when the class declaring it is in this
					// engine's assembly, and then whether or not it has [SerializeField]; Unity's
					// Instantiate copies private fields exactly when they are marked
					// [SerializeField].
					if (!f.IsPublic && t.Assembly != typeof(Engine).Assembly) continue;
					var v = Dup(f.GetValue(from), map);
					if (v != Skip) f.SetValue(to, v);
				}
		}

		static object Dup(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var n) ? n : o;
				case string _: return v;
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { var e = Dup(a.GetValue(i), map); if (e != Skip) na.SetValue(e, i); }
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) { var d = Dup(e, map); nl.Add(d == Skip ? null : d); }
					return nl;
			}
			var type = v.GetType();
			// This stub copies any struct whole; Unity's serializer copies only its built-in value
			// types, primitives, enums and structs marked [Serializable], leaving other struct
			// fields as the clone's constructor sets them.
			if (type.IsValueType) return v;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(type) || type.Namespace?.StartsWith("System") == true) return Skip;
			var copy = Activator.CreateInstance(type, true);
			CopyFields(v, copy, typeof(object), map);
			return copy;
		}
	}

	/// <summary>
	/// This stub has no timeScale, so deltaTime and time always follow the frame's step unscaled,
	/// whereas Unity's Time.timeScale scales both.
	/// </summary>
	public static class Time
	{
		internal static double now;
		public static float time => (float)now;
		public static float deltaTime { get; internal set; }
		public static float smoothDeltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Print("[log] " + message);
		public static void LogWarning(object message) => Engine.Print("[warning] " + message);
		public static void LogError(object message) => Engine.Error("[error] " + message);
		/// <summary>
		/// This stub draws nothing; in Unity the ray shows in the editor's Scene view, and in the
		/// Game view only with gizmos on.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
