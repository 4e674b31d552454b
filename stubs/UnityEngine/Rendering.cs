// Stand-in for Unity's renderers and their assets (Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, Material, Texture, Sprite, Mesh, MeshFilter, LODGroup): they hold their settings and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Sprite : Object { }

	public sealed class Mesh : Object { }

	public class Material : Object
	{
		[NonSerialized] readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		internal Material() { }

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, Color> pair in source.m_Colors) m_Colors[pair.Key] = pair.Value;
		}

		public Texture mainTexture { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value) => m_Colors[name] = value;

		/// <summary>
		/// This stub has no shader, so a colour that was never set reads back as white for _Color
		/// and as all zeros for any other name. In Unity, an unset property takes the default that
		/// the material's shader gives it.
		/// </summary>
		public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : (name == "_Color" ? Color.white : default);
	}

	/// <summary>Like Unity, `material`/`materials` first give this renderer its own copies of its shared materials (a renderer with none gets one blank material).</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool allowOcclusionWhenDynamic = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[NonSerialized] bool m_Instanced;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = (Material[])value.Clone();
				m_Instanced = false;
			}
		}

		public Material material
		{
			get { return materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					m_Instanced = true;
					if (m_Materials.Length == 0) m_Materials = new[] { new Material { name = "Default-Material" } };
					for (int i = 0; i < m_Materials.Length; i++)
					{
						if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
					}
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public bool updateWhenOffscreen;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class LODGroup : Component
	{
		static LODGroup() => Engine.OnReset += () => crossFadeAnimationDuration = 0.5f;

		public static float crossFadeAnimationDuration { get; set; } = 0.5f;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
