// Stand-in for the Unity engine (UnityEngine): renderers, materials, sprites, textures, lights and text meshes (data only, no drawing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Holds renderer, material, sprite and texture data without drawing; reading materials swaps
	/// in per-renderer copies.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		internal Material[] m_Materials = { new Material() };
		[NonSerialized] HashSet<Material> m_Own = new HashSet<Material>();

		// Reading materials gives this renderer its own copies, as Unity does.
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
				{
					var m = m_Materials[i];
					if (m == null || m_Own.Contains(m)) continue;
					m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
					m_Own.Add(m_Materials[i]);
				}
				return (Material[])m_Materials.Clone();
			}
			set => m_Materials = (Material[])value.Clone();
		}
		public Material material
		{
			get => materials.FirstOrDefault();
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, Color> m_Colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
		public Texture mainTexture;

		public Material() { }
		public Material(Material source)
		{
			m_Name = source.m_Name;
			mainTexture = source.mainTexture;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0;
		public void SetFloat(string name, float value) => m_Floats[name] = value;
		public Color GetColor(string name) => m_Colors.TryGetValue(name, out var v) ? v : Color.clear;
		public void SetColor(string name, Color value) => m_Colors[name] = value;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[width * height]; }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(m_Pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}
		/// <summary>
		/// Takes an array of any length without a check, unlike Unity, which requires width times
		/// height colours.
		/// </summary>
		public void SetPixels(Color[] colors) => m_Pixels = (Color[])colors.Clone();
		/// <summary>
		/// Does nothing here; Unity uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public Vector2 pivot;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name, texture = texture, rect = rect, pivot = pivot };
	}

	public class Light : Behaviour
	{
		public float intensity = 1;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}
}
