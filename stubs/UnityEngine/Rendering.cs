// Stand-in for Unity's Renderer, MeshRenderer, Material, MaterialPropertyBlock, Shader and Texture,
// written for this project (not Unity's code). Nothing is drawn: colours and values are stored.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		/// <summary>A stable id per property name.</summary>
		public static int PropertyToID(string name)
		{
			lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; }
		}
		/// <summary>
		/// Always returns a new Shader with that name, even for a name no shader has. Unity's
		/// Shader.Find returns null when no shader is found.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { }

	/// <summary>Property values by Shader.PropertyToID id.</summary>
	public class MaterialPropertyBlock
	{
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

		public void Clear() { colors.Clear(); floats.Clear(); }
		public void SetColor(int id, Color c) => colors[id] = c;
		public void SetColor(string name, Color c) => SetColor(Shader.PropertyToID(name), c);
		public void AddColor(int id, Color c) => SetColor(id, c);
		public void AddColor(string name, Color c) => SetColor(name, c);
		public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : default;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public void SetFloat(int id, float f) => floats[id] = f;
		public void SetFloat(string name, float f) => SetFloat(Shader.PropertyToID(name), f);
		public float GetFloat(int id) => floats.TryGetValue(id, out var f) ? f : 0f;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

		internal void CopyTo(MaterialPropertyBlock d)
		{
			d.Clear();
			foreach (var kv in colors) d.colors[kv.Key] = kv.Value;
			foreach (var kv in floats) d.floats[kv.Key] = kv.Value;
		}
	}

	public class Material : Object
	{
		internal readonly MaterialPropertyBlock values = new MaterialPropertyBlock();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; color = Color.white; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			source.values.CopyTo(values);
			foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
		}
		internal Material() : this((Shader)null) { }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		public void SetColor(string name, Color c) => values.SetColor(name, c);
		public void SetColor(int id, Color c) => values.SetColor(id, c);
		public Color GetColor(string name) => values.GetColor(name);
		public Color GetColor(int id) => values.GetColor(id);
		public void SetFloat(string name, float f) => values.SetFloat(name, f);
		public void SetFloat(int id, float f) => values.SetFloat(id, f);
		public float GetFloat(string name) => values.GetFloat(name);
		public void SetTexture(string name, Texture t) => textures[name] = t;
		public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool instanced;
		[NonSerialized] MaterialPropertyBlock block;

		/// <summary>This renderer's own copy of its material, made on first use (as Unity does).</summary>
		public Material material
		{
			get
			{
				if (!instanced)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material();
					instanced = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null) { block = null; return; }
			block = block ?? new MaterialPropertyBlock();
			properties.CopyTo(block);
		}
	}

	public class MeshRenderer : Renderer { }
}
