/*
 * Marks the object the minimap centres on. Enabling it stores it as the radar's single centre item
 * rather than adding it to the item list. Disabling it clears that slot only if the slot still
 * holds it. Its icon is pinned to the container origin.
 */
using UnityEngine;

namespace MinimapRadar
{
	public class MRPlayer : MinimapItem
	{
		// 플레이어의 시야 범위
		public float						mVisionAngleDegree = 45f;
		public bool							mUseVisionAngleDisplay = false;

		protected override void CustomOnEnable()
		{
			MinimapRadar.RegisterCenterItem(this);
		}
		
		// << 비활성화되면 행할 과정
		protected override void CustomOnDisable()
		{
			MinimapRadar.UnregisterCenterItem(this);
		}

		public override void SetupDisplay(MinimapItemDisplay display, MinimapRadar minimap)
		{
			base.SetupDisplay(display, minimap);
			mDisplayItem.rectTrans.anchoredPosition = Vector2.zero;
			mDisplayItem.rectTrans.localPosition = Vector3.zero;
		}

	}
}
