using UnityEngine;

/// <summary>
/// The horizontal world bounds that Camera.main shows.
/// </summary>
public static class GetScreen
{
	public static float left
	{
		get { return Camera.main.ScreenToWorldPoint(Vector3.zero).x; }
	}

	public static float right
	{
		get { return Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x; }
	}

	public static float width
	{
		get { return right - left; }
	}
}
