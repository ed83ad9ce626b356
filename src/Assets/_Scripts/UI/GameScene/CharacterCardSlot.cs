using ralderix;
using UnityEngine;
using UnityEngine.EventSystems;

namespace IdleDefense
{
    /// <summary>
    /// While a character card is dragged over this slot, it shows a half-transparent preview of
    /// that character under the slot's hover root and hides the currently equipped one. Leaving the
    /// slot or dropping on it shows the equipped character again and frees the preview animations.
    /// On a drop, this cleanup runs before the base drop logic.
    /// </summary>
    public class CharacterCardSlot : Slot<CharacterCard>
    {
        #region INSPECTOR
        /// <summary>
        /// The slot equip.
        /// </summary>
        public EquipSlot mySlot;

        public EquipCharacterView equipCharacterView;
        #endregion INSPECTOR

        #region METHODS

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // Only a drag in progress triggers the preview. Plain hovering with no dragged card
            // changes nothing.
            CharacterCard hCard = MyDragHandeler<CharacterCard>.itemBeingDragged;
            if (hCard != null)
            {
                // hide the current characters equip
                if (getCurrentItem() != null)
                {
                    // Only the first child of characterRoot is hidden, so the equipped animation
                    // is expected to sit there.
                    UIHelper.setVisible(this.mySlot.characterRoot.GetChild(0), false);
                }
                // add the new one equip
                CharacterData hData = hCard.getData();
                Transform hNewEquip = equipCharacterView.obtainCharacterAnimation(hData.getId(), this.mySlot.hoverRoot);
                hNewEquip.GetComponentInChildren<Spine.Unity.SkeletonGraphic>().color = new Color(1, 1, 1, 0.5f);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            hideHoverCharacter();
        }

        public override void OnDrop()
        {
            this.hideHoverCharacter();
            // hideHoverCharacter acts only while a card is being dragged, so it runs before the
            // base drop.
            base.OnDrop();
        }

        private void hideHoverCharacter()
        {
            if (MyDragHandeler<CharacterCard>.itemBeingDragged != null)
            {
                if (getCurrentItem() != null)
                {
                    UIHelper.setVisible(this.mySlot.characterRoot.GetChild(0), true);
                }
                // remove the hover one equip
                for (int hI = 0; hI < this.mySlot.hoverRoot.childCount; hI++)
                {
                    this.equipCharacterView.freeCharacterAnimation(this.mySlot.hoverRoot.GetChild(hI));
                }
            }
        }
        #endregion METHODS
    }
}
