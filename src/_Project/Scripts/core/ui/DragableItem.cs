using UnityEngine;

namespace IdleDefense
{
    // An item that a MyDragHandeler drags onto a Slot: it knows the slot it sits in, whether it may be dragged,
    // and tells its listener when it is equipped or not.
    public class DragableItem : MonoBehaviour
    {
        private CanvasGroup mCanvasGroup;
        private Component mSlot;
        private bool mDragEnabled = true;
        private System.Action<DragableItem, bool> mOnEquipStateChange;

        public void setCanvasGroup(CanvasGroup pCanvasGroup)
        {
            mCanvasGroup = pCanvasGroup;
        }

        public CanvasGroup getCanvasGroup()
        {
            return mCanvasGroup;
        }

        public void setDragEnabled(bool pEnabled)
        {
            mDragEnabled = pEnabled;
        }

        public bool isDragEnabled()
        {
            return mDragEnabled;
        }

        public void setOnEquipStateChange(System.Action<DragableItem, bool> pListener)
        {
            mOnEquipStateChange = pListener;
        }

        public virtual void setEquipped(bool pEquipped)
        {
            if (mOnEquipStateChange != null)
            {
                mOnEquipStateChange(this, pEquipped);
            }
        }

        public virtual void onCloned()
        {
        }

        public void setSlot(Component pSlot)
        {
            mSlot = pSlot;
        }

        public Component getSlot()
        {
            return mSlot;
        }

        public bool isEquippToASlot()
        {
            return mSlot != null;
        }
    }
}
