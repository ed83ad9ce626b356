/*
 * Passes the Inspector-assigned left and right poison effect transforms to the equipped poison
 * behaviour after the base equip step.
 */
using UnityEngine;

namespace IdleDefense
{
	public class E15SkillController: BaseSkillController
	{
		public Transform skillFxLeft;
		public Transform skillFxRight;
		public E15SkillController()
			:base()
		{
		}
		
		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			getSkill<E15PoisonSkillBehavior>().setInfo(skillFxLeft, skillFxRight);
		}
	}
}
