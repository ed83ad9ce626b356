using System;
using UnityEngine;

namespace IdleDefense
{
	// A small falling-body motion for dropped coins, gems and the courier egg: the object flies with its velocity
	// under gravity down to its ground line (its start height less pHeight), raises onHitGround the first time it
	// lands, bounces pStableLoop times at most (keeping pBounce of its vertical speed, pSpinDamping of its
	// horizontal speed and spin) and rests once a bounce is slower than pStableSpeed.
	public class CustomPhysic : MonoBehaviour
	{
		private const float SPIN_PER_SPEED = 90f;

		public bool enableRotation = true;
		public event Action onHitGround;

		private Vector2 mVelocity;
		private Vector2 mGravity;
		private float mGroundY;
		private int mStableLoop;
		private float mSpinDamping;
		private float mBounce;
		private float mStableSpeed;
		private float mSpin;
		private int mBounces;
		private bool mMoving;
		private bool mLanded;

		public void Release(Vector2 pVelocity, float pHeight)
		{
			Release(pVelocity, pHeight, 0, 0f, 0f, 0f, new Vector2(0, -10));
		}

		public void Release(Vector2 pVelocity, float pHeight, int pStableLoop, float pSpinDamping, float pBounce, float pStableSpeed, Vector2 pGravity)
		{
			mVelocity = pVelocity;
			mGravity = pGravity;
			mGroundY = transform.position.y - pHeight;
			mStableLoop = pStableLoop;
			mSpinDamping = pSpinDamping;
			mBounce = pBounce;
			mStableSpeed = pStableSpeed;
			mSpin = -pVelocity.x * SPIN_PER_SPEED;
			mBounces = 0;
			mLanded = false;
			mMoving = true;
		}

		void Update()
		{
			if (!mMoving)
			{
				return;
			}

			float dt = Time.deltaTime;
			mVelocity += mGravity * dt;
			Vector3 position = transform.position;
			position.x += mVelocity.x * dt;
			position.y += mVelocity.y * dt;
			if (enableRotation)
			{
				transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z + mSpin * dt);
			}

			if (position.y <= mGroundY && mVelocity.y < 0)
			{
				position.y = mGroundY;
				mBounces++;
				mVelocity = new Vector2(mVelocity.x * mSpinDamping, -mVelocity.y * mBounce);
				mSpin *= mSpinDamping;
				if (mBounces > mStableLoop || mVelocity.y <= mStableSpeed)
				{
					mMoving = false;
				}
				transform.position = position;
				if (!mLanded)
				{
					mLanded = true;
					if (onHitGround != null)
					{
						onHitGround();
					}
				}
				return;
			}
			transform.position = position;
		}
	}
}
