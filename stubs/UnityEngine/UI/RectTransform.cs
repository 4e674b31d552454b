// Stand-in for UnityEngine.RectTransform and RectTransformUtility: a UI transform's anchors, pivot and size, and its rectangle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_AnchorMin; } set { Change(() => m_AnchorMin = value); } }

		public Vector2 anchorMax { get { return m_AnchorMax; } set { Change(() => m_AnchorMax = value); } }

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { Change(() => m_SizeDelta = value); } }

		public Vector2 pivot { get { return m_Pivot; } set { Change(() => m_Pivot = value); } }

		/// <summary>The pivot's position relative to the anchors' reference point in the parent rectangle.</summary>
		public Vector2 anchoredPosition
		{
			get { return (Vector2)m_LocalPosition - AnchorReference(); }
			set
			{
				Vector2 p = value + AnchorReference();
				m_LocalPosition = new Vector3(p.x, p.y, m_LocalPosition.z);
			}
		}

		/// <summary>The rectangle in local space: sizeDelta plus the anchors' share of the parent's size, placed around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 parent = m_Parent is RectTransform p ? Size(p.rect) : Vector2.zero;
				float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parent.x;
				float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parent.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		static Vector2 Size(Rect r) => new Vector2(r.width, r.height);

		Vector2 AnchorReference()
		{
			if (!(m_Parent is RectTransform p)) return Vector2.zero;
			Rect r = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}

		/// <summary>Changes the layout keeping the anchored positions of this and every RectTransform below it, as Unity does.</summary>
		void Change(Action set)
		{
			var kept = new List<(RectTransform, Vector2)>();
			Collect(this, kept);
			set();
			foreach ((RectTransform t, Vector2 position) in kept) t.anchoredPosition = position;
		}

		static void Collect(Transform t, List<(RectTransform, Vector2)> kept)
		{
			if (t is RectTransform rt) kept.Add((rt, rt.anchoredPosition));
			foreach (Transform child in t.m_Children) Collect(child, kept);
		}

		internal bool Contains(Vector2 screenPoint) => Holds(InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, position.z)));

		internal bool Holds(Vector3 local)
		{
			Rect r = rect;
			return local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height;
		}
	}

	/// <summary>Screen points are taken as world points of a screen-space canvas (the camera is not used).</summary>
	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}
}
