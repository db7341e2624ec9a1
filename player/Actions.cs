// The user's taps and drags from the command line, as pointer presses on the screen at simulated times.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class Actions
	{
		/// <summary>"NAME@T" taps the on-screen point of the object so named; "X,Y@T" taps that screen point.</summary>
		public static List<KeyValuePair<float, Action>> Tap (string arg)
		{
			int at = arg.LastIndexOf ('@');
			string what = arg.Substring (0, at);
			float t = Program.F (arg.Substring (at + 1));
			Vector2 p = Vector2.zero;
			return new List<KeyValuePair<float, Action>> {
				new KeyValuePair<float, Action> (t, () => Engine.Press (p = Point (what))),
				new KeyValuePair<float, Action> (t + Engine.FrameTime, () => Engine.Release (p))
			};
		}

		/// <summary>"X1,Y1:X2,Y2@T" presses at the first point, moves over ten frames and releases at the second.</summary>
		public static List<KeyValuePair<float, Action>> Drag (string arg)
		{
			int at = arg.LastIndexOf ('@');
			string[] ends = arg.Substring (0, at).Split (':');
			float t = Program.F (arg.Substring (at + 1));
			Vector2 a = Point (ends [0]), b = Point (ends [1]);
			var list = new List<KeyValuePair<float, Action>> ();
			list.Add (new KeyValuePair<float, Action> (t, () => Engine.Press (a)));
			for (int i = 1; i <= 10; i++) {
				Vector2 p = Vector2.Lerp (a, b, i / 10f);
				list.Add (new KeyValuePair<float, Action> (t + i * Engine.FrameTime, () => Engine.Move (p)));
			}
			list.Add (new KeyValuePair<float, Action> (t + 11 * Engine.FrameTime, () => Engine.Release (b)));
			return list;
		}

		/// <summary>A screen point from "X,Y", or the point of the active object named so, if it lies on the screen.</summary>
		public static Vector2 Point (string what)
		{
			string[] xy = what.Split (',');
			if (xy.Length == 2 && float.TryParse (xy [0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x))
				return new Vector2 (x, Program.F (xy [1]));
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform> ())
				if (t.name == what && t.gameObject.activeInHierarchy) {
					Vector2 p = Camera.main.WorldToScreenPoint (t.position);
					if (p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height)
						return p;
				}
			throw new ArgumentException ("no active object named " + what);
		}
	}
}
