/*
 * Sets the character's side animation time scale from the effect power at start and restores 1
 * when the effect finishes.
 */
using UnityEngine;

namespace IdleDefense {
	public class EffectMove : DurationEffect {
		private GameCharacterController mCharacter;

		public EffectMove(int pId, GameCharacterController pCharacter) : base(pId) {
			mCharacter = pCharacter;
		}

		protected override void onSkillStart() {
			base.onSkillStart();
			// startEffect stores the power first, so this reads the new value; its sign picks the
			// bonus direction.
			var eff = getEffectValue();
			var i = LogicGeneral.calcBonusValue(1f, ralderix.MathUtils.abs(eff), eff >= 0);
			mCharacter.getAnimationController().setSideTimeScale(i);
		}

		protected override void onSkillFinished() {
			base.onSkillFinished();
			mCharacter.getAnimationController().setSideTimeScale(1f);
		}
	}
}
