/*
 * Calls the character's transformAgain when the timed effect runs out, but not when it is reset.
 */
namespace IdleDefense {
	public class EffectTransform : DurationEffect {
		private GameCharacterController mCharacter;

		public EffectTransform(int pId, GameCharacterController pCharacter) : base(pId) {
			mCharacter = pCharacter;
		}

		protected override void onSkillFinished() {
			base.onSkillFinished();
			mCharacter.transformAgain();
		}
	}
}
