/*
 * Drives an attack controller that steers a skeleton bone named target toward the current attack
 * target during attack1. After damage is released, the bone returns to its animated position. A
 * handler on the Spine UpdateLocal callback eases the bone each update, while startAttackAnimation
 * and releaseDamage set the target and the reached flag it reads.
 */
using Spine.Unity;
using UnityEngine;
using ralderix;
using Spine;
namespace IdleDefense
{
	public class EB1AttackController : BaseAttackController
    {
		private GameCharacterController mCurrentTarget;
		private Bone mRootBone;
		private Bone mTargetBone;
		private Vector2 mHandCurrentPosition;
		/// <summary>
		/// When false, the next UpdateLocal captures the bone's current position as the hand's
		/// starting point.
		/// </summary>
		private bool mPositionMarked;
		/// <summary>
		/// Set once damage is released, which ends steering for the rest of that attack.
		/// </summary>
		private bool mAttackReachedEvent;
		public EB1AttackController():
			base()
		{
		}

		public override void init(GameManager pGameManager, AnimationController pAnimationController)
		{
			base.init(pGameManager, pAnimationController);
            SkeletonAnimation animation = pAnimationController.getAnimation();
            animation.UpdateLocal += EB1AttackController_UpdateLocal;
			mRootBone = animation.Skeleton.FindBone("SubRoot");
			mTargetBone = animation.Skeleton.FindBone("target");
		}
		public override void setInfo(GameCharacterController pCharacter, CritAttackController pCritAttackController)
		{
			base.setInfo (pCharacter, pCritAttackController);
			// Offsets this character's z-order calculation by -5 on y.
			pCharacter.getZOrderController().setDeviation(new Vector3(0, -5, 0));
		}

		protected override void startAttackAnimation (GameCharacterController pCharacter, AttackTactics pCurrentAttackTactics, System.Action pDealDamage, System.Action<string, string> pAnimEvent)
		{
			base.startAttackAnimation (pCharacter, pCurrentAttackTactics, pDealDamage, pAnimEvent);
			mCurrentTarget = pCurrentAttackTactics.target;
			mAttackReachedEvent = false;
		}


		public override void resetGame()
        {
            base.resetGame();
			// Forces the hand position to be captured again from the bone on the next update after
			// a reset.
			mPositionMarked = false;
        }
		public override void releaseDamage(AttackInfo pInfo, AttackTactics pAttackTactics)
		{
			base.releaseDamage(pInfo, pAttackTactics);
			mAttackReachedEvent = true;
		}
		private void EB1AttackController_UpdateLocal(ISkeletonAnimation animated)
		{
            if (!mPositionMarked)
            {
                mPositionMarked = true;
                mHandCurrentPosition = new Vector3(mTargetBone.X, mTargetBone.Y);
            }
			AnimationController animationController = getCharacter().getAnimationController();
			SkeletonAnimation spineAnimation = animationController.getAnimation();
			// Steering applies only while attack1 is playing and damage has not yet been released.
			bool inAttackAnimation = !mAttackReachedEvent && spineAnimation.AnimationName == animationController.getAnimConfig().get((int)AnimationState.attack1);
            Vector3 targetPosition = new Vector3(mTargetBone.X, mTargetBone.Y);
            if (inAttackAnimation && mCurrentTarget != null)
            {
                // Converts the target's local position into coordinates relative to the root bone
                // and the character, then aims at 60% of the target's touch rect height.
                targetPosition = mCurrentTarget.transform.localPosition - new Vector3(mRootBone.WorldX, mRootBone.WorldY) - getCharacter().transform.localPosition;
                targetPosition += new Vector3(0, mCurrentTarget.getTouchRect().height * 0.6f, 0);
            }
            float xDif = targetPosition.x - mHandCurrentPosition.x;
            float yDif = targetPosition.y - mHandCurrentPosition.y;
            // The hand covers the fraction gameTimeDelta times 20 of the remaining gap each
            // update. Example: a delta of 0.02 moves 40% of the gap, so a gap of 10 becomes 6.
            float speed = GameProperties.getInstance().getGameTimeDelta() * 20;
	        float xDelta = xDif * speed;
	        float yDelta = yDif * speed;
	        // A large frame delta gives a fraction above 1. Clamping stops the hand at the target
	        // instead of overshooting it.
	        if (MathUtils.abs (xDelta) > MathUtils.abs (xDif))
	        {
	        	xDelta = xDif;
	        }
	        if (MathUtils.abs (yDelta) > MathUtils.abs (yDif))
	        {
	        	yDelta = yDif;
	        }
            mHandCurrentPosition += new Vector2(xDelta, yDelta);
            // Writes the smoothed position back, which overrides the bone position the animation
            // set for this update.
            mTargetBone.X = mHandCurrentPosition.x;
            mTargetBone.Y = mHandCurrentPosition.y;
        }
	}
}
