/*
 * Passive that, while enabled, raises outgoing damage through LogicGeneral.calcBonusValue with the
 * skill power whenever the target is a boss or mini-boss. Hits on other targets are left
 * unchanged.
 */
using UnityEngine;
namespace IdleDefense
{
	internal class A6MoreDmgOnBossSkillBehavior : BaseSkillBehavior
	{
		#region implement method
		protected override void onSkillCastEventHandle (string pAnimationName, string pEventName)
		{
		}

		protected override bool hasTarget ()
		{
			return true;
		}

		public override Rect getEffectRange ()
		{
			Vector3 position = getCharacter ().transform.position;
			return new Rect (position.x, position.y, 0, 0);
		}

		public override void onReleaseDamage (AttackTactics pAttackTactics, bool pCrit, ref ralderix.NetBigInteger pDamage)
		{
			if (isEnable ()) {
				GameCharacterController target = pAttackTactics.target;
				if (target.getData ().isBossOrMiniBoss ()) {
					// bonus % damage
					pDamage = LogicGeneral.calcBonusValue (pDamage, getSkillPower (), true);
				}
			}
		}
		#endregion
	}
}
