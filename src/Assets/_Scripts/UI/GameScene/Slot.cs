/*
 * Keeps one item per slot and moves items between slots on drop. equipItem parents the item to the
 * slot, resets its local position and scale, and reports true to the listener. unEquipItem breaks
 * the link on both sides and reports false. On a drop, the dragged item comes from the static
 * MyDragHandeler and leaves its old slot. Any occupant then goes into that old slot, or is freed
 * when there was none. Finally the dragged item is equipped here.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    // A slot that holds one DragableItem. The item being dragged is dropped here when the pointer is released over
    // the slot; an item already in the slot is swapped with the slot the dragged one came from, or freed.
    public class Slot<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler where T : DragableItem
    {
        private T mItem;
        /// <summary>
        /// Arguments: the slot, the item, and true when it was equipped or false when it was
        /// removed.
        /// </summary>
        private Action<Slot<T>, T, bool> mOnSlotItemChanged;

        public T getCurrentItem()
        {
            return mItem;
        }

        public void setOnSlotItemChanged(Action<Slot<T>, T, bool> pListener)
        {
            mOnSlotItemChanged = pListener;
        }

        public void equipItem(T pItem)
        {
            mItem = pItem;
            pItem.setSlot(this);
            pItem.transform.SetParent(transform);
            pItem.transform.localPosition = Vector3.zero;
            pItem.transform.localScale = Vector3.one;
            pItem.setEquipped(true);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, pItem, true);
            }
        }

        /// <summary>
        /// Leaves the item's parent and position unchanged; only the link and the equipped flag are
        /// cleared.
        /// </summary>
        public void unEquipItem()
        {
            T item = mItem;
            // An empty slot reports nothing.
            if (item == null)
            {
                return;
            }
            mItem = null;
            item.setSlot(null);
            item.setEquipped(false);
            if (mOnSlotItemChanged != null)
            {
                mOnSlotItemChanged(this, item, false);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnDrop()
        {
            T item = MyDragHandeler<T>.itemBeingDragged;
            // Dropping nothing, or the item already held here, changes nothing.
            if (item == null || item == mItem)
            {
                return;
            }
            // Null when the item has no slot or its slot is a Slot of another type.
            Slot<T> fromSlot = item.getSlot() as Slot<T>;
            T current = mItem;
            if (fromSlot != null)
            {
                // Emptied first so the old slot can take this slot's occupant. For example,
                // dragging A from slot 1 onto slot 2, which holds B, runs these steps in order: 1
                // drops A, 2 drops B, 1 takes B, 2 takes A. The listener sees four calls.
                fromSlot.unEquipItem();
            }
            if (current != null)
            {
                unEquipItem();
                if (fromSlot != null)
                {
                    fromSlot.equipItem(current);
                }
                else
                {
                    // With no source slot to swap into, the displaced item goes back to the drag
                    // handler.
                    MyDragHandeler<T>.freeItem(current);
                }
            }
            equipItem(item);
        }

        /// <summary>
        /// Routes the EventSystem drop to the public virtual OnDrop, so a subclass override also
        /// handles real drops.
        /// </summary>
        void IDropHandler.OnDrop(PointerEventData eventData)
        {
            OnDrop();
        }
    }
}
