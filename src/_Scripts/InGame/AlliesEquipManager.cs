/*
 * Creates pMaxEquip ally equipment slots, indexed from 0, and fans per-frame updates, spawn
 * requests and quantity changes out to them; lookups scan the slots linearly, either by the id of
 * the data a slot holds or by slot index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense {
	public class AlliesEquipManager {
		private List<AlliesEquipSlot> mSlots;

		public AlliesEquipManager(GameManager pGameManager, int pMaxEquip) {
			mSlots = new List<AlliesEquipSlot>();
			for (var i = 0; i < pMaxEquip; i++) {
				mSlots.Add(new AlliesEquipSlot(i, pGameManager));
			}
		}

		public int getMaxAlliesType() {
			return mSlots.Count;
		}

		/// <summary>
		/// Returns the first slot whose data has this id; slots without data are skipped, and null
		/// comes back if none match.
		/// </summary>
		public AlliesEquipSlot getSlotForId(int pAlliesId) {
			for (int i = mSlots.Count, j = 0; j < i; j++) {
				var s = mSlots[j];
				if (s.getData() != null && s.getData().getId() == pAlliesId) {
					return s;
				}
			}

			return null;
		}

		public void equipAllies(int pIndex, CharacterData pAllies, bool pNewGame, int pMax = -1) {
			for (int i = mSlots.Count, j = 0; j < i; j++) {
				var s = mSlots[j];				
				if (s.getSlotIndex() == pIndex) {
					s.equipAllies(pAllies, pNewGame, pMax);
					break;
				}
			}
		}

		public void update(float pSecondsElapsed) {
			for (var i = 0; i < mSlots.Count; i++) {
				mSlots[i].update(pSecondsElapsed);
			}
		}

		/// <summary>
		/// Stops at the first slot that returns true, so at most one slot handles each change.
		/// </summary>
		public void onAlliesQuantityChanged(GameCharacterController pAllies, bool pAdd) {
			for (var i = 0; i < mSlots.Count; i++) {
				if (mSlots[i].onQuantityChanged(pAllies, pAdd)) {
					break;
				}
			}
		}

		public void fullSpawn() {
			for (var i = 0; i < mSlots.Count; i++) {
				mSlots[i].fullSpawn();
			}
		}

	}
}
