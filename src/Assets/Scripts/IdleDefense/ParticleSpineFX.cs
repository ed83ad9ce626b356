using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace IdleDefense
{
	// An effect object made of a particle system and/or a Spine animation (PoolsManager.obtainFX, OneTimeFxController):
	// enabled while its object is active; play restarts it; autoDeactive hides it once a one-time effect is over.
	public class ParticleSpineFX
	{
		private const float ONE_TIME_SECONDS = 1f;

		public GameObject container;
		private ParticleSystem mParticleSystem;
		private SkeletonAnimation mSkeleton;
		private int mPlayCount;

		public ParticleSpineFX(GameObject pContainer)
		{
			container = pContainer;
			mParticleSystem = pContainer.GetComponent<ParticleSystem>();
			mSkeleton = pContainer.GetComponent<SkeletonAnimation>();
		}

		public Transform transform
		{
			get { return container.transform; }
		}

		public bool enabled
		{
			get { return container.activeSelf; }
			set { container.SetActive(value); }
		}

		public ParticleSystem GetParticleSystem()
		{
			return mParticleSystem;
		}

		public void play()
		{
			mPlayCount++;
			container.SetActive(true);
			if (mParticleSystem != null)
			{
				mParticleSystem.Play();
			}
			if (mSkeleton != null && !string.IsNullOrEmpty(mSkeleton.AnimationName))
			{
				mSkeleton.AnimationState.SetAnimation(0, mSkeleton.AnimationName, true);
			}
		}

		public void setSortingOrder(int pOrder)
		{
			foreach (Renderer renderer in container.GetComponentsInChildren<Renderer>(true))
			{
				renderer.sortingOrder = pOrder;
			}
		}

		public void autoDeactive()
		{
			ralderix.CoroutineUtil.StartCoroutine(iEAutoDeactive(mPlayCount));
		}

		private IEnumerator iEAutoDeactive(int pPlayCount)
		{
			yield return new WaitForSeconds(ONE_TIME_SECONDS);
			// not when it was played again meanwhile
			if (pPlayCount == mPlayCount)
			{
				enabled = false;
			}
		}
	}
}
