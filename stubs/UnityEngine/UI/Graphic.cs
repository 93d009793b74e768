// Stand-in for UnityEngine.UI graphics (Graphic, Text, Image, RawImage) and Canvas: they keep their state, and the screen print shows it.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	/// <summary>Draws nothing, so a fade changes nothing on the printed screen.</summary>
	public sealed class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
	}

	public sealed class Canvas : Behaviour
	{
		/// <summary>
		/// Does nothing here, whereas Unity recalculates layout and geometry of every canvas.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		public bool raycastTarget = true;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] private string m_Text = "";
		public int fontSize = 14;
		public TextAnchor alignment;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		[System.NonSerialized] private Sprite _override;
		public Sprite overrideSprite { get { return _override != null ? _override : sprite; } set { _override = value; } }
		/// <summary>
		/// A plain field here: unlike Unity, values outside 0 to 1 are not clamped.
		/// </summary>
		public float fillAmount = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
		public Texture mainTexture { get { return texture; } }
	}
}
