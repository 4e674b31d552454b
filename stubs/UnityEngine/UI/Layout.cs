// Stand-in for UnityEngine.UI's layout and canvas helpers (LayoutElement, ContentSizeFitter, LayoutRebuilder, CanvasScaler) and GraphicRaycaster.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout { get; set; }
	}

	public class ContentSizeFitter : UIBehaviour { }

	/// <summary>No automatic layout runs here: sizes and positions stay as set.</summary>
	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	/// <summary>Finds the Graphics of its Canvas whose rectangle holds the pointer's position (taken in the canvas' world space);
	/// on a world-space canvas, those that the ray from its camera through the pointer meets.</summary>
	public class GraphicRaycaster : UIBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isActiveAndEnabled) return;
			Camera camera = canvas.renderMode == RenderMode.WorldSpace ? canvas.worldCamera : null;
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			var hits = new List<RaycastResult>();
			for (int i = 0; i < graphics.Length; i++)
			{
				Graphic g = graphics[i];
				if (!g.enabled || g.canvas != canvas || !g.BlocksRaycasts()) continue;
				Vector3 at = new Vector3(eventData.position.x, eventData.position.y, g.transform.position.z);
				if (camera != null ? !Meets(camera, eventData.position, g.rectTransform, out at) : !g.rectTransform.Contains(eventData.position)) continue;
				hits.Add(new RaycastResult { gameObject = g.gameObject, worldPosition = at, sortingOrder = canvas.sortingOrder, depth = i });
			}
			resultAppendList.AddRange(hits.OrderByDescending(h => h.depth));
		}

		/// <summary>Where the camera's ray through the screen point meets the rectangle's plane, if that point lies in the rectangle.</summary>
		static bool Meets(Camera camera, Vector2 screenPoint, RectTransform rect, out Vector3 at)
		{
			Ray view = camera.ScreenPointToRay(screenPoint);
			Vector3 from = view.origin, ray = view.direction, normal = rect.forward;
			float along = Vector3.Dot(ray, normal);
			at = Vector3.zero;
			if (Mathf.Abs(along) < 1e-6f) return false;
			float t = Vector3.Dot(rect.position - from, normal) / along;
			at = from + ray * t;
			return t > 0f && rect.Holds(rect.InverseTransformPoint(at));
		}
	}
}
