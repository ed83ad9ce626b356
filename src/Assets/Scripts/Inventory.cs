/*
 * Implements IHasChanged with an empty HasChanged, so change notifications sent here do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    public class Inventory : MonoBehaviour, IHasChanged
    {
        [SerializeField]
        private Transform slots;

        public void HasChanged()
        {
        }
    }
}
