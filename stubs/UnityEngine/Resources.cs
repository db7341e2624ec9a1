// Stand-in for the Unity engine (UnityEngine): Application, Resources.Load from Resources/ under Application.dataPath, TextAsset.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static int targetFrameRate = -1;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>
		/// Finds only loose .txt text and .wav clips; Unity loads any imported asset type.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = System.IO.Path.Combine(Application.dataPath, "Resources", path);
			string name = System.IO.Path.GetFileName(path);
			if (systemTypeInstance == typeof(TextAsset) && File.Exists(file + ".txt"))
				return new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
			if (systemTypeInstance == typeof(AudioClip) && File.Exists(file + ".wav"))
				return AudioClip.FromWav(name, File.ReadAllBytes(file + ".wav"));
			return null;
		}
	}
}
