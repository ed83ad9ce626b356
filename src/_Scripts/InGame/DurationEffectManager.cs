/*
 * Stores one effect per cast source and id, with sources compared by reference. startEffect reuses
 * or creates that effect, onManagedUpdate ticks each one and removes inactive ones, and
 * getEffectValue sums the active ones together with the skill controller's value.
 */
using System.Collections.Generic;

namespace IdleDefense {
	public class DurationEffectManager {
		private GameCharacterController mCharacter;
		private List<KeyValuePair<object, DurationEffect>> mEffectList;

		public DurationEffectManager(GameCharacterController pCharacter) {
			mCharacter = pCharacter;
			mEffectList = new List<KeyValuePair<object, DurationEffect>>();
		}

		/// <summary>
		/// Returns the stored effect for this source and id, or creates one by id and appends it.
		/// </summary>
		private DurationEffect getEffect(object pCastSource, int pId) {
			DurationEffect effect = null;
			for (var i = mEffectList.Count - 1; i >= 0; i--) {
				var pair = mEffectList[i];
				effect = mEffectList[i].Value;
				if (pair.Key == pCastSource && effect.getId() == pId) {
					return effect;
				}
			}

			effect = createEffect(pId);
			mEffectList.Add(new KeyValuePair<object, DurationEffect>(pCastSource, effect));
			return effect;
		}

		public long getEffectValue(int pId, bool pUseSkill = false) {
			long result = 0;
			// Sums across all sources: two active effects of id 5 with powers 10 and -4 give 6
			// before the skill controller's share.
			for (int i = 0, size = mEffectList.Count; i < size; i++) {
				var pair = mEffectList[i];
				var effect = pair.Value;
				if (effect.isActive() && effect.getId() == pId) {
					result += effect.getEffectValue();
				}
			}

			var skillController = mCharacter.getSkillController();
			if (skillController) result += skillController.getEffectValue(pId, pUseSkill);
			return result;
		}

		public void onManagedUpdate(float pSecondsElapsed) {
			// Iterating backwards lets RemoveAt drop finished effects without skipping the next
			// entry; one started with zero duration is removed at the next update.
			for (var i = mEffectList.Count - 1; i >= 0; i--) {
				var effect = mEffectList[i].Value;
				effect.onManagedUpdate(pSecondsElapsed);
				if (!effect.isActive()) {
					mEffectList.RemoveAt(i);
				}
			}
		}

		public void reset() {
			mEffectList.Clear();
		}

		public DurationEffect startEffect(object pCastSource, int pId, float pDuration, long pPower) {
			return getEffect(pCastSource, pId).startEffect(pDuration, pPower);
		}

		public void removeEffect(object pCastSource, int pId) {
			DurationEffect effect = null;
			for (var i = mEffectList.Count - 1; i >= 0; i--) {
				var pair = mEffectList[i];
				effect = mEffectList[i].Value;
				if (pair.Key == pCastSource && effect.getId() == pId) {
					mEffectList.Remove(pair);
				}
			}
		}

		private DurationEffect createEffect(int pId) {
			// Ids 2, 3 and 5 get subclasses with extra behaviour, and the HP effect ticks every
			// second; other ids get a plain timer.
			switch (pId) {
				case 2:
					return new EffectTransform(pId, mCharacter);
				case 3:
					return new EffectHp(pId, 1f, mCharacter);
				case 5:
					return new EffectMove(pId, mCharacter);
				default:
					return new DurationEffect(pId);
			}
		}
	}
}
