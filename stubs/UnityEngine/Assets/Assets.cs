// Stand-in for Unity's asset classes (art, sound, text): blank placeholders that keep what is set on them.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Textures hold only a size, materials named colors and textures, text assets UTF-8 bytes.
	/// </summary>
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Takes the size from a PNG header; the pixels are not kept.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		/// <summary>
		/// Rect and pivot are dropped here; Unity's sprite keeps them as its rect and pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture != null ? texture.name : "" }; }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		internal Material() { }
		public Material(Material source)
		{
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { Color c; return _colors.TryGetValue(name, out c) ? c : Color.white; }
		public void SetTexture(string name, Texture value) { _textures[name] = value; }
	}

	public sealed class AudioClip : Object { }

	public class TextAsset : Object
	{
		private readonly byte[] _bytes;
		internal TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
	}
}
