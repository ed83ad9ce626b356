/*
 * Hands the inspector-assigned slow and self effect prefabs to the equipped A8DmgSlowBehavior once
 * equipping finishes.
 */
using UnityEngine;
using Spine;

namespace IdleDefense
{
	public class A8SkillController : BaseSkillController
	{
		public Transform slowFx;
		public ParticleSystem a8SelfFx;

		protected override void onSkillPostEquip()
		{
			base.onSkillPostEquip();
			getSkill<A8DmgSlowBehavior>().setInfo(a8SelfFx, slowFx);
		}
	}
}
