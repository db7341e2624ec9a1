// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Models objects whose == treats destroyed ones as null, game objects that hold their
	/// Transform as the first component, and behaviours woken with Awake, OnEnable and OnDisable,
	/// with coroutines, invokes and destruction queued through the Engine's lists.
	/// </summary>
	public class Object
	{
		static int s_NextID;
		[NonSerialized] internal bool m_Destroyed;
		[NonSerialized] readonly int m_ID = ++s_NextID;
		[NonSerialized] internal string m_Name = "";
		public virtual string name { get => m_Name; set => m_Name = value; }
		public int GetInstanceID() => m_ID;

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
			if ((object)a == null || (object)b == null) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;

		public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, position, rotation);
		public static void Destroy(Object obj) => Engine.Doomed.Add(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? ((Component)target).gameObject;
			g.transform.root.gameObject.m_Keep = true;
		}
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.Find(type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T)).Cast<T>().ToArray();
	}

	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_Active = true, m_Asset, m_Keep;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which rejects tags that are not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject(string name)
		{
			m_Name = name;
			Engine.Objects.Add(this);
			Attach(new Transform());
		}

		public Transform transform => (Transform)m_Components[0];
		public GameObject gameObject => this;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);
		internal bool IsAsset => transform.root.gameObject.m_Asset;
		internal bool Live
		{
			get
			{
				if (m_Destroyed) return false;
				for (var t = transform; ; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_Active) return false;
					if (t.m_Parent == null) return !t.m_GameObject.m_Asset;
				}
			}
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour b) Engine.Behaviours.Add(b);
			if (c is Collider2D k) Engine.Colliders.Add(k);
			if (c is Rigidbody2D r) Engine.Bodies.Add(r);
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			if (!value && was && !IsAsset) Engine.Sleep(this, () => m_Active = false);
			m_Active = value;
			if (value && activeInHierarchy && !IsAsset && Engine.Loading == 0) Engine.Wake(Engine.Tree(this));
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T();
			Attach(c);
			if (Live && Engine.Loading == 0) c.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_Components) if (c is T t) return t;
			return default;
		}
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
			Engine.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).ToArray();

		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Scene().Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		internal virtual void Wake() { }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (gameObject.Live && Engine.Loading == 0) Wake(); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awake, m_OnEnabled, m_Started;

		internal override void Wake()
		{
			if (!gameObject.Live) return;
			if (!m_Awake) { m_Awake = true; Engine.Send(this, "Awake"); }
			if (enabled && !m_OnEnabled && gameObject.Live) { m_OnEnabled = true; Engine.Send(this, "OnEnable"); }
			else if (!enabled && m_OnEnabled) { m_OnEnabled = false; Engine.Send(this, "OnDisable"); }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.Live)
			{
				Engine.Error("[error] Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = this };
			c.m_Stack.Push(routine);
			Engine.Routines.Add(c);
			c.Step();
			return c;
		}
		public void StopAllCoroutines() { foreach (var c in Engine.Routines) if (c.m_Owner == this) c.m_Done = true; }
		public void Invoke(string methodName, float time) => Engine.Invokes.Add((this, methodName, Time.now + time));
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal double m_WakeAt;
		internal int m_WakeFrame;
		internal Coroutine m_WaitFor;
		internal bool m_Done;

		internal bool Due => !m_Done && Engine.FrameCount >= m_WakeFrame && Time.now >= m_WakeAt - 1e-6 && (m_WaitFor == null || m_WaitFor.m_Done);

		internal void Step()
		{
			m_WaitFor = null;
			while (m_Stack.Count > 0)
			{
				var top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.Exception(e); break; }
				if (!more) { m_Stack.Pop(); continue; }
				switch (top.Current)
				{
					case IEnumerator inner: m_Stack.Push(inner); continue;
					case WaitForSeconds w: m_WakeAt = Time.now + w.m_Seconds; return;
					case Coroutine c: m_WaitFor = c; return;
					// Null and any other yielded value, including other YieldInstruction types,
					// resume on the next frame here, unlike Unity, which gives WaitForEndOfFrame
					// and WaitForFixedUpdate their own timing.
					default: m_WakeFrame = Engine.FrameCount + 1; return;
				}
			}
			m_Done = true;
			foreach (var c in Engine.Routines.Where(r => r.m_WaitFor == this && !r.m_Done).ToList()) c.Step();
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
