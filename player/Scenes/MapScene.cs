// The Map scene as the editor lays it out.
using UnityEngine;

namespace Player
{
	public static class MapScene
	{
		public static void Build ()
		{
		}
	}
}
