/*
 * Draws a 2D radar of registered world objects around one center player on a UI container. Static
 * fields hold the registered items, the center player, the vision-cone display and a stack of
 * reusable icon displays. Update runs each frame: it projects every item onto the plane chosen by
 * mViewAvis and takes its offset from the center. It gives visible items a pooled display placed
 * relative to the container's half-size, and returns hidden items' displays to the pool.
 * Optionally it turns the whole container against the player's heading and updates the vision-cone
 * wedge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MinimapRadar
{
	// 미니맵 클래스.
	public class MinimapRadar : MonoBehaviour
	{
		// 풀링 방식으로 디스플레이 재활용.
        public static Stack<MinimapItemDisplay>     sDisplayPool = new Stack<MinimapItemDisplay>();
		// 보여질 아이템들
		public static List<MinimapItem> 			sItems = new List<MinimapItem>();
		// 내 플레이어
		public static MRPlayer						sCenterItem;
		// 플레이어가 보는 시야.
		public static MRPlayerVisionAngleDisplay	sPlayerVisionAngle;
        
		// 보여지는 범위 길이
		public float								mDistanceRadius = 10f;

		/// <summary>
		/// When assigned, kept-rotation icons copy this canvas's world rotation; when null they
		/// fall back to a look rotation along world forward.
		/// </summary>
		public Canvas sCanvas;
        // 미니맵에 표시될 아이콘 오브젝트.
        public MinimapItemDisplay                   mDisplayPrefab;
		// 아이콘들을 다 담고 있는 오브젝트. 회전시킵니다.
		public RectTransform						mItemContainer;

		// 크기에 따른 조절.
		public float								mIconsScale = 1f;
		// 맵을 플레이어에 비례하여 회전시킵니다.
		public bool									mRotateMapFromPlayerOrient = false;

		// 방향에 따라 상하좌우중에서 어떤 축에 따라 그리냐
		public enum ViewAxis
		{
			X, Y, Z,
		}
		/// <summary>
		/// Picks which two world coordinates become map x and y in Get2DPos: X uses (z, y), Y uses
		/// (x, z), Z uses (x, y). It also picks which Euler component drives icon and container
		/// z-rotation.
		/// </summary>
		public ViewAxis								mViewAvis = ViewAxis.X;

		void Awake()
		{
		}
        
        void OnDestroy()
        {
	        // These static fields outlive the component, so they are reset here so a later radar
	        // does not reuse displays parented under this destroyed container.
	        sDisplayPool.Clear();
			sItems.Clear();
			sCenterItem = null;
			sPlayerVisionAngle = null;
        }

		public static void RegisterCenterItem(MRPlayer item)
		{
			sCenterItem = item;			// 미니맵에 이 플레이어 등록
		}

		public static void UnregisterCenterItem(MRPlayer item)
		{
			// The player's display goes back to the pool even when it is not the current center;
			// only a matching center reference is cleared.
			RemoveDisplay(item);
			if (sCenterItem == item)
			{
				sCenterItem = null;
			}
		}

        public static void RegisterItem(MinimapItem item)
        {
            // The Contains check keeps each item listed once, so Update never positions it twice
            // per frame.
            if (!sItems.Contains(item))
            {
                sItems.Add(item);
            }
        }
        
        public static void UnregisterItem(MinimapItem item)
        {
            // The display is released before removal; removing an unlisted item leaves the list
            // unchanged.
            RemoveDisplay(item);
            sItems.Remove(item);
        }
        
        // 디스플레이 제거
        public static void RemoveDisplay(MinimapItem item)
        {
            if (item.mDisplayItem != null)
            {
	            // Both directions of the link are cut, so a reused display no longer points at
	            // this item; the null check stops a second call from pushing the same display
	            // twice.
	            item.mDisplayItem.gameObject.SetActive(false);		// 전역 변수로써 타코드에서 접근 가능하므로 
	            AddDisplayToPool(item.mDisplayItem);        // 풀에 다시 넣기.
	            item.mDisplayItem.mCurLinkedItem = null;          	// 링크 끊기.
	            item.mDisplayItem = null;							// item의 디스플레이 없앰.
            }
        }

		public static void AddDisplayToPool(MinimapItemDisplay item)
		{
			sDisplayPool.Push(item);		// 풀에 넣어준다.
		}

		public MinimapItemDisplay GetAvailableDisplay()
		{
			if (sDisplayPool.Count > 0)
			{
				// Reuses the most recently returned display; only an empty pool instantiates a new
				// one, parented under mItemContainer so it turns with the map.
				return sDisplayPool.Pop();
			}
			else
			{
				MinimapItemDisplay newDisplay = Instantiate(mDisplayPrefab.gameObject).GetComponent<MinimapItemDisplay>();
				newDisplay.transform.SetParent(mItemContainer);
				return newDisplay;
			}
		}

		Vector2 Get2DPos(Vector3 pos)
		{
			// Example: with ViewAxis.Y, world (3, 5, 7) becomes map (3, 7).
			Vector2 temp = Vector2.zero;
			switch (mViewAvis)
			{
			case ViewAxis.X: 
				temp.x = pos.z;
				temp.y = pos.y;
				break;
			case ViewAxis.Y: 
				temp.x = pos.x;
				temp.y = pos.z;
				break;
			case ViewAxis.Z: 
				temp.x = pos.x;
				temp.y = pos.y;
				break;
			}

			return temp;
		}

		void KeepItemRotation(MinimapItem item)
		{
			// 카메라가 항상 정면을 바라보는 빌보드 기법.
			Vector3 forward = item.trans.position + Vector3.forward;
			// 디스플레이의 방향 지정.
			Quaternion lookAtRotation = sCanvas ? sCanvas.transform.rotation : Quaternion.LookRotation(forward - item.trans.position);				
			// Without a canvas, forward minus position is just Vector3.forward, so the icon faces
			// world forward whatever the item's position.
			item.mDisplayItem.rectTrans.rotation = lookAtRotation;
		}

		void OrientItem(MinimapItem item, bool reverse = false)
		{
			if (item == null || item.mDisplayItem == null)
			{
				return;
			}

			// Only the z angle is replaced; reverse flips the sign, and the Y axis is negated by
			// default so that yaw turns the icon the right way on screen.
			Vector3 newAngles = item.mDisplayItem.rectTrans.localRotation.eulerAngles;
			switch (mViewAvis)
			{
			case ViewAxis.X: 
				newAngles.z = reverse ? -item.trans.rotation.eulerAngles.x : item.trans.rotation.eulerAngles.x;
				break;
			case ViewAxis.Y: 
				newAngles.z = reverse ? item.trans.rotation.eulerAngles.y : -item.trans.rotation.eulerAngles.y;
				break;
			case ViewAxis.Z: 
				newAngles.z = reverse ? -item.trans.rotation.eulerAngles.z : item.trans.rotation.eulerAngles.z;
				break;
			}
            item.mDisplayItem.rectTrans.localRotation = Quaternion.Euler(newAngles);				// x, y counter -> local rot = 0
		}

		void ManageCenterItemVisionAngle()
		{
			if (sPlayerVisionAngle == null || sCenterItem == null)
			{
				return;
			}

			// Turning the cone off disables the image and returns before any rotation; turning it
			// back on continues in the same frame.
			if (!sCenterItem.mUseVisionAngleDisplay && sPlayerVisionAngle.img.enabled)
			{
				sPlayerVisionAngle.img.enabled = false;
				return;		
			}
			else if (sCenterItem.mUseVisionAngleDisplay && !sPlayerVisionAngle.img.enabled)
			{
				sPlayerVisionAngle.img.enabled = true;
			}

			Vector3 newAngles = sPlayerVisionAngle.rectTrans.localRotation.eulerAngles;
			switch (mViewAvis)
			{
			case ViewAxis.X: 
				newAngles.z = sCenterItem.trans.rotation.eulerAngles.x;	
				break;
			case ViewAxis.Y: 
				newAngles.z = -sCenterItem.trans.rotation.eulerAngles.y;	
				break;
			case ViewAxis.Z: 
				newAngles.z = sCenterItem.trans.rotation.eulerAngles.z;	
				break;
			}

			// Example: a 90° vision angle gives fillAmount 0.25 and an extra z offset of 180 + 45
			// = 225°.
			sPlayerVisionAngle.img.fillAmount = sCenterItem.mVisionAngleDegree / 360f;
			float halfAngleDelta = 180 + sCenterItem.mVisionAngleDegree / 2f;
			if (!mRotateMapFromPlayerOrient)
			{
				sPlayerVisionAngle.rectTrans.localRotation = Quaternion.Euler(newAngles + new Vector3(0f, 0f, halfAngleDelta)); 	
			}
			else
			{
				// When the container already turns with the player, the heading is left out so it
				// is not applied twice.
				sPlayerVisionAngle.rectTrans.localRotation = Quaternion.Euler(new Vector3(0f, 0f, halfAngleDelta));
			}
		}

		void Update()
        {
			// Nothing is drawn without a center player; a center without a display takes one from
			// the pool first.
			if (sCenterItem == null)
			{
				return;	
			}
			else if (sCenterItem.mDisplayItem == null)
			{
				sCenterItem.SetupDisplay(GetAvailableDisplay(), this);
			}

			// 셀프에 의하여 계속 회전해야 하는 컨테이너
			if (mRotateMapFromPlayerOrient)
			{
				// Uses the opposite sign of the icon and cone rotations, so the map turns against
				// the player's heading.
				Vector3 newAngles = mItemContainer.localRotation.eulerAngles;
				switch (mViewAvis)
				{
				case ViewAxis.X: 
					newAngles.z = -sCenterItem.trans.rotation.eulerAngles.x;
					break;
				case ViewAxis.Y: 
					newAngles.z = sCenterItem.trans.rotation.eulerAngles.y;
					break;
				case ViewAxis.Z: 
					newAngles.z = -sCenterItem.trans.rotation.eulerAngles.z;
					break;
				}
	            mItemContainer.localRotation = Quaternion.Euler(newAngles);
			}

			// 오리엔트된 아이템 회전
			if (sCenterItem.mOrientDisplay)
			{
				OrientItem(sCenterItem);
			}
			
			ManageCenterItemVisionAngle();

			// 크기 조절과 컬러 변화는 각자 알아서 실행.
			sCenterItem.mDisplayItem.rectTrans.localScale = new Vector3(sCenterItem.mScaleRatio * mIconsScale, sCenterItem.mScaleRatio * mIconsScale, 1f);

			Vector2 item2DPos = Get2DPos(sCenterItem.trans.position);

			Vector2 visResPos;
			// Half the container size, so normalized offsets in [-1, 1] reach the container edges.
			Vector2 margin = new Vector2(mItemContainer.rect.width / 2f, mItemContainer.rect.height / 2f);

			float distFromCenter = 0f;
			bool skip;

			// 아이템들 State 변화
			for (int i = 0; i < sItems.Count; i++)
			{
				visResPos = Get2DPos(sItems[i].trans.position);

				// 나와의 거리 비교 해보고.
				// 멀면 디스플레이도 없애버림.
				sItems[i].SetPosDiffFromPlayer(visResPos - item2DPos);

				if (sItems[i].IsVisible(this))
				{
					if (sItems[i].mDisplayItem == null)
					{
						// 풀에서 디스플레이 받아오기 
						sItems[i].SetupDisplay(GetAvailableDisplay(), this);
					}
					// A display can be relinked to another item, so it is bound again to this
					// item.
					if (sItems[i].mDisplayItem.mCurLinkedItem != sItems[i])
					{
						sItems[i].SetupDisplay(sItems[i].mDisplayItem, this);
					}

					// Example: radius 10, offset (15, 20), distance 25 gives ratio 2.5. The
					// position becomes (0.6, 0.8), on the border, and distFromCenter is 15 /
					// mDistanceHideFromBorder.
					float ratioDistToRadius = sItems[i].mDistFromPlayer / mDistanceRadius;

					visResPos = sItems[i].mPosDiffFromPlayer / mDistanceRadius;

					if (ratioDistToRadius > 1f)
					{
						visResPos /= ratioDistToRadius;
						distFromCenter = (sItems[i].mDistFromPlayer - mDistanceRadius) / sItems[i].mDistanceHideFromBorder;
					}
					else
					{
						distFromCenter = 0f;
					}

					// 거리 비율로 디스플레이 크기 조절 페이드아웃.
					bool skipFadeoutDisplayManagement =
							sItems[i].ManageFadeoutDisplay(ratioDistToRadius, this);
					skip =
							sItems[i].ManageOvershootDisplay(distFromCenter, this);

					// If either manager returns true, it has taken over this frame's scale.
					if (!skipFadeoutDisplayManagement && !skip)
					{
						// 거리 비율을 적용하여 크기를 줄임
						float myScale = mIconsScale * sItems[i].mScaleRatio;
						sItems[i].mDisplayItem.rectTrans.localScale = new Vector3(myScale, myScale, 1f);
					}

					// Example: (0.6, 0.8) in a 200×100 container becomes anchored position (60,
					// 40).
					visResPos *= margin;
					// 위치 적용.
					sItems[i].mDisplayItem.rectTrans.anchoredPosition = visResPos;

					// 셀프에 의하여 오리엔트되는 아이템. (플레이어 같은)
					if (sItems[i].mOrientDisplay)
					{
						// Self-orientation takes precedence over keeping a fixed rotation.
						OrientItem(sItems[i]);
					}
					// 아이템 고정.
					else if (sItems[i].mKeepRotation)
					{
						KeepItemRotation(sItems[i]);
					}
				}
				else if (sItems[i].mDisplayItem != null)
				{
					// Items that are no longer visible give their display back to the pool.
					RemoveDisplay(sItems[i]);
				}
			}
        }
	}
}
