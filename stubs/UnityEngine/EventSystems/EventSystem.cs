// Stand-in for UnityEngine.EventSystems: the event system (taps come from the host, see Host), pointer data and handlers.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	/// <summary>While disabled, the host's taps are refused, as Unity drops input then.</summary>
	public class EventSystem : UIBehaviour
	{
		private static EventSystem _current;
		/// <summary>Whether the host's last pointer action was on a UI object (a tap by path is).</summary>
		internal static bool pointerOverUI;

		/// <summary>The scene's event system; one is made when the scene has none.</summary>
		public static EventSystem current
		{
			get
			{
				if (_current == null) _current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
				return _current;
			}
		}

		internal static bool blocked { get { return _current != null && !_current.enabled; } }

		protected void OnEnable() { _current = this; }

		public bool IsPointerOverGameObject() { return pointerOverUI; }
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public InputButton button;
		public Vector2 position;
		public GameObject pointerPress;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}
}
