/*
 * Changes a character's HP once per interval while active. Healing passes the effect power to
 * addHpPercentage, and damage calls lostHp with the stored killer and amount.
 */
using ralderix;

namespace IdleDefense {
	public class EffectHp : IntervalEffect {
		private GameCharacterController mCharacter;
		private GameCharacterController mKiller;
		private ralderix.NetBigInteger mHpChange;
		private bool mHealing;

		public EffectHp(int pId, float pInterval, GameCharacterController pCharacter) : base(pId, pInterval) {
			mCharacter = pCharacter;
			mHealing = true;
		}

		/// <summary>
		/// pHealing defaults to false, so calling this without it switches a new effect from
		/// healing to damage.
		/// </summary>
		public EffectHp setInfo(GameCharacterController pKiller, ralderix.NetBigInteger pHpChange, bool pHealing = false) {
			mKiller = pKiller;
			mHpChange = pHpChange;
			mHealing = pHealing;
			return this;
		}

		protected override void onIntervalEffect() {
			if (mHealing) {
				var heal = getEffectValue();
				if (heal > 0)
					mCharacter.getHealthController().addHpPercentage(ralderix.NetBigInteger.create(heal));
			} else {
				mCharacter.lostHp(mKiller, mHpChange);
			}
		}
	}
}
