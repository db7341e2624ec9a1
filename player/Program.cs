// The start: does the Unity player's part. Boots the managers, loads a scene, runs the frames on the
// simulated clock with the user's taps and drags, then prints the active scene and the saved PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	public static class Program
	{
		public static bool RecordTrail;

		public static int Main (string[] args)
		{
			string scene = "Menu";
			float seconds = 10f;
			var actions = new List<KeyValuePair<float, Action>> ();
			for (int i = 0; i < args.Length; i++) {
				string a = args [i];
				string v = i + 1 < args.Length ? args [i + 1] : "";
				switch (a) {
				case "--scene": scene = v; i++; break;
				case "--seconds": seconds = F (v); i++; break;
				case "--screen": var wh = v.Split ('x'); Screen.SetResolution (int.Parse (wh [0]), int.Parse (wh [1]), false); i++; break;
				case "--tap": actions.AddRange (Actions.Tap (v)); i++; break;
				case "--drag": actions.AddRange (Actions.Drag (v)); i++; break;
				case "--record-trail": RecordTrail = true; scene = "Map"; break;
				default:
					Console.Error.WriteLine ("usage: --scene NAME --seconds N --screen WxH --tap NAME@T --tap X,Y@T --drag X1,Y1:X2,Y2@T --record-trail");
					return 2;
				}
			}
			Boot.Start (scene);
			Run (seconds, actions);
			Console.WriteLine ("[scene] active " + SceneManager.GetActiveScene ().name);
			string prefs = Environment.GetEnvironmentVariable ("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt";
			Console.WriteLine ("[prefs] " + (System.IO.File.Exists (prefs) ? System.IO.File.ReadAllText (prefs).Trim ().Replace ("\n", "; ") : ""));
			return Engine.Errors.Count == 0 ? 0 : 1;
		}

		/// <summary>Runs frames until `seconds` of simulated time, doing each action at its time.</summary>
		public static void Run (float seconds, List<KeyValuePair<float, Action>> actions)
		{
			actions.Sort ((x, y) => x.Key.CompareTo (y.Key));
			int next = 0;
			float end = Time.time + seconds;
			while (Time.time < end - Engine.FrameTime * 0.5f) {
				while (next < actions.Count && actions [next].Key <= Time.time + Engine.FrameTime * 0.5f)
					actions [next++].Value ();
				Engine.Frame ();
			}
		}

		public static float F (string s)
		{
			return float.Parse (s, CultureInfo.InvariantCulture);
		}
	}
}
