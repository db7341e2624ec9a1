// The Garage scene as the editor lays it out: the turning stand of six bicycles (stand i holds bike i and
// the puzzle of bike i, which GarageController reaches as m_Bicycles[i - 1]), platforms, the colour panel, buttons.
using UnityEngine;

namespace Player
{
	public static class GarageScene
	{
		public static void Build ()
		{
			Player.Build.Camera (0, 0);
			Player.Build.Sprite ("Background", null, 0, 0, -100);
			var garage = Player.Build.Obj ("Garage").AddComponent<GarageController> ();
			var sphere = Player.Build.Obj ("Sphere", null, 0, 0.5f).AddComponent<SphereScript> ();
			sphere.m_ParticleSystem = Player.Build.Obj ("Particles", sphere.transform, 0, -1).AddComponent<ParticleSystem> ();
			var stands = new Bicycle[6];
			garage.m_BicyleScripts = new BicycleScript[6];
			garage.m_Bicycles = new Bicycle[6];
			for (int i = 0; i < 6; i++) {
				// Angle a steps by π/3 (60°), so the six stands sit evenly on a circle of radius 5
				// in the x-z plane: stand 1 at (0, 0, -5) faces the camera at z -10, and stand 4
				// at (0, 0, 5) is farthest from it.
				double a = i * System.Math.PI / 3;
				var stand = Player.Build.Obj ("Stand" + (i + 1), sphere.transform);
				stand.transform.localPosition = new Vector3 ((float)(5 * System.Math.Sin (a)), 0, (float)(-5 * System.Math.Cos (a)));
				stands [i] = stand.AddComponent<Bicycle> ();
				garage.m_BicyleScripts [i] = Player.Build.Bicycle ("Bike" + (i + 1), stand.transform);
				// Only the first bike starts visible.
				garage.m_BicyleScripts [i].gameObject.SetActive (i == 0);
				var full = Player.Build.Sprite ("full", stand.transform, 0, 0, 1).gameObject;
				// BicycleFullPazl needs at least six entries; Boot fills it with six.
				full.GetComponent<SpriteRenderer> ().sprite = DataScript.Instance.BicycleFullPazl [i];
				var parts = Player.Build.Obj ("parts", stand.transform);
				for (int p = 0; p < 6; p++) {
					var part = Player.Build.Sprite ("Part" + (p + 1), parts.transform, p - 2.5f, 0, 2);
					// Index i * 6 + p runs from 0 for stand 1 to 35 for stand 6, the 36 puzzle
					// sprites Boot builds.
					part.sprite = DataScript.Instance.m_ListOfBicyclePazls [i * 6 + p];
					part.gameObject.SetActive (false);
				}
				// Stand 1 shows neither the full puzzle nor its parts; stands 2 to 6 show both
				// containers, though each part inside starts hidden.
				full.SetActive (i > 0);
				parts.SetActive (i > 0);
				// (i + 5) % 6 shifts the order by one: stand 1 goes to m_Bicycles[5], stand 2 to
				// m_Bicycles[0], and so on.
				garage.m_Bicycles [(i + 5) % 6] = stands [i];
			}
			sphere.m_Bicycles = stands;

			var platforms = Player.Build.Obj ("Platforms", null, 0, -3.5f).transform;
			garage.m_LeftPosition = Player.Build.Obj ("LeftPosition", platforms, -6).transform;
			garage.m_RightPosition = Player.Build.Obj ("RightPosition", platforms, 6).transform;
			garage.m_Platforms = new GameObject[6];
			for (int i = 0; i < 6; i++)
				garage.m_Platforms [i] = Player.Build.Sprite ("Platform" + (i + 1), platforms, i == 0 ? 0 : 6, 0, -10).gameObject;

			garage.m_ColorPanel = Player.Build.Obj ("ColorPanel", null, 0, 6.7f);
			garage.m_ColorCups = new SpriteRenderer[6];
			for (int i = 0; i < 6; i++) {
				// The loop variable is copied so that each colour button's lambda keeps its own
				// index instead of the final value of i.
				int index = i;
				garage.m_ColorCups [i] = Player.Build.Button ("Color" + (i + 1), garage.m_ColorPanel.transform, 2 * i - 5, 0, () => garage.ChangeColor (index)).GetComponent<SpriteRenderer> ();
			}
			garage.m_ColorButton = Player.Build.Button ("ColorButton", null, -7.5f, 3.5f, garage.ViewColorPanel);
			garage.PlayButton = Player.Build.Button ("Play", null, 7.5f, -3.5f, garage.Play, 2, 1).transform;
			// Each arrow turns the stand, then slides the platforms as long as the turn (one second).
			Player.Build.Button ("ArrowLeft", null, -6, -3.5f, () => { SphereScript.instance.ToLeft (true); garage.ToLeft (1f); });
			// Both arrows call the sphere's turn with true before the garage's own slide of one
			// second.
			Player.Build.Button ("ArrowRight", null, 6, -3.5f, () => { SphereScript.instance.ToRight (true); garage.ToRight (1f); });
		}
	}
}
