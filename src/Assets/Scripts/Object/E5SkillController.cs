using UnityEngine;
using Spine.Unity;
namespace IdleDefense
{
	public class E5SkillController: BaseSkillController
	{
		public SkeletonAnimation skillAnimation;
		public E5SkillController()
			:base()
		{
		}
		
		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			getSkill<E5BurningSkillBehavior>().setInfo(skillAnimation);
		}
	}
}
