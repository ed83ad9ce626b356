namespace IdleDefense
{
	// A hero's skill slots (BaseSkillController.equipAlliesSkill: 0 active, 1 and 2 passive).
	public class SkillHandle
	{
		public const int HERO_SKILL_ACTIVE = 0;
		public const int HERO_SKILL_PASSIVE_01 = 1;
		public const int HERO_SKILL_PASSIVE_02 = 2;
	}
}
