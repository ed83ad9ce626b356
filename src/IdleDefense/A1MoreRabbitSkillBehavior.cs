/*
 * calcAdditionRabbit returns 1 when checkChance succeeds and 0 otherwise. The effect area is
 * zero-size at the caster, and hasTarget always reports true.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A1MoreRabbitSkillBehavior : BaseSkillBehavior 
	{
		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
		}

		protected override bool hasTarget()
		{
			return true;
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			return new Rect(pos.x, pos.y, 0f, 0f);
		}

		public int calcAdditionRabbit()
		{
			return checkChance() ? 1 : 0;
		}
	}
}
