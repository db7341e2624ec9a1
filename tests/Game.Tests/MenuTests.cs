/*
 * Checks the Menu scene: music starts, the riders show three different bikes, the promo bicycles
 * move, choosing a gender saves it and hides the gender menu, and the promos' bike and rider skins
 * stay all different over thirty seconds. Skin maps a promo's skeleton skin to its index in a skin
 * array. The second test calls GetNewBicycle and GetNewRider directly, replacing each promo's
 * skins in turn. It checks that a new skin is never one a promo holds and that sixty draws reach
 * every skin in both pools.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class MenuTests : GameTest
	{
		[Fact]
		public void MenuStartsMusicRidersAndSavesGender ()
		{
			Start ("Menu");
			Run (1);
			Assert.Contains (Engine.Lines, l => l.StartsWith ("[speaker] play Kid"));
			var riders = Object.FindObjectsOfType<BicycleScript> ().Where (b => b.name == "Bicycle").ToArray ();
			var bikes = riders.Select (b => b.transform.FindChild ("Bicycle").GetComponent<Spine.Unity.SkeletonAnimation> ().skeleton.Skin).ToArray ();
			Assert.Equal (3, bikes.Distinct ().Count ());
			Vector3 before = Find<PromoBicycleScript> ("Promo1").transform.position;
			Run (8);
			Assert.NotEqual (before, Find<PromoBicycleScript> ("Promo1").transform.position);
			Tap ("Girl");
			Assert.Equal (1, Pref ("Gender"));
			Assert.False (Find<MainMenuController> ().m_GenderMenu.activeSelf);
			var promos = Object.FindObjectsOfType<PromoBicycleScript> ();
			// 150 steps of 0.2 s, thirty seconds in all.
			for (int n = 0; n < 150; n++) {
				Run (0.2f);
				Assert.Equal (3, promos.Select (p => Skin (DataScript.Instance.BicycleSkins, p, "Bicycle")).Distinct ().Count ());
				Assert.Equal (3, promos.Select (p => Skin (DataScript.Instance.RiderSkins, p, "Rider")).Distinct ().Count ());
			}
		}

		static int Skin (string[] skins, PromoBicycleScript promo, string part)
		{
			// Array.IndexOf returns -1 for a skin missing from the array, so two unknown skins
			// would count as one in Distinct.
			return System.Array.IndexOf (skins, promo.transform.FindChild ("Bicycle").FindChild (part).GetComponent<Spine.Unity.SkeletonAnimation> ().skeleton.Skin);
		}

		[Fact]
		public void NewSkinsComeFromThePoolNeverOneARiderHolds ()
		{
			Start ("Menu", "Gender=1", "CurrentLevel=12", "Character=3");
			Engine.Frame ();
			var menu = Find<MainMenuController> ();
			var data = DataScript.Instance;
			var promos = Object.FindObjectsOfType<PromoBicycleScript> ();
			int[] bikes = promos.Select (p => Skin (data.BicycleSkins, p, "Bicycle")).ToArray ();
			int[] riders = promos.Select (p => Skin (data.RiderSkins, p, "Rider")).ToArray ();
			var drawnBikes = new HashSet<int> (bikes);
			var drawnRiders = new HashSet<int> (riders);
			for (int n = 0; n < 60; n++) {
				// Walks through the promos in turn, drawing a replacement for each one's current
				// bike and rider.
				int i = n % promos.Length, bike = menu.GetNewBicycle (bikes [i]), rider = menu.GetNewRider (riders [i]);
				// The new skin must differ from every skin held now, the one it replaces included.
				Assert.DoesNotContain (bike, bikes);
				Assert.DoesNotContain (rider, riders);
				// Writing the draw back into bikes makes the next check see it as held.
				drawnBikes.Add (bikes [i] = bike);
				drawnRiders.Add (riders [i] = rider);
			}
			// Sixty draws have to reach every skin in each pool at least once.
			Assert.Equal (data.BicycleSkins.Length, drawnBikes.Count);
			Assert.Equal (data.RiderSkins.Length, drawnRiders.Count);
		}
	}
}
