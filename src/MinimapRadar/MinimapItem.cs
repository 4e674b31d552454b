using UnityEngine;

namespace MinimapRadar
{
	public class MinimapItem : MonoBehaviour 
	{
		// 이 아이템의 컬러.
		public Color								mColor = Color.green;
		// 아이템의 사이즈.
		public float 								mScaleRatio = 1f;
		// 이 아이템이 전진하는 방향을 향하도록 바라봅니다.
		public bool 								mOrientDisplay = true;

        public float mRotationOffset = 0;

        // 이 아이템을 미니맵에 보입니다.
        public bool 								mDisplayOnMap = true;
		// 이 아이템의 디스플레이 회전을 고정합니다.
		public bool 								mKeepRotation = false;
		// 이 아이템을 미니맵의 테두리에 고집합니다.
		public bool 								mStayOnMapBorder = false;
		// 테두리로부터 아이템이 숨는 위치를 설정합니다.
		public float								mDistanceHideFromBorder = 5f;							

		// 아이템이 사라질 때 알파 변화 여부
		public bool									mUseFadeoutAlpha = true;
		// 사라지기 시작하는 거리
		public float								mRatioStartFadeoutAlpha = 0.8f;							
		// AlphaAnimCurve - X: 위치 비율(0 ~ 1), Y: 알파 값
		public AnimationCurve						mFadeoutAlpha = new AnimationCurve(											// 알파 애니메이션 커브.
			new Keyframe(0, 1),			
			new Keyframe(1, 0)
		);
		
		// 아이템이 사라질 때 크기 변화 여부
		public bool									mUseFadeoutScale = true;
		// 사라질 때 커브의 시작 비율
		public float								mRatioStartFadeoutScale = 0.8f;							
		// ScaleAnimCurve - X: 위치 비율(0 ~ 1), Y: 크기 값
		public AnimationCurve						mFadeoutScale = new AnimationCurve(											// 크기 애니메이션 커브.
			new Keyframe(0,1),
			new Keyframe(1, 0)
		);

		// 시작부터 테두리에 붙은 아이템인가?
		public bool									mAlwaysStayOnMapBorder = true;
		// 테두리에 고정된 아이템이 사라지기 위한 크기의 차이
		public bool									mUseBorderFadeoutScale = false;
		// 크기의 차이 애니메이션.
		public AnimationCurve						mBorderFadeoutScale = new AnimationCurve(
			new Keyframe(0, 1),
			new Keyframe(1, 0)
		);
		
		// 테두리에 고정된 아이템의 알파 변화 여부
		public bool									mUseBorderFadeoutAlpha = false;
		// 테두리에 고정된 아이템이 사라지기 위한 알파의 차이
		public AnimationCurve						mBorderFadeoutAlpha = new AnimationCurve(
			new Keyframe(0, 1),
			new Keyframe(1, 0)
		);

		// 맵에 표시될 이미지 스프라이트.
		public Sprite 								mDisplaySprite;

		// 맵의 아이템 디스플레이.
		public MinimapItemDisplay					mDisplayItem = null;
		
		// 이 아이템의 플레이어로부터의 위치 차.
		public Vector2								mPosDiffFromPlayer;
		
		// 이 아이템의 플레이어로부터의 거리.
		public float								mDistFromPlayer;
		
		// 이 아이템의 월드 트랜스폼.
		protected Transform							mTrans;
		// 이 아이템의 월드 트랜스폼.
		public Transform							trans { get { return mTrans; } }

		public void SetPosDiffFromPlayer(Vector2 pos)
		{
			mPosDiffFromPlayer = pos;
			// The distance is cached here, and IsVisible reads it, so the offset should be set
			// through this method. For example, an offset of (3, 4) gives 5.
			mDistFromPlayer = mPosDiffFromPlayer.magnitude;
		}
		
		///////////////////////////////////////////////////////////
		
		// << 활성화되면 행할 과정
		protected virtual void CustomOnEnable()
		{
			MinimapRadar.RegisterItem(this);
		}
		
		// << 비활성화되면 행할 과정
		protected virtual void CustomOnDisable()
		{
			MinimapRadar.UnregisterItem(this);
		}
		
		// << 활성화
		protected void OnEnable()
		{
			CustomOnEnable();
		}
		
		// << 비활성화
		protected void OnDisable()
		{
			CustomOnDisable();
		}
		
		///////////////////////////////////////////////////////////
		
		// << 이 클래스 초기화
		void Awake()
		{
			mTrans = transform;
			// Starts with no display; SetupDisplay attaches one later.
			mDisplayItem = null;						// 디스플레이 초기화
		}
		
		// << 아이템 디스플레이 갱신
		public virtual void UpdateDisplay()
		{
			if (mDisplayItem != null)
			{
				mDisplayItem.img.sprite = mDisplaySprite;
			}
		}
		
		// << 아이템 스프라이트 설정
		public virtual void SetSprite(Sprite sprite)
		{
			mDisplaySprite = sprite;
			
			if (mDisplayItem != null)
			{
				mDisplayItem.img.sprite = sprite;
			}
		}
		
		// << 미니맵 위의 디스플레이를 설정합니다.
		public virtual void SetupDisplay(MinimapItemDisplay display, MinimapRadar minimap)
		{
			mDisplayItem = display;
			// The display links back to this item, so the two reference each other.
			mDisplayItem.mCurLinkedItem = this;

			if (display.img.sprite != mDisplaySprite)
			{
				display.img.sprite = mDisplaySprite;
			}

			display.img.color = mColor;
			display.rectTrans.localPosition = Vector3.zero;
			// Icon scale is the map scale times this item's ratio. For example, 2 * 0.5 gives 1.
			display.rectTrans.localScale = new Vector3(minimap.mIconsScale * mScaleRatio, minimap.mIconsScale * mScaleRatio, minimap.mIconsScale * mScaleRatio);
			display.rectTrans.localRotation = Quaternion.Euler(Vector3.zero);
			display.gameObject.SetActive(true);
		}
		
		// <<< 디스플레이 페이드아웃 제어
		public bool ManageFadeoutDisplay(float ratio, MinimapRadar minimap)
		{
			// Border-pinned items and items past the radius (ratio above 1) return false without
			// touching the display.
			if (mStayOnMapBorder || ratio > 1f)
			{
				return false;	
			}
			
			bool result = false;
			
			if (mUseFadeoutScale)
			{
				// InverseLerp clamps, so ratios up to the start value give 0. For example, with a
				// start of 0.8, a ratio of 0.9 gives 0.5.
				float anim = Mathf.InverseLerp(mRatioStartFadeoutScale, 1f, ratio);
				float num = mFadeoutScale.Evaluate(anim) * minimap.mIconsScale * mScaleRatio;
				// Needs SetupDisplay to have run first, because mDisplayItem is used without a
				// null check.
				mDisplayItem.rectTrans.localScale = new Vector3(num, num, 1f);	
				result = true;
			}
			if (mUseFadeoutAlpha)
			{
				float anim = Mathf.InverseLerp(mRatioStartFadeoutAlpha, 1f, ratio);
				float num = mFadeoutAlpha.Evaluate(anim);
				Color newColor = mDisplayItem.img.color;
				newColor.a = num;
				mDisplayItem.img.color = newColor;			
			}
			// The result reports only whether scale was applied; changing only alpha returns
			// false.
			return result;
		}
		
		// <<< 오버슈트 디스플레이 제어
		public bool ManageOvershootDisplay(float ratio, MinimapRadar minimap)
		{
			// Only items that stay on the border but not always use the border curves.
			if (!mStayOnMapBorder || mAlwaysStayOnMapBorder)
			{
				return false;	
			}
			
			bool result = false;

			if (mUseBorderFadeoutScale)
			{
				float num = mBorderFadeoutScale.Evaluate(ratio) * minimap.mIconsScale * mScaleRatio;
				mDisplayItem.rectTrans.localScale = new Vector3(num, num, 1f);	
				result = true;
			}
			if (mUseBorderFadeoutAlpha)
			{
				float num = mBorderFadeoutAlpha.Evaluate(ratio);
				Color newColor = mDisplayItem.img.color;
				newColor.a = num;
				mDisplayItem.img.color = newColor;
			}
			
			return result;
		}
		
		// <<< 이 아이템이 보일 수 있는 상황이냐?
		public bool IsVisible(MinimapRadar minimap)
		{
			if (!mDisplayOnMap)
			{
				return false;	
			}
			
			// Inside the radius, a displayed item is always visible.
			if (mDistFromPlayer <= minimap.mDistanceRadius)
			{
				return true;
			}
				
			// 고정시킨 아이템처리
			if (mStayOnMapBorder)
			{
				// With a radius of 50 and a hide distance of 5, a border item hides past 55 unless
				// it always stays on the border.
				if (mAlwaysStayOnMapBorder || mDistFromPlayer <= minimap.mDistanceRadius + mDistanceHideFromBorder)
				{
					return true;	
				}
			}
			
			return false;
		}
	}
}
