/*
 * Skill behaviour with no behaviour of its own: activation gives zero duration, cast events and
 * managed updates do nothing, it always reports a target, and its range is zero-size at the
 * caster.
 */
using UnityEngine;
using Spine;

namespace IdleDefense
{
	public class A9BurningAttackSkillBehavior : BaseSkillBehavior
	{
		protected override float onSkillActived()
		{
			return 0;
		}

		public override Rect getEffectRange()
		{
			Vector3 p = getCharacter().transform.position;
			return new Rect(p.x, p.y, 0, 0);
		}

		protected override bool hasTarget()
		{
			return true;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			
		}

		public override void onManagedUpdate(float pSecondsElapsed)
		{
		}
	}
}
