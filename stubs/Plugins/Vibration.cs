// Stand-in for the vibration plug-in: the device, which prints each buzz.
using UnityEngine;

public static class Vibration
{
	public static void Vibrate(long milliseconds)
	{
		Engine.Print("[vibrate] " + milliseconds + " ms");
	}
}
