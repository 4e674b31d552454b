// Stand-in for Highlight Plus: a highlight effect that holds its state and the profile it loaded; draws nothing.
using UnityEngine;

namespace HighlightPlus
{
	public class HighlightProfile : ScriptableObject
	{
		public Color outlineColor = Color.white;
	}

	public class HighlightEffect : MonoBehaviour
	{
		public bool highlighted;
		public Color outlineColor = Color.white;
		public HighlightProfile profile;

		public void ProfileLoad(HighlightProfile profile)
		{
			if (profile == null) return;
			this.profile = profile;
			outlineColor = profile.outlineColor;
		}
	}
}
