// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a plain file (NAME=VALUE lines) so progress carries across runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Keeps integer prefs in a NAME=VALUE file, rewriting the whole file on every SetInt and
	/// DeleteAll.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_Ints;
		static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.txt";

		internal static void Load()
		{
			s_Ints = new Dictionary<string, int>();
			if (File.Exists(Path))
				foreach (var line in File.ReadAllLines(Path))
				{
					int i = line.IndexOf('=');
					if (i > 0 && int.TryParse(line.Substring(i + 1), out var v)) s_Ints[line.Substring(0, i)] = v;
				}
		}

		static Dictionary<string, int> Ints { get { if (s_Ints == null) Load(); return s_Ints; } }

		public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) { Ints[key] = value; Save(); }
		public static void DeleteAll() { Ints.Clear(); Save(); }
		public static void Save() => File.WriteAllLines(Path, Ints.Select(p => p.Key + "=" + p.Value));
	}
}
