// Stand-ins for UnityEngine.Canvas, CanvasGroup, RenderMode and GUIUtility: settings that UI code reads back; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	/// <summary>A UIBehaviour here (a Behaviour in Unity) so that on Awake it gets its RectTransform, as a canvas has.</summary>
	public sealed class Canvas : EventSystems.UIBehaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public int sortingOrder { get; set; }
	}

	/// <summary>Its interactable and blocksRaycasts apply to the Selectables and Graphics below it; alpha is held.</summary>
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;

		public bool interactable { get; set; } = true;

		public bool blocksRaycasts { get; set; } = true;
	}

	public static class GUIUtility
	{
		/// <summary>The clipboard; on this machine it is a value of this program.</summary>
		public static string systemCopyBuffer { get; set; } = "";
	}
}
