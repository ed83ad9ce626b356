/*
 * After the base equip step, hands the inspector-set effect transform to the pig transform skill.
 */
namespace IdleDefense
{
	public class A3SkillController : BaseSkillController
	{
		public UnityEngine.Transform a3SkillFx;

		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			getSkill<A3PigTransformSkillBehavior> ().setUp (a3SkillFx);
		}
	}
}
