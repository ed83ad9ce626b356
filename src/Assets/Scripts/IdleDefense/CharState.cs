namespace IdleDefense
{
	// States in which a skill can't start (SkillBehavior.canDoSkill). ATTACKING is the skill attack in
	// progress (the casting state): a hero fighting (CHARACTER_STATE.ATTACK) casts its skills, as
	// GameCharacterController.doSkillManual refuses only the blocked, dead and not-ready states.
	public class CharState
	{
		public const int MOVE = CHARACTER_STATE.MOVE;
		public const int ATTACKING = CHARACTER_STATE.SKILL;
		public const int SWAPING = CHARACTER_STATE.STORE;
	}
}
