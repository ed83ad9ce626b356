/*
 * Two-stage fireball skill. On the skill animation event it shows a smoke effect above the caster
 * and fires one bullet 12 units straight up. When that bullet arrives, onFireBallReachSky fires
 * one bullet per targetable opponent from the arrival height, and each deals percentage damage to
 * its intended target on landing. setUp must supply the bullet pool and smoke effect before
 * casting, and each hit listener returns its bullet to that same pool.
 */
using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{

	public class A9FireBallSkillBehavior : BaseSkillBehavior
	{
		private Pool<ProjectileBulletController> mBulletPool;
		private ParticleSystem mSkillSmokeFx;

		/// <summary>
		/// Returns this so the call can be chained.
		/// </summary>
		public A9FireBallSkillBehavior setUp(Pool<ProjectileBulletController> pBulletPool, ParticleSystem pSkillSmokeFx)
		{
			mBulletPool = pBulletPool;
			mSkillSmokeFx = pSkillSmokeFx;
			return this;
		}


		protected override bool hasTarget()
		{
			return getCharacter().getOpponentArmy().Count > 0;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg config = character.getAnimationController()
				.getAnimConfig();

			if (config.isConfig(AnimCfg.ANIM_SKILL, pAnimationName, pEventName))
			{
				Vector3 p = character.transform.position;

				OneTimeFxController oneTimeFxController = character.getGameManager().getPoolsManager().obtainHitFx(mSkillSmokeFx.transform);
				// The smoke sits 4 units above the caster, one z-order in front of it.
				oneTimeFxController.show(p + new Vector3(0, 4, 0), character.getCurrentZOrder() + 1);

				Vector3 targetPos = p + new Vector3(0, 12, 0);

				// The rising bullet has no intended target (null), so its hit only triggers the
				// second stage.
				ProjectileBulletAttackController.fireBullet(mBulletPool.obtain()
					.setIgnoreLiveTarget(true)
					.setOnHitListener(onFireBallReachSky), character, 
					p + new Vector3(-0.5f,4,0), targetPos, Vector2.zero, 
					targetPos.y, null, false, null, true, false, -1f, 50f, 0f);
			}
		}

		public override Rect getEffectRange()
		{
			Vector3 p = getCharacter().transform.position;
			return new Rect(p.x, p.y, 1000, 1000);
		}

		private void onFireballHitGround(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
		{
			AttackController attackController = getCharacter().getAttackController();
			// Damage is computed at each landing, so it uses the caster's stats at that moment.
			var maxDamage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false, false).damage;
			var damage = LogicGeneral.calcPercentage(maxDamage, getSkillPower());

			AttackInfo attackInfo = new AttackInfo(getCharacter(), damage, false, true);

			GameCharacterController intendTarget = pBullet.getIntendTarget();

			// The target may have died or become untargetable while the bullet fell; then no
			// damage is dealt, but the bullet is still freed.
			if (intendTarget != null && intendTarget.canBeTarget())
			{
				intendTarget.getHit(attackInfo);
			}

			mBulletPool.free(pBullet);
		}

		private void onFireBallReachSky(ProjectileBulletController pBullet, GameCharacterController pHitTarget)
		{
			GameCharacterController skill = getCharacter();
			Vector3 p = pBullet.transform.position;

			List<GameCharacterController> targetList = skill.getOpponentArmy();
			int index = 0;
			for (int i = 0, iEnd = targetList.Count; i < iEnd; i++)
			{
				GameCharacterController target = targetList[i];
				if (target.canBeTarget())
				{
					// Aims 0.8 units above the target's position and passes the target's current
					// velocity to fireBullet.
					Vector3 tP = target.transform.position + new Vector3(0, 0.8f, 0);
					ProjectileBulletAttackController.fireBullet(mBulletPool.obtain()
						.setIgnoreLiveTarget(true)
						.setOnHitListener(onFireballHitGround)
						, skill, new Vector3(tP.x, p.y + index * 3.5f), tP, target.getMovementController()
						.getVelocity(), tP.y, target, false, null, true, false, -1f, 50f, 0f);
						// index advances only for targetable opponents, so bullets stack 3.5 units
						// apart with no gaps; the third fired bullet starts 7 units above the
						// first.
						index++;
				}
			}

			mBulletPool.free(pBullet);
		}
	}

}
