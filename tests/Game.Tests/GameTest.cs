using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the game as the start does, with its own PlayerPrefs file; a logged exception fails the test.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string PrefsPath = Path.GetTempFileName ();

		protected GameTest ()
		{
			Environment.SetEnvironmentVariable ("PLAYERPREFS_PATH", PrefsPath);
		}

		/// <summary>Saves the given progress ("Key=Value" lines), then boots into the scene.</summary>
		protected void Start (string scene, params string[] saved)
		{
			File.WriteAllLines (PrefsPath, saved);
			Player.Boot.Start (scene);
		}

		protected static void Run (float seconds)
		{
			Engine.Run (seconds);
		}

		/// <summary>Presses and releases on the active object so named, as `--tap NAME@T` does.</summary>
		protected static void Tap (string name)
		{
			Vector2 p = Player.Actions.Point (name);
			Engine.Press (p);
			Engine.Frame ();
			Engine.Release (p);
			Engine.Frame ();
			Engine.Frame ();
		}

		protected static T Find<T> (string name = null) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T> ().First (c => name == null || c.name == name);
		}

		protected static bool Printed (string line)
		{
			return Engine.Lines.Contains (line);
		}

		protected int Pref (string key)
		{
			string line = File.ReadAllLines (PrefsPath).FirstOrDefault (l => l.StartsWith (key + "="));
			return line == null ? 0 : int.Parse (line.Substring (key.Length + 1));
		}

		public void Dispose ()
		{
			File.Delete (PrefsPath);
			Assert.Empty (Engine.Errors);
		}
	}
}
