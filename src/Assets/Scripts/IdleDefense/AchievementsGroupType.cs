/*
 * Gives the skill-use achievement id a name as a group type.
 */
namespace IdleDefense
{
	public class AchievementsGroupType
	{
		public const int SKILL_USE = ID.ID_ACHI_USE_SKILL_TIMES;
	}
}
