/*
 * Skill behaviour that ignores cast events, always reports having a target, and has a zero-size
 * effect range at the caster.
 */
using UnityEngine;
using Spine;

namespace IdleDefense
{
	internal class A8StunSkillBehavior : BaseSkillBehavior
	{
		private GameCharacterController mCurrentTarget;

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			
		}

		protected override bool hasTarget()
		{
			return true;
		}

		public override Rect getEffectRange()
		{
			Vector3 p = getCharacter().transform.position;
			return new Rect(p.x, p.y, 0, 0);
		}
	}
}
