// Stands in for Unity's UnityEngine.Material: a shader with its colour and texture settings, kept
// and handed back; SetPass draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		/// <summary>
		/// A copy of another material's shader and settings.
		/// </summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Shader shader { get; set; }

		/// <summary>
		/// The "_Color" setting (white until set).
		/// </summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>
		/// The "_MainTex" setting.
		/// </summary>
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			return _colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			return _textures.TryGetValue(propertyName, out Texture t) ? t : null;
		}

		/// <summary>
		/// Would make the material current for GL drawing; there is nothing to draw to.
		/// </summary>
		public bool SetPass(int pass)
		{
			return true;
		}
	}
}
