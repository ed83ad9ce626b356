/*
 * Skill controller for A11 that adds nothing to BaseSkillController.
 */
namespace IdleDefense
{
    public class A11SkillController : BaseSkillController
    {
    }
}
