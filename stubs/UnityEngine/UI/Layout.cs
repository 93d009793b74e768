// Stand-in for UnityEngine.UI layout components: they keep their settings and lay out nothing.
namespace UnityEngine.UI
{
	public class LayoutElement : UnityEngine.EventSystems.UIBehaviour
	{
		public float minWidth = -1f;
		public float preferredHeight = -1f;
	}

	public abstract class LayoutGroup : UnityEngine.EventSystems.UIBehaviour { public RectOffset padding = new RectOffset(); }
	public class RectOffset { public int left, right, top, bottom; }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class ContentSizeFitter : UnityEngine.EventSystems.UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode verticalFit;
	}

	public class AspectRatioFitter : UnityEngine.EventSystems.UIBehaviour
	{
		public float aspectRatio = 1f;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Empty here, whereas Unity recalculates the layout under the given root at once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
