// Stand-in for Next-Gen Soft-Shadows' directional light component: holds its shadow resolution setting.
using UnityEngine;

namespace PI.NGSS
{
	public class NGSS_Directional : MonoBehaviour
	{
		public enum ShadowMapResolution { UseQualitySettings, VeryLow }

		public ShadowMapResolution NGSS_SHADOWS_RESOLUTION = ShadowMapResolution.UseQualitySettings;
	}
}
