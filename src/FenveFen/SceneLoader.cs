using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenveFen
{
	public enum Scenes
	{
		Map,
		Garage,
		Arcade,
		Runner,
	}

	/// <summary>
	/// Persistent scene switcher. A duration of zero or less loads at once, otherwise after that
	/// many seconds.
	/// </summary>
	public class SceneLoader : MonoBehaviour
	{
		public enum TransitionMethod
		{
			Default,
		}

		public static SceneLoader Instance;

		void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void SwitchToScene(Scenes scene, TransitionMethod method = TransitionMethod.Default, float duration = -1f, LoadSceneMode mode = LoadSceneMode.Single)
		{
			StartCoroutine(Load(scene, duration, mode));
		}

		IEnumerator Load(Scenes scene, float duration, LoadSceneMode mode)
		{
			if (duration > 0)
			{
				yield return new WaitForSeconds(duration);
			}
			SceneManager.LoadScene(scene.ToString(), mode);
		}
	}
}
