// Stand-in for UnityEngine.UI's Graphic, Image, RawImage and Text: what a UI graphic shows is held (color, sprite, fill, texture); nothing is drawn.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		public bool raycastTarget { get; set; } = true;

		public RectTransform rectTransform => (RectTransform)gameObject.AddComponent(typeof(RectTransform));

		/// <summary>The nearest Canvas at or above this graphic.</summary>
		public Canvas canvas => GetComponentsInParent<Canvas>(true).FirstOrDefault();

		internal bool BlocksRaycasts() => raycastTarget && GetComponentsInParent<CanvasGroup>(true).All(g => !g.enabled || g.blocksRaycasts);
	}

	public class Image : Graphic
	{
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic { }
}
