/*
 * Reuses the fire-breath skill controller as it is and adds no members of its own.
 */
namespace IdleDefense
{
	class A14CleaveSkillController : A9FireBreathSkillController
	{
		
	}
}
