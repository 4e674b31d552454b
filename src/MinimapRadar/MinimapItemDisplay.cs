/*
 * Minimap icon component that caches its Image and RectTransform on Awake through the overridable
 * CustomAwake. mCurLinkedItem names the item currently using it; SetupDisplay sets it and
 * RemoveDisplay clears it when the icon is pooled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MinimapRadar
{
	public class MinimapItemDisplay : MonoBehaviour 
	{
		public MinimapItem							mCurLinkedItem;
		
		// 이 아이콘에 적용되는 이미지.
		protected Image 							mImg;
		// 이 아이콘의 트랜스폼.
		protected RectTransform						mRectTransform;
		public RectTransform						rectTrans 	{ get { return mRectTransform; } }

		public Image 								img			{ get { return mImg; } }

		protected virtual void CustomAwake()
		{
			mImg 				= GetComponent<Image>();
			mRectTransform 		= GetComponent<RectTransform>();
		}

		// << 이 클래스 초기화
		void Awake()
		{
			CustomAwake();
		}
	}
}
