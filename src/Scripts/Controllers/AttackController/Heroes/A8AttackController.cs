/*
 * Releases the hero's attack and rolls a stun from the hero's A8StunSkillBehavior once per
 * release. A melee attack hits and stuns at once, while a ranged attack fires a default bullet
 * whose hit listener applies the stun.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A8AttackController : ProjectileBulletAttackController
	{
		#region implement method
		public override void releaseDamage (AttackInfo pInfo, AttackTactics pAttackTactics)
		{
			// Zero means no stun. It stays zero when there is no skill controller, no such skill,
			// or the chance roll fails.
			float stunDuration = 0;
			SkillController hunterSkillController = getCharacter ().getSkillController ();
			if (hunterSkillController != null) {
				A8StunSkillBehavior stunSkill = hunterSkillController.getSkill<A8StunSkillBehavior> ();
				if (stunSkill != null && stunSkill.checkChance ()) {
					stunDuration = stunSkill.getSkillDuration ();
				}
			}

			AttackData attack = pAttackTactics.weapon;
			GameCharacterController target = pAttackTactics.target;
			if (attack.isMelee ()) {
				target.getHit (pInfo);
				if (stunDuration > 0 && target.canReceiveDamage ()) {
					target.onBlocked (stunDuration, true);
				}
			} else {
				// The stun length is captured when the bullet is fired, not worked out again on
				// hit.
				fireBullet (obtainDefaultBullet ().setOnHitListener ((bullet, targetHit) => {
					if(targetHit != null && targetHit.canReceiveDamage() && stunDuration > 0) {
						target.onBlocked (stunDuration, true);
					}
				}), target, false, pInfo.damage, false, pInfo.crit, -1);
			}
		}
		#endregion
	}
}
