/*
 * Hands the Inspector-assigned skill effect animation to the equipped E0 damage-and-stun behaviour
 * once the skill is equipped.
 */
using UnityEngine;
using Spine.Unity;
namespace IdleDefense
{
	public class E0SkillController: BaseSkillController
	{
		public SkeletonAnimation skillFx;
		public E0SkillController()
			:base()
		{
		}

		protected override void onSkillPostEquip ()
		{
			base.onSkillPostEquip ();
			// The base equip step runs first so the behaviour can be fetched with getSkill before
			// it is configured.
			getSkill<E0DmgStunSkillBehavior>().setInfo(skillFx);
		}
	}
}
