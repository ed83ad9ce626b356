using System;
using ralderix;
using UnityEngine;

namespace IdleDefense
{
	// A bullet fired by ProjectileBulletAttackController.fireBullet: it flies along the arc LogicGeneral.predictiveAim
	// gives (start velocity, gravity, flight time). It hits its intended target when it touches it or reaches the
	// aimed point while the target can still be hit, releases the damage (or the healing), tells the hit listener,
	// then goes back to its pool. A bullet that ignores live targets, or whose target is gone, lands at the aimed point.
	public class ProjectileBulletController : MonoBehaviour
	{
		private Pool<ProjectileBulletController> mPool;
		private Action<ProjectileBulletController, GameCharacterController> mOnHitListener;
		private bool mIgnoreLiveTarget;
		private bool mFlying;
		private bool mAlive;

		private GameCharacterController mOwner;
		private GameCharacterController mIntendTarget;
		private Vector3 mStartPosition;
		private Vector3 mVelocity;
		private float mGravity;
		private float mFlyTime;
		private float mSecondsElapsed;
		private bool mHealing;
		private bool mCrit;
		private bool mUseSkill;
		private NetBigInteger mDamage;

		public static Pool<ProjectileBulletController> createPool(ProjectileBulletController pPrefab, Transform pParent)
		{
			Pool<ProjectileBulletController> result = Pool<ProjectileBulletController>.create(pPool =>
				UIHelper.instantiate(pPrefab, PoolsManager.formatName(pPrefab, pPool), pParent).setPool(pPool));
			result.setOnObtainListener(onObtain).setOnFreeListener(onFree);
			return result;
		}

		private static void onObtain(Pool<ProjectileBulletController> pPool, ProjectileBulletController pBullet)
		{
			pBullet.mAlive = true;
			pBullet.gameObject.SetActive(true);
		}

		private static void onFree(Pool<ProjectileBulletController> pPool, ProjectileBulletController pBullet)
		{
			pBullet.mAlive = false;
			pBullet.mFlying = false;
			pBullet.mOnHitListener = null;
			pBullet.mIgnoreLiveTarget = false;
			pBullet.mOwner = null;
			pBullet.mIntendTarget = null;
			pBullet.mDamage = null;
			pBullet.gameObject.SetActive(false);
		}

		private ProjectileBulletController setPool(Pool<ProjectileBulletController> pPool)
		{
			mPool = pPool;
			return this;
		}

		public ProjectileBulletController setOnHitListener(Action<ProjectileBulletController, GameCharacterController> pListener)
		{
			mOnHitListener = pListener;
			return this;
		}

		public ProjectileBulletController setIgnoreLiveTarget(bool pIgnore)
		{
			mIgnoreLiveTarget = pIgnore;
			return this;
		}

		public GameCharacterController getIntendTarget()
		{
			return mIntendTarget;
		}

		public void setSortingOrder(int pOrder)
		{
			foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
			{
				renderer.sortingOrder = pOrder;
			}
		}

		public void release(GameCharacterController pOwner, Vector3 pStartPosition, Vector3 pVelocity, float pGravity, float pFlyTime
			, float pTargetY, GameCharacterController pIntendTarget, bool pHealing, bool pCrit, bool pUseSkill, NetBigInteger pDamage)
		{
			mOwner = pOwner;
			mStartPosition = pStartPosition;
			mVelocity = pVelocity;
			mGravity = pGravity;
			mFlyTime = pFlyTime;
			mIntendTarget = pIntendTarget;
			mHealing = pHealing;
			mCrit = pCrit;
			mUseSkill = pUseSkill;
			mDamage = pDamage;
			mSecondsElapsed = 0;
			mFlying = true;
			mAlive = true;
			transform.position = pStartPosition;
			faceTo(pVelocity);
		}

		void Update()
		{
			if (!mFlying)
			{
				return;
			}

			mSecondsElapsed += GameProperties.getInstance().getGameTimeDelta();
			bool arrived = mSecondsElapsed >= mFlyTime;
			float t = arrived ? mFlyTime : mSecondsElapsed;
			transform.position = mStartPosition + mVelocity * t + Vector3.down * (0.5f * mGravity * t * t);
			faceTo(mVelocity + Vector3.down * (mGravity * t));

			GameCharacterController target = mIgnoreLiveTarget ? null : mIntendTarget;
			if (target != null && !target.canBeTarget())
			{
				target = null;
			}

			// a bullet a character fires at itself (a healer) goes its whole arc
			if (target != null && (arrived || (target != mOwner && target.getCollisionRect().Contains(transform.position))))
			{
				hit(target);
			}
			else if (arrived)
			{
				hit(null);
			}
		}

		private void hit(GameCharacterController pTarget)
		{
			mFlying = false;
			if (pTarget != null && mDamage != null)
			{
				if (mHealing)
				{
					pTarget.getHealthController().addHpQuantity(mDamage);
				}
				else
				{
					pTarget.getHit(new AttackInfo(mOwner, mDamage, mCrit, mUseSkill));
				}
			}

			if (mOnHitListener != null)
			{
				mOnHitListener(this, pTarget);
			}

			// the listener may have given the bullet back to its pool already
			if (mAlive)
			{
				mPool.free(this);
			}
		}

		private void faceTo(Vector3 pDirection)
		{
			if (pDirection.x != 0 || pDirection.y != 0)
			{
				transform.eulerAngles = new Vector3(0, 0, MathUtils.atanRad(pDirection.y, pDirection.x) * 180f / Mathf.PI);
			}
		}
	}
}
