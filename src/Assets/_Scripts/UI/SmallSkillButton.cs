using UnityEngine;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    /// <summary>
    /// Tracks whether the pointer is over this board. isEntered is set on enter and cleared on
    /// exit, and any left mouse release seen in LateUpdate also clears it.
    /// </summary>
    public class BigEquippBoard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        #region METHODS

        public bool isEntered;

        public void OnPointerEnter(PointerEventData eventData)
        {
            isEntered = true;
        }

        private void LateUpdate()
        {
            if (Input.GetMouseButtonUp(0))
            {
                this.OnPointerExit(null);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isEntered = false;
        }
        #endregion METHODS
    }
}
