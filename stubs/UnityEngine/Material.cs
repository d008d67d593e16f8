// Stand-in for the Unity engine: Material, the shader and property values a renderer draws with (kept, not drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		/// <summary>The renderer this material is the own copy of, if any (see Renderer.material).</summary>
		internal Renderer owner;

		public Shader shader;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }

		/// <summary>White when the colour was never set, as a shader's tint defaults to.</summary>
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		/// <summary>A copy of this material for the given renderer alone, named as Unity names instances.</summary>
		internal Material InstanceFor(Renderer renderer)
		{
			Material m = new Material { name = name + " (Instance)", shader = shader, owner = renderer };
			m.colors = new Dictionary<string, Color>(colors);
			m.floats = new Dictionary<string, float>(floats);
			m.textures = new Dictionary<string, Texture>(textures);
			m.offsets = new Dictionary<string, Vector2>(offsets);
			m.scales = new Dictionary<string, Vector2>(scales);
			return m;
		}
	}
}
