namespace IdleDefense
{
	// AnimCfg indexes of the enemies' animations (attack1 the attack, attack4 the skill, hit1 getting hit).
	public enum AnimationState
	{
		attack1 = AnimCfg.ANIM_ATTACK_MELEE,
		hit1 = AnimCfg.ANIM_GET_HIT,
		attack4 = AnimCfg.ANIM_SKILL
	}
}
