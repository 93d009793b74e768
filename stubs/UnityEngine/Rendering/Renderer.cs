// Stand-in for Unity's renderers, MeshFilter and TextMesh: they keep their materials, sprite and text and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public Material sharedMaterial;
		private Material _instance;

		/// <summary>As in Unity, the first read gives this renderer its own copy of the shared (or a default) material.</summary>
		public Material material
		{
			get
			{
				if (sharedMaterial == null) sharedMaterial = new Material { name = "Default-Material" };
				if (!ReferenceEquals(_instance, sharedMaterial)) _instance = sharedMaterial = new Material(sharedMaterial);
				return _instance;
			}
			set { sharedMaterial = _instance = value; }
		}

		public Material[] materials { get { var m = material; return m == null ? new Material[0] : new[] { m }; } }
	}

	public class SkinnedMeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class MeshFilter : Component { }

	public class TextMesh : Component
	{
		public string text;
	}
}
