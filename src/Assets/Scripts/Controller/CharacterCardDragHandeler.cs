/*
 * Extends the scroll-list drag handler for character cards. The card's first child is shown while
 * it is dragged. When a card that is not in a slot is released while the big equip board is
 * entered, it drops into the first empty slot.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class CharacterCardDragHandeler : DragHandelerInScroll<CharacterCard>
	{
		public BigEquippBoard bigEquippBoard;
		public EquipCharacterView equipCharacterView;

		public override void OnBeginDrag ()
		{
			base.OnBeginDrag ();
			if (itemBeingDragged) {
				itemBeingDragged.transform.GetChild (0).setVisible (true);
			}
		}
		public override void OnEndDrag ()
		{
			if (itemBeingDragged) {
				itemBeingDragged.transform.GetChild (0).setVisible (false);
			}
			// The drop into a slot needs the alternate item (mAltItem) to exist and the card to be
			// outside any slot. If no slot is empty, control falls through to the normal
			// end-of-drag handling.
			if (itemBeingDragged && mAltItem !=null  && ! itemBeingDragged.isEquippToASlot ()) { 
				bool isEntered = bigEquippBoard.isEntered;
				if(isEntered){
					var emptySlot = equipCharacterView.getEmptySlot();
					if(emptySlot != null) {
						emptySlot.OnDrop ();
						base.OnEndDrag ();
						return; 													
					}
				} 

			} 
			base.OnEndDrag ();
		}
	} 
}
