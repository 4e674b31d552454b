// Stand-in for Kronnect Beautify for the post-processing stack: a profile's effect settings (only bloom intensity is used); draws nothing.
using UnityEngine.Rendering.PostProcessing;

namespace BeautifyForPPS
{
	public sealed class Beautify : PostProcessEffectSettings
	{
		public FloatParameter bloomIntensity = new FloatParameter();
	}
}
