// The Arcade scene as the editor lays it out.
using UnityEngine;

namespace Player
{
	public static class ArcadeScene
	{
		public static void Build ()
		{
		}
	}
}
