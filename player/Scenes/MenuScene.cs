// The Menu scene as the editor lays it out: promo riders on the path "Second", the gender menu, the Play buttons.
using System.Collections.Generic;
using UnityEngine;
using Alrelix;

namespace Player
{
	public static class MenuScene
	{
		public static void Build ()
		{
			Player.Build.Camera (0, 0);
			Player.Build.Sprite ("Background", null, 0, 0, -100);
			var paths = Player.Build.Obj ("WaypointManager").AddComponent<WaypointManager> ();
			// "Second" runs through nine waypoints from (-9, -3) up over (-1, 1.5) and down to (9,
			// -4), from left to right across the view.
			paths.pathList.Add (new PathData { pathName = "Second", waypoints = new List<Vector3> {
				new Vector3 (-9, -3), new Vector3 (-6, -2), new Vector3 (-3, 0), new Vector3 (-1, 1.5f), new Vector3 (0, 1),
				new Vector3 (2, 0), new Vector3 (4, -1), new Vector3 (6, -2.5f), new Vector3 (9, -4)
			} });
			var points = new Transform[6];
			// MoveToTree and StartTree share the point (4, -1), so the two steps start from the
			// same place.
			float[] xs = { -9, -3, 0, 4, 4, 9 }, ys = { -3, 0, 1, -1, -1, -4 };
			string[] names = { "Start", "MoveToHill", "StartHill", "MoveToTree", "StartTree", "Finish" };
			for (int i = 0; i < points.Length; i++)
				points [i] = Player.Build.Obj (names [i], null, xs [i], ys [i]).transform;
			var hill = Player.Build.Sprite ("Hill", null, -1, 1, -50).gameObject;

			var promos = new PromoBicycleScript[3];
			for (int i = 0; i < promos.Length; i++) {
				// Every promo starts at (-9, -3), the same place as the Start point and the path's
				// first waypoint.
				var go = Player.Build.Obj ("Promo" + (i + 1), null, -9, -3);
				Player.Build.Bicycle ("Bicycle", go.transform);
				promos [i] = go.AddComponent<PromoBicycleScript> ();
				promos [i].Hill = hill;
				promos [i].m_StartPosition = points [0];
				promos [i].m_MoveToHillPosition = points [1];
				promos [i].m_StartHillPosition = points [2];
				promos [i].m_MoveToTreePosition = points [3];
				promos [i].m_StartTreePosition = points [4];
				promos [i].FinishPosition = points [5];
				// The sorting orders 10, 20 and 30 keep the three promos from sharing a draw
				// order.
				promos [i].m_SortingOrder = 10 + 10 * i;
			}

			var menu = Player.Build.Obj ("MainMenu").AddComponent<MainMenuController> ();
			menu.m_PromoBicycleScript = promos;
			menu.m_GenderMenu = Player.Build.Obj ("GenderMenu");
			// The two 3×3 choices sit at x -3 and 3 under GenderMenu and differ only in isGirl.
			Player.Build.Tappable ("Girl", menu.m_GenderMenu.transform, -3, 0, 3, 3).AddComponent<ChoiceGenderScript> ().isGirl = true;
			Player.Build.Tappable ("Boy", menu.m_GenderMenu.transform, 3, 0, 3, 3).AddComponent<ChoiceGenderScript> ().isGirl = false;
			// The three Play buttons sit on one row at y -4 and call three different
			// MainMenuController methods.
			Player.Build.Button ("Play", null, 0, -4, menu.PlayGame, 2, 1);
			Player.Build.Button ("PlayBoy", null, 6, -4, menu.PlayGame_Boy, 2, 1);
			Player.Build.Button ("PlayGirl", null, -6, -4, menu.PlayGame_Girl, 2, 1);
		}
	}
}
