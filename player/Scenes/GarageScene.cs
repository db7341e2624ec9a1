// The Garage scene as the editor lays it out.
using UnityEngine;

namespace Player
{
	public static class GarageScene
	{
		public static void Build ()
		{
		}
	}
}
