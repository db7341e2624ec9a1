// The scenery animations of each scene, placed as the editor places them. On the Map the pieces run from
// OnEnable sit in groups tagged Animations (CameraController switches them by distance); those started
// once in Start run for the whole scene, untagged.
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Alrelix;

namespace Player
{
	/// <summary>
	/// Builds the scenery of the Map, Runner and Arcade scenes in code: each entry point creates
	/// objects through Build, adds the behaviour scripts and fills in their fields, leaning on a
	/// few shared helpers. Skeleton turns a short spec string into skeleton data with animation
	/// lengths and timed events, so each script has clips to play. Map also registers named
	/// waypoint paths in a WaypointManager. Runner and Arcade instead look up controllers already
	/// in the scene and add pieces to them and their prefabs. Tent builds the tent before its
	/// walker, because the walker's script later takes the tent as child 0 of their shared group.
	/// </summary>
	public static class Scenery
	{
		public static void Map ()
		{
			// Reuses the scene's WaypointManager if there is one, and otherwise creates one, so
			// the paths below join whatever list is already there.
			var paths = Object.FindObjectOfType<WaypointManager> () ?? Build.Obj ("WaypointManager").AddComponent<WaypointManager> ();
			// Coordinates are flat x,y pairs, so Dog1 has four waypoints, (25,-3) to (31,-2.5);
			// Dog2 runs back from that end to (25,-3), and the Cat pair likewise mirror each
			// other.
			Path (paths, "Dog1", 25, -3, 27, -1.5f, 29, -1, 31, -2.5f);
			Path (paths, "Dog2", 31, -2.5f, 32, -1.5f, 29, -0.5f, 26, -1, 25, -3);
			Path (paths, "Cat1", 46.76f, 1.65f, 44, 2.5f, 40, 1.5f, 37.67f, 0.45f);
			Path (paths, "Cat2", 37.67f, 0.45f, 40, -0.5f, 44, 0.5f, 46.76f, 1.65f);
			// All three stone paths begin at (74,4), where the RollingStone sprite below is
			// placed.
			Path (paths, "RollingStone1", 74, 4, 75.5f, 2, 77, -1);
			Path (paths, "RollingStone2", 74, 4, 76, 2.5f, 79, 1, 81, -2);
			Path (paths, "RollingStone3", 74, 4, 73, 1, 72, -3);

			Skeleton ("Grass", Group (3, -3.5f), "Wind=2").gameObject.AddComponent<GrassScript> ();
			var star = Build.Sprite ("Star", Group (6, 4));
			star.gameObject.AddComponent<StarScript> ();
			Skeleton ("Crystal", Group (9, -2), "Idle=1.5").gameObject.AddComponent<CrystalScript> ();
			Skeleton ("Chest", Group (13, -1.5f), "ChestOpening=1 ChestClosing=1").gameObject.AddComponent<OpenCloseAnimationScript> ();
			// The Idle1 clip lasts 2 s, with ParticleEventStart at 0.5 s and ParticleEventEnd at
			// 1.5 s; Idle2 lasts 3 s, with the same events at 1 s and 2 s.
			var mine = Skeleton ("Mine", Group (17, 0), "Idle1=2 Idle1:ParticleEventStart@0.5 Idle1:ParticleEventEnd@1.5 Idle2=3 Idle2:ParticleEventStart@1 Idle2:ParticleEventEnd@2");
			// The particle sits one unit above the mine and starts inactive; MineScript holds the
			// only reference to it.
			var particle = Build.Obj ("Particle", mine.transform, 0, 1).AddComponent<ParticleSystem> ();
			particle.gameObject.SetActive (false);
			mine.gameObject.AddComponent<MineScript> ().m_Particle = particle;
			Skeleton ("Lamp", Group (21, -2.5f), "OnClick=1.5").gameObject.AddComponent<SimpleAnimationScript> ();

			var group = Group (25, -3);
			var dog = Skeleton ("Dog", Build.Obj ("Shaman", group).transform, "Idle3=1.5 Idle1=2", true);
			// The dog's parent is the Shaman object, so ShamanScript goes on that wrapper and not
			// on the skeleton.
			var shaman = dog.transform.parent.gameObject.AddComponent<ShamanScript> ();
			shaman.isMap = true;
			shaman.m_StartPosition = group;
			// The start is the group itself and the finish is offset 6, 0.5 from it.
			shaman.m_FinishPosition = Build.Obj ("DogFinish", group, 6, 0.5f).transform;

			group = Group (33, -3);
			var cat = Build.Obj ("MapCat", group);
			// An empty spec gives a skeleton with no durations and no events.
			Skeleton ("Cat", cat.transform, "");
			var walk = cat.AddComponent<CatScript> ();
			walk.isMap = true;
			walk.m_Start = Build.Obj ("CatStart", cat.transform).transform;
			walk.m_Finish = Build.Obj ("CatFinish", cat.transform, 4, 0.5f).transform;
			cat = Build.Obj ("PathCat", Group (42, 0));
			Skeleton ("Cat", cat.transform, "");
			walk = cat.AddComponent<CatScript> ();
			walk.m_MinTimer = 19;
			walk.m_MaxTimer = 20;

			// Peppa is not made by Group, but she gets the same tag so she is switched together
			// with the groups.
			var peppa = Build.Obj ("Peppa", null, 48, -2);
			peppa.tag = "Animations";
			var cook = peppa.AddComponent<PeppaScript> ();
			// The out arguments write the four points straight into the script's fields, because
			// the script exists before Cook runs.
			cook.m_SkeletonAnimation = Cook (peppa.transform, out cook.m_StartPosition, out cook.m_DoorPosition, out cook.m_LogPosition, out cook.m_CauldronPosition);

			Build.Sprite ("Glow", Group (52, 2)).gameObject.AddComponent<GlowScript> ();
			Skeleton ("Ice", Group (56, -2), "Emerge=1.5 Idle2=2").gameObject.AddComponent<IceScript> ();
			Skeleton ("Yeti", Group (59, 0), "Appearing=1.5 Idle=2 Disappearing=1.5").gameObject.AddComponent<YetiScript> ();
			group = Group (62, -3);
			var penguin = Skeleton ("Penguin", group, "").gameObject.AddComponent<PenguinScript> ();
			// The script is on the skeleton's own object, so GetComponent finds the
			// SkeletonAnimation that Build.Skeleton made.
			penguin.m_SkeletonAnimation = penguin.GetComponent<SkeletonAnimation> ();
			penguin.m_StartPosition = Build.Obj ("PenguinStart", group).transform;
			penguin.m_FinishPosition = Build.Obj ("PenguinFinish", group, 4, 0).transform;

			var green = Tent<GreenYarangaScript> (69, "GreenYaranga", "TentPeppa", "Walk=3 Walk:ChangeOrderInsideOut@1.5 WalkBack=3 WalkBack:ChangeOrderInsideIn@1.5 WalkForFish=6 WalkForFish:ChangeOrderInsideOut@1.5 WalkForFish:ChangeOrderInsideIn@4.5", "Walk=3 WalkBack=3 WalkForFish=6");
			green.m_Peppa = green.GetComponent<SkeletonAnimation> ();
			// Child 0 is the tent, since Tent creates it under the new group before the walker.
			green.m_Yaranga = green.transform.parent.GetChild (0).GetComponent<SkeletonAnimation> ();
			green.m_Order1 = 3;
			var red = Tent<RedYarangaScript> (73, "RedYaranga", "TentCat", "Walk=3 Walk:ChangeOrder@1.5 WalkBack=3 WalkBack:ChangeOrder@1.5", "WackOpening=3 WalkBackOpening=3");
			red.m_Cat = red.GetComponent<SkeletonAnimation> ();
			red.m_Yaranga = red.transform.parent.GetChild (0).GetComponent<SkeletonAnimation> ();
			red.m_Order1 = 3;
			Build.Sprite ("PolarLighting", Group (78, 4)).gameObject.AddComponent<PolarLightingScript> ();

			// Parented to the main camera, so the cloud moves with it and is never switched by
			// distance.
			Build.Sprite ("Cloud", Camera.main.transform).gameObject.AddComponent<CloudScript> ();
			var digger = Build.Obj ("GoldDigger", null, 10, -3.5f);
			Skeleton ("Cat", digger.transform, "");
			var gold = digger.AddComponent<GoldDiggerScript> ();
			gold.m_Start = Build.Obj ("Start", digger.transform).transform;
			gold.m_Middle = Build.Obj ("Middle", digger.transform, 2, 0.3f).transform;
			gold.m_Finish = Build.Obj ("Finish", digger.transform, 4, 0).transform;
			var stone = Build.Sprite ("RollingStone", null, 74, 4, 1);
			var roll = stone.gameObject.AddComponent<RollingStoneScript> ();
			roll.m_StartPosition = new Vector2 (74, 4);
			// The finish is the last waypoint of RollingStone1.
			roll.m_FinishPosition = new Vector2 (77, -1);
			var flight = Build.Sprite ("FlightStone", null, 82, 2).gameObject.AddComponent<MapFlightStoneScript> ();
			flight.m_MinY = 1.5f;
			flight.m_MaxY = 2.5f;
			var light = Build.Sprite ("Spotlight", null, 76, 3);
			light.gameObject.AddComponent<SpotlightingScript> ().m_SpriteRenderer = light;
		}

		public static void Runner ()
		{
			var group = Build.Obj ("Cook", null, -7, -1.2f).transform;
			// Here the script is added only after Cook returns, so the points come back in locals
			// and are copied into its fields below.
			var cook = Cook (group, out var start, out var door, out var log, out var cauldron).gameObject.AddComponent<RunnerPeppaScript> ();
			cook.m_StartPosition = start;
			cook.m_DoorPosition = door;
			cook.m_LogPosition = log;
			cook.m_CauldronPosition = cauldron;
			group = Build.Obj ("ShamanWalk", null, 2, -1.2f).transform;
			var shaman = Build.Obj ("Shaman", group);
			Skeleton ("Dog", shaman.transform, "Idle3=1.5");
			var walk = shaman.AddComponent<ShamanRunnerScript> ();
			walk.isScale = true;
			walk.m_MinTimer = 3;
			walk.m_MaxTimer = 5;
			walk.m_StartPosition = Build.Obj ("Start", group).transform;
			walk.m_FinishPosition = Build.Obj ("Finish", group, 4, -0.8f).transform;

			// Every rider gets an Eyes child whose 1 s clip fires "Clip" at 0.5 s, handled by
			// PlayerClipEyes.
			foreach (var rider in Object.FindObjectsOfType<PlayerParams> ()) {
				rider.EyesA = Build.Obj ("Eyes", rider.transform, 0.3f, 1.2f).AddComponent<Animator> ();
				rider.EyesA.clipLength = 1;
				rider.EyesA.clipEvents.Add ((0.5f, "Clip"));
				rider.EyesA.gameObject.AddComponent<PlayerClipEyes> ().Anim = rider.EyesA;
			}
			var runner = Object.FindObjectOfType<RunnerController> ();
			// Only the first prefab of each of the five location lists gets the texture crop; a
			// pivot of (0.5, 0) is bottom centre.
			foreach (var barriers in new[] { runner.BarrierPrefabForLocation1, runner.BarrierPrefabForLocation2, runner.BarrierPrefabForLocation3, runner.BarrierPrefabForLocation4, runner.BarrierPrefabForLocation5 }) {
				var crop = barriers [0].AddComponent<ObstacleTextureScript> ();
				crop.m_MainTexture = new Texture2D (256, 256);
				crop.m_Left = 20;
				crop.m_Right = 36;
				crop.m_Bottom = 10;
				crop.m_Top = 46;
				crop.m_Pivot = new Vector2 (0.5f, 0);
			}
		}

		public static void Arcade ()
		{
			var arcade = Object.FindObjectOfType<Arcade.ArcadeController> ();
			// On a child: the clip's event reaches only its own object's scripts, and the duck's BarrierControllerSpine has a PlayIdleSound too.
			var duck = Build.Obj ("Quack", arcade.barriersPrefabForLocation1.Find (b => b.tag == "Duck").transform);
			duck.AddComponent<DuckController> ().Duck_Sound = new AudioClip { name = "Duck", length = 1 };
			var idle = duck.AddComponent<Animator> ();
			idle.clipLength = 2;
			// The 2 s idle clip calls PlayIdleSound halfway through, on the Quack child only.
			idle.clipEvents.Add ((1, "PlayIdleSound"));

			var rig = Build.Obj ("FadeRider", null, 0, -2);
			var parts = new SkeletonAnimation[8];
			string[] names = { "Bicycle", "Rider", "Wheel", "FrontPedal", "BackPedal", "LeftHand", "LeftLeg", "RightLeg" };
			// Index i links each name to a skeleton, and the assignments below rely on that same
			// order.
			for (int i = 0; i < parts.Length; i++) {
				parts [i] = Skeleton ("Fade" + names [i], rig.transform, "", true);
				parts [i].GetComponent<MeshRenderer> ().material = new Material { name = names [i] };
			}
			// The Rider part alone gets body and head slots and a "point" child.
			parts [1].skeletonDataAsset.slotNames.AddRange (new[] { "body", "head" });
			Build.Obj ("point", parts [1].transform);
			var rider = rig.AddComponent<Rider> ();
			rider.m_Bicycle = parts [0];
			rider.m_Rider = parts [1];
			rider.m_Wheel = parts [2];
			rider.m_FronyPedal = parts [3];
			rider.m_BackPedal = parts [4];
			rider.m_LeftHand = parts [5];
			rider.m_LeftLeg = parts [6];
			rider.m_RightLeg = parts [7];
		}

		/// <summary>The cook's skeleton and the points of her round, facing as she comes home (so every round is alike).</summary>
		static SkeletonAnimation Cook (Transform parent, out Transform start, out Transform door, out Transform log, out Transform cauldron)
		{
			var cook = Skeleton ("Character", parent, "Release=1.5 Fire=1.5 Quenching=1.5");
			// A negative x scale mirrors her, and 0.6 shrinks her on both axes.
			cook.transform.localScale = new Vector3 (-0.6f, 0.6f, 1);
			start = Build.Obj ("Start", parent).transform;
			door = Build.Obj ("Door", parent, 1, 0.5f).transform;
			log = Build.Obj ("Log", parent, 2.5f, 0).transform;
			cauldron = Build.Obj ("Cauldron", parent, 3.5f, -0.5f).transform;
			return cook;
		}

		/// <summary>
		/// Each call makes a new root object, named and tagged Animations, at x, y.
		/// </summary>
		static Transform Group (float x, float y)
		{
			var go = Build.Obj ("Animations", null, x, y);
			go.tag = "Animations";
			return go.transform;
		}

		/// <summary>A tent and its walker (created after it, so both skeletons are set up when the walker's script wakes).</summary>
		static T Tent<T> (float x, string name, string walker, string walks, string tent) where T : Component, new()
		{
			// Every tent group sits at a height of 1.
			var group = Group (x, 1);
			Skeleton (name, group, tent);
			return Skeleton (walker, group, walks, true).gameObject.AddComponent<T> ();
		}

		/// <summary>Placeholder skeleton data from "Anim=seconds" and "Anim:Event@seconds" words.</summary>
		static SkeletonAnimation Skeleton (string name, Transform parent, string spec, bool mesh = false)
		{
			var data = new SkeletonDataAsset ();
			foreach (string word in spec.Split (new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)) {
				string[] p = word.Split ('=', ':', '@');
				if (p.Length == 2)
					data.durations [p [0]] = Program.F (p [1]);
				else {
					// The event list for an animation is created on its first event.
					if (!data.events.ContainsKey (p [0]))
						data.events [p [0]] = new List<(float, string)> ();
					data.events [p [0]].Add ((Program.F (p [2]), p [1]));
				}
			}
			var skeleton = Build.Skeleton (name, parent, 0, 0, data);
			if (mesh)
				skeleton.gameObject.AddComponent<MeshRenderer> ();
			return skeleton;
		}

		static void Path (WaypointManager paths, string name, params float[] xy)
		{
			var path = new PathData { pathName = name };
			// Takes the values two at a time as x, y; z stays 0.
			for (int i = 0; i < xy.Length; i += 2)
				path.waypoints.Add (new Vector3 (xy [i], xy [i + 1]));
			paths.pathList.Add (path);
		}
	}
}
