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

	/// <summary>Finds the Graphics of its Canvas whose rectangle holds the pointer's position (taken in the canvas' world space).</summary>
	public class GraphicRaycaster : UIBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isActiveAndEnabled) return;
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			var hits = new List<RaycastResult>();
			for (int i = 0; i < graphics.Length; i++)
			{
				Graphic g = graphics[i];
				if (!g.enabled || g.canvas != canvas || !g.BlocksRaycasts() || !g.rectTransform.Contains(eventData.position)) continue;
				Vector3 at = new Vector3(eventData.position.x, eventData.position.y, g.transform.position.z);
				hits.Add(new RaycastResult { gameObject = g.gameObject, worldPosition = at, sortingOrder = canvas.sortingOrder, depth = i });
			}
			resultAppendList.AddRange(hits.OrderByDescending(h => h.depth));
		}
	}
}
