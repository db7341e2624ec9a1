// The Map scene as the editor lays it out: 35 level buttons along the path "First", the camera's
// per-aspect limits, the level menu (mode signs, rider carousel) and the trail of PlayerDemo.
using UnityEngine;
using UnityEngine.UI;
using Alrelix;

namespace Player
{
	public static class MapScene
	{
		/// <summary>The marker of level i (1..35): 2.7 apart in x, y in a zigzag.</summary>
		public static Vector3 Marker (int i)
		{
			// For i % 3: 1 gives y -0.5, 2 gives -1.5, 0 gives -3; level 1 is at (-3.3, -0.5),
			// level 3 at (2.1, -3), and level 35 at (88.5, -1.5).
			return new Vector3 (-6 + 2.7f * i, i % 3 == 0 ? -3 : i % 3 == 1 ? -0.5f : -1.5f, 0);
		}

		public static void Build ()
		{
			var camera = Player.Build.Camera (0, 1);
			var cameraController = camera.gameObject.AddComponent<CameraController> ();
			// Start and end per aspect: the view's edge on the map's edges, x -8.89 and 93.11.
			cameraController.m_StartPosition_16x9 = Limit ("StartPosition_16x9", 0);
			// With an orthographic size of 5, the half-width is 8.89 at 16:9, 8 at 16:10 and 6.67
			// at 4:3, so the starts -0.89 and -2.22 and the ends 85.11 and 86.44 put the view's
			// edge at -8.89 and 93.11.
			cameraController.m_StartPosition_16x10 = Limit ("StartPosition_16x10", -0.89f);
			cameraController.m_StartPosition_4x3 = Limit ("StartPosition_4x3", -2.22f);
			cameraController.m_EndPosition_16x9 = Limit ("EndPosition_16x9", 84.22f);
			cameraController.m_EndPosition_16x10 = Limit ("EndPosition_16x10", 85.11f);
			cameraController.m_EndPosition_4x3 = Limit ("EndPosition_4x3", 86.44f);

			var parts = new SpriteRenderer[5];
			for (int i = 0; i < parts.Length; i++) {
				// Five planes 20.4 wide cover 102 units from -8.89 to 93.11; plane i is centred at
				// -8.89 + 20.4(i + 0.5), for example 1.31 for the first.
				parts [i] = Player.Build.Sprite ("World" + (i + 1), null, -8.89f + 20.4f * (i + 0.5f), 1, -100);
				parts [i].transform.localScale = new Vector3 (20.4f, 10, 1);
			}

			var levels = new Transform[35];
			// All 35 level buttons share these three sprites.
			Sprite active = Player.Build.Art ("LevelActive"), inactive = Player.Build.Art ("LevelInactive"), current = Player.Build.Art ("LevelCurrent");
			for (int i = 1; i <= 35; i++) {
				// The 2×2 box, scaled by 0.5, covers one unit square around each marker.
				var go = Player.Build.Tappable ("Level" + i, null, Marker (i).x, Marker (i).y, 2, 2);
				go.transform.localScale = new Vector3 (0.5f, 0.5f, 1);
				var button = go.AddComponent<ButtonControllerForChoiceLevel> ();
				// m_Level is 1-based, while levels stores level i at index i - 1.
				button.m_Level = i;
				button.m_Active = active;
				button.m_Inactive = inactive;
				button.m_CurrentLevel = current;
				levels [i - 1] = go.transform;
			}

			var map = Player.Build.Obj ("MapController").AddComponent<MapController> ();
			map.m_CameraController = cameraController;
			map.m_PartsOfMap = parts;
			map.red = Player.Build.Art ("Red");
			map.green = Player.Build.Art ("Green");
			map.m_GirlIcons = Player.Build.Arts ("GirlIcon", 5);
			map.m_BoyIcons = Player.Build.Arts ("BoyIcon", 5);
			map.m_Buttons = new Image[5];
			map.m_ImageIcons = new Image[5];
			for (int i = 0; i < 5; i++) {
				// The index is copied so each character button's lambda keeps its own value.
				int index = i;
				// The five buttons are children of the camera, at x -4, -2, 0, 2 and 4 on the row
				// y 4.2, so they move with the view.
				var button = Player.Build.Button ("Character" + i, camera.transform, -4 + 2 * i, 4.2f, () => map.ChoiceCharacter (index));
				map.m_Buttons [i] = button.AddComponent<Image> ();
				map.m_Buttons [i].sprite = map.red;
				map.m_ImageIcons [i] = Player.Build.Obj ("Icon", button.transform).AddComponent<Image> ();
			}

			// The menu is a child of the camera too, so it opens over whatever part of the map is
			// in view.
			map.m_Menu = Player.Build.Obj ("Menu", camera.transform);
			var menu = map.m_Menu.transform;
			Player.Build.Sprite ("MenuPanel", menu, 0, 0, 90).transform.localScale = new Vector3 (16, 8, 1);
			Player.Build.Obj ("LevelNumber", menu, 0, 3).AddComponent<TextMesh> ();
			Player.Build.Tappable ("ExitButton", menu, 7, 3, 1, 1, 100).AddComponent<ExitButton> ();
			var carousel = Player.Build.Obj ("ChoiceSkinPlayer", menu, 0, 0.8f).AddComponent<ChoiceSkinPlayer> ();
			carousel.m_LeftPosition = Player.Build.Obj ("Left", carousel.transform, -3, 0).transform;
			carousel.m_CenterPosition = Player.Build.Obj ("Center", carousel.transform).transform;
			carousel.m_RightPosition = Player.Build.Obj ("Right", carousel.transform, 3, 0).transform;
			carousel.m_ListOfCharacters = new Spine.Unity.SkeletonAnimation[5];
			for (int i = 0; i < 5; i++)
				carousel.m_ListOfCharacters [i] = Player.Build.Skeleton ("Rider" + (i + 1), carousel.transform);
			foreach (bool left in new[] { true, false }) {
				var arrow = Player.Build.Tappable (left ? "LeftArrow" : "RightArrow", menu, left ? -5 : 5, 0.8f, 1, 1, 100);
				// The negative x scale mirrors the left arrow's sprite; the right arrow keeps the
				// same size without the flip.
				arrow.transform.localScale = new Vector3 (left ? -0.93f : 0.93f, 0.93f, 1);
				var script = arrow.AddComponent<ButtonArrowScript> ();
				script.isLeft = left;
				script.m_ChoiceSkinPlayer = carousel;
			}
			foreach (bool arcade in new[] { true, false }) {
				var sign = Player.Build.Tappable (arcade ? "ArcadeSign" : "RunnerSign", menu, arcade ? -1.496f : 1.383f, -1.866f, 2.5f, 1.5f, 100);
				sign.transform.localScale = new Vector3 (0.93f, 0.93f, 1);
				// The Arcade sign is at x -1.496 and the Runner sign at 1.383; TypeOfGame tells
				// them apart only by isArcade.
				sign.AddComponent<TypeOfGame> ().isArcade = arcade;
			}

			var paths = Player.Build.Obj ("WaypointManager").AddComponent<WaypointManager> ();
			var first = new PathData { pathName = "First" };
			// The waypoints follow the level markers in order, so waypoint k - 1 is level k's
			// marker.
			for (int i = 1; i <= 35; i++)
				first.waypoints.Add (Marker (i));
			// The recorder ends a segment one frame past its marker, so the path runs on past the last.
			first.waypoints.Add (Marker (35) + new Vector3 (2, 0, 0));
			paths.pathList.Add (first);

			// The "Point" prefab draws at sorting order 5, below PlayerDemo at 20.
			var point = Engine.Prefab ("Point").AddComponent<SpriteRenderer> ();
			point.sprite = Player.Build.Art ("Point");
			point.sortingOrder = 5;
			var demo = Player.Build.Sprite ("PlayerDemo", null, Marker (1).x, Marker (1).y, 20).gameObject.AddComponent<PlayerDemo> ();
			// Only the --record-trail option turns on editor mode, and that option also makes Map
			// the starting scene.
			demo.isEditorMode = Program.RecordTrail;
			demo.m_Point = point.gameObject;
			demo.m_Levels = levels;
			// The trail objects go under "Trail" instead of the scene root.
			demo.parent = Player.Build.Obj ("Trail").transform;

			Scenery.Map ();
		}

		static Transform Limit (string name, float x)
		{
			var t = Player.Build.Obj (name).transform;
			// z -10 equals the camera's z from Build.Camera, so moving the camera onto a limit
			// leaves its depth unchanged.
			t.position = new Vector3 (x, 1, -10);
			return t;
		}
	}
}
