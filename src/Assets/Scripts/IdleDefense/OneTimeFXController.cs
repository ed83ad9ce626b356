/*
 * Wraps its game object in a ParticleSpineFX once, then plays it at a position and sorting order
 * and lets it deactivate itself. init must run before show.
 */
using Spine.Unity;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
	public class OneTimeFxController : MonoBehaviour
	{
		private bool mInit;
		private ParticleSpineFX mFX;

		public void init()
		{
			if (!mInit)
			{
				mInit = true;
				ParticleSystem pary = GetComponent<ParticleSystem>();
				SkeletonAnimation skeAni = GetComponent<SkeletonAnimation>();
				
				mFX = new ParticleSpineFX(gameObject);
			}
		}

		public void show(Vector3 pPosition, int pZOder)
		{
			transform.position = pPosition;
			mFX.play();
			mFX.setSortingOrder(pZOder);
			mFX.autoDeactive();
		}

		public ParticleSystem getParticleSystem()
		{
			return mFX.GetParticleSystem();
		}
	}
}
