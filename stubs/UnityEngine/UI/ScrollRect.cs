// Stand-in for UnityEngine.UI.ScrollRect: dragging and scrolling move its content; velocity is the content's movement per second in the last frame.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// In this stub dragging and scrolling move the content without bounds, inertia or scrollbar
	/// updates, unlike Unity, which by default pulls content back within its viewport and coasts
	/// after drags.
	/// </summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		[NonSerialized] bool m_Dragging, m_HasPrevious;
		[NonSerialized] Vector2 m_PointerStart, m_ContentStart, m_Previous;

		public RectTransform content { get; set; }

		public bool horizontal { get; set; } = true;

		public bool vertical { get; set; } = true;

		public Scrollbar verticalScrollbar { get; set; }

		[field: NonSerialized] public Vector2 velocity { get; set; }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !isActiveAndEnabled || content == null) return;
			m_Dragging = true;
			m_PointerStart = eventData.position;
			m_ContentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Dragging && content != null) MoveTo(m_ContentStart + (eventData.position - m_PointerStart));
		}

		public virtual void OnEndDrag(PointerEventData eventData) => m_Dragging = false;

		public virtual void OnScroll(PointerEventData eventData)
		{
			if (!isActiveAndEnabled || content == null) return;
			Vector2 delta = eventData.scrollDelta;
			MoveTo(content.anchoredPosition + new Vector2(delta.x, -delta.y));
		}

		void MoveTo(Vector2 position)
		{
			Vector2 now = content.anchoredPosition;
			content.anchoredPosition = new Vector2(horizontal ? position.x : now.x, vertical ? position.y : now.y);
		}

		void LateUpdate()
		{
			if (content == null) return;
			Vector2 now = content.anchoredPosition;
			velocity = m_HasPrevious && Time.unscaledDeltaTime > 0f ? (now - m_Previous) / Time.unscaledDeltaTime : Vector2.zero;
			m_Previous = now;
			m_HasPrevious = true;
		}
	}
}
