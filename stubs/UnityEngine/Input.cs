// Stand-in for the Unity engine (UnityEngine): the mouse fed by the host's taps, mouse messages and GUI buttons.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Replays queued mouse moves, presses and releases one button change per frame, then sends
	/// OnMouseDown and OnMouseUpAsButton to the collider under the pointer.
	/// </summary>
	public static class Input
	{
		static Queue<(int kind, Vector2 at)> s_Events = new Queue<(int, Vector2)>();
		static bool s_Down, s_Held, s_Up;
		static Vector2 s_PressAt;
		static Collider2D s_Pressed;
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Any button other than 0 always reads false here, unlike Unity, which also tracks the
		/// right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
		public static bool GetMouseButton(int button) => button == 0 && s_Held;
		public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;

		internal static void Reset() { s_Events.Clear(); s_Down = s_Held = s_Up = false; s_Pressed = null; mousePosition = Vector3.zero; }
		internal static void Queue(int kind, Vector2 at) => s_Events.Enqueue((kind, at));

		// Takes queued moves up to and with the next press or release: one button change a frame.
		internal static void Step()
		{
			s_Down = s_Up = false;
			while (s_Events.Count > 0)
			{
				var (kind, at) = s_Events.Dequeue();
				mousePosition = at;
				if (kind == 1) { s_Down = s_Held = true; s_PressAt = at; break; }
				if (kind == 2) { s_Up = true; s_Held = false; break; }
			}
		}

		internal static void SendMouse()
		{
			if (s_Down && (s_Pressed = Pick()) != null) Tell(s_Pressed, "OnMouseDown");
			if (!s_Up) return;
			var hit = Pick();
			if (s_Pressed != null && hit == s_Pressed) Tell(hit, "OnMouseUpAsButton");
			s_Pressed = null;
		}

		static void Tell(Collider2D c, string message)
		{
			foreach (var b in c.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
				if (b.enabled && c.gameObject.Live) Engine.Send(b, message);
		}

		static Collider2D Pick()
		{
			var cam = Camera.main;
			if (cam == null) return null;
			Vector2 p = cam.ScreenToWorldPoint(mousePosition);
			return Engine.Scene().Where(g => g.layer != 2).SelectMany(g => g.m_Components.OfType<Collider2D>())
				.Where(c => c.enabled && Physics2D.Contains(c.WorldPaths(), p))
				.OrderByDescending(c => c.GetComponent<SpriteRenderer>()?.sortingOrder ?? int.MinValue)
				.ThenBy(c => c.transform.position.z).FirstOrDefault();
		}

		internal static bool Clicked(Rect r)
		{
			if (!s_Up) return false;
			Vector2 a = new Vector2(s_PressAt.x, Screen.height - s_PressAt.y), b = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
			return r.Contains(a) && r.Contains(b);
		}
	}

	public static class GUI
	{
		public static bool Button(Rect position, string text) => Input.Clicked(position);
	}
}
