// Stand-in for UnityEngine.EventSystems' EventSystem, UIBehaviour and event data: the current event system, the selection and UI raycasts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components; on Awake it gives its GameObject a RectTransform, as UI objects have.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() => gameObject.AddComponent<RectTransform>();
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		public bool sendNavigationEvents { get; set; } = true;

		[field: System.NonSerialized] public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable() => current = this;

		void OnDisable()
		{
			if (current == this) current = null;
		}

		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		/// <summary>Asks every enabled GraphicRaycaster; the topmost results come first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (GraphicRaycaster raycaster in FindObjectsOfType<GraphicRaycaster>())
			{
				if (raycaster.enabled) raycaster.Raycast(eventData, raycastResults);
			}
			List<RaycastResult> sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ToList();
			raycastResults.Clear();
			raycastResults.AddRange(sorted);
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }

		public bool used { get; private set; }

		public void Use() => used = true;

		public void Reset() => used = false;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }

		public Vector2 scrollDelta { get; set; }

		public InputButton button { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public Vector3 worldPosition;
		public int sortingOrder;
		public int depth;
	}
}
