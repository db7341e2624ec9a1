// The scenery animations of each scene, placed as the editor places them.
using UnityEngine;

namespace Player
{
	public static class Scenery
	{
		public static void Map ()
		{
		}

		public static void Runner ()
		{
		}

		public static void Arcade ()
		{
		}
	}
}
