// Boot: what the Unity player does before the first scene. The persistent managers object, the scene
// builders registered by name, then the first scene.
using UnityEngine;
using UnityEngine.SceneManagement;
using FenveFen;
using AdmobAdLib;

namespace Player
{
	public static class Boot
	{
		public static void Start (string scene)
		{
			Engine.Reset ();
			Engine.RegisterScene ("Menu", MenuScene.Build);
			Engine.RegisterScene ("Map", MapScene.Build);
			Engine.RegisterScene ("Garage", GarageScene.Build);
			Engine.RegisterScene ("Runner", RunnerScene.Build);
			Engine.RegisterScene ("Arcade", ArcadeScene.Build);
			Engine.Load (Managers);
			if (scene == "Runner" || scene == "Arcade") {
				// A ride started directly plays the newest level, as the Map and the Garage would choose it.
				var data = DataScript.Instance;
				data.ChekCloud (data.m_CurrentLevel);
				int part = (data.m_CurrentLevel - 1) % 7;
				data.m_BicycleID = part < 6 ? (data.m_CurrentLevel - 1) / 7 * 6 + part : -1;
			}
			SceneManager.LoadScene (scene);
			Engine.Frame ();
		}

		static void Managers ()
		{
			var go = Build.Obj ("Managers");
			Object.DontDestroyOnLoad (go);
			go.AddComponent<UnityMainThreadDispatcher> ();
			go.AddComponent<GoogleAnalytics> ();
			go.AddComponent<SceneLoader> ();
			var data = go.AddComponent<DataScript> ();
			data.m_LocationWithCloud = new[] { 1, 3 };
			data.m_Material = new Material { name = "PolarLighting" };
			data.m_ListOfBicyclePazls = Build.Arts ("Pazl", 36);
			data.BicycleFullPazl = Build.Arts ("BicycleFull", 6);
			data.PlayerColliders = new PolygonCollider2D[data.RiderSkins.Length];
			for (int i = 0; i < data.PlayerColliders.Length; i++) {
				data.PlayerColliders [i] = Build.Obj ("Collider " + data.RiderSkins [i], go.transform).AddComponent<PolygonCollider2D> ();
				data.PlayerColliders [i].enabled = false;
			}
			go.AddComponent<AudioController> ();
			var tutorial = go.AddComponent<TutorialScript> ();
			tutorial.m_Finger = Build.Sprite ("Finger", go.transform);
			tutorial.m_Finger.gameObject.AddComponent<Animator> ();
			tutorial.m_Finger.gameObject.SetActive (false);
			go.AddComponent<AdEventsListener> ();
		}
	}
}
