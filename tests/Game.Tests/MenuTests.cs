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
		}
	}
}
