/*
 * Checks the animated scenery on the Map, which is switched on and off as the camera comes near,
 * and the scenery in the Runner and Arcade scenes. Camera(x) places the map camera and holds a
 * press for two frames so the switch runs. On finds an "Animations"-tagged object at exactly x.
 * Ends subscribes to a Spine skeleton's End event and returns a function that joins the names
 * ended so far. Watch samples after each frame. Several tests take the ended names, switch the
 * scenery off and on again mid-cycle, and check that it comes back at rest and only the names
 * ended since are new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity;
using Alrelix;
using Xunit;

namespace Game.Tests
{
	public class SceneryTests : GameTest
	{
		/// <summary>Boots into the Map and lets MapController.Start switch the scenery by distance once.</summary>
		void Map ()
		{
			Start ("Map");
			Run (0.1f);
		}

		/// <summary>Puts the map camera at x; CameraController switches the scenery while the pointer is held.</summary>
		static void Camera (float x)
		{
			Find<CameraController> ().SetPosition (x);
			var p = new Vector2 (960, 700);
			Engine.Press (p);
			Engine.Frame ();
			Engine.Frame ();
			Engine.Release (p);
			Engine.Frame ();
		}

		static bool On (float x)
		{
			// Compares floats exactly, so x must be the object's placed x.
			return GameObject.FindGameObjectsWithTag ("Animations").Any (g => g.transform.position.x == x);
		}

		/// <summary>The names of the animations that end on the skeleton so named, as a line.</summary>
		static Func<string> Ends (string name)
		{
			var list = new List<string> ();
			// The list only grows; callers note its joined Length and read later names with
			// Substring, which then starts with the joining space.
			Find<SkeletonAnimation> (name).state.End += e => list.Add (e.animation.name);
			return () => string.Join (" ", list);
		}

		static void Near (Vector3 expected, Vector3 actual)
		{
			// Unity's Vector3 == is true within a small tolerance; the message shows only x and y.
			Assert.True (expected == actual, expected.x + "," + expected.y + " != " + actual.x + "," + actual.y);
		}

		/// <summary>Runs frame by frame, calling `each` after every frame.</summary>
		static void Watch (float seconds, Action each)
		{
			// Ends 0.001 early so a time just under the target does not run one extra frame.
			for (float end = Time.time + seconds - 0.001f; Time.time < end;) {
				Engine.Frame ();
				each ();
			}
		}

		[Fact]
		public void TimerSkeletonsPlayTheirCycles ()
		{
			Map ();
			Camera (59);
			var yeti = Ends ("Yeti");
			var ice = Ends ("Ice");
			Run (22);
			Assert.Contains ("Appearing Idle Idle Disappearing", yeti ());
			Assert.Contains ("Emerge Idle2", ice ());
			while (!ice ().EndsWith ("Emerge"))
				Engine.Frame ();
			// Switches away just after the ice finishes Emerge, then back, to check it keeps one
			// cycle.
			Camera (13);
			Camera (59);
			int iceSeen = ice ().Length;
			while (!yeti ().EndsWith ("Appearing"))
				Engine.Frame ();

			Camera (13);
			var grass = Ends ("Grass");
			var crystal = Ends ("Crystal");
			var chest = Ends ("Chest");
			var lamp = Ends ("Lamp");
			var particle = Find<MineScript> ().m_Particle;
			var playing = new List<bool> ();
			// Records, at each Mine event, whether the particle is playing; it should toggle on,
			// off, on, off.
			Find<SkeletonAnimation> ("Mine").state.Event += (e, ev) => playing.Add (particle.isPlaying);
			Run (20);
			Assert.Contains ("Wind", grass ());
			Assert.Contains ("Idle", crystal ());
			Assert.Contains ("ChestOpening ChestOpened", chest ());
			Assert.Contains ("OnClick", lamp ());
			Assert.True (particle.gameObject.activeSelf);
			Assert.Equal (new[] { true, false, true, false }, playing.Take (4));

			// Switched off while out, the yeti comes back hidden and plays one whole cycle; the ice keeps one cycle.
			Camera (59);
			int seen = yeti ().Length;
			Run (21.5f);
			Assert.StartsWith (" FadeOut Appearing Idle Idle Disappearing", yeti ().Substring (seen));
			Assert.DoesNotContain ("Idle2 Emerge", ice ().Substring (iceSeen));
			Assert.DoesNotContain ("Emerge Emerge", ice ().Substring (iceSeen));
		}

		[Fact]
		public void TentWalkersStepInFrontAtTheDoorAndBack ()
		{
			Map ();
			Camera (71);
			var orders = new Dictionary<string, List<int>> ();
			foreach (string name in new[] { "TentCat", "TentPeppa" }) {
				var walker = Find<SkeletonAnimation> (name);
				var list = orders [name] = new List<int> { walker.GetComponent<MeshRenderer> ().sortingOrder };
				walker.state.Event += (e, ev) => list.Add (walker.GetComponent<MeshRenderer> ().sortingOrder);
			}
			var cat = Ends ("TentCat");
			var tent = Ends ("RedYaranga");
			Run (30);
			// Each walker starts behind the tent at -2, moves to 3 at the door and returns to -2.
			Assert.Equal (new[] { -2, 3, -2 }, orders ["TentCat"].Take (3));
			Assert.Equal (new[] { -2, 3, -2 }, orders ["TentPeppa"].Take (3));
			Assert.Contains ("Walk Idle2 WalkBack Idle1", cat ());
			Assert.Contains ("WackOpening WalkBackOpening", tent ());

			// Switched off as it steps out, the cat is back inside and behind it when switched on, its loop not run while off.
			var renderer = Find<SkeletonAnimation> ("TentCat").GetComponent<MeshRenderer> ();
			// Waits for the cat to go behind and then step out, so the switch comes as it steps
			// out.
			while (renderer.sortingOrder != -2)
				Engine.Frame ();
			while (renderer.sortingOrder != 3)
				Engine.Frame ();
			int seen = cat ().Length;
			Camera (20);
			Run (6);
			Camera (71);
			Run (1.1f);
			Assert.Equal (-2, renderer.sortingOrder);
			Assert.Equal (" Walk Idle1", cat ().Substring (seen));
		}

		[Fact]
		public void PathWalkersFollowTheirNamedPaths ()
		{
			Map ();
			Camera (28);
			var shaman = Find<ShamanScript> ();
			var dog = Ends ("Dog");
			var renderer = shaman.GetComponentInChildren<MeshRenderer> ();
			var orders = new List<int> ();
			bool arrived = false;
			var stone = Find<RollingStoneScript> ();
			var ends = new[] { "RollingStone1", "RollingStone2", "RollingStone3" }.Select (p => WaypointManager.instance.GetPathData (p).waypoints.Last ()).ToList ();
			var rolls = new HashSet<(int, int)> ();
			Watch (50, () => {
				// Counts as arrived within about 0.45 units, the square root of 0.2.
				arrived |= (shaman.transform.position - shaman.m_FinishPosition.position).sqrMagnitude < 0.2f;
				if (!orders.Contains (renderer.sortingOrder))
					orders.Add (renderer.sortingOrder);
				int path = ends.FindIndex (e => e == stone.transform.position);
				if (path >= 0)
					rolls.Add ((path, stone.GetComponent<SpriteRenderer> ().sortingOrder));
			});
			Assert.True (arrived);
			Assert.Contains ("Idle3 Idle3 Idle3 Walk Idle1", dog ());
			// The shaman's sorting orders, in the order first seen: 0, 5, then 1.
			Assert.Equal (new[] { 0, 5, 1 }, orders);
			Assert.NotEmpty (rolls);
			// The stone at the end of RollingStone1 sorts at 1, at the other two ends at 10.
			Assert.All (rolls, r => Assert.Equal (r.Item1 == 0 ? 1 : 10, r.Item2));

			Camera (42);
			var cat = Find<CatScript> ("PathCat");
			Run (20.5f);
			Near (WaypointManager.instance.GetPathData ("Cat1").waypoints.Last (), cat.transform.position);
			// The path cat ends on the last waypoint of Cat1, flipped.
			Assert.True (cat.transform.FindChild ("Cat").GetComponent<SkeletonAnimation> ().Skeleton.flipX);
		}

		[Fact]
		public void TweenWalkersGoBetweenTheirPoints ()
		{
			Map ();
			Camera (55);
			var penguin = Find<PenguinScript> ();
			var peppa = Find<PeppaScript> ();
			var cook = Ends ("Character");
			var digger = Find<GoldDiggerScript> ();
			bool penguinThere = false, diggerThere = false;
			Watch (45, () => {
				penguinThere |= penguin.transform.localPosition == penguin.m_FinishPosition.localPosition;
				diggerThere |= digger.transform.FindChild ("Cat").localPosition == digger.m_Finish.localPosition;
			});
			Assert.True (penguinThere && diggerThere);
			Assert.Contains ("Release Walk2 Fire Playful Quenching Walk", cook ());
			Near (peppa.m_StartPosition.localPosition, peppa.m_SkeletonAnimation.transform.localPosition);
			// The cook ends back at its start with a scale of -0.6.
			Assert.Equal (-0.6f, peppa.m_SkeletonAnimation.transform.localScale.x, 3);

			Camera (35);
			var cat = Find<CatScript> ("MapCat");
			var walker = cat.transform.FindChild ("Cat");
			bool arrived = false;
			Watch (15.6f, () => {
				arrived |= walker.localPosition == cat.m_Finish.localPosition;
				// The map cat faces -1 until it reaches its finish and 1 from then on.
				Assert.Equal (arrived ? 1 : -1, walker.localScale.x);
			});
			Assert.True (arrived);
		}

		[Fact]
		public void SwitchedOffMidWalkThePenguinAndTheCookComeBackAtRest ()
		{
			Map ();
			Camera (55);
			var penguin = Find<PenguinScript> ();
			while (penguin.transform.localPosition == penguin.m_StartPosition.localPosition)
				Engine.Frame ();
			Camera (20);
			Camera (55);
			Vector3 at = penguin.transform.localPosition;
			Run (2);
			// The penguin, switched on again, stays where it is for two seconds.
			Near (at, penguin.transform.localPosition);

			var peppa = Find<PeppaScript> ();
			var cook = peppa.m_SkeletonAnimation.transform;
			while (cook.localPosition == peppa.m_StartPosition.localPosition)
				Engine.Frame ();
			Camera (20);
			Camera (55);
			Run (5);
			// The cook returns to its start within five seconds.
			Near (peppa.m_StartPosition.localPosition, cook.localPosition);
		}

		[Fact]
		public void AChestWhoseSkeletonWakesAfterItsScriptStillOpens ()
		{
			Map ();
			var chest = new GameObject ("LateChest");
			// Added while inactive, so the script is present before the skeleton and both wake
			// together on SetActive.
			chest.SetActive (false);
			chest.AddComponent<OpenCloseAnimationScript> ();
			chest.AddComponent<SkeletonAnimation> ();
			chest.SetActive (true);
			var ends = Ends ("LateChest");
			Run (11.5f);
			Assert.Contains ("ChestOpening", ends ());
			// Switched off so the added chest stops.
			chest.SetActive (false);
		}

		[Fact]
		public void LightsAndFloatersTweenInTheirRanges ()
		{
			Map ();
			var star = Find<StarScript> ().transform;
			var cloud = Find<CloudScript> ().transform;
			var flight = Find<MapFlightStoneScript> ().transform;
			var spot = Find<SpotlightingScript> ();
			float starMax = 0, cloudMin = 10, lowest = 9, highest = 0, dim = 1, tilt = 0;
			Watch (14, () => {
				starMax = Math.Max (starMax, star.localScale.x);
				cloudMin = Math.Min (cloudMin, cloud.localPosition.x);
				lowest = Math.Min (lowest, flight.position.y);
				highest = Math.Max (highest, flight.position.y);
				dim = Math.Min (dim, spot.m_SpriteRenderer.color.a);
				float z = spot.transform.eulerAngles.z;
				// Euler z wraps, so 350 is read as a 10 degree tilt.
				tilt = Math.Max (tilt, z > 180 ? 360 - z : z);
			});
			Assert.InRange (starMax, 0.4f, 1.1f);
			Assert.InRange (cloudMin, -10, 9.5f);
			Assert.InRange (cloud.localPosition.y, 3.1f, 5);
			Assert.True (lowest < 1.7f && lowest >= 1.5f && highest > 2.3f && highest <= 2.5f);
			Assert.Equal (0.4f, dim, 2);
			Assert.InRange (tilt, 9.9f, 10);

			foreach (float x in new[] { 52f, 78f }) {
				Camera (x);
				var material = GameObject.FindGameObjectsWithTag ("Animations").First (g => g.transform.position.x == x).GetComponentInChildren<SpriteRenderer> ().material;
				var hues = new List<float> ();
				Watch (6, () => hues.Add (material.GetFloat ("_Hue")));
				float max = hues.Max ();
				// The hue peaks near 0.05 at x = 52 and near 1 at x = 78, and falls to about 0.
				Assert.InRange (max, x == 52 ? 0.045f : 0.95f, x == 52 ? 0.05f : 1);
				Assert.InRange (hues.Min (), 0, 0.005f);
				// Still ramping after four ramps' time: the last 1.5 s pass the middle.
				Assert.Contains (hues.Skip (hues.Count - 75), h => h > max * 0.4f && h < max * 0.6f);
			}
			Assert.StartsWith ("PolarLighting", Find<PolarLightingScript> ().GetComponent<SpriteRenderer> ().material.name);
		}

		[Fact]
		public void DraggingTheMapSwitchesSceneryByDistance ()
		{
			Map ();
			Assert.True (On (3) && On (9));
			Assert.False (On (17) || On (59));
			Vector2 from = new Vector2 (1800, 500), to = new Vector2 (100, 500);
			Engine.Press (from);
			Engine.Frame ();
			Engine.Move (to);
			Engine.Frame ();
			Engine.Release (to);
			Engine.Frame ();
			float x = Find<CameraController> ().transform.position.x;
			// A 1700 pixel drag moves the camera 1700/1920*160/9 ≈ 15.74 units, turning on scenery
			// at 9, 17 and 21 and off at 3.
			Assert.Equal (1700 / 1920f * 10 * 16 / 9, x, 2);
			Assert.True (On (9) && On (17) && On (21));
			Assert.False (On (3));
			Camera (59);
			Assert.True (On (59) && On (62) && !On (17));
		}

		[Fact]
		public void RunnerSceneryWalksAtTheStart ()
		{
			Start ("Runner");
			var cook = Find<RunnerPeppaScript> ();
			var shaman = Find<ShamanRunnerScript> ();
			var ends = Ends ("Character");
			float biggest = 0, backScale = 0;
			bool wentOut = false;
			Sprite crop = null;
			// Reads each rider's Animator private m_Triggers set; Remove returns true when
			// ClipEyes was set, so each frame counts and clears it.
			var eyes = RunnerController.Instance.players.Select (r => (HashSet<string>)typeof (Animator).GetField ("m_Triggers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (r.EyesA)).ToList ();
			int blinks = 0;
			Watch (36, () => {
				blinks += eyes.Count (t => t.Remove ("ClipEyes"));
				// The shaman faces by its scale's sign; the largest negative scale seen must be
				// 1.35.
				biggest = Math.Max (biggest, -shaman.transform.localScale.x);
				wentOut |= (shaman.transform.position - shaman.m_FinishPosition.position).magnitude < 0.01f;
				// The scale when it is back at the start after going out must be 0.7.
				if (wentOut && backScale == 0 && (shaman.transform.position - shaman.m_StartPosition.position).magnitude < 1e-4f)
					backScale = shaman.transform.localScale.x;
				crop = crop ?? UnityEngine.Object.FindObjectsOfType<ObstacleTextureScript> ().Select (o => o.GetComponent<SpriteRenderer> ().sprite).FirstOrDefault (s => s.texture.width == 144);
			});
			Assert.Contains ("Release Walk2 Fire Playful Quenching Walk", ends ());
			Near (cook.m_StartPosition.localPosition, cook.transform.localPosition);
			Assert.Equal (1.35f, biggest, 3);
			Assert.Equal (0.7f, backScale, 3);

			// The eyes' clip calls Clip once a second, which blinks one time in five.
			Assert.InRange (blinks, eyes.Count * 36 / 10, eyes.Count * 36 / 3);
			Assert.Equal (new Rect (0, 0, 144, 144), crop.rect);
			Assert.True (Printed ("[log] 144  ||  144"));
		}

		[Fact]
		public void ArcadeFadeRigBlinksEveryPartAndDucksQuackOnScreen ()
		{
			Start ("Arcade");
			Run (1.1f);
			var rig = Find<Rider> ();
			// The fade rig holds seven fade scripts.
			Assert.Equal (7, rig.GetComponentsInChildren<MaterialFadeScript> ().Length);
			var slots = rig.m_Rider.skeleton.Slots.Items;
			var material = rig.m_Wheel.GetComponent<MeshRenderer> ().material;
			float low = 1, high = 0, slotLow = 1, slotHigh = 0;
			Watch (2, () => {
				low = Math.Min (low, material.color.a);
				high = Math.Max (high, material.color.a);
				slotLow = Math.Min (slotLow, slots [1].a);
				slotHigh = Math.Max (slotHigh, slots [1].a);
			});
			// Within two seconds the wheel material and rider slot 1 fade almost fully out and in.
			Assert.True (low < 0.1f && high > 0.9f);
			Assert.True (slotLow < 0.1f && slotHigh > 0.9f);

			// Barriers shielded so the ride goes on: the ducks' clip quacks only while one is on or near the screen.
			foreach (var b in Arcade.ArcadeController.Instance.self.GetComponentsInChildren<Arcade.BarrierControllerSpine> (true)) {
				b.tree_hole = true;
				b.deactivated = true;
			}
			int quacks = 0, seen = Engine.Lines.Count;
			Watch (30, () => {
				// Scans only log lines added since the last frame.
				for (; seen < Engine.Lines.Count; seen++)
					if (Engine.Lines [seen] == "[speaker] play Duck") {
						quacks++;
						// Each quack needs some duck within half a unit beyond the screen's right
						// edge on either side.
						Assert.Contains (UnityEngine.Object.FindObjectsOfType<DuckController> (), d => Math.Abs (d.transform.position.x) < GetScreen.right + 0.5f);
					}
			});
			Assert.True (quacks > 0);
		}
	}
}
