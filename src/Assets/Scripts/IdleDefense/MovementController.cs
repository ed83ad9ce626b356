/*
 * Moves its transform in a straight line at a set speed for a computed time. moveToTarget works
 * out the velocity and travel time. onManagedUpdate, called by the owner each frame, advances the
 * position and stops once that time is used up.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class MovementController : MonoBehaviour
	{
		private float mAceleration;
		private Vector2 mVelocity;
		private float mMoveSecondsElapsed;
		private float mTotalMovingTime;

		public MovementController setVelocity(float pVelocityX, float pVelocityY)
		{
			enabled = true;
			mVelocity.Set(pVelocityX, pVelocityY);
			return this;
		}

		public bool isMoving()
		{
			return (!(mVelocity.x == 0 && mVelocity.y == 0));
		}

		public Vector2 getVelocity()
		{
			return mVelocity;
		}

		public void onManagedUpdate(float pSecondsElapsed)
		{
			if (isMoving())
			{
				float elapsedSeconds = pSecondsElapsed;
				mMoveSecondsElapsed += elapsedSeconds;
				float posChangeX = mVelocity.x * elapsedSeconds;
			    float posChangeY = mVelocity.y * elapsedSeconds;
				
				Vector3 currentPosition = transform.position;
				Vector3 newPosition = currentPosition + new Vector3(posChangeX, posChangeY, 0);
				
				if (mMoveSecondsElapsed >= mTotalMovingTime)
				{
					transform.position = newPosition;
					stopMoving();
				}
				else
				{
					transform.position = newPosition;
				}
			}
			else
			{
				stopMoving();
			}
		}

		public float moveToTarget(Vector3 pTargetPosition, float pVelocity)
		{
			Vector3 currentPosition = transform.position;

			if (MathUtils.approximately(currentPosition.x, pTargetPosition.x) 
				&& MathUtils.approximately(currentPosition.y, pTargetPosition.y))
			{
				transform.position = pTargetPosition;
				stopMoving();
				
				return 0;
			}
			
			float vx = pTargetPosition.x - currentPosition.x;
			float vy = pTargetPosition.y - currentPosition.y;
			// Speed is split along the direction to the target, e.g. from (0,0) to (3,4) at speed
			// 5 the velocity is (3,4) and the time 3/3 = 1 s. A zero x speed falls back to the y
			// axis to avoid dividing by zero.
			float angleRad = MathUtils.atanRad(vy, vx);
			float velocityX = pVelocity * MathUtils.cosRad(angleRad);
			float velocityY = pVelocity * MathUtils.sinRad(angleRad);

			mMoveSecondsElapsed = 0;
			mTotalMovingTime = MathUtils.abs(velocityX != 0 ? vx / velocityX : vy / velocityY);
			
			setVelocity(velocityX, velocityY);
			
			return mTotalMovingTime;
		}

		/// <summary>
		/// setVelocity turns the component on, so enabled is cleared after that call.
		/// </summary>
		public void stopMoving() {
			setVelocity(0, 0);
			enabled = false;
		}
	}
}
