/*
 * Drives the Arcade scene through the engine's frame loop and judges it from outside: printed
 * speaker and analytics lines, saved prefs and the state of scene objects. Ride writes the given
 * prefs, boots the scene and runs one frame so the controller singleton and rider exist for the
 * static accessors. Shield then lets a run last thousands of frames without losing lives, and
 * Collect feeds stars to the rider a frame at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Arcade;
using Xunit;

namespace Game.Tests
{
	public class ArcadeTests : GameTest
	{
		static ArcadeController A => ArcadeController.Instance;
		static Transform Rider => Find<BicycleScript> ().transform;
		/// <summary>
		/// The true argument includes inactive children, so the pool also holds barriers waiting to
		/// be reused.
		/// </summary>
		static BarrierControllerSpine[] Pool => A.self.GetComponentsInChildren<BarrierControllerSpine> (true);
		static BarrierController[] Stars => A.self.GetComponentsInChildren<BarrierController> (true);

		/// <summary>Barriers stop costing lives: spawning re-arms only those that are not tree holes.</summary>
		static void Shield ()
		{
			foreach (var b in Pool) {
				// deactivated disarms the barriers already placed; tree_hole keeps later respawns
				// from re-arming them, so both are set.
				b.tree_hole = true;
				b.deactivated = true;
			}
		}

		/// <summary>Rides stars not yet taken through the rider until `count` are taken; not the newest,
		/// which the next star's height follows.</summary>
		static void Collect (int count)
		{
			while (count > 0) {
				// Ordering from farthest ahead and skipping one leaves the newest star alone; if
				// every other star is taken, nothing moves and the frame below lets new stars
				// spawn before the next try.
				var star = Stars.OrderByDescending (s => s.transform.position.x).Skip (1).FirstOrDefault (s => !s.deactivated);
				if (star != null) {
					// The pickup is registered on the following frame, so the count drops before
					// that frame runs.
					star.transform.position = Rider.position;
					count--;
				}
				Engine.Frame ();
			}
		}

		void Ride (params string[] saved)
		{
			Start ("Arcade", saved);
			Engine.Frame ();
		}

		static int Count (string line)
		{
			// Counts exact matches, so it can tell one jump sound from two where Printed only says
			// whether any was seen.
			return Engine.Lines.Count (l => l == line);
		}

		[Fact]
		public void RideScrollsSceneryBarriersStarsAndSpeed ()
		{
			Ride ();
			Shield ();
			Sprite road = A.FirstPlanSR [0].sprite;
			var heights = new List<float> ();
			Transform last = null;
			for (int f = 0; f < 650; f++) {
				Engine.Frame ();
				var star = Stars.Select (s => s.transform).OrderByDescending (s => s.position.x).First ();
				if (star != last)
					heights.Add ((last = star).position.y);
			}
			Assert.NotEqual (road, A.FirstPlanSR [0].sprite);
			Assert.Contains (A.FirstPlanSR [0].sprite, A.FirstPlanSprites);
			Assert.Equal (19.1f, Mathf.Abs (A.FirstPlan [0].position.x - A.FirstPlan [1].position.x), 2);
			Assert.Contains (Pool, b => b.gameObject.activeSelf && b.transform.position.x > -1);
			// Differences of successive star heights: each stays within 1.1 and there must be at
			// least one rise and one fall, so heights wander rather than stay flat or climb
			// steadily.
			var steps = heights.Zip (heights.Skip (1), (a, b) => b - a).ToList ();
			Assert.True (heights.Count > 15);
			Assert.All (steps, d => Assert.InRange (d, -1.1f, 1.1f));
			Assert.Contains (steps, d => d > 0);
			Assert.Contains (steps, d => d < 0);
			Assert.Equal (" speed: 21km/h", A.Speedometer.text);
		}

		[Fact]
		public void TapJumpsSecondTapFlipsWithLaughLandingAllowsJumpAgain ()
		{
			Ride ();
			Run (1);
			float ground = Rider.position.y;
			Tap ("TapArea");
			Run (0.2f);
			Assert.True (Rider.position.y > ground + 0.5f);
			Assert.Equal (1, Count ("[speaker] play Jump1"));
			// A second tap in the air plays a Smex sound at once and tilts the rider, with no
			// second Jump1; a third tap in the air adds nothing.
			Tap ("TapArea");
			Assert.Contains (Engine.Lines, l => l.StartsWith ("[speaker] play Smex"));
			Run (0.5f);
			Assert.NotEqual (0, Rider.eulerAngles.z, 1);
			Tap ("TapArea");
			Assert.Equal (1, Count ("[speaker] play Jump1"));
			Assert.Single (Engine.Lines, l => l.StartsWith ("[speaker] play Smex"));
			Run (2);
			Assert.Equal (ground, Rider.position.y, 2);
			Tap ("TapArea");
			Assert.Equal (2, Count ("[speaker] play Jump1"));
		}

		[Fact]
		public void BarrierCostsLifeAndThirdLossReturnsToMapWithoutAdvancing ()
		{
			// No Shield here, so the rider runs into barriers; level 2 is saved to show a defeat
			// does not advance it.
			Ride ("CurrentLevel=2");
			Material frame = Rider.FindChild ("Bicycle").GetComponent<MeshRenderer> ().materials [0];
			while (!Printed ("[speaker] play Stolknovenie"))
				Engine.Frame ();
			Assert.True (Printed ("[speaker] play hp-25"));
			Run (0.3f);
			Assert.True (frame.color.a < 1);
			Assert.True (A.Lifes [2].localScale != Vector3.zero);
			Run (1);
			Assert.True (A.Lifes [2].localScale == Vector3.zero);
			Assert.Equal (0.8f, A.Lifes [1].localScale.x);
			// Later collisions within 25 s take the other two lives, bring the lost LevelComplete
			// event and the Map scene, and leave CurrentLevel at 2.
			Run (25);
			Assert.True (Printed ("[speaker] play hp-26"));
			Assert.True (Printed ("[speaker] play hp-27"));
			Assert.True (Printed ("[analytics] LevelComplete {Type=Arcade,Level=2,Victory=False,Stars=0}"));
			Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
			Assert.Equal (2, Pref ("CurrentLevel"));
		}

		[Fact]
		public void StarsCountTowardTargetAndWinAwardsPuzzlePart ()
		{
			Ride ();
			Shield ();
			Run (1);
			// With no saved level the run counts as level 1, target 40 stars, so one star fills
			// 1.6/40 of the mask's full 1.6 height.
			Collect (1);
			Run (0.6f);
			Assert.True (Printed ("[speaker] play Podobral moneti"));
			Assert.True (Printed ("[speaker] play Monety v posydy"));
			Assert.Equal (1.6f / 40, A.m_MaskForStar.localScale.y, 4);
			// The 40th star fills the mask, shows the Pazl7 part and saves level 2 at once; finish
			// sounds and the won event follow within 3.5 s.
			Collect (39);
			Assert.Equal (1.6f, A.m_MaskForStar.localScale.y, 4);
			Assert.Equal (0, A.m_Konfeti.transform.localPosition.z);
			Assert.True (A.m_Pazl.activeSelf);
			Assert.Equal ("Pazl7", A.m_Pazl.GetComponent<SpriteRenderer> ().sprite.name);
			Assert.Equal (2, Pref ("CurrentLevel"));
			Run (3.5f);
			Assert.True (Printed ("[speaker] play Finish"));
			Assert.True (Printed ("[speaker] play hp-24"));
			Assert.True (Printed ("[analytics] LevelComplete {Type=Arcade,Level=1,Victory=True,Stars=40}"));
			Run (2);
			Assert.Equal ("Map", SceneManager.GetActiveScene ().name);
		}

		[Fact]
		public void IntroVoiceThenJumpTutorialOnFirstPlayOnly ()
		{
			Ride ();
			Run (5);
			Assert.Equal (new[] { "[speaker] play hp-17", "[speaker] play hp-15", "[speaker] play hp-16" }, Engine.Lines.Where (l => l.StartsWith ("[speaker] play hp-")));
			Assert.Equal (1, Pref ("JumpTutorial"));
			Assert.Empty (Engine.Errors);
			Ride ("JumpTutorial=1");
			Run (5);
			Assert.Equal (new[] { "[speaker] play hp-17" }, Engine.Lines.Where (l => l.StartsWith ("[speaker] play hp-")));
		}

		[Fact]
		public void StarTargetIsThirtyFivePlusFivePerLevel ()
		{
			// Level 7 gives 35 + 5·7 = 70 stars; unlike level 1, no puzzle part appears and the
			// level moves to 8.
			Ride ("CurrentLevel=7");
			Shield ();
			Assert.Equal ("70", A.StarsLabel.text);
			Collect (69);
			Run (1);
			Assert.DoesNotContain (Engine.Lines, l => l.StartsWith ("[analytics] LevelComplete"));
			Collect (1);
			Assert.True (Printed ("[analytics] LevelComplete {Type=Arcade,Level=7,Victory=True,Stars=70}"));
			Assert.False (A.m_Pazl.activeSelf);
			Assert.Equal (8, Pref ("CurrentLevel"));
		}

		[Fact]
		public void HitRightAtTheStartFlashesTheRider ()
		{
			Ride ();
			Material frame = Rider.FindChild ("Bicycle").GetComponent<MeshRenderer> ().materials [0];
			A.BarrierDetected ("Rock");
			Run (0.3f);
			Assert.True (frame.color.a < 1);
		}

		[Fact]
		public void TwoHitsWithinShakeShrinkBothLostLives ()
		{
			Ride ();
			Run (2);
			A.BarrierDetected ("Rock");
			Run (0.3f);
			// The second hit comes 0.3 s after the first, while the first is still being shown,
			// and must still cost a life.
			A.BarrierDetected ("Rock");
			Run (1.5f);
			Assert.True (A.Lifes [2].localScale == Vector3.zero);
			Assert.True (A.Lifes [1].localScale == Vector3.zero);
			Assert.Equal (0.8f, A.Lifes [0].localScale.x);
		}

		[Fact]
		public void SpeedStepsUpEveryFiftyMetres ()
		{
			Ride ();
			Shield ();
			var times = new List<float> ();
			string shown = A.Speedometer.text;
			for (int f = 0; f < 6000 && times.Count < 8; f++) {
				Engine.Frame ();
				if (A.Speedometer.text != shown) {
					shown = A.Speedometer.text;
					times.Add (Time.time);
				}
			}
			Assert.Equal (" speed: 28km/h", shown);
			float t = 0;
			for (int k = 0; k < times.Count; k++) {
				// Expected times accumulate: the first change at 49/4 = 12.25 s, then change k
				// after 50/(0.4·(10 + 0.5k)) more seconds, e.g. k = 1 adds 50/4.2 ≈ 11.90 s for
				// about 24.15 s; each actual time must fall within 0.2 s.
				t += k == 0 ? 49 / 4f : 50 / (0.4f * (10 + 0.5f * k));
				Assert.InRange (times [k] - t, -0.2f, 0.2f);
			}
		}

		[Fact]
		public void BarriersComeBackFromThePoolAtGapsThatGrowWithSpeed ()
		{
			Ride ();
			Shield ();
			int objects = A.self.GetComponentsInChildren<Transform> (true).Length;
			var spawns = new Dictionary<BarrierControllerSpine, int> ();
			var last = Pool.Single (b => b.gameObject.activeSelf).transform;
			for (int f = 0; f < 6000; f++) {
				var before = Pool.Where (b => b.gameObject.activeSelf).ToList ();
				// Scale uses the velocity before the frame: at velocity 10 a new barrier lands 18
				// to 30 units past the previous one, at velocity 12 between 21.6 and 36, with 0.1
				// slack.
				float scale = A.velocity / 10;
				Engine.Frame ();
				foreach (var b in Pool.Where (b => b.gameObject.activeSelf).Except (before)) {
					spawns [b] = spawns.GetValueOrDefault (b) + 1;
					Assert.InRange (b.transform.position.x - last.position.x, 18 * scale - 0.1f, 30 * scale + 0.1f);
					last = b.transform;
				}
			}
			// More spawns than pool members, some member spawned twice and an unchanged transform
			// count show barriers are reused, not created.
			Assert.True (spawns.Values.Sum () > Pool.Length);
			Assert.Contains (spawns.Values, n => n >= 2);
			Assert.Equal (objects, A.self.GetComponentsInChildren<Transform> (true).Length);
		}

		[Fact]
		public void ObstaclesPulseWithoutAnimatorAndResumeAfterPause ()
		{
			Ride ();
			// Built by hand with a Sprite child; the child's scale leaving 1 within 0.5 s shows
			// the obstacle pulses without an Animator.
			var pumpkin = new GameObject ("Pumpkin") { tag = "Pumpkin" };
			var control = pumpkin.AddComponent<BarrierController> ();
			Player.Build.Sprite ("Sprite", pumpkin.transform);
			Run (0.5f);
			Assert.NotEqual (1, pumpkin.transform.FindChild ("Sprite").localScale.x);
			control.SwitchToIdle ();
			var barrier = Pool.First (b => b.gameObject.activeSelf);
			barrier.PauseAnimation (true);
			Assert.Equal (0, barrier.m_SkeletonAnimation.timeScale);
			barrier.PauseAnimation (false);
			Assert.Equal (1, barrier.m_SkeletonAnimation.timeScale);
		}
	}
}
