/*
 * Drops an egg that explodes on landing and then hides itself. fall starts the idle loop, releases
 * the physics body with a downward force and a height two above the current position, and
 * subscribes to the ground hit. The explosion's animation events raise onExplosion and star
 * effects, and its completion deactivates the object.
 */
using UnityEngine;
using Spine.Unity;
using ralderix;
using System;

namespace IdleDefense
{
	public class CourierEgg : MonoBehaviour
	{
		[SpineAnimation, SerializeField]
		private String mIdleAnim;
		[SpineAnimation, SerializeField]
		private String mExplosionAnim;
		[SerializeField]
		private SkeletonAnimation mSkeleton;
		[SerializeField]
		private CustomPhysic mPhysic;
		public Action onExplosion;

		public void fall()
		{
			float num = base.transform.position.y + 2f;
			mSkeleton.play(mIdleAnim, true);
			Vector2 pForceDirection = new Vector2(0f, -8f);
			mPhysic.Release(pForceDirection, num);
			mPhysic.onHitGround += onHitGround;
			// Uses the same negative y-times-1000 scale as ZOrderController; with y = 5 the height
			// is 7, so the order comes out near 2000.
			mSkeleton.GetComponent<MeshRenderer>().sortingOrder = -Mathf.FloorToInt((base.transform.position.y - num) * 1000f);
		}

		private void Update()
		{
			mSkeleton.timeScale = GameProperties.getInstance().getGameSpeed();
		}

		private void onHitGround()
		{
			// Unsubscribing first means only the first ground hit explodes the egg.
			mPhysic.onHitGround -= onHitGround;
			explode();
		}

		private void explode()
		{
			mSkeleton.play(mExplosionAnim, false, null, delegate(Spine.TrackEntry tracker)
			{
				base.gameObject.SetActive(false);
			}, delegate(Spine.TrackEntry trackEntry, Spine.Event e)
			{
				if (onExplosion != null)
				{
					onExplosion();
				}
				FXController.PlayStarFX(base.transform);
			});
			SoundManager.getInstance().onChickenEggExplode();
		}
	}
}
