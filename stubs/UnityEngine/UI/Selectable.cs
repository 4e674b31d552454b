// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, Slider, Scrollbar and Dropdown: they hold their values and raise their events when a value changes.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// In this stub setting a Scrollbar value raises no event, unlike Unity, whose Scrollbar
	/// invokes onValueChanged; Dropdown.Show only marks the list open, building no options and
	/// ignoring interactable, and nothing closes it; IsInteractable checks every CanvasGroup above,
	/// where Unity stops at one that ignores parent groups.
	/// </summary>
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		/// <summary>Interactable, and no enabled CanvasGroup above it forbids it.</summary>
		internal bool IsInteractable() => interactable && GetComponentsInParent<CanvasGroup>(true).All(g => !g.enabled || g.interactable);

		internal bool Clicked(PointerEventData eventData) => eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && IsInteractable();

		/// <summary>Only the look of the selection changes (nothing is drawn).</summary>
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (Clicked(eventData)) onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn = true;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public void SetIsOnWithoutNotify(bool value) => m_IsOn = value;

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (Clicked(eventData)) isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }

		public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, true); } }

		/// <summary>Kept within minValue..maxValue (rounded when wholeNumbers); onValueChanged is raised when it changes.</summary>
		public float value { get { return m_Value; } set { Set(value, true); } }

		public void SetValueWithoutNotify(float input) => Set(input, false);

		void Set(float input, bool notify)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_WholeNumbers) v = Mathf.Round(v);
			if (v == m_Value) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

		[SerializeField] float m_Value;

		public Direction direction { get; set; }

		/// <summary>Kept within 0..1.</summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
	}

	public class Dropdown : Selectable
	{
		[NonSerialized] bool m_Expanded;

		/// <summary>Whether the list of options is open.</summary>
		public bool IsExpanded => m_Expanded;

		public void Show() => m_Expanded = true;
	}
}
