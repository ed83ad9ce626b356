/*
 * Implements an auto-cast skill that throws a pooled E20Bullet at the nearest targetable opponent
 * within LOOKING_RANGE. If no opponent is found, it throws at a point straight ahead. setInfo
 * builds the bullet pool from the caster's pools manager, so the character must already be set
 * when it runs. Each attack4 cast event obtains, initialises and releases one bullet.
 */
using UnityEngine;
using ralderix;
using Spine.Unity;
using System.Collections.Generic;
namespace IdleDefense
{
	public class E20MinionThrowSkillBehavior : BaseSkillBehavior
	{
		/// <summary>
		/// Radius given to getEllipseRange for the search, and also the forward distance of the
		/// fallback aim point.
		/// </summary>
		const float LOOKING_RANGE = 10;
		private E20Bullet mBulletPrefab;
		private Pool<Transform> mPool;
		public E20MinionThrowSkillBehavior() :
			base()
		{
		}
		
		public E20MinionThrowSkillBehavior setInfo(E20Bullet pBulletPrefab)
		{
			mBulletPrefab = pBulletPrefab;
			PoolsManager poolsManager = getCharacter().getGameManager().getPoolsManager();
			mPool = poolsManager.createTransformPool<E20Bullet>(mBulletPrefab, poolsManager.battleView);
			return this;
		}
		
		protected override bool hasTarget ()
		{
			return getCharacter().getOpponentArmy().Count > 0 && findTarget() != null;
		}

		protected override void onSkillCastEventHandle(string pAnimationName, string pEventName)
		{
			GameCharacterController character = getCharacter();
			AnimCfg animCfg =  character.getAnimationController().getAnimConfig();
			if (animCfg.isConfig((int)AnimationState.attack4, pAnimationName, pEventName))
			{
				GameCharacterController target = findTarget();
				E20Bullet bullet = mPool.obtain().GetComponent<E20Bullet>();
                bullet.init();
				bullet.setPool(mPool);
				float f = character.getCollisionRect().x;
				// Fallback aim point: LOOKING_RANGE from the collision rect's x edge at y = 0.
				// Example: rect x = 3 facing left aims at (-7, 0).
				Vector2 targetPosition = target != null ? target.getCollisionRect().center : new Vector2(character.isFaceToLeft() ? f - LOOKING_RANGE : f + LOOKING_RANGE, 0);
				Vector2 targetVelocity = target != null ? target.getMovementController().getVelocity() : Vector2.zero;
				bullet.release(
					character,
					character.getAnimationController().getAttackTriggerPoint(character),
                    targetPosition,
                    targetVelocity,
					this);
			}
			
		}
		
		public override Rect getEffectRange()
		{
			Vector3 characterPosition = getCharacter().transform.position;
			// Reports a fixed 1000 by 1000 rect at the caster's position.
			return new Rect(characterPosition.x, characterPosition.y, 1000, 1000);
		}
		
		protected override bool isSkillAutoActive()
		{
			return true;
		}

		private GameCharacterController findTarget()
		{
			GameCharacterController bestTarget = null;
			GameCharacterController character = getCharacter();
			List<GameCharacterController> opponentArmy = character.getOpponentArmy();
			int c = opponentArmy.Count;
			if (c > 0)
			{
				Vector2 ellipseRange = LogicGeneral.getEllipseRange(LOOKING_RANGE);

				// Starts at float.MaxValue so the first in-range target always becomes the best
				// one.
				float cacheDist = float.MaxValue;
				Vector2 center = character.getCollisionRect().center;
				for (int i = 0; i < c; i++)
				{
					GameCharacterController target = opponentArmy[i];
					if (target.canBeTarget())
					{
                        float dist = character.getDistanceToTarget(target);
						
                        // The cheap distance test runs first. A target replaces the current best
                        // only if it is strictly nearer and its rect touches the full search
                        // ellipse, so on a tie the earlier index wins.
                        if (dist < cacheDist && MathUtils.intersectOrOverlapEllipseRectangle(center, ellipseRange.x, ellipseRange.y, target.getCollisionRect(), 0, 360, true))
                        {
                            cacheDist = dist;
                            bestTarget = target;
                        }
						
					}
				}
			}
			return bestTarget;
		}
	}
}
