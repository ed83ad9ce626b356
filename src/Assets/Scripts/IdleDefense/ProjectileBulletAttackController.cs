/*
 * Lands melee hits directly and fires pooled projectiles for ranged ones, with init building one
 * bullet pool per prefab under the battle view. The fireBullet overloads narrow down in steps:
 * from a target character to an aim point and velocity, then to the owner, then to a trigger
 * point. The final static version works out speed and gravity, computes a leading launch velocity
 * and releases the bullet.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	public class ProjectileBulletAttackController : AttackController
	{
		public ProjectileBulletController[] bulletPrefabs;
		private Pool<ProjectileBulletController>[] mBulletPools;

		public override void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			base.init(pGameManager, pAnimationController);
			// Pool index matches prefab index, so obtainBullet(i) draws from bulletPrefabs[i], and
			// index 0 is the default bullet.
			mBulletPools = new Pool<ProjectileBulletController>[bulletPrefabs.Length];
			for (int i = 0; i < mBulletPools.Length; ++i)
			{
				mBulletPools[i] = pGameManager.getPoolsManager().createProjectileBulletPool(bulletPrefabs[i]
					, pGameManager.getPoolsManager().battleView);
			}
		}

		public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
		{
			AttackData data = pAttackTactics.weapon;
			GameCharacterController target = pAttackTactics.target;

			if (data.isMelee())
			{
				target.getHit(pInfo);
			}
			else
			{
				fireBullet(obtainDefaultBullet(), target, false, pInfo.damage, false, pInfo.crit);
			}
		}

		public void fireBullet(ProjectileBulletController pBullet, GameCharacterController pTarget, bool pHealing, NetBigInteger pDamage
			, bool pUseSkill, bool pCrit, float pScale = -1)
		{
			float randGap = 0.1f;

			// Aim is jittered up to 0.1 units on each axis around the target's touch rect centre.
			// The target's current velocity is passed on so the shot can lead it.
			float tagetX = MathUtils.random(-randGap, randGap);
			float tagetY = MathUtils.random(-randGap, randGap);
			
			Vector3 targetPosition = (Vector3) (pTarget.getTouchRect().center + new Vector2(tagetX, tagetY));
			Vector2 targetVelocity = pTarget.getMovementController().getVelocity();

			fireBullet(pBullet, targetPosition, targetVelocity, pTarget.transform.position.y, pTarget
				, pHealing, pDamage, pUseSkill, pCrit, pScale);
		}

		public void fireBullet(ProjectileBulletController pBullet, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY
			, GameCharacterController pIntendTarget, bool pHealing, NetBigInteger pDamage, bool pUseSkill, bool pCrit, float pScale = -1)
		{
			fireBullet(pBullet, getCharacter(), pTargetPosition, pTargetVelocity, pTargetY, pIntendTarget, pHealing
				, pDamage, pUseSkill, pCrit, pScale);
		}

		public static void fireBullet(ProjectileBulletController pBullet, GameCharacterController pOwer, Vector3 pTriggerPosition
			, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY, GameCharacterController pIntendTarget
			, bool pHealing, NetBigInteger pDamage, bool pUseSkill, bool pCrit, float pScale = -1, float pBulletSpeed = -1, float pGravity = -1)
		{
			Vector3 startVelocity = Vector3.zero;

			CharacterData data = pOwer.getAttackController().getData();

			// A negative argument means the owner's data is used, picking skill or normal values.
			// If that data is still unusable, a speed of zero or less falls back to 21 and a
			// negative gravity to 30, so zero gravity is kept.
			float bulletSpeed = pBulletSpeed;
			float gravity = pGravity;

			if (bulletSpeed < 0)
			{
				bulletSpeed = pUseSkill ? data.getSkillBulletSpeed() : data.getBulletSpeed();
			}

			if (gravity < 0)
			{
				gravity = pUseSkill ? data.getSkillBulletGravity() : data.getBulletGravity();
			}

			if (bulletSpeed <= 0)
			{
				bulletSpeed = 21f;
			}

			if (gravity < 0)
			{
				gravity = 30f;
			}

			float angle = 2f;
			LogicGeneral.predictiveAim(pTriggerPosition, bulletSpeed, pTargetPosition, pTargetVelocity, gravity
				, out startVelocity, out angle, pScale);
			
			// One sorting step above the owner draws the bullet over its shooter.
			pBullet.setSortingOrder(pOwer.getCurrentZOrder() + 1);
			pBullet.release(pOwer, pTriggerPosition, startVelocity, gravity, angle, pTargetY, pIntendTarget, pHealing, pCrit, pUseSkill, pDamage);
		}

		public static void fireBullet(ProjectileBulletController pBullet, GameCharacterController pOwer
			, Vector3 pTargetPosition, Vector2 pTargetVelocity, float pTargetY, GameCharacterController pIntendTarget
			, bool pHealing, NetBigInteger pDamage, bool pUseSkill, bool pCrit, float pScale = -1)
		{
			GameCharacterController other = pOwer;
			Vector3 triggerPosition = other.getAttackTriggerPoint();
			// The trigger point keeps its x and y but takes the owner's z minus 0.0001, putting
			// the bullet just off the owner's depth.
			triggerPosition.Set(triggerPosition.x, triggerPosition.y, other.transform.position.z - 0.0001f);

			fireBullet(pBullet, pOwer, triggerPosition, pTargetPosition, pTargetVelocity, pTargetY, pIntendTarget, pHealing,
				pDamage, pUseSkill, pCrit, pScale);
		}

		public ProjectileBulletController obtainDefaultBullet()
		{
			return obtainBullet(0);
		}

		public ProjectileBulletController obtainBullet(int pBulletIndex)
		{
			return mBulletPools[pBulletIndex].obtain();
		}
	}
}
