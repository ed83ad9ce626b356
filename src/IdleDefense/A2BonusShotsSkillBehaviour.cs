/*
 * Every hook here is a no-op or a constant. onSkillActived returns 0, the effect area is zero-size
 * at the caster, hasTarget is always true, and cast events are ignored. The per-frame update
 * neither acts nor calls base.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class A2BonusShotsSkillBehaviour : BaseSkillBehavior
	{
		protected override float onSkillActived()
		{
			return 0;
		}

		public override Rect getEffectRange()
		{
			var pos = getCharacter().transform.position;
			return new Rect(pos.x, pos.y, 0, 0);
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
