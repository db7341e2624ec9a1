// Stand-in for the Unity engine (UnityEngine.UI): UI text and image (data only, no drawing).
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}
}
