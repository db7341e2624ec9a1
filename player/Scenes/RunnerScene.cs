// The Runner scene as the editor lays it out.
using UnityEngine;

namespace Player
{
	public static class RunnerScene
	{
		public static void Build ()
		{
		}
	}
}
