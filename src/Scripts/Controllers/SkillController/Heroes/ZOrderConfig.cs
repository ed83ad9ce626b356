namespace IdleDefense
{
	public enum ZOrderConfig
	{
		// passed for a bullet a healer fires at itself (A14HealingSkillBehavior gives 5 there)
		MELEE_BULLET = 5
	}
}
