// Helpers the scene builders share: objects, placeholder sprites (the art is missing), tappable buttons.
using System;
using UnityEngine;
using Spine.Unity;

namespace Player
{
	/// <summary>A UI button as the scene wires it: a tap on its collider calls what the scene would call.</summary>
	public class TapButton : MonoBehaviour
	{
		public Action onClick;

		void OnMouseUpAsButton ()
		{
			onClick ();
		}
	}

	public static class Build
	{
		public static GameObject Obj (string name, Transform parent = null, float x = 0, float y = 0)
		{
			var go = new GameObject (name);
			if (parent != null)
				go.transform.SetParent (parent);
			go.transform.localPosition = new Vector3 (x, y, 0);
			return go;
		}

		/// <summary>A blank placeholder sprite.</summary>
		public static UnityEngine.Sprite Art (string name)
		{
			var texture = new Texture2D (1, 1) { name = name };
			return UnityEngine.Sprite.Create (texture, new Rect (0, 0, 1, 1), new Vector2 (0.5f, 0.5f));
		}

		public static UnityEngine.Sprite[] Arts (string name, int count)
		{
			var sprites = new UnityEngine.Sprite[count];
			for (int i = 0; i < count; i++)
				sprites [i] = Art (name + (i + 1));
			return sprites;
		}

		public static SpriteRenderer Sprite (string name, Transform parent = null, float x = 0, float y = 0, int order = 0)
		{
			var renderer = Obj (name, parent, x, y).AddComponent<SpriteRenderer> ();
			renderer.sprite = Art (name);
			renderer.sortingOrder = order;
			return renderer;
		}

		/// <summary>A sprite with a box collider, so taps reach its OnMouseDown/OnMouseUpAsButton.</summary>
		public static GameObject Tappable (string name, Transform parent, float x, float y, float w = 1, float h = 1, int order = 10)
		{
			var go = Sprite (name, parent, x, y, order).gameObject;
			go.AddComponent<BoxCollider2D> ().size = new Vector2 (w, h);
			return go;
		}

		public static GameObject Button (string name, Transform parent, float x, float y, Action onClick, float w = 1, float h = 1)
		{
			var go = Tappable (name, parent, x, y, w, h, 100);
			go.AddComponent<TapButton> ().onClick = onClick;
			return go;
		}

		public static Camera Camera (float x, float y, float size = 5)
		{
			var go = Obj ("Main Camera", null, x, y);
			go.tag = "MainCamera";
			go.transform.position = new Vector3 (x, y, -10);
			var camera = go.AddComponent<Camera> ();
			camera.orthographicSize = size;
			return camera;
		}

		/// <summary>A skeleton with placeholder data: animations last 1 s unless `durations` names them.</summary>
		public static SkeletonAnimation Skeleton (string name, Transform parent = null, float x = 0, float y = 0, SkeletonDataAsset data = null)
		{
			var skeleton = Obj (name, parent, x, y).AddComponent<SkeletonAnimation> ();
			skeleton.skeletonDataAsset = data;
			return skeleton;
		}

		static readonly string[] BicycleParts = { "Bicycle", "Rider", "Wheel", "FrontPedal", "BackPedal", "LeftHand", "LeftLeg", "RightLeg" };

		/// <summary>A rider on a bicycle: BicycleScript over its eight Spine parts, each with its mesh
		/// material (named by the part, as the art's textures are), and the colour slots the code names.</summary>
		public static BicycleScript Bicycle (string name, Transform parent = null, float x = 0, float y = 0)
		{
			var go = Obj (name, parent, x, y);
			foreach (string part in BicycleParts) {
				var data = new SkeletonDataAsset ();
				if (part == "Bicycle")
					data.slotNames.AddRange (new[] { "body color", "cepka color" });
				else if (part == "Wheel")
					data.slotNames.AddRange (new[] { "nakladka color", "koleso per color", "koleso zad color" });
				else if (part == "Rider")
					data.slotNames.AddRange (new[] { "body", "head" });
				var skeleton = Skeleton (part, go.transform, 0, 0, data);
				var material = new Material { name = part, mainTexture = new Texture2D (1, 1) { name = part } };
				skeleton.gameObject.AddComponent<MeshRenderer> ().material = material;
			}
			var bicycle = go.AddComponent<BicycleScript> ();
			bicycle.Wheels = new[] { Obj ("BackWheel", go.transform, -0.8f, -0.5f).transform, Obj ("FrontWheel", go.transform, 0.8f, -0.5f).transform };
			return bicycle;
		}
	}
}
