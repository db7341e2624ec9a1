/*
 * Boots the Garage scene with chosen saved progress and checks the bicycle stand: which bicycles
 * and parts show for a level, how arrows turn and wrap it and which choice is saved, the colour
 * panel's timing, the new-bicycle reveal, the tutorial finger and the part id passed to the next
 * ride. InFront holds for a stand at full x scale within 0.01 of world x 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class GarageTests : GameTest
	{
		static GarageController Garage => Find<GarageController> ();

		static Transform Stand (int i) => SphereScript.instance.m_Bicycles [i].transform;

		static bool InFront (int i) => Stand (i).localScale.x == 1 && Mathf.Abs (Stand (i).position.x) < 0.01f;

		static int BikesShown => Garage.m_BicyleScripts.Count (b => b.gameObject.activeSelf);

		static int PartsShown (int stand) => Stand (stand).FindChild ("parts").GetComponentsInChildren<SpriteRenderer> ().Length;

		[Fact]
		public void StandShowsEarnedBicyclesAndTheCurrentOnesParts ()
		{
			Start ("Garage", "CurrentLevel=10", "Tutorial=1");
			Run (1);
			Assert.Equal (2, BikesShown);
			Assert.False (Stand (1).FindChild ("full").gameObject.activeSelf);
			Assert.True (Stand (2).FindChild ("full").gameObject.activeSelf);
			Assert.Equal (2, PartsShown (2));
		}

		[Theory]
		[InlineData (7, 2)]
		[InlineData (36, 6)]
		public void SeventhLevelOfABlockShowsItsBicycleComplete (int level, int bikes)
		{
			Start ("Garage", "CurrentLevel=" + level, "Tutorial=1");
			Run (0.1f);
			Assert.Equal (bikes, BikesShown);
			Assert.False (Stand (bikes - 1).FindChild ("full").gameObject.activeSelf);
			// bikes % 6 picks the stand to check: stand 2 for level 7 and, wrapping, stand 0 for
			// level 36, each with no parts.
			Assert.Equal (0, PartsShown (bikes % 6));
		}

		[Fact]
		public void ArrowsTurnTheStandAndSelectOnlyUnlockedBicycles ()
		{
			Start ("Garage", "CurrentLevel=10", "Tutorial=1");
			Run (0.5f);
			Tap ("ArrowRight");
			Run (0.4f);
			float[] slide = { Garage.m_Platforms [0].transform.localPosition.x, Garage.m_Platforms [1].transform.localPosition.x };
			Assert.True (slide [0] < 0 && slide [0] > -6 && slide [1] > 0 && slide [1] < 6);
			// This tap comes while the first turn is under way, yet once settled bicycle 1 is in
			// front, platforms rest at -6, 0, 6 and the choice is saved.
			Tap ("ArrowRight");
			Run (0.8f);
			Assert.Equal (new[] { -6f, 0, 6 }, Garage.m_Platforms.Take (3).Select (p => p.transform.localPosition.x));
			Assert.True (InFront (1));
			Assert.Equal (1, Pref ("Bicycle"));
			Assert.Equal (1, Pref ("Color"));
			// Bicycle 2 is not earned at level 10: it turns to the front but the saved choice
			// stays 1.
			Tap ("ArrowRight");
			Run (1.2f);
			Assert.True (InFront (2));
			Assert.Equal (1, Pref ("Bicycle"));
		}

		[Fact]
		public void StandWrapsAroundBothWays ()
		{
			Start ("Garage", "CurrentLevel=36", "Tutorial=1", "Bicycle=5");
			Run (0.5f);
			Assert.True (InFront (5));
			Tap ("ArrowRight");
			Run (1.2f);
			Assert.True (InFront (0));
			Assert.Equal (0, Pref ("Bicycle"));
			Tap ("ArrowLeft");
			Run (1.2f);
			Assert.True (InFront (5));
			Assert.Equal (5, Pref ("Bicycle"));
		}

		[Fact]
		public void ColourPanelRecoloursAndClosesFiveSecondsAfterLastTouch ()
		{
			Start ("Garage", "Tutorial=1");
			Run (0.5f);
			Tap ("ColorButton");
			// 3.85 is the open panel's height; it still holds 3 s after the Color3 tap and has
			// closed to 6.7 by 6.5 s after it.
			Run (3);
			Assert.Equal (3.85f, Garage.m_ColorPanel.transform.localPosition.y, 3);
			Tap ("Color3");
			Assert.Equal (2, Pref ("Color"));
			var body = Garage.m_BicyleScripts [0].transform.FindChild ("Bicycle").GetComponent<Spine.Unity.SkeletonAnimation> ().Skeleton.slots.Items [0];
			Assert.Equal (DataScript.Instance.m_Colors [2].g, body.g);
			Run (3);
			Assert.Equal (3.85f, Garage.m_ColorPanel.transform.localPosition.y, 3);
			Run (3.5f);
			Assert.Equal (6.7f, Garage.m_ColorPanel.transform.localPosition.y, 3);
			// With the panel closed there is no active object named Color3, so Tap throws.
			Assert.Throws<System.ArgumentException> (() => Tap ("Color3"));
		}

		[Fact]
		public void NewBicycleIsTurnedToAndRevealed ()
		{
			// The flag makes hp-29 play and shows one bicycle at first; particles play by 1.6 s,
			// and by 2.6 s bicycle 1 is revealed, in front and saved, with the flag cleared.
			Start ("Garage", "CurrentLevel=7", "NewBicycle=1", "Tutorial=1");
			Run (0.1f);
			Assert.True (Printed ("[speaker] play hp-29"));
			Assert.Equal (1, BikesShown);
			Run (1.5f);
			Assert.True (SphereScript.instance.m_ParticleSystem.isPlaying);
			Run (1);
			Assert.True (InFront (1));
			Assert.Equal (2, BikesShown);
			Assert.False (Stand (1).FindChild ("full").gameObject.activeSelf);
			Assert.Equal (0, Pref ("NewBicycle"));
			Assert.Equal (1, Pref ("Bicycle"));
		}

		[Fact]
		public void TutorialPointsAtArrowThenColourButtonThenColour ()
		{
			// No Tutorial pref starts the tutorial: the finger moves from arrow to colour button
			// to colour, with a voice line each, and the arrow tap leaves bicycle 0 in front.
			Start ("Garage");
			Run (0.5f);
			var finger = TutorialScript.Instance.m_Finger.transform;
			Assert.Equal (Find<Transform> ("ArrowRight").position, finger.position);
			Assert.True (Printed ("[speaker] play hp-8"));
			Tap ("ArrowRight");
			Assert.Equal (Garage.m_ColorButton.transform.position, finger.position);
			Assert.True (Printed ("[speaker] play hp-12"));
			Run (1.2f);
			Assert.Equal (0, Pref ("Bicycle"));
			Tap ("ColorButton");
			Run (1.5f);
			Assert.Equal (Find<Transform> ("Color4").position, finger.position);
			Assert.True (Printed ("[speaker] play hp-13"));
			Assert.True (InFront (0));
			Tap ("Color4");
			Assert.Equal (3, Pref ("Color"));
			Assert.True (finger.gameObject.activeSelf);
		}

		[Theory]
		[InlineData (false, "Runner")]
		[InlineData (true, "Arcade")]
		public void PlayLoadsTheModesSceneAndRecordsThePart (bool arcade, string scene)
		{
			Start ("Garage", "CurrentLevel=10", "Tutorial=1");
			// isArcade picks the scene Play loads, which is already active after Tap's frames;
			// playing level 10 at level 10 gives part id 8.
			DataScript.Instance.isArcade = arcade;
			DataScript.Instance.ChekCloud (10);
			Run (0.5f);
			Tap ("Play");
			Assert.Equal (scene, SceneManager.GetActiveScene ().name);
			Assert.Equal (8, DataScript.Instance.m_BicycleID);
		}

		/// <summary>
		/// Rows fit six part ids per bicycle over seven-level blocks, the seventh completing the
		/// bicycle: level 34 is sixth in block 29–35, so 4·6 + 5 = 29; replaying an earlier level
		/// gives -1.
		/// </summary>
		[Theory]
		[InlineData (10, 9, -1)]
		[InlineData (7, 7, -1)]
		[InlineData (13, 13, 11)]
		[InlineData (34, 34, 29)]
		public void PartIdIsSixPerBicycleAndNoneOnReplayOrFinishedBicycle (int current, int played, int id)
		{
			Start ("Garage", "CurrentLevel=" + current, "Tutorial=1");
			DataScript.Instance.ChekCloud (played);
			Run (0.5f);
			Garage.Play ();
			Assert.Equal (id, DataScript.Instance.m_BicycleID);
			// id + 6 must index the puzzle list, so -1 maps to 5 and 29 to 35.
			Assert.InRange (id + 6, 0, DataScript.Instance.m_ListOfBicyclePazls.Length - 1);
		}
	}
}
