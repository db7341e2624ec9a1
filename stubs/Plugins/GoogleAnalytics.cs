// Stand-in for the Google Analytics plug-in: prints each screen and event it is sent.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	void Awake()
	{
		Instance = this;
	}

	public void LogScreen(string title)
	{
		Engine.Print("[ga] screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Engine.Print("[ga] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}
}
