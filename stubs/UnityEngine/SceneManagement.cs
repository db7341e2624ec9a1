// Stand-in for the Unity engine (UnityEngine.SceneManagement): scene loads through the builders the host registered.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		internal static string s_Active = "";
		static LoadSceneMode s_Mode;

		public static Scene GetActiveScene() => new Scene { name = s_Active };

		// Happens at the end of the current frame.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Engine.NextScene = sceneName;
			s_Mode = mode;
		}

		internal static void Switch()
		{
			string name = Engine.NextScene;
			Engine.NextScene = null;
			Engine.Print("[scene] load " + name);
			if (!Engine.Scenes.TryGetValue(name, out var build)) { Engine.Error("[error] Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			if (s_Mode == LoadSceneMode.Single)
			{
				foreach (var g in Engine.Objects.Where(g => g.transform.m_Parent == null && !g.m_Keep && !g.m_Asset).ToList()) Engine.Kill(g);
				s_Active = name;
			}
			Engine.Load(build);
		}
	}
}
