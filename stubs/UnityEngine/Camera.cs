// Stand-in for the Unity engine (UnityEngine): the orthographic camera, the screen and the display.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main => Engine.Objects.Where(g => g.tag == "MainCamera" && g.Live).SelectMany(g => g.m_Components.OfType<Camera>()).FirstOrDefault(c => c.enabled);

		/// <summary>
		/// This stub projects as an orthographic camera whatever its setup; a Unity camera is
		/// perspective unless made orthographic, and then these conversions go through its field of
		/// view.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize * 2;
			var local = new Vector3((p.x / Screen.width - 0.5f) * h * aspect, (p.y / Screen.height - 0.5f) * h, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize * 2;
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (h * aspect) + 0.5f) * Screen.width, (local.y / h + 0.5f) * Screen.height, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public class Display
	{
		public static Display main { get; } = new Display();
		public int renderingWidth => Screen.width;
		public int renderingHeight => Screen.height;
	}
}
