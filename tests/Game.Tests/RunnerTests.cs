/*
 * Plays Runner races begun from the Garage and checks the level build, the start sequence, jumps
 * and flips, the camera and progress bar, finishing order, level advance and opponent catch-up.
 * Race must run first: it boots the Garage with Tutorial=1 added, picks the level with ChekCloud,
 * taps Play and keeps the barrier transforms that RideOut and several tests read. Rider 0 is the
 * player; RideOut taps for it near barriers, and Field reads private fields by reflection. The
 * finish order comes from RunnerController.finish_order, and some tests call PlayerAtFinish
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class RunnerTests : GameTest
	{
		static RunnerController Runner => RunnerController.Instance;

		static PlayerParams Rider (int i) => Runner.players [i];

		static float X (int i) => Rider (i).transform.position.x;

		/// <summary>
		/// Filled by Race and read by RideOut and the barrier tests.
		/// </summary>
		List<Transform> barriers;

		/// <summary>Plays the level from the Garage as the map sends it there; the barriers are read while all are placed.</summary>
		RunnerController Race (int level, params string[] saved)
		{
			Start ("Garage", saved.Append ("Tutorial=1").ToArray ());
			DataScript.Instance.ChekCloud (level);
			Run (0.5f);
			Tap ("Play");
			barriers = GameObject.FindGameObjectsWithTag ("Barrier").Select (b => b.transform).ToList ();
			return Runner;
		}

		static void TapScreen ()
		{
			var p = new Vector2 (Screen.width * 0.8f, Screen.height * 0.3f);
			Engine.Press (p);
			Engine.Frame ();
			Engine.Release (p);
			Engine.Frame ();
		}

		/// <summary>
		/// Looks up only non-public instance fields declared on the runtime type; a missing name
		/// makes GetField return null, so the GetValue call throws.
		/// </summary>
		static T Field<T> (object o, string name) => (T)o.GetType ().GetField (name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue (o);

		/// <summary>Rides until the player finishes, tapping when a barrier is 2 units ahead unless it lies within `skip` of the finish.</summary>
		List<int> RideOut (float skip)
		{
			// Game time is capped at 260 s.
			while (Runner.finish_order.Count < 4 && Time.time < 260) {
				// The gap to the nearest barrier ahead of the player; 99 when none is left, which
				// never falls in the tap window.
				float next = barriers.Select (b => b.position.x - X (0)).Where (d => d > 0).DefaultIfEmpty (99).Min ();
				// Taps once as a barrier enters 2 to 2.12 units ahead; barriers closer than skip
				// to the finish are left unjumped, so skip 0 clears all and skip 150 lets the
				// player hit the late ones.
				if (Runner.Move && next > 2 && next < 2.12f && X (0) + next < Runner.FinishF.position.x - skip)
					TapScreen ();
				Engine.Frame ();
			}
			return Runner.finish_order;
		}

		[Fact]
		public void LevelIsBuiltFromItsWorldsArtAndGrowsWithTheLevel ()
		{
			Race (8, "CurrentLevel=8");
			Assert.All (Runner.Backgrounds, b => Assert.Equal ("DesertBack3", b.GetComponent<SpriteRenderer> ().sprite.name));
			var tiles = Runner.self.GetComponentsInChildren<Transform> (true).Where (t => t.parent == Runner.self.transform && t.name.Contains ("Ground")).ToList ();
			// Level 8 gives 30 + 8/2 = 34 ground tiles.
			Assert.Equal (30 + 8 / 2, tiles.Count);
			Assert.All (tiles, t => Assert.StartsWith ("Desert", t.name));
			// The finish stands on the second-to-last tile.
			Assert.Equal (tiles [tiles.Count - 2].position.x, Runner.FinishF.position.x);
			Assert.True (Find<Transform> ("DesertView").gameObject.activeSelf);
			Assert.True (barriers.Count > 10);
			Assert.All (barriers, b => Assert.StartsWith ("DesertBarrier", b.name));
			Run (1.8f);
			var xs = barriers.Select (b => b.position.x).OrderBy (x => x).ToList ();
			// Sorted barrier positions must be at least ten units apart, and the last at least ten
			// units before the finish.
			Assert.All (xs.Zip (xs.Skip (1)), p => Assert.True (p.Second - p.First >= 10));
			Assert.True (xs.Last () + 10 < Runner.FinishF.position.x);
			foreach (var b in barriers) {
				var at = new Vector2 (b.position.x, 6);
				float[] ground = new[] { -3f, 0, 3 }.Select (dx => Physics2D.Raycast (at + new Vector2 (dx, 0), -Vector2.up, 15, Runner.GroundLayer).point.y).ToArray ();
				// A barrier rests on the ground: a ray from 0.31 below it hits the ground within
				// 0.2.
				Assert.InRange (Physics2D.Raycast (new Vector2 (b.position.x, b.position.y - 0.31f), -Vector2.up, 1, Runner.GroundLayer).distance, 0, 0.2f);
				// Ground three units either side lies within 0.5 of the centre, so barriers stand
				// on flat stretches.
				Assert.True (Mathf.Abs (ground [0] - ground [1]) < 0.5f && Mathf.Abs (ground [2] - ground [1]) < 0.5f);
			}
		}

		[Fact]
		public void RidersDriveInOneByOneThenTheGoatCountsDownAndStartsTheRace ()
		{
			Race (1);
			float[] spawn = Enumerable.Range (0, 4).Select (X).ToArray ();
			Run (1.5f);
			// Rider 1 drives in first while riders 0 and 3 wait at their spawn points.
			Assert.True (X (1) > spawn [1] + 1);
			Assert.Equal (spawn [0], X (0));
			Assert.Equal (spawn [3], X (3));
			Run (7);
			// The lineup, indexed by rider: how far each stands behind rider 1.
			float[] behind = { 4.5f, 0, 1.5f, 3 };
			for (int i = 0; i < 4; i++)
				Assert.InRange (X (1) - X (i) - behind [i], -0.2f, 0.2f);
			Assert.All (Runner.players, p => Assert.Equal (0, p.rigidbody_component.velocity.x));
			Assert.True (Printed ("[speaker] play Goat_ready"));
			// The race does not start on "ready".
			Assert.False (Runner.Move);
			Run (4);
			Assert.True (Printed ("[speaker] play Goat_stady") && Printed ("[speaker] play Goat_go"));
			Assert.False (Runner.Move);
			Run (2.5f);
			// Movement begins about 13 s after the first "ready" check.
			Assert.True (Runner.Move);
			Assert.True (Runner.SpeedometerBody.gameObject.activeSelf);
			Run (1);
			Assert.All (Runner.players, p => Assert.True (p.rigidbody_component.velocity.x > 0));
			float Pace (string part) => Rider (0).transform.FindChild (part).GetComponent<Spine.Unity.SkeletonAnimation> ().timeScale;
			// The rider's animation runs at a speed other than 1, and the hand matches it.
			Assert.NotEqual (1, Pace ("Rider"));
			Assert.Equal (Pace ("Rider"), Pace ("LeftHand"));
		}

		[Fact]
		public void TapsJumpAndFlipTheCameraBarAndSpeedometerFollowTheRider ()
		{
			Race (1);
			Run (22);
			Assert.InRange (Runner.ActionCam.position.x - X (0), 0, 8);
			Assert.NotEqual (135, Runner.Speedometer.localEulerAngles.z, 1);
			var bar = ScrollbarController.Instance;
			// The player's bar head sits at its share of the start-to-finish distance times the
			// bar length: halfway along puts it at BarEnd.x / 2.
			float head = (Rider (0).transform.localPosition.x - Runner.StartF.localPosition.x) / (Runner.FinishF.localPosition.x - Runner.StartF.localPosition.x) * bar.BarEnd.localPosition.x;
			Assert.Equal (head, bar.Players [0].localPosition.x, 1);
			Assert.All (bar.Players, h => Assert.True (h.localPosition.x > 0));
			float ground = Rider (0).transform.position.y, cam = Runner.ActionCam.position.x;
			TapScreen ();
			Run (0.3f);
			Assert.True (Rider (0).transform.position.y > ground + 1);
			Assert.True (Printed ("[speaker] play Jump1"));
			// A second tap while in the air makes a flip, seen as an angle between 90 and 270
			// degrees within 40 frames.
			TapScreen ();
			var angles = new List<float> ();
			for (int i = 0; i < 40; i++) {
				Engine.Frame ();
				angles.Add (Rider (0).transform.eulerAngles.z);
			}
			Assert.Contains (Engine.Lines, l => l.StartsWith ("[speaker] play Smex"));
			Assert.Contains (angles, a => a > 90 && a < 270);
			Run (2);
			Assert.True (Runner.ActionCam.position.x > cam + 5);
			bool opponentsJumped = false;
			for (int i = 0; i < 300 && !opponentsJumped; i++) {
				Engine.Frame ();
				// Waits up to 300 frames for any opponent to jump.
				opponentsJumped = Enumerable.Range (1, 3).Any (r => Rider (r).transform.position.y > ground + 1);
			}
			Assert.True (opponentsJumped);
		}

		[Fact]
		public void WinRecordsTheOrderAdvancesTheLevelAndFliesThePuzzlePart ()
		{
			Race (1, "CurrentLevel=1");
			var order = RideOut (0);
			// Jumping every barrier wins: the player finishes first and all four riders are
			// ranked.
			Assert.Equal (0, order [0]);
			Assert.Equal (4, order.Distinct ().Count ());
			Assert.Equal (2, Pref ("CurrentLevel"));
			Run (4);
			Assert.True (Printed ("[analytics] LevelComplete {Type=Runner,Level=1,Victory=True}"));
			var pazl = Runner.m_Pazl.transform;
			Assert.Equal ("Pazl7", pazl.GetComponent<SpriteRenderer> ().sprite.name);
			// The puzzle piece Pazl7 starts at the first bicycle part's position.
			Assert.Equal (Runner.m_BicyclesParts [0].transform.position, pazl.position);
			Run (0.5f);
			Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		}

		[Fact]
		public void LossReturnsToTheMapWithoutAdvancing ()
		{
			Race (1, "CurrentLevel=1");
			var order = RideOut (150);
			// With the late barriers hit the player is not first, no puzzle piece shows and the
			// saved level stays 1.
			Assert.NotEqual (0, order [0]);
			Assert.False (Runner.m_Pazl.activeSelf);
			Run (3.5f);
			Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
			Assert.True (Printed ("[analytics] LevelComplete {Type=Runner,Level=1,Victory=False}"));
			Assert.Equal (1, Pref ("CurrentLevel"));
		}

		[Fact]
		public void ARiderWhoNeverTapsLosesAndTheOrderIsTheCrossingOrder ()
		{
			const int level = 8;
			Race (level, "CurrentLevel=" + level);
			var crossed = new float?[4];
			float lowest = 0;
			// No taps are sent, so the player rides into the barriers.
			while (Runner.finish_order.Count < 4 && Time.time < 300) {
				Engine.Frame ();
				for (int i = 0; i < 4; i++) {
					lowest = System.Math.Min (lowest, Rider (i).transform.position.y);
					// Records when a rider's x plus 0.75 first reaches the finish.
					if (crossed [i] == null && X (i) + 0.75f >= Runner.FinishF.position.x)
						crossed [i] = Time.time;
				}
			}
			var order = Runner.finish_order;
			// No rider falls below -4.
			Assert.True (lowest > -4);
			Assert.Equal (4, order.Distinct ().Count ());
			Assert.NotEqual (0, order [0]);
			int player = order.IndexOf (0);
			for (int i = 1; i <= player; i++)
				Assert.True (crossed [order [i - 1]] <= crossed [order [i]]);
			for (int i = player + 1; i < 4; i++)
				Assert.True (X (order [i - 1]) >= X (order [i]));
			Run (3.5f);
			Assert.True (Printed ("[analytics] LevelComplete {Type=Runner,Level=" + level + ",Victory=False}"));
			Assert.Equal (level, Pref ("CurrentLevel"));
		}

		[Fact]
		public void FinishOrderRanksRidersStillOnTheTrackByDistance ()
		{
			Race (1);
			Run (1);
			// Rider 2 is put ahead of rider 1.
			Rider (1).transform.position = new Vector3 (80, 0);
			Rider (2).transform.position = new Vector3 (100, 0);
			Runner.PlayerAtFinish (3);
			Assert.Single (Runner.finish_order);
			Runner.PlayerAtFinish (0);
			Runner.PlayerAtFinish (1);
			// Once the player finishes, the riders still on the track are ranked by distance,
			// rider 2 at 100 before rider 1 at 80, though rider 1 was reported later.
			Assert.Equal (new[] { 3, 0, 2, 1 }, Runner.finish_order);
			Run (3.5f);
			Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		}

		[Theory]
		[InlineData (6, 6, 7, 1)]
		[InlineData (6, 3, 6, 0)]
		public void WinAdvancesOnlyTheNewestLevelAndFlagsABicycleEverySeventh (int current, int played, int next, int flag)
		{
			Race (played, "CurrentLevel=" + current);
			Runner.PlayerAtFinish (0);
			Assert.Equal (next, Pref ("CurrentLevel"));
			Assert.Equal (flag, Pref ("NewBicycle"));
			Assert.Equal (flag == 1, DataScript.Instance.isNewBicycle);
		}

		[Fact]
		public void OpponentsBehindCatchUpByDistanceButNotNearTheFinish ()
		{
			Race (1);
			Run (30);
			float x = X (0);
			// Pairs of how far rider 1 is set behind the player and the motor force expected: 16
			// behind gives 1.3, 8 gives 1.2, 5 gives 1.06, and 1 behind or 6 ahead give 1.
			foreach (var (behind, force) in new[] { (16f, 1.3f), (8f, 1.2f), (5f, 1.06f), (1f, 1f), (-6f, 1f) }) {
				Rider (1).transform.position = new Vector3 (x - behind, -3);
				// Two frames let the rider's update pick up the new position.
				Engine.Frame ();
				Engine.Frame ();
				Assert.Equal (force, Field<float> (Rider (1), "motorForce"), 3);
			}
			// Ten units before the finish the force stays 1 whatever the gap.
			Rider (1).transform.position = new Vector3 (Runner.FinishF.position.x - 10, -3);
			Engine.Frame ();
			Engine.Frame ();
			Assert.Equal (1, Field<float> (Rider (1), "motorForce"), 3);
		}

		[Theory]
		[InlineData (0, 15)]
		[InlineData (2, 30)]
		public void ABarrierHoldsARiderBrieflyThenItRidesOn (int rider, int frames)
		{
			Race (1);
			Run (20);
			// Away from the track's own barriers, so no jump from a detector falls within the pin.
			while (!Field<bool> (Rider (rider), "isGrounded") || barriers.Any (b => b.position.x - X (rider) > -2 && b.position.x - X (rider) < 6))
				Engine.Frame ();
			// A new copy: a rider's trigger ignores the barrier it touched last when entered again.
			var barrier = Object.Instantiate (barriers [0].gameObject).transform;
			barrier.gameObject.SetActive (true);
			// The copy is placed 1.2 units ahead at y = -3.2.
			barrier.position = new Vector3 (X (rider) + 1.2f, -3.2f);
			// lines marks the log's length so only sounds after the placement are checked.
			int lines = Engine.Lines.Count, held = 0;
			for (int i = 0; i < 60; i++) {
				Engine.Frame ();
				// Counts frames with horizontal speed exactly zero: the player is held 15 frames,
				// rider 2 is held 30.
				if (Rider (rider).rigidbody_component.velocity.x == 0)
					held++;
			}
			Assert.Equal (frames, held);
			Assert.True (Rider (rider).rigidbody_component.velocity.x > 0);
			if (rider == 0)
				Assert.Contains ("[speaker] play Stolknovenie", Engine.Lines.Skip (lines));
		}
	}
}
