/*
 * Drives a Spine-animated courier that runs until it is tapped. Each frame while moving, Update
 * matches animation speed to the game speed and turns to face the direction of the position change
 * since the last frame. It then checks touches, unless a menu panel or the tutorial is active. A
 * touch that begins near the center point raises onHit, stops movement and further hit checks, and
 * plays the tap animation, which hands back to the run animation when it completes.
 */
using UnityEngine;
using Spine.Unity;
using ralderix;
using System;
using Spine;

namespace IdleDefense
{
	public class Courier : MonoBehaviour
	{
		public Action onHit;
		[SpineAnimation]
		public String runAnimation = "run";
		[SpineAnimation]
		public String tapAnimation = "tap";
		public SkeletonAnimation animation;
		[SerializeField]
		private Transform mCenterPoint;
		private Vector3 mPreviousPosition;
		private Vector3 mCurrenPostion;
		private Vector2 mVelocity;
		/// <summary>
		/// Cleared on a hit, and OnEnable does not set it back, so a re-enabled courier cannot be
		/// hit again until other code sets it.
		/// </summary>
		public bool allowGetHit = true;
		public bool moving = true;

		private void run()
		{
			animation.playFromStart(runAnimation, true);
		}

		private void tap()
		{
			animation.playFromStart(tapAnimation, true, null, delegate(TrackEntry entry)
			{
				run();
			});
		}

		private void Start()
		{
			mCurrenPostion = base.transform.position;
		}

		private void OnEnable()
		{
			moving = true;
			run();
		}

		private void Update()
		{
			if (moving)
			{
				animation.timeScale = GameProperties.getInstance().getGameSpeed();
				mCurrenPostion = base.transform.position;
				mVelocity = (mCurrenPostion - mPreviousPosition).normalized;
				mPreviousPosition = mCurrenPostion;
				// Zero horizontal motion, as when standing still, counts as the non-negative case.
				if (mVelocity.x >= 0f)
				{
					base.transform.FlipX(-1);
				}
				else
				{
					base.transform.FlipX(1);
				}
				if (allowGetHit && !MenuScene.instance.isThereAnyPanelActive() && !TutorialManager.getInstance().isProcessing())
				{
					checkTouch();
				}
			}
		}

		private void checkTouch()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began)
				{
					Vector2 origin = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, 0f)).origin;
					// The hit area is a square reaching 1.75 from mCenterPoint on each axis; with
					// the center at (2, 0), a touch at (3.5, 1) hits.
					if (Mathf.Abs(origin.x - mCenterPoint.position.x) < 1.75f && Mathf.Abs(origin.y - mCenterPoint.position.y) < 1.75f)
					{
						if (onHit != null)
						{
							onHit();
						}
						allowGetHit = false;
						moving = false;
						tap();
					}
				}
			}
		}

		private void checkMouse()
		{
			if (Input.GetMouseButtonDown(0))
			{
				Vector2 origin = Camera.main.ScreenPointToRay(Input.mousePosition).origin;
				if (Mathf.Abs(origin.x - mCenterPoint.position.x) < 1.75f && Mathf.Abs(origin.y - mCenterPoint.position.y) < 1.75f)
				{
					if (onHit != null)
					{
						onHit();
					}
					allowGetHit = false;
					moving = false;
					tap();
				}
			}
		}
	}
}
