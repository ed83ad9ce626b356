/*
 * Moves the view camera sideways between limits worked out from the two towers. On each managed
 * update it takes a target x from the follow target and raises it to the minimum, and to an
 * optional one-shot floor. Unless free transition is on, it clamps that target to the range, then
 * eases the camera toward it. A separate timed move, started by startMoveTo and advanced by
 * updateCameraMovingAnimation, slides the camera to a given x along an ease-out curve. setUp must
 * run before the first update so that the range and camera size are set.
 */
using UnityEngine;
using ralderix;

namespace IdleDefense
{
    /**
    * // assume setFollowTarget(player) is called.
    mMinCameraX should be about 2.5 -> first city
    mMaxCameraX should be about 18 -> tower
    * - if player is in the front, camera will follow player
    * - if not camera will goes back to mMinCameraX
    */
    public class CameraFollower : MonoBehaviour
    {
        public Camera viewCamera;

        private Transform mFollowTarget;
        private float mLastTargetX;
        private float mCameraTargetX;
        private float mMinCameraX;
        private float mMaxCameraX;
        private bool mFreeTransition;
        private Vector2 mCameraSize;
        private float mMinCameraXForNow;
        private bool mMinCameraXForNowEnable;
        private bool mIgnoreLowerMinPlayer = true;
        public void setFreeTransition(bool pFree)
        {
            mFreeTransition = pFree;
        }

        public bool isFreeTransition()
        {
            return mFreeTransition;
        }

        /// <summary>
        /// True once the camera's center is at least 2.5 units to the right of the allied tower.
        /// </summary>
        public bool isInLegalRange(Transform pAlliesTower)
        {
            return this.viewCamera.transform.position.x >= pAlliesTower.position.x + 2.5f;
        }

        public void setFollowTarget(Transform pTarget)
        {
            mFollowTarget = pTarget;
        }

        public Vector2 getSize()
        {
            return mCameraSize;
        }

        public void setIgnoreLowerMinPlayer(bool pIgnore)
        {
            this.mIgnoreLowerMinPlayer = pIgnore;
        }

        public float getMinCameraX()
        {
            return mMinCameraX;
        }

        /// <summary>
        /// Sets a temporary floor on the target x. It holds until the target reaches it, and then
        /// onManagedUpdate switches it off.
        /// </summary>
        public void applyMinCameraXForNow(float pValue)
        {
            mMinCameraXForNow = pValue;
            mMinCameraXForNowEnable = true;
        }

        public void setCameraRange(Vector2 pRange)
        {
            mMinCameraX = pRange.x;
            mMaxCameraX = pRange.y;
        }

        public void setUp(Transform pAlliesTower, Transform pEnemyTower)
        {
            mCameraSize = UIHelper.getCameraSize(this.viewCamera);
            
            // The limits keep the view edge 3 units beyond each tower. With the allied tower at 0
            // and a view 10 units wide, the minimum center x is 0 - 3 + 5 = 2.
            mMinCameraX = pAlliesTower.transform.position.x-3 + (mCameraSize.x * 0.5f);
            mMaxCameraX = pEnemyTower.transform.position.x + 3 - (mCameraSize.x * 0.5f);

            mMinCameraXForNowEnable = false;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            Vector3 position = this.viewCamera.transform.position;
            float cameraX = position.x;
            float playerX = mFollowTarget != null ? mFollowTarget.transform.position.x : mMinCameraX;
            if (mIgnoreLowerMinPlayer) playerX = MathUtils.max(mMinCameraX, playerX); // because player.x could < minCameraX if player is not in the front.
            if (mMinCameraXForNowEnable)
            {
                if (playerX < mMinCameraXForNow)
                {
                    playerX = mMinCameraXForNow;
                }
                else
                {
                    mMinCameraXForNowEnable = false;
                }
            }
            // Runs while the target has changed or the camera has not yet arrived.
            if (mLastTargetX != playerX || cameraX != mCameraTargetX)
            {
                mLastTargetX = playerX;
                mCameraTargetX = playerX;
                if (!mFreeTransition)
                {
                    if (mCameraTargetX < mMinCameraX) mCameraTargetX = mMinCameraX;
                    if (mCameraTargetX > mMaxCameraX) mCameraTargetX = mMaxCameraX;
                }
                // Closes the gap at twice its size per second, so motion slows as the camera nears
                // the target. A gap of 4 with 0.1s elapsed moves the camera 0.8 units.
                cameraX += (mCameraTargetX - cameraX) / 0.5f * pSecondsElapsed;
                this.viewCamera.transform.position = new Vector3(cameraX, position.y, position.z);
            }
        }



        private float mCameraMovingSecondsTotals;
        private float mCameraMovingSecondsElapsed;
        private float mCameraMovingTargetX;
        private Vector3 mCamearMovingStartPosition;

        public void moveToStartPosition()
        {
            Vector3 position = viewCamera.transform.position;
            viewCamera.transform.position = new Vector3(mMinCameraX, position.y, position.z);
        }

        public void startMoveTo(float pCameraX, float pSecondDuration)
        {
            mCameraMovingSecondsTotals = pSecondDuration;
            mCameraMovingSecondsElapsed = 0;
            mCamearMovingStartPosition = viewCamera.transform.position;
            // Stores the distance to travel rather than the destination.
            mCameraMovingTargetX = pCameraX - mCamearMovingStartPosition.x;
        }

        public void updateCameraMovingAnimation(float pSecondsElapsed)
        {
            mCameraMovingSecondsElapsed += pSecondsElapsed;
            float percent = mCameraMovingSecondsElapsed / mCameraMovingSecondsTotals;
            if (percent >= 1f)
            {
                percent = 1f;
            }
            // Time is held at the duration, so the camera stays at the destination after the move
            // ends.
            float time = mCameraMovingSecondsElapsed;
            float duration = mCameraMovingSecondsTotals;
            float startValue = mCamearMovingStartPosition.x;
            float changeValue = mCameraMovingTargetX;
            if (time >= duration)
            {
                time = duration;
            }
            // Normalized time minus 1 feeds a circular ease-out. At t=0 the root is 0 and the
            // camera sits at the start; at t=1 it reaches start plus change. Moving from 2 to 10,
            // halfway gives 2 + 8·√0.75 ≈ 8.93, so most of the travel happens early.
            time /=duration;
            time--;
            float newValue = changeValue * Mathf.Sqrt ( 1 - time * time ) + startValue;
            viewCamera.transform.position = new Vector3(newValue, mCamearMovingStartPosition.y, mCamearMovingStartPosition.z);
        }
    }
}
