/*
 * Drives a pooled projectile that flies in a straight line, damages and stuns opponents around the
 * first one it touches, then spawns an enemy when its Spine hit animation fires the turnout event.
 * init must run before release because release uses the cached renderer. After release, Update
 * moves the bullet and checks for collisions on a fixed game-time interval. kickBack stops the
 * movement, and only freeBullet returns the bullet to its pool.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense
{
	public class E20Bullet : MonoBehaviour
	{
		/// <summary>
		/// The collision test runs at most once per 0.025 s of game time, however short each frame
		/// is.
		/// </summary>
		const float CHECK_COLLISION_INTERVAL = 0.025f;
		/// <summary>
		/// An offset and size relative to the bullet's position, used as its hit box.
		/// </summary>
		public Rect collisionRect;
		public ParticleSystem hitFx;
		public SkeletonAnimation animationCtr;
		public Transform spawnAlliesFx;

		private Vector3 mStartPosition;
		private Vector3 mTargetPosition;
		private Vector3 mVelocity;
		private float mMoveTime;
		private float mSecondsElapsed;
		private float mCheckCollisionDt;
		private bool mMoving = false;
		private Pool<Transform> mPool;
		private NetBigInteger mNormalDamge;
		/// <summary>
		/// When it is positive, Update counts it down instead of moving and frees the bullet once
		/// it reaches zero. Negative means no countdown is active.
		/// </summary>
		private float mSecondsDelayToFree = -1;
		private GameCharacterController mOwer;
		private bool mInit = false;
		private SkillBehavior mSkillBehavior;
		private Renderer animationRenderer;

		public E20Bullet setPool (Pool<Transform> pPool){
			mPool = pPool;
			return this;
		}

		void Update(){
			// Once kickBack clears mMoving, Update does nothing until the bullet is released
			// again.
			if (mMoving)
			{
				float gameTimeDelta = GameProperties.getInstance().getGameTimeDelta();
                if (mSecondsDelayToFree > 0)
                {
                    mSecondsDelayToFree -= gameTimeDelta;
                    if (mSecondsDelayToFree <= 0)
                    {
                        freeBullet();
                    }
                }
                else
                {
                    mSecondsElapsed += gameTimeDelta;
                    // Position is recomputed from the start point and total elapsed time, not
                    // stepped frame by frame, so errors in the game time delta do not accumulate.
                    float x = calcX(mStartPosition, mSecondsElapsed);
                    float y = calcY(mStartPosition, mSecondsElapsed);
                    transform.position = new Vector3(x, y, transform.position.z);
                    mCheckCollisionDt += gameTimeDelta;
                    if (mCheckCollisionDt >= CHECK_COLLISION_INTERVAL)
                    {
                        // Subtracting the interval keeps the remainder. Example: frames of 0.02 s
                        // reach 0.04 on the second frame, a check runs, and 0.015 carries over.
                        mCheckCollisionDt -= CHECK_COLLISION_INTERVAL;
						GameCharacterController target;
						bool hit = checkCollisionWithTarget(mOwer.getOpponentArmy(), out target);
                        if (target!=null)
                        {
                            AttackController attackController = mOwer.getAttackController();
                            NetBigInteger damage = attackController.calcReleaseDamage(attackController.getData().getBiggestAttackData(), false).damage;
                            NetBigInteger finalDamage = LogicGeneral.calcPercentage(damage, mSkillBehavior.getSkillPower());
							AttackInfo info = new AttackInfo(mOwer, finalDamage, false, true);
							// Splash area is an ellipse from the skill AoE, centred on the first
							// target hit rather than on the bullet.
							Vector2 ellipseEffectRange = LogicGeneral.getEllipseRange(mSkillBehavior.getSkillData().getAoe());
                            Vector2 center = target.getCollisionRect().center;
							var opponentArmy = mOwer.getOpponentArmy();
							for (int i = 0; i < opponentArmy.Count; i++)
							{
								var item = opponentArmy[i];
								bool selected = item.canBeTarget() && MathUtils.intersectOrOverlapEllipseRectangle(center, ellipseEffectRange.x, ellipseEffectRange.y, item.getCollisionRect(), 0, 360, true);
								if (selected)
								{
									item.getHit(info);
                                    if (!item.getCharacterState().isDead())
                                    {
                                        float skillDuration = mSkillBehavior.getSkillDuration();
                                        // Survivors of the splash are stunned for the skill
                                        // duration.
                                        item.onBlocked(skillDuration, true);
                                    }
								}
							}
                            // Draws the bullet in front of the target it struck.
                            animationRenderer.sortingOrder = target.getCurrentZOrder() + 10;
                            kickBack();
                        }
                        else if (mSecondsElapsed >= mMoveTime)
                        {
                            kickBack();
                        }
                    }
                }
			}
		}


		public void release(
            GameCharacterController pOwer,
            Vector3 pStartPosition, 
		    Vector3 pTargetPosition,
            Vector2 pTargetVelocity,
			SkillBehavior pSkillBehavior)
		{
			resetBullet();
			mSkillBehavior = pSkillBehavior;
			mOwer = pOwer;
			animationRenderer.sortingOrder = mOwer.getCurrentZOrder()+1;
			mStartPosition = pStartPosition;
			mTargetPosition = pTargetPosition;

			// Fixed launch speed of 40 is passed to predictiveAim, which writes the velocity and
			// the travel time.
			float vX0 = 40;

			mMoveTime = 2;
			LogicGeneral.predictiveAim(
                mStartPosition, 
            vX0, mTargetPosition, Vector3.zero, 
                0, 
                out mVelocity, out mMoveTime);
			// Flips the sprite on x so it faces the direction of travel.
			transform.localScale = new Vector3(mVelocity.x > 0 ? 1 : -1, 1, 1);
			transform.position = pStartPosition;
			mSecondsElapsed = 0;
			mMoving = true;
		}

		private void resetBullet(){
			mMoving = false;
			mSecondsElapsed = 0;
            mSecondsDelayToFree = -1;
			animationCtr.AnimationState.ClearTracks();
			// Resets the Spine state to the looping run animation so a reused bullet does not keep
			// its previous hit animation.
			animationCtr.AnimationState.SetAnimation(0, "run", true);
		}

		private bool checkCollisionWithTarget<T>(List<T> pTargets, out GameCharacterController pHitTarget) where T : GameCharacterController
		{
			int c = pTargets.Count;
			// Scans the list from the end, so when several targets overlap, the one with the
			// highest index is reported.
			for (int i = c-1; i >= 0; i--)
			{
				T target = pTargets[i];
				if (isTargetHit(target))
				{
					pHitTarget = target;
					return true;
				}
            }
			pHitTarget = null;
			return false;
		}

		private bool isTargetHit(GameCharacterController pTarget){
			if (pTarget.canBeTarget())
			{
				Rect rect = pTarget.getCollisionRect();
				Vector3 p = transform.position;
				// Moves the local hit box to world space by adding the bullet position to its x
				// and y.
				Rect targetRect = collisionRect;
				Rect otherRect = new Rect(p.x + targetRect.x,
				                          p.y + targetRect.y,
				                          targetRect.width,
				                          targetRect.height);
				return rect.Overlaps(otherRect);
			}
			return false;
		}

		private void freeBullet(){
			resetBullet();
			mPool.free(transform);
		}

		float calcX (Vector3 pStartPosition, float dt)
		{
			return pStartPosition.x + mVelocity.x * dt;
		}
		float calcY (Vector3 pStartPosition, float dt)
		{
			return pStartPosition.y + mVelocity.y * dt;

		}

        void kickBack()
        {
            mMoving = false;
            animationCtr.AnimationState.SetAnimation(0, "hit", false);
        }

        public void init()
        {
			// The guard stops repeated init calls from subscribing the event handler more than
			// once. The thrower calls init each time it obtains a bullet from the pool.
			if (!mInit)
			{
				mInit = true;
				animationCtr.AnimationState.Event += onEventHandle;
				animationRenderer = animationCtr.GetComponent<Renderer>();
			}
		}

		private void onEventHandle(TrackEntry trackEntry, Spine.Event e)
		{
			if (e.Data.name == "turnout")
			{
				// Spawns an enemy through the owner's game manager at the world position of the
				// skeleton's ref bone, then shows the spawn effect above it.
				GameCharacterController ally = mOwer.getGameManager().spawnEnemy(1);
				Bone bone = animationCtr.Skeleton.FindBone("ref");
				Vector3 worldPos = animationCtr.transform.TransformPoint(new Vector3(bone.WorldX, bone.WorldY, 0));
				ally.transform.position = worldPos;
				ally.setInsideGameView(true);
				OneTimeFxController oneTimeFxController = mOwer.getGameManager().getPoolsManager().obtainHitFx(spawnAlliesFx);
				oneTimeFxController.show(worldPos, ZOrderController.calcZOrder(ally.transform) + 10);
				// Returns the bullet to the pool only after the spawn.
				freeBullet();
			}
		}
	}
}
