/*
 * Applies a hero's hit to its target at once. For ranged weapons it also draws a pooled beam
 * effect stretched from the attack point to the target, plus a pooled impact effect on the target.
 * Nothing travels, so the damage does not wait on the visuals.
 */
using UnityEngine;
namespace IdleDefense
{
	public class A3AttackController : AttackController
	{
		public ParticleSystem bulletFx, hitFx;

		#region implement method
		public override void releaseDamage (AttackInfo pInfo, AttackTactics pAttackTactics)
		{
			if (pAttackTactics == null)
				return;
			AttackData attack = pAttackTactics.weapon;
			GameCharacterController target = pAttackTactics.target;

			// Damage lands before any effect is set up, for melee and ranged alike.
			target.getHit (pInfo);

			if (!attack.isMelee ()) {

				PoolsManager poolsManager = getCharacter ().getGameManager ().getPoolsManager ();

				// line fx
				OneTimeFxController lineFx = poolsManager.obtainHitFx (bulletFx.transform);
				Vector3 attackTriggerPoint = getCharacter ().getAttackTriggerPoint ();
				Vector3 targetCenter = target.getTouchRect ().center;
				// The beam is centred halfway between the two points and drawn one z step above
				// the hero; for example, (0,0) and (3,4) give (1.5,2).
				lineFx.show ((attackTriggerPoint + targetCenter) * 0.5f, getCharacter ().getCurrentZOrder () + 1);
				ParticleSystem lineFxPs = lineFx.getParticleSystem ();

				if (lineFxPs) {
					var main = lineFxPs.main;
					float rot = ralderix.MathUtils.atanRad (targetCenter.y - attackTriggerPoint.y, targetCenter.x - attackTriggerPoint.x);
					// Start size is the distance plus 0.6, so the (0,0) to (3,4) case gives 5.6.
					// The angle from atanRad(dy, dx) is negated before it becomes the particle
					// rotation.
					float distance = ralderix.MathUtils.distance (targetCenter, attackTriggerPoint) + .6f;
					var mmStartSize = main.startSize;
					mmStartSize.constant = distance;
					main.startSize = mmStartSize.constant;
					var mmStartRotation = main.startRotation;
					mmStartRotation.constant = -rot;
					main.startRotation = mmStartRotation;
				}

				// hit fx
				OneTimeFxController hitFxCC = poolsManager.obtainHitFx (hitFx.transform);
				hitFxCC.show (target.getTouchRect ().center, target.getCurrentZOrder () + 1);
			}
		}
		#endregion
	}
}
