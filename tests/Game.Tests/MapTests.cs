/*
 * Drives the Map scene through the test engine: each test boots it with saved preferences,
 * advances time, taps or drags, and checks the level buttons, camera, trail dots, level menu and
 * tutorial finger. The static properties read live scene state on every access, so each read
 * reflects the frames run before it. Counts parses Resources/Counts.txt under whatever
 * Application.dataPath holds at that moment. The recorder tests either point dataPath at a
 * temporary folder and compare what is written there with the shipped Points.txt and Counts.txt,
 * or build a small path by hand and measure the dots placed along it.
 */
using System.IO;
using System.Linq;
using Alrelix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MapTests : GameTest
	{
		static float CameraX => Camera.main.transform.position.x;

		static GameObject Menu => Find<MapController> ().m_Menu;

		/// <summary>
		/// Takes the x of every SpriteRenderer at any depth under "Trail", so Dots counts the trail
		/// dots drawn so far.
		/// </summary>
		static float[] DotsX => Find<Transform> ("Trail").GetComponentsInChildren<SpriteRenderer> ().Select (r => r.transform.position.x).ToArray ();

		static int Dots => DotsX.Length;

		static float LevelX (int level) => Find<Transform> ("Level" + level).position.x;

		/// <summary>
		/// Parses a list such as "[4,6,5]" by trimming the brackets and splitting on commas, giving
		/// {4, 6, 5}; int.Parse accepts spaces around each number, and a file with no numbers
		/// throws.
		/// </summary>
		static int[] Counts => File.ReadAllText (Path.Combine (Application.dataPath, "Resources", "Counts.txt")).Trim ('[', ']').Split (',').Select (int.Parse).ToArray ();

		/// <summary>Presses at p, slides the finger dx pixels over ten frames, releases.</summary>
		static void Drag (Vector2 p, float dx)
		{
			Engine.Press (p);
			Engine.Frame ();
			// Ten equal steps of dx/10, so a 300 pixel drag moves the pointer 30 pixels per frame.
			for (int i = 1; i <= 10; i++) {
				Engine.Move (p + new Vector2 (dx * i / 10, 0));
				Engine.Frame ();
			}
			Engine.Release (p + new Vector2 (dx, 0));
			Engine.Frame ();
			Engine.Frame ();
		}

		[Fact]
		public void SavedLevelsAreActiveTheRestLockedAndTheCameraOnTheCurrentOne ()
		{
			Start ("Map", "CurrentLevel=12", "Tutorial=1");
			Run (0.5f);
			var buttons = Object.FindObjectsOfType<ButtonControllerForChoiceLevel> ();
			// The map is expected to hold 35 level buttons.
			Assert.Equal (35, buttons.Length);
			foreach (var b in buttons) {
				Assert.Equal (b.m_Level <= 12, b.isActive);
				// Picks the sprite expected for each level: 12 gets m_CurrentLevel, 5 gets
				// m_Active and 20 gets m_Inactive.
				Assert.Same (b.m_Level == 12 ? b.m_CurrentLevel : b.m_Level < 12 ? b.m_Active : b.m_Inactive, b.GetComponent<SpriteRenderer> ().sprite);
			}
			Assert.Equal (Find<Transform> ("Level12").position.x, CameraX, 3);
			// The trail should end between the last cleared level and the current one.
			Assert.InRange (DotsX.Max (), LevelX (11), LevelX (12));
			Assert.False (Menu.activeSelf);
			// With Tutorial=1 saved, the tutorial finger stays hidden.
			Assert.False (TutorialScript.Instance.m_Finger.gameObject.activeSelf);
		}

		[Fact]
		public void ALevelTapOpensItsMenuALockedTapOrADragDoesNotAndExitClosesIt ()
		{
			Start ("Map", "CurrentLevel=9", "Tutorial=1");
			Run (0.5f);
			// Level 10 is above the saved level 9, so it is locked and opens nothing.
			Tap ("Level10");
			Assert.False (Menu.activeSelf);
			Tap ("Level8");
			Assert.True (Menu.activeSelf);
			// The menu label has two spaces between "Level" and the number.
			Assert.Equal ("Level  8", Menu.transform.FindChild ("LevelNumber").GetComponent<TextMesh> ().text);
			Assert.Equal (1, DataScript.Instance.m_LocationID);
			Assert.True (DataScript.Instance.isCloud);
			Tap ("ExitButton");
			Assert.False (Menu.activeSelf);

			// The map follows the finger, so the release lands on the level pressed.
			float x = CameraX;
			Drag (Player.Actions.Point ("Level8"), 300);
			Assert.False (Menu.activeSelf);
			// The camera moves against the finger by the drag's share of the 1920 pixel width
			// times a view 160/9 units wide: 300/1920*160/9 ≈ 2.78 units.
			Assert.Equal (x - 300f / 1920 * 160 / 9, CameraX, 3);
			Tap ("Level7");
			// Level 8 gives location 1 and the cloud flag; level 7 gives location 0 and no cloud.
			Assert.Equal (0, DataScript.Instance.m_LocationID);
			Assert.False (DataScript.Instance.isCloud);
			// The arcade sign loads the Garage with the arcade flag set.
			Tap ("ArcadeSign");
			Run (0.1f);
			Assert.Equal ("Garage", SceneManager.GetActiveScene ().name);
			Assert.True (DataScript.Instance.isArcade);
		}

		[Theory]
		[InlineData (1920, 1080, 0, 84.22f)]
		[InlineData (1920, 1200, -0.89f, 85.11f)]
		[InlineData (2048, 1536, -2.22f, 86.44f)]
		[InlineData (1800, 1080, 0, 84.22f)]
		public void DragsStopAtTheAspectsLimits (int width, int height, float min, float max)
		{
			Screen.SetResolution (width, height, false);
			try {
				Start ("Map", "CurrentLevel=36", "Tutorial=1");
				Run (0.1f);
				// Saved level 36 puts the camera at its right limit from the start.
				Assert.Equal (max, CameraX, 3);
				Vector2 left = new Vector2 (width * 0.1f, height / 2), right = new Vector2 (width * 0.9f, height / 2);
				// Dragging right to left would push the camera further right, so it stays at max.
				Drag (right, -width * 0.8f);
				Assert.Equal (max, CameraX, 3);
				Drag (left, width * 0.8f);
				// A drag of 0.8 of the screen moves 0.8 of a view 10*width/height units wide: at
				// 1920x1080 that is 14.22 units, from 84.22 to 70.
				Assert.Equal (max - 0.8f * 10 * width / height, CameraX, 3);
				// Nine drags in all cover more than the whole range for every aspect here, e.g.
				// 9*10.67 = 96 > 86.44+2.22 at 2048x1536, so the camera must stop at min.
				for (int i = 0; i < 8; i++)
					Drag (left, width * 0.8f);
				Assert.Equal (min, CameraX, 3);
			} finally {
				// Puts back 1920x1080 even when an assertion fails, since other tests work in that
				// resolution.
				Screen.SetResolution (1920, 1080, false);
			}
		}

		[Fact]
		public void ArrowsTurnTheRiderCarouselRoundAndSaveTheRider ()
		{
			Start ("Map", "Tutorial=1", "Gender=1");
			Run (0.5f);
			Tap ("Level1");
			var riders = Find<ChoiceSkinPlayer> ().m_ListOfCharacters;
			// With Gender=1 the carousel shows the girl rider skins.
			Assert.Equal (DataScript.Instance.RiderGirlSkins, riders.Select (r => r.Skeleton.Skin));
			Tap ("RightArrow");
			// From character 0 the right arrow saves 4, and after the turn rider 4 sits at the
			// centre with rider 0 three units right.
			Assert.Equal (4, Pref ("Character"));
			Run (0.6f);
			Assert.Equal (new float[] { 3, 0 }, new[] { riders [0], riders [4] }.Select (r => r.transform.localPosition.x));
			Tap ("LeftArrow");
			Assert.Equal (0, Pref ("Character"));
			Run (0.6f);
			Assert.Equal (new float[] { -3, 0 }, new[] { riders [4], riders [0] }.Select (r => r.transform.localPosition.x));
		}

		[Fact]
		public void ACharacterButtonTurnsGreenAndTheOldOneRed ()
		{
			Start ("Map", "Tutorial=1", "Character=1", "Gender=2");
			Run (0.5f);
			var map = Find<MapController> ();
			// With Gender=2 the icons are the boy set.
			Assert.Equal (map.m_BoyIcons, map.m_ImageIcons.Select (i => i.sprite));
			Assert.Same (map.green, map.m_Buttons [1].sprite);
			Tap ("Character3");
			Assert.Equal (3, Pref ("Character"));
			// Only the chosen button turns green and the other four red.
			Assert.Equal (new[] { map.red, map.red, map.red, map.green, map.red }, map.m_Buttons.Select (b => b.sprite));
		}

		[Fact]
		public void FirstRunPointsTheFingerAndSpeaksEachStep ()
		{
			// No Tutorial pref is saved, so the tutorial runs.
			Start ("Map");
			Run (0.5f);
			var finger = TutorialScript.Instance.m_Finger.transform;
			Assert.True (finger.gameObject.activeSelf);
			Assert.Equal (Find<Transform> ("Level1").position, finger.position);
			Assert.True (Printed ("[speaker] play hp-3"));
			Tap ("Level1");
			Assert.Equal (Find<Transform> ("RightArrow").position, finger.position);
			Assert.True (Printed ("[speaker] play hp-4"));
			Tap ("RightArrow");
			Assert.True (Printed ("[speaker] play hp-5"));
			// After the arrow step the finger starts at one fixed point and within two seconds
			// reaches another.
			Assert.Equal (new Vector3 (-1.496f, -0.866f), finger.position);
			Run (2);
			Assert.Equal (new Vector3 (1.383f, -0.866f), finger.position);
			var sign = Player.Actions.Point ("RunnerSign");
			Engine.Press (sign);
			Engine.Frame ();
			// The finger hides on the press itself, before the release loads the Garage.
			Assert.False (finger.gameObject.activeSelf);
			Engine.Release (sign);
			Run (0.1f);
			Assert.Equal ("Garage", SceneManager.GetActiveScene ().name);
			Assert.False (DataScript.Instance.isArcade);
		}

		[Fact]
		public void TrailShowsClearedSegmentsAndDrawsTheNewOneDotByDotAfterAWin ()
		{
			Start ("Map", "CurrentLevel=4", "Tutorial=1");
			Run (0.5f);
			int[] counts = Counts;
			// At saved level 4 the first three segments (levels 1 to 4) are drawn in full.
			Assert.Equal (counts.Take (3).Sum (), Dots);
			Tap ("Level4");
			// Plays as if level 4 was won and returns to the map, which then draws the new
			// segment.
			DataScript.Instance.NextLevel ();
			SceneManager.LoadScene ("Map");
			Run (0.1f);
			Assert.Equal (counts.Take (3).Sum (), Dots);
			Assert.False (Find<ButtonControllerForChoiceLevel> ("Level5").isActive);
			// One dot appears after 0.2 s plus 0.75 s; the rest follow one every 0.75 s, plus 0.6
			// s of margin: with counts[3] = 5 that is 3.6 s more.
			Run (0.2f + 0.75f);
			Assert.Equal (counts.Take (3).Sum () + 1, Dots);
			Run (0.75f * (counts [3] - 1) + 0.6f);
			Assert.Equal (counts.Take (4).Sum (), Dots);
			// Every new dot lies between levels 4 and 5.
			Assert.All (DotsX.Skip (counts.Take (3).Sum ()), x => Assert.InRange (x, LevelX (4), LevelX (5)));
			Assert.True (Find<ButtonControllerForChoiceLevel> ("Level5").isActive);
			Assert.False (DataScript.Instance.isDrawPoints);
			Assert.Equal (5, Pref ("CurrentLevel"));
		}

		[Fact]
		public void RecorderWritesTheShippedTrailFromTheMapsPath ()
		{
			string shipped = Application.dataPath, temp = Directory.CreateTempSubdirectory ().FullName;
			Directory.CreateDirectory (Path.Combine (temp, "Resources"));
			// Set before Start so the scene opens in recording mode; the finally block clears it
			// and restores dataPath even on failure.
			Player.Program.RecordTrail = true;
			try {
				Start ("Map", "Tutorial=1");
				Run (120);
				// Redirects writes to the temporary folder only after the two minutes of
				// recording.
				Application.dataPath = temp;
				// The save press is 90 pixels in from the top left corner.
				var save = new Vector2 (90, Screen.height - 90);
				Engine.Press (save);
				Engine.Frame ();
				Engine.Release (save);
				Engine.Frame ();
			} finally {
				Player.Program.RecordTrail = false;
				Application.dataPath = shipped;
			}
			foreach (string file in new[] { "Points.txt", "Counts.txt" })
				Assert.Equal (File.ReadAllText (Path.Combine (shipped, "Resources", file)), File.ReadAllText (Path.Combine (temp, "Resources", file)));
			// Read after dataPath is restored, so this is the shipped file: 34 segments between
			// the 35 levels.
			Assert.Equal (34, Counts.Length);
			Assert.True (Printed ("[log] " + Counts.Sum ()));
			Directory.Delete (temp, true);
		}

		[Fact]
		public void RecorderSpacesEachSegmentsDotsEvenlyAboutItsMiddle ()
		{
			Engine.Reset ();
			Engine.Load (() => {
				// Builds a scene by hand: a path through x = 0, 6, 13.5 and 15, with levels on the
				// first three, giving segments 6 and 7.5 long.
				var path = new PathData { pathName = "First" };
				path.waypoints.AddRange (new[] { new Vector3 (0, 0), new Vector3 (6, 0), new Vector3 (13.5f, 0), new Vector3 (15, 0) });
				new GameObject ("WaypointManager").AddComponent<WaypointManager> ().pathList.Add (path);
				var demo = new GameObject ("PlayerDemo").AddComponent<PlayerDemo> ();
				demo.isEditorMode = true;
				demo.m_Point = Engine.Prefab ("Point");
				demo.m_Levels = path.waypoints.Take (3).Select (p => new GameObject ("Level") { transform = { position = p } }.transform).ToArray ();
			});
			Run (16);
			// The placed dots, left to right.
			float[] dots = Object.FindObjectsOfType<Transform> ().Where (t => t.name == "Point(Clone)").Select (t => t.position.x).OrderBy (x => x).ToArray ();
			// 6 long: 8 slots less the two at the markers, an even 6; 7.5 long: 10 slots, one off past 8, less two: an odd 7.
			Assert.True (Printed ("[log] 6"));
			Assert.True (Printed ("[log] 7"));
			Assert.Equal (13, dots.Length);
			// Each entry is the index of a segment's first dot, its dot count and the midpoint of
			// its two levels: (0+6)/2 = 3 and (6+13.5)/2 = 9.75.
			foreach (var (first, n, middle) in new[] { (0, 6, 3f), (6, 7, 9.75f) }) {
				var segment = dots.Skip (first).Take (n).ToArray ();
				float gap = segment [1] - segment [0];
				for (int i = 2; i < n; i++)
					Assert.Equal (gap, segment [i] - segment [i - 1], 3);
				Assert.Equal (middle, (segment [0] + segment [n - 1]) / 2, 0.05);
				Assert.InRange (gap, 0.7f, 0.9f);
			}
			// An odd count puts the middle dot, index 6+3, on the midpoint itself.
			Assert.Equal (9.75, dots [9], 0.05);
		}
	}
}
