// The Runner scene as the editor lays it out: the UI camera and its panels, the following camera, the
// backgrounds, the track's prefabs per world, the goat at the start, the finish line, four riders.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static class RunnerScene
	{
		/// <summary>
		/// The masks below come from these numbers: 1 &lt;&lt; 8 = 256 for the ground, 1 &lt;&lt; 9
		/// = 512 for barriers.
		/// </summary>
		const int GroundLayer = 8, BarrierLayer = 9, RiderLayer = 10;
		static readonly string[] Worlds = { "Mountain", "Desert", "Mars", "Forest", "Winter" };

		public static void Build ()
		{
			// Colliders on RiderLayer ignore each other, so the four riders pass through one
			// another.
			Physics2D.IgnoreLayerCollision (RiderLayer, RiderLayer);
			var cam = Player.Build.Camera (0, 0);
			// The UI is built under the main camera, so the whole panel set follows it.
			var ui = cam.transform;
			var bar = Player.Build.Obj ("Progress", ui, -6, 4.2f).AddComponent<ScrollbarController> ();
			// The progress bar's end aligns to the right (isLeft false) with an offset of 1.5.
			bar.BarEnd = Align (Player.Build.Obj ("BarEnd", bar.transform), false, 1.5f).transform;
			bar.Players = new Transform[4];
			for (int i = 0; i < 4; i++)
				bar.Players [i] = Player.Build.Sprite ("Head" + (i + 1), bar.transform, 0, 0, 20).transform;
			// The speedometer panel aligns left and the jump panel aligns right; both are passed
			// to the runner through m_Aligments.
			var speedPanel = Align (Player.Build.Obj ("SpeedometerPanel", ui, 0, -3.8f), true, 1.5f);
			var speedBody = Player.Build.Sprite ("SpeedometerBody", speedPanel.transform, -3, 0, 30).transform;
			// The arrow is a child of the speedometer body, one sorting order above it, and the
			// runner receives both.
			var arrow = Player.Build.Sprite ("Speedometer", speedBody, 0, 0, 31).transform;
			var jumpPanel = Align (Player.Build.Obj ("JumpPanel", ui, 0, -3.5f), false, 1.5f);
			var jump = Player.Build.Sprite ("JumpBtn", jumpPanel.transform, 0, -3, 30).transform;
			var pazl = Player.Build.Sprite ("Pazl", ui, 0, 0, 60).gameObject;
			pazl.SetActive (false);
			var full = Player.Build.Sprite ("BicycleFull", ui, 0, 1, 55).gameObject;
			var parts = new SpriteRenderer[6];
			for (int i = 0; i < parts.Length; i++)
				parts [i] = Player.Build.Sprite ("Part" + (i + 1), full.transform, -2.5f + i, 0, 56);
			full.SetActive (false);
			var konfetti = Player.Build.Obj ("Konfetti", ui);
			for (int i = 0; i < 8; i++)
				Player.Build.Sprite ("Konfetti" + (i + 1), konfetti.transform, -7 + 2 * i, 0, 70).gameObject.AddComponent<KonfettiScript> ();

			var action = Player.Build.Obj ("ActionCam");
			action.transform.position = new Vector3 (0, 0, -10);
			// ActionCam is a second camera at z -10, and it starts inactive together with its
			// world views.
			action.AddComponent<Camera> ();
			var views = new GameObject[5];
			for (int w = 0; w < 5; w++) {
				views [w] = Player.Build.Obj (Worlds [w] + "View", action.transform, 0, 0);
				// Only Mars (w == 2) gets a ParticleSystem and only Winter (w == 4) gets an
				// EllipsoidParticleEmitter; the other views are empty objects.
				if (w == 2)
					views [w].AddComponent<ParticleSystem> ();
				if (w == 4)
					views [w].AddComponent<EllipsoidParticleEmitter> ();
				views [w].SetActive (false);
			}
			action.SetActive (false);

			var group = Player.Build.Obj ("BackgroundGroup").transform;
			var backs = new Transform[3];
			var slots = new SpriteRenderer[3];
			for (int i = 0; i < 3; i++) {
				backs [i] = Player.Build.Sprite ("Background" + (i + 1), group, 0, 0, -100).transform;
				// Each background has an "Effect" slot 3 units up, sorted at -90, in front of its
				// background at -100; the three slots become m_SP1 to m_SP3.
				slots [i] = Player.Build.Sprite ("Effect", backs [i], 0, 3, -90);
			}
			var worm = Player.Build.Obj ("Worm", group);
			worm.AddComponent<Animator> ();
			// The ground left of the first tile, where the riders wait off screen.
			var startGround = Player.Build.Obj ("StartGround", null, -29.575f, -6.45f);
			startGround.layer = GroundLayer;
			// The 40-wide box centred at -29.575 spans -49.575 to -9.575, ending at the left edge
			// of a 19.15-wide tile centred at 0; its top is at -6.45 + 2.95 = -3.5.
			startGround.AddComponent<BoxCollider2D> ().size = new Vector2 (40, 5.9f);
			var track = Player.Build.Obj ("Track");
			var start = Player.Build.Sprite ("Start", null, 0, -2.5f, -10).transform;
			var flag = Player.Build.Sprite ("Flag", start, 0, 1, -10).transform;
			var finish = Player.Build.Sprite ("Finish", null, 0, -2.5f, -10).transform;
			var line = Player.Build.Obj ("FinishLine", finish);
			var trigger = line.AddComponent<BoxCollider2D> ();
			trigger.isTrigger = true;
			// The finish trigger is a 0.5-wide, 20-high strip, tall enough that a rider crosses it
			// at any height on screen.
			trigger.size = new Vector2 (0.5f, 20);
			line.AddComponent<FinishCaption> ();
			var goat = Player.Build.Skeleton ("Gazelle", null, 0, -2.5f);
			var gazelle = goat.gameObject.AddComponent<GazelleAnimation> ();
			gazelle.m_SkeletonAnimation = goat;
			// The goat gets the start's Flag, which is a child of Start.
			gazelle.m_Flag = flag;
			var decorations = new DecorationController[3];
			for (int i = 0; i < decorations.Length; i++) {
				// The decorations sit at x 10, 30 and 50, and each gets two bone children.
				decorations [i] = Player.Build.Sprite ("Decoration" + (i + 1), null, 10 + 20 * i, -3.5f, -40).gameObject.AddComponent<DecorationController> ();
				decorations [i].SeflTransform = decorations [i].transform;
				decorations [i].bones = new[] { Player.Build.Obj ("Bone1", decorations [i].transform).transform, Player.Build.Obj ("Bone2", decorations [i].transform).transform };
			}

			var prises = Player.Build.Obj ("Prises", ui).AddComponent<PrisesController> ();
			prises.Firework = Player.Build.Obj ("Firework", prises.transform).AddComponent<ParticleSystem> ();
			prises.Firework.gameObject.AddComponent<Renderer> ();
			prises.Bubbles = Player.Build.Obj ("Bubbles", prises.transform);
			prises.Bubbles.AddComponent<Renderer> ();
			prises.Faces = new Transform[4];
			for (int i = 0; i < 4; i++) {
				prises.Faces [i] = Player.Build.Sprite ("Face" + (i + 1), prises.transform, -3 + 2 * i, 0, 40).transform;
				Player.Build.Obj ("Label", prises.Faces [i]).AddComponent<Text> ();
			}
			var clouds = Player.Build.Obj ("Clouds").AddComponent<CloudsControler> ();
			clouds.ActionCamera = action.transform;
			clouds.GeneralLight = Player.Build.Obj ("Sun").AddComponent<Light> ();
			clouds.ParentObj = Player.Build.Obj ("CloudGroup").transform;
			clouds.CloudsCount = 5;
			// Three cloud prefabs, "Cloud1" to "Cloud3", each get a kinematic Rigidbody2D, so
			// gravity does not pull them down.
			clouds.CloudPrefabs = Prefabs ("Cloud", 3, go => go.AddComponent<Rigidbody2D> ().isKinematic = true);

			// The tag order sets each rider's index, which Rider passes on as its sorting-order
			// offset of 0 to 3.
			string[] tags = { "Hippo", "Panda", "Rhino", "Raccoon" };
			var players = new PlayerParams[4];
			for (int i = 0; i < 4; i++)
				players [i] = Rider (tags [i], i);

			var go = Player.Build.Obj ("Runner");
			var fx = go.AddComponent<EffectsRunnerScript> ();
			fx.m_SP1 = slots [0];
			fx.m_SP2 = slots [1];
			fx.m_SP3 = slots [2];
			// Each world has four effect prefabs named by world and number, for example
			// "MountainEffect1" to "MountainEffect4", with no extra set-up.
			fx.MountainPrefab = Prefabs ("MountainEffect", 4, null);
			fx.DesertPrefab = Prefabs ("DesertEffect", 4, null);
			fx.MarsPrefab = Prefabs ("MarsEffect", 4, null);
			fx.ForestPrefab = Prefabs ("ForestEffect", 4, null);
			fx.WinterPrefab = Prefabs ("WinterEffect", 4, null);
			fx.m_MountainViewObjects = new[] { views [0] };
			fx.m_DesertViewObjects = new[] { views [1] };
			fx.m_MarsViewObjects = new[] { views [2] };
			fx.m_ForestViewObjects = new[] { views [3] };
			fx.m_WinterViewObjects = new[] { views [4] };

			var runner = go.AddComponent<RunnerController> ();
			runner.self = track;
			runner.m_Konfeti = konfetti;
			runner.GroundLayer = 1 << GroundLayer;
			// 1 << 5 = 32 is the mask of Unity's built-in UI layer.
			runner.UI_Layer = 1 << 5;
			runner.Main_cam = cam;
			runner.MainCamClearFlag = CameraClearFlags.Depth;
			runner.RiderHeads = Player.Build.Arts ("RiderHead", 11);
			runner.StartF = start;
			runner.FinishF = finish;
			runner.BackgroundGroup = group;
			runner.Worm = worm.transform;
			runner.ActionCam = action.transform;
			runner.Backgrounds = backs;
			// BackgroundSprites and GroundItems are built with empty slots (4 and 9), while the
			// full sets go to m_AllBackgroundSprite and m_AllGroundItems.
			runner.BackgroundSprites = new UnityEngine.Sprite[4];
			runner.Decorations = decorations;
			runner.Speedometer = arrow;
			runner.SpeedometerBody = speedBody;
			runner.JumpBtn = jump;
			runner.GroundItems = new GameObject[9];
			var backSprites = new List<UnityEngine.Sprite> ();
			var tiles = new List<GameObject> ();
			// Per world this adds four backgrounds and nine tiles, so the arrays hold 20 and 45
			// entries; world w's tiles take indices 9w to 9w + 8, and index 9w + k holds Ground(k
			// % 3 + 1).
			for (int w = 0; w < 5; w++) {
				backSprites.AddRange (Player.Build.Arts (Worlds [w] + "Back", 4));
				// Ground1 is flat, Ground2 has a hill 0.6 high and Ground3 has a hill 1.2 high.
				var kinds = new[] { Tile (Worlds [w] + "Ground1", 0), Tile (Worlds [w] + "Ground2", 0.6f), Tile (Worlds [w] + "Ground3", 1.2f) };
				for (int k = 0; k < 9; k++)
					tiles.Add (kinds [k % 3]);
			}
			runner.m_AllBackgroundSprite = backSprites.ToArray ();
			runner.m_AllGroundItems = tiles.ToArray ();
			runner.BarrierPrefabForLocation1 = Barriers (Worlds [0]);
			runner.BarrierPrefabForLocation2 = Barriers (Worlds [1]);
			runner.BarrierPrefabForLocation3 = Barriers (Worlds [2]);
			runner.BarrierPrefabForLocation4 = Barriers (Worlds [3]);
			runner.BarrierPrefabForLocation5 = Barriers (Worlds [4]);
			runner.m_Pazl = pazl;
			runner.m_Aligments = new[] { speedPanel, jumpPanel };
			runner.m_BicyclesParts = parts;
			runner.players = players;
			Scenery.Runner ();
		}

		static Alignment Align (GameObject go, bool left, float offset)
		{
			var a = go.AddComponent<Alignment> ();
			a.isLeft = left;
			a.m_Offset = offset;
			return a;
		}

		static GameObject[] Prefabs (string name, int count, System.Action<GameObject> make)
		{
			var prefabs = new GameObject[count];
			for (int i = 0; i < count; i++) {
				prefabs [i] = Engine.Prefab (name + (i + 1));
				prefabs [i].AddComponent<SpriteRenderer> ().sprite = Player.Build.Art (prefabs [i].name);
				make?.Invoke (prefabs [i]);
			}
			return prefabs;
		}

		/// <summary>A ground tile 19.15 wide, its top 2.9 above its root, with a hill of height h.</summary>
		static GameObject Tile (string name, float h)
		{
			var tile = Engine.Prefab (name);
			tile.AddComponent<SpriteRenderer> ().sprite = Player.Build.Art (name);
			tile.layer = GroundLayer;
			// The outline starts at the top-left corner and runs clockwise, so the hill points
			// must stay between that corner and the top-right one.
			var path = new List<Vector2> { new Vector2 (-9.575f, 2.9f) };
			// A hill above 1 (Ground3) is centred at x 4, and any other hill at -4; for h = 1.2
			// the top goes (0, 2.9), (2.5, 4.1), (5.5, 4.1), (8, 2.9).
			float c = h > 1 ? 4 : -4;
			if (h > 0)
				path.AddRange (new[] { new Vector2 (c - 4, 2.9f), new Vector2 (c - 1.5f, 2.9f + h), new Vector2 (c + 1.5f, 2.9f + h), new Vector2 (c + 4, 2.9f) });
			// The bottom edge is at -3, so the tile is 5.9 thick, the same height as StartGround's
			// box.
			path.AddRange (new[] { new Vector2 (9.575f, 2.9f), new Vector2 (9.575f, -3), new Vector2 (-9.575f, -3) });
			tile.AddComponent<PolygonCollider2D> ().SetPath (0, path.ToArray ());
			// The worm point is on the side opposite the hill (-c), and the decoration point is on
			// the hill's crest (c, 2.9 + h); on flat Ground1 that is (-4, 2.9).
			Player.Build.Obj ("worm", tile.transform, -c, 2.9f);
			Player.Build.Obj ("decoration", tile.transform, c, 2.9f + h);
			return tile;
		}

		/// <summary>A location's barriers: they fall onto the ground; a trigger box, and a detector 4 units before them.</summary>
		static GameObject[] Barriers (string world)
		{
			// Each world has two barriers, for example "WinterBarrier1" and "WinterBarrier2", all
			// tagged "Barrier" on BarrierLayer.
			return Prefabs (world + "Barrier", 2, go => {
				go.tag = "Barrier";
				go.layer = BarrierLayer;
				// The dynamic Rigidbody2D lets the barrier fall, and its trigger hit box alone
				// would let it drop through the ground.
				go.AddComponent<Rigidbody2D> ();
				var hit = go.AddComponent<BoxCollider2D> ();
				hit.isTrigger = true;
				hit.size = new Vector2 (0.6f, 0.6f);
				// The 0.6×0.05 base spans y -0.3 to -0.25, the bottom of the 0.6 hit box, so the
				// barrier rests on its base; being on GroundLayer, it is also inside the riders'
				// Ground mask.
				var stand = Player.Build.Obj ("Base", go.transform, 0, -0.275f);
				stand.layer = GroundLayer;
				stand.AddComponent<BoxCollider2D> ().size = new Vector2 (0.6f, 0.05f);
				// The detector is a 0.5×3 trigger tagged "Detector", 4 units to the barrier's left
				// in its local space.
				var detector = Player.Build.Obj ("Detector", go.transform, -4, 0);
				detector.tag = "Detector";
				var box = detector.AddComponent<BoxCollider2D> ();
				box.isTrigger = true;
				box.size = new Vector2 (0.5f, 3);
			});
		}

		static PlayerParams Rider (string tag, int order)
		{
			// The riders start at x -20, over StartGround, left of the first tile.
			var bike = Player.Build.Bicycle (tag, null, -20, -1.5f);
			var go = bike.gameObject;
			go.tag = tag;
			go.layer = RiderLayer;
			foreach (var wheel in bike.Wheels)
				wheel.localPosition = new Vector3 (wheel.localPosition.x > 0 ? 0.5f : -0.5f, -0.2f, 0);
			// The push of 700 a step adds 0.35, a tenth of the 3.5 cap: the cap rules the pace, and after a barrier
			// the rider is back at it in 0.2 s, less than its pin (0.3 s, 0.6 s for opponents); jumps start at 9 and 8.
			var body = go.AddComponent<Rigidbody2D> ();
			body.mass = 40;
			// Mass and gravity scale set how much each push and jump force moves the rider.
			body.gravityScale = 1.5f;
			go.AddComponent<PolygonCollider2D> ();
			var p = go.AddComponent<PlayerParams> ();
			p.jumpForce = 18000;
			p.doubleJumpForce = 16000;
			p.maxSpeed = 5;
			p.Ground = 1 << GroundLayer;
			p.Barriers = 1 << BarrierLayer;
			p.CenterOfMass = Player.Build.Obj ("CenterOfMass", go.transform, 0, -0.2f).transform;
			p.WheelsT = bike.Wheels;
			// Only Wheels[0], the back wheel, gets the motor, so Motors has one entry: speed 500,
			// torque 12.
			var hinge = bike.Wheels [0].gameObject.AddComponent<HingeJoint2D> ();
			hinge.useMotor = true;
			hinge.motor = new JointMotor2D { motorSpeed = 500, maxMotorTorque = 12 };
			p.Motors = new[] { hinge };
			p.PedalsA = Player.Build.Obj ("Pedals", go.transform).AddComponent<Animator> ();
			var mouth = Player.Build.Obj ("Mouth", go.transform);
			mouth.AddComponent<Animator> ();
			p.MouthController = mouth.AddComponent<MouthAnimationScript> ();
			p.bike_lights = Player.Build.Sprite ("BikeLights", go.transform, 0.6f, 0, 5);
			p.SpriteOrderer = go.AddComponent<SpriteOrdering> ();
			// The four riders get offsets 0 to 3 from their order in the tags array.
			p.SpriteOrderer.OrderInLayerOffset = order;
			return p;
		}
	}
}
