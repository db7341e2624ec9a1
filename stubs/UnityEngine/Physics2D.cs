// Stand-in for the Unity engine (UnityEngine): plain 2D physics (bodies, colliders, raycasts, contacts, joints).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Moves live bodies by gravity, force and impulse, lifts each non-kinematic body onto the
	/// highest surface beneath it instead of solving collisions, and sends trigger and collision
	/// enter messages for pairs whose bounds newly touch.
	/// </summary>
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public bool fixedAngle;
		public Vector2 centerOfMass;
		public float gravityScale = 1;
		public float mass = 1;
		[NonSerialized] internal Vector2 m_Force, m_Impulse;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Force) m_Force += force;
			else m_Impulse += force;
		}
	}

	public struct Bounds
	{
		public Vector3 min, max;
		public Vector3 center => (min + max) / 2;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal abstract Vector2[][] LocalPaths { get; }
		internal Vector2[][] WorldPaths()
		{
			var local = LocalPaths;
			var world = new Vector2[local.Length][];
			for (int i = 0; i < local.Length; i++)
			{
				world[i] = new Vector2[local[i].Length];
				for (int j = 0; j < local[i].Length; j++) world[i][j] = transform.TransformPoint(local[i][j] + offset);
			}
			return world;
		}
		public Bounds bounds => Physics2D.Box(WorldPaths());
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent) { var b = t.GetComponent<Rigidbody2D>(); if (b != null) return b; }
				return null;
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2[][] LocalPaths
		{
			get
			{
				float x = size.x / 2, y = size.y / 2;
				return new[] { new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) } };
			}
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		internal Vector2[][] m_Paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
		internal override Vector2[][] LocalPaths => m_Paths;
		public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();
		public void SetPath(int index, Vector2[] points)
		{
			if (index >= m_Paths.Length) Array.Resize(ref m_Paths, index + 1);
			m_Paths[index] = (Vector2[])points.Clone();
		}
	}

	public class PhysicsMaterial2D : Object { }

	public struct JointMotor2D
	{
		public float motorSpeed, maxMotorTorque;
	}

	/// <summary>
	/// Physics2D.Step here applies no joint or motor, unlike Unity, which drives hinge joints with
	/// these settings.
	/// </summary>
	public class HingeJoint2D : Behaviour
	{
		public bool useMotor;
		public JointMotor2D motor;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public float distance;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public GameObject gameObject => collider.gameObject;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		const float Climb = 0.25f, Touch = 0.01f;
		static HashSet<(Collider2D, Collider2D)> s_Contacts = new HashSet<(Collider2D, Collider2D)>();
		static HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

		// The project's layer collision matrix: ignored pairs neither hold each other up nor touch.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { s_Ignored.Add((layer1, layer2)); s_Ignored.Add((layer2, layer1)); }
			else { s_Ignored.Remove((layer1, layer2)); s_Ignored.Remove((layer2, layer1)); }
		}
		static bool Ignored(Collider2D a, Collider2D b) => s_Ignored.Contains((a.gameObject.layer, b.gameObject.layer));

		static List<Collider2D> Colliders() => Engine.Colliders.Where(c => c.enabled && c.gameObject.Live).ToList();

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			var hit = new RaycastHit2D();
			var d = direction / direction.magnitude;
			foreach (var c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var paths = c.WorldPaths();
				float t = Contains(paths, origin) ? 0 : Cast(paths, origin, d);
				if (t < 0 || t > distance || (hit.collider != null && t >= hit.distance)) continue;
				hit.collider = c; hit.distance = t; hit.point = origin + d * t;
			}
			return hit;
		}

		internal static Bounds Box(Vector2[][] paths)
		{
			var b = new Bounds { min = new Vector3(float.MaxValue, float.MaxValue, 0), max = new Vector3(float.MinValue, float.MinValue, 0) };
			foreach (var path in paths)
				foreach (var p in path)
				{
					b.min.x = Math.Min(b.min.x, p.x); b.min.y = Math.Min(b.min.y, p.y);
					b.max.x = Math.Max(b.max.x, p.x); b.max.y = Math.Max(b.max.y, p.y);
				}
			return b;
		}

		internal static bool Contains(Vector2[][] paths, Vector2 p)
		{
			bool inside = false;
			foreach (var path in paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
					if ((path[i].y > p.y) != (path[j].y > p.y) && p.x < (path[j].x - path[i].x) * (p.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
						inside = !inside;
			return inside;
		}

		// Distance along the ray to the nearest edge, or -1.
		static float Cast(Vector2[][] paths, Vector2 o, Vector2 d)
		{
			float best = -1;
			foreach (var path in paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[j], e = path[i] - path[j];
					float den = d.x * e.y - d.y * e.x;
					if (Math.Abs(den) < 1e-9f) continue;
					float t = ((a.x - o.x) * e.y - (a.y - o.y) * e.x) / den, u = ((a.x - o.x) * d.y - (a.y - o.y) * d.x) / den;
					if (t >= 0 && u >= 0 && u <= 1 && (best < 0 || t < best)) best = t;
				}
			return best;
		}

		// The highest top edge crossing the vertical line at x, no higher than y.
		static float? Surface(Vector2[][] paths, float x, float y)
		{
			var ys = new List<float>();
			foreach (var path in paths)
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					Vector2 a = path[j], b = path[i];
					if ((a.x > x) != (b.x > x)) ys.Add(a.y + (b.y - a.y) * (x - a.x) / (b.x - a.x));
				}
			ys.Sort((p, q) => q.CompareTo(p));
			for (int i = 0; i < ys.Count; i += 2)
				if (ys[i] <= y) return ys[i];
			return null;
		}

		internal static void Step(float dt)
		{
			var bodies = Engine.Bodies.Where(b => b.gameObject.Live).ToList();
			foreach (var body in bodies)
			{
				if (!body.isKinematic) body.velocity += gravity * body.gravityScale * dt + (body.m_Force * dt + body.m_Impulse) / body.mass;
				body.m_Force = body.m_Impulse = Vector2.zero;
				body.transform.position += (Vector3)(body.velocity * dt);
			}
			var colliders = Colliders();
			var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			var shape = colliders.ToDictionary(c => c, c => c.WorldPaths());
			var box = colliders.ToDictionary(c => c, c => Box(shape[c]));
			foreach (var body in bodies)
			{
				var own = colliders.Where(c => !c.isTrigger && bodyOf[c] == body).ToList();
				if (body.isKinematic || own.Count == 0) continue;
				float left = own.Min(c => box[c].min.x), right = own.Max(c => box[c].max.x), bottom = own.Min(c => box[c].min.y);
				float from = bottom - body.velocity.y * dt + Climb;
				float? top = null;
				foreach (var c in colliders)
				{
					var cb = box[c];
					if (c.isTrigger || bodyOf[c] == body || own.TrueForAll(o => Ignored(o, c)) || cb.min.x > right || cb.max.x < left || cb.min.y > from || cb.max.y < bottom) continue;
					foreach (var x in new[] { left, (left + right) / 2, right })
					{
						var y = Surface(shape[c], x, from);
						if (y != null && y >= bottom && (top == null || y > top)) top = y;
					}
				}
				if (top == null) continue;
				float dy = top.Value - bottom;
				body.transform.position += new Vector3(0, dy, 0);
				if (body.velocity.y < 0) body.velocity.y = 0;
				if (!body.fixedAngle) body.transform.rotation = Quaternion.identity; // a body free to turn settles level on what holds it
				foreach (var c in colliders.Where(c => bodyOf[c] == body))
				{
					foreach (var path in shape[c]) for (int i = 0; i < path.Length; i++) path[i].y += dy;
					box[c] = Box(shape[c]);
				}
			}
			Contacts(colliders, bodyOf, box);
		}

		static void Contacts(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf, Dictionary<Collider2D, Bounds> box)
		{
			var now = new HashSet<(Collider2D, Collider2D)>();
			var body = colliders.Select(c => bodyOf[c]).ToArray();
			var bounds = colliders.Select(c => box[c]).ToArray();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Rigidbody2D ra = body[i], rc = body[j];
					if ((object)ra == rc) continue;
					Collider2D a = colliders[i], c = colliders[j];
					if (Ignored(a, c)) continue;
					bool trigger = a.isTrigger || c.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rc == null || rc.isKinematic)) continue;
					Bounds p = bounds[i], q = bounds[j];
					// Contact is judged on axis-aligned bounds plus a small margin here, unlike
					// Unity, which tests the actual collider shapes.
					if (p.min.x > q.max.x + Touch || q.min.x > p.max.x + Touch || p.min.y > q.max.y + Touch || q.min.y > p.max.y + Touch) continue;
					now.Add((a, c));
					if (s_Contacts.Contains((a, c))) continue;
					// Only enter messages are sent here; Unity also sends stay and exit messages.
					if (trigger) { Tell(a, "OnTriggerEnter2D", c); Tell(c, "OnTriggerEnter2D", a); }
					else
					{
						Tell(a, "OnCollisionEnter2D", new Collision2D { collider = c });
						Tell(c, "OnCollisionEnter2D", new Collision2D { collider = a });
					}
				}
			s_Contacts = now;
		}

		static void Tell(Collider2D to, string message, object arg)
		{
			var targets = new List<GameObject> { to.gameObject };
			var body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
			foreach (var g in targets)
				foreach (var b in g.m_Components.OfType<MonoBehaviour>().ToList())
					if (b.enabled && g.Live) Engine.Send(b, message, arg);
		}
	}
}
