/*
 * Holds a slot's anchor transforms; setLock hides the slot transform when locked and returns the
 * slot itself for chaining.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class EquipSlot : MonoBehaviour
    {
        public Transform slot;
        public Transform characterRoot;
        public Transform hoverRoot;

        public EquipSlot setLock(bool pLock)
        {
            slot.setVisible(!pLock);
            return this;
        }
    }
}
