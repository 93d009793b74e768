// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, InputField, Scrollbar, ScrollRect): the host's taps and typing reach them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;
		public Graphic targetGraphic;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return targetGraphic as Image; } }
		/// <summary>
		/// Returns only the flag here, whereas Unity also requires that no parent CanvasGroup
		/// blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] private bool m_IsOn;
		[SerializeField] private ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (value && m_Group != null && m_Group.isActiveAndEnabled)
					foreach (var t in m_Group.toggles.Where(t => t != this && t.isOn)) t.isOn = false;
				onValueChanged.Invoke(value);
			}
		}

		public ToggleGroup group
		{
			get { return m_Group; }
			set { if (m_Group != null) m_Group.toggles.Remove(this); m_Group = value; if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this); }
		}

		protected void Awake() { if (m_Group != null && !m_Group.toggles.Contains(this)) m_Group.toggles.Add(this); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			if (m_IsOn && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff;
		[NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[SerializeField] private string m_Text = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
		}

		/// <summary>
		/// Empty here; in Unity it focuses the field and, on touch devices, opens the keyboard.
		/// </summary>
		public void ActivateInputField() { }
	}

	public class Scrollbar : Selectable
	{
		/// <summary>
		/// Plain fields here: unlike Unity, value and size are not clamped to 0 to 1 and no change
		/// event fires.
		/// </summary>
		public float value;
		public float size = 0.2f;
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public RectTransform viewport;
		public Scrollbar horizontalScrollbar;
		public float horizontalNormalizedPosition;
	}
}
