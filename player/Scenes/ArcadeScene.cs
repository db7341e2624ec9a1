// The Arcade scene as the editor lays it out: scenery planes, ground, the ride's prefabs and its UI.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Arcade;

namespace Player
{
	public static class ArcadeScene
	{
		/// <summary>
		/// The world order sets the index w used throughout this builder, so world w's effect
		/// prefabs, wings view, star, firework and barrier list all share one slot, and lists[0]
		/// ends up in barriersPrefabForLocation1.
		/// </summary>
		static readonly string[] Worlds = { "Mountain", "Desert", "Mars", "Forest", "Winter" };
		/// <summary>
		/// Each row lists the barriers of the world at the same index in Worlds, so the two arrays
		/// must keep the same length and order; each string becomes both the prefab's name and its
		/// tag through Barrier.
		/// </summary>
		static readonly string[][] Barriers = {
			new[] { "Rock", "Tree", "Duck" }, new[] { "Rock", "Dino", "Grass" }, new[] { "Rock", "Dino", "Fire" },
			new[] { "Tree", "Log", "Water", "Pumpkin" }, new[] { "Rock", "Water", "TreeHole", "Parrot" }
		};

		public static void Build ()
		{
			Player.Build.Camera (0, 0);
			Player.Build.Sprite ("Sky", null, 0, 0, -100);
			var ground = Player.Build.Obj ("Ground", null, 0, -3.8f);
			ground.tag = "Ground";
			// Layer 8 must match the mask on GroundLayer below (1 << 8 = 256); moving the ground
			// to another layer without changing the mask leaves it outside that mask.
			ground.layer = 8;
			// The box is 60 wide and 1 high, centred at x 0, so it spans x -30 to 30 and y -4.3 to
			// -3.3.
			ground.AddComponent<BoxCollider2D> ().size = new Vector2 (60, 1);

			var arcade = Player.Build.Obj ("ArcadeController").AddComponent<ArcadeController> ();
			arcade.self = Player.Build.Obj ("Level");
			arcade.move = true;
			arcade.jumpHeight = 500;
			arcade.doubleJumpHeight = 500;
			arcade.GroundLayer = 1 << 8;
			// Plane fills FirstPlanSR through its out parameter while returning the two tile
			// transforms, so FirstPlan[i] and FirstPlanSR[i] describe the same tile.
			arcade.FirstPlan = Plane ("Road", -4, 0, out arcade.FirstPlanSR);
			arcade.FirstPlanSprites = Player.Build.Arts ("Road", 3);
			// The hills sit at y 0, sorted at -20, behind the road (order 0) and in front of the
			// sky (-100).
			arcade.SecondPlan = Plane ("Hills", 0, -20, out arcade.SecondPlanSR);
			arcade.SecondPlanSprites = new Sprite[4];
			arcade.m_AllBackgroundSprite = Player.Build.Arts ("Hills", 20);
			var clouds = Player.Build.Obj ("Clouds");
			// The two cloud sprites are 19.1 apart, the same spacing Plane uses for the road and
			// hills tiles.
			arcade.ThirdPlan = new[] { Player.Build.Sprite ("Cloud1", clouds.transform, 0, 3.5f, -30).transform, Player.Build.Sprite ("Cloud2", clouds.transform, 19.1f, 3.5f, -30).transform };

			var effects = Player.Build.Obj ("Effects").AddComponent<EffectsScript> ();
			// The effect sprites are children of the two hills tiles, so they move with those
			// tiles.
			effects.m_Sp1 = Player.Build.Sprite ("Effect1", arcade.SecondPlan [0]);
			effects.m_Sp2 = Player.Build.Sprite ("Effect2", arcade.SecondPlan [1]);
			var prefabs = new GameObject[5][];
			var views = new GameObject[5][];
			for (int w = 0; w < 5; w++) {
				prefabs [w] = new GameObject[4];
				// Each world gets four prefabs named by world and number, for example
				// "DesertEffect1" to "DesertEffect4", and all four share one placeholder sprite
				// named by the world alone.
				for (int i = 0; i < 4; i++)
					(prefabs [w] [i] = Engine.Prefab (Worlds [w] + "Effect" + (i + 1))).AddComponent<SpriteRenderer> ().sprite = Player.Build.Art (Worlds [w] + "Effect");
				// Each world has one wings view at sorting order 50; all five start inactive.
				views [w] = new[] { Player.Build.Sprite (Worlds [w] + "Wings", null, 0, 0, 50).gameObject };
				views [w] [0].SetActive (false);
			}
			effects.MountainPrefab = prefabs [0]; effects.DesertPrefab = prefabs [1]; effects.MarsPrefab = prefabs [2]; effects.ForestPrefab = prefabs [3]; effects.WinterPrefab = prefabs [4];
			effects.m_MountainViewObjects = views [0]; effects.m_DesertViewObjects = views [1]; effects.m_MarsViewObjects = views [2]; effects.m_ForestViewObjects = views [3]; effects.m_WinterViewObjects = views [4];
			arcade.m_Effects = effects;

			var holder = Engine.Prefab ("Prefabs");
			// The rider is built under the "Prefabs" holder instead of at the scene root; the tag
			// "Player" is set on the bicycle's root object.
			var bicycle = Player.Build.Bicycle ("Player", holder.transform).gameObject;
			bicycle.tag = "Player";
			bicycle.AddComponent<Rigidbody2D> ().gravityScale = 2;
			// The polygon collider sits 0.1 below the bicycle's root, and CollisionDetector goes
			// onto the same object as the body and collider.
			bicycle.AddComponent<PolygonCollider2D> ().offset = new Vector2 (0, -0.1f);
			bicycle.AddComponent<CollisionDetector> ();
			arcade.m_Bicycle = bicycle;
			arcade.m_Stars = new GameObject[5];
			for (int w = 0; w < 5; w++)
				arcade.m_Stars [w] = Star (Worlds [w] + "Star");
			var lists = new List<GameObject>[5];
			for (int w = 0; w < 5; w++) {
				lists [w] = new List<GameObject> ();
				foreach (string tag in Barriers [w])
					lists [w].Add (Barrier (tag));
			}
			arcade.barriersPrefabForLocation1 = lists [0];
			arcade.barriersPrefabForLocation2 = lists [1];
			arcade.barriersPrefabForLocation3 = lists [2];
			arcade.barriersPrefabForLocation4 = lists [3];
			arcade.barriersPrefabForLocation5 = lists [4];

			var ui = Player.Build.Obj ("UI");
			arcade.Lifes = new Transform[3];
			for (int i = 0; i < 3; i++) {
				// The three lives sit at x -8, -7.1 and -6.2 on the top row (y 4.2); a scale of
				// zero keeps them invisible until something scales them up.
				arcade.Lifes [i] = Player.Build.Sprite ("Life" + (i + 1), ui.transform, -8 + 0.9f * i, 4.2f, 100).transform;
				arcade.Lifes [i].localScale = Vector3.zero;
			}
			arcade.m_PlayerFaces = Player.Build.Arts ("Face", 11);
			arcade.PauseMenu = Player.Build.Obj ("PauseMenu", ui.transform, 0, 10).transform;
			// The star counter is tappable, with a 1×1 box at sorting order 100, and the border
			// drawn at the same point one order above it.
			arcade.StarSprite = Player.Build.Tappable ("StarCounter", ui.transform, 7, 4.2f, 1, 1, 100).transform;
			arcade.m_Icons = Player.Build.Arts ("StarIcon", 5);
			arcade.m_BorderSpriteRenderer = Player.Build.Sprite ("StarBorder", ui.transform, 7, 4.2f, 101);
			arcade.m_StarBorders = Player.Build.Arts ("StarBorder", 5);
			arcade.m_MaskForStar = Player.Build.Obj ("StarMask", ui.transform, 7, 3.4f).transform;
			// The mask starts with a y scale of 0, so it has no height on screen.
			arcade.m_MaskForStar.localScale = new Vector3 (1, 0, 1);
			arcade.m_StarCounterText = Label ("StarCounterText", ui, 7.9f);
			arcade.StarsLabel = Label ("StarsLabel", ui, 6.4f);
			arcade.Speedometer = Label ("Speedometer", ui, 0);
			arcade.DistanceLabel = Label ("DistanceLabel", ui, -2.5f);
			arcade.m_StarFireworks = new ParticleSystem[5];
			for (int w = 0; w < 5; w++) {
				arcade.m_StarFireworks [w] = Player.Build.Obj (Worlds [w] + "Firework", ui.transform, 7, 4.2f).AddComponent<ParticleSystem> ();
				arcade.m_StarFireworks [w].gameObject.SetActive (false);
			}
			arcade.m_Konfeti = Player.Build.Obj ("Konfeti", ui.transform);
			arcade.m_Konfeti.AddComponent<ParticleSystem> ();
			var full = Player.Build.Sprite ("BicycleFull", ui.transform, 0, 0.5f, 110);
			arcade.m_BicyclesParts = new SpriteRenderer[6];
			for (int i = 0; i < 6; i++)
				arcade.m_BicyclesParts [i] = Player.Build.Sprite ("Part" + (i + 1), full.transform, -1.5f + 0.6f * i, 0, 111);
			full.gameObject.SetActive (false);
			arcade.m_Pazl = Player.Build.Sprite ("Pazl", ui.transform, 0, 0, 120).gameObject;
			arcade.m_Pazl.SetActive (false);

			// On Ignore Raycast: taps reach the jump through ArcadeController.Update, and a tap here too would jump and flip at once.
			var tap = Player.Build.Obj ("TapArea");
			tap.layer = 2;
			// With the camera's orthographic size of 5 the view is 10 high, and 18 wide covers a
			// 16:9 view (about 17.8 wide), so the area takes a tap anywhere on screen.
			tap.AddComponent<BoxCollider2D> ().size = new Vector2 (18, 10);
			tap.AddComponent<MouseController> ();
			Scenery.Arcade ();
		}

		/// <summary>Two scenery tiles a tile's width (19.1) apart.</summary>
		static Transform[] Plane (string name, float y, int order, out SpriteRenderer[] renderers)
		{
			// The second tile's x of 19.1 is one tile width to the right of the first; both share
			// y and sorting order.
			renderers = new[] { Player.Build.Sprite (name + "1", null, 0, y, order), Player.Build.Sprite (name + "2", null, 19.1f, y, order) };
			return new[] { renderers [0].transform, renderers [1].transform };
		}

		static Text Label (string name, GameObject ui, float x)
		{
			// Every label sits on the top row at y 4.2, and only x changes between them.
			return Player.Build.Obj (name, ui.transform, x, 4.2f).AddComponent<Text> ();
		}

		static GameObject Star (string name)
		{
			var star = Engine.Prefab (name);
			star.tag = "Star";
			var controller = star.AddComponent<BarrierController> ();
			// Stars get frequency 15 and barriers get 2; both use an empty sprite array instead of
			// null.
			controller.frequency = 15;
			controller.sprites = new Sprite[0];
			controller.anim = star.AddComponent<Animator> ();
			var box = star.AddComponent<BoxCollider2D> ();
			box.size = new Vector2 (0.8f, 0.8f);
			// As a trigger, the 0.8×0.8 box reports overlaps without pushing the bicycle.
			box.isTrigger = true;
			Player.Build.Sprite ("Sprite", star.transform);
			return star;
		}

		static GameObject Barrier (string tag)
		{
			var barrier = Engine.Prefab (tag);
			barrier.tag = tag;
			var controller = barrier.AddComponent<BarrierControllerSpine> ();
			controller.frequency = 2;
			controller.sprites = new Sprite[0];
			var data = new SkeletonDataAsset ();
			// Only Duck and Parrot get a "WingEvent" at 0.3 s of their "Walk" animation and a
			// Feathers particle system; for any other tag, m_EventParticle stays unset.
			if (tag == "Duck" || tag == "Parrot") {
				data.events ["Walk"] = new List<(float, string)> { (0.3f, "WingEvent") };
				controller.m_EventParticle = Player.Build.Obj ("Feathers", barrier.transform).AddComponent<ParticleSystem> ();
			}
			controller.m_SkeletonAnimation = barrier.AddComponent<SkeletonAnimation> ();
			controller.m_SkeletonAnimation.skeletonDataAsset = data;
			barrier.AddComponent<MeshRenderer> ();
			var box = barrier.AddComponent<BoxCollider2D> ();
			// Barrier boxes keep the default size and are triggers, so riders pass through them
			// and only overlaps are reported.
			box.isTrigger = true;
			return barrier;
		}
	}
}
