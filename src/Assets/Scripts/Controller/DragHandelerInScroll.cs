using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
	// Drags an item that sits in a scroll list. A drag along the list scrolls it; a drag across it takes the item:
	// an item that may not move (a card of the list) stays, and a clone from the pool is dragged instead.
	public class DragHandelerInScroll<T> : MyDragHandeler<T> where T : DragableItem
	{
		protected T mAltItem;
		private bool mMove;
		private bool mScrolling;
		private ScrollRect mScrollRect;
		private Action<T, T> mOnCloned;

		public void setUp (Camera pCamera, T pItem, bool pMove, ScrollRect pScrollRect, Transform pDragRoot, Pool<T> pPool, Action<T, T> pOnCloned)
		{
			mCamera = pCamera;
			mItem = pItem;
			mMove = pMove;
			mScrollRect = pScrollRect;
			mDragRoot = pDragRoot;
			mPool = pPool;
			mOnCloned = pOnCloned;
		}

		protected override T obtainDraggedItem ()
		{
			if (mMove) {
				return mItem;
			}
			mAltItem = mPool.obtain ();
			if (mOnCloned != null) {
				mOnCloned (mAltItem, mItem);
			}
			mAltItem.onCloned ();
			return mAltItem;
		}

		public override void OnBeginDrag ()
		{
			if (mScrollRect != null) {
				mScrollRect.StopMovement ();
			}
			base.OnBeginDrag ();
		}

		public override void OnEndDrag ()
		{
			base.OnEndDrag ();
			mAltItem = null;
		}

		protected override void beginDrag (PointerEventData pEventData)
		{
			mScrolling = !mMove && mScrollRect != null && Mathf.Abs (pEventData.delta.x) > Mathf.Abs (pEventData.delta.y);
			if (mScrolling) {
				ExecuteEvents.Execute (mScrollRect.gameObject, pEventData, ExecuteEvents.beginDragHandler);
			} else {
				base.beginDrag (pEventData);
			}
		}

		protected override void drag (PointerEventData pEventData)
		{
			if (mScrolling) {
				ExecuteEvents.Execute (mScrollRect.gameObject, pEventData, ExecuteEvents.dragHandler);
			} else {
				base.drag (pEventData);
			}
		}

		protected override void endDrag (PointerEventData pEventData)
		{
			if (mScrolling) {
				mScrolling = false;
				ExecuteEvents.Execute (mScrollRect.gameObject, pEventData, ExecuteEvents.endDragHandler);
			} else {
				base.endDrag (pEventData);
			}
		}
	}
}
