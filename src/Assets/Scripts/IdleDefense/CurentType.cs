namespace IdleDefense
{
	public class CurentType
	{
		// duration effect id that raises the skill power (ID.EFFECT_SKILL_POWER)
		public const int BUFF_POWER = ID.EFFECT_SKILL_POWER;
		// item and artifact bonus id applied to the hp a hero receives (ID.BUFF_HEALING_RECEIVE)
		public const int HERO_HEALTH = ID.BUFF_HEALING_RECEIVE;
	}
}
