using UnityEngine;
using UnityEngine.EventSystems;
using ralderix;

namespace IdleDefense
{
	// Drags an item with the pointer. While it is dragged the item is the one itemBeingDragged of its type: a Slot<T>
	// that gets the drop takes it (before the drag ends); at the end an item left outside every slot goes back, or,
	// when it is a clone, to its pool.
	public class MyDragHandeler<T> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler where T : DragableItem
	{
		public static T itemBeingDragged;

		protected Camera mCamera;
		protected T mItem;
		protected Transform mDragRoot;
		protected Pool<T> mPool;
		private Transform mStartParent;
		private bool mDragging;

		// Gives an item back to the pool of its handler (the pool's obtain shows it again).
		public static void freeItem (T pItem)
		{
			MyDragHandeler<T> handeler = pItem.GetComponent<MyDragHandeler<T>> ();
			if (handeler != null && handeler.mPool != null) {
				handeler.mPool.free (pItem);
				pItem.gameObject.SetActive (false);
			}
		}

		protected virtual T obtainDraggedItem ()
		{
			return mItem;
		}

		public virtual void OnBeginDrag ()
		{
			if (mItem == null || !mItem.isDragEnabled ()) {
				return;
			}
			T item = obtainDraggedItem ();
			mStartParent = item.transform.parent;
			item.transform.SetParent (mDragRoot);
			item.transform.position = mItem.transform.position;
			item.transform.SetAsLastSibling ();
			if (item.getCanvasGroup () != null) {
				item.getCanvasGroup ().interactable = false;
			}
			itemBeingDragged = item;
			mDragging = true;
		}

		public virtual void OnEndDrag ()
		{
			mDragging = false;
			T item = itemBeingDragged;
			itemBeingDragged = null;
			if (item == null) {
				return;
			}
			if (item.getCanvasGroup () != null) {
				item.getCanvasGroup ().interactable = true;
			}
			if (item.isEquippToASlot ()) {
				item.transform.SetParent (item.getSlot ().transform);
			} else if (item != mItem) {
				freeItem (item);
				return;
			} else {
				item.transform.SetParent (mStartParent);
			}
			item.transform.localPosition = Vector3.zero;
		}

		protected virtual void beginDrag (PointerEventData pEventData)
		{
			OnBeginDrag ();
		}

		protected virtual void drag (PointerEventData pEventData)
		{
			if (mDragging && itemBeingDragged != null) {
				Vector3 position = pEventData.position;
				if (mCamera != null) {
					position = mCamera.ScreenToWorldPoint (position);
				}
				position.z = itemBeingDragged.transform.position.z;
				itemBeingDragged.transform.position = position;
			}
		}

		protected virtual void endDrag (PointerEventData pEventData)
		{
			if (mDragging) {
				OnEndDrag ();
			}
		}

		void IBeginDragHandler.OnBeginDrag (PointerEventData eventData)
		{
			beginDrag (eventData);
		}

		void IDragHandler.OnDrag (PointerEventData eventData)
		{
			drag (eventData);
		}

		void IEndDragHandler.OnEndDrag (PointerEventData eventData)
		{
			endDrag (eventData);
		}
	}
}
