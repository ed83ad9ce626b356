/*
 * Coin that, after an optional delay, moves as a simple projectile using game time. Each frame it
 * moves by its velocity and adds g to its vertical speed. On reaching mHeight it bounces, losing
 * absorbY of its vertical speed and absorbX of its horizontal speed on each contact. When the
 * rebound becomes too small it stops, and if release asked for flying collection it is tweened
 * toward the top-left corner of the camera view over 0.15 seconds. release arms each throw and
 * resets the velocity from startVx and startVy.
 */
using ralderix;
using UnityEngine;

namespace IdleDefense
{
    public class A11Gold : MonoBehaviour
    {
        /// <summary>
        /// Current velocity, overwritten by release from startVx and startVy.
        /// </summary>
        public float mVx;
        public float mVy;

        public float startVx;
        public float startVy;
        /// <summary>
        /// Added to mVy every frame, so a negative value pulls the coin down toward mHeight.
        /// </summary>
        public float g;
        /// <summary>
        /// Ground level in world y; the coin is clamped to it on every contact.
        /// </summary>
        public float mHeight;

        /// <summary>
        /// Fractions of speed lost on each ground contact; for example, absorbY 0.5 turns a landing
        /// speed of 4 into an upward speed of 2.
        /// </summary>
        public float absorbX;
        public float absorbY;

        private bool falling = false;
        private bool mFlyingCollect;
        /// <summary>
        /// Seconds of game time left before the coin appears and starts falling.
        /// </summary>
        private float mDelay = 0;

        private Renderer mRenderer;

        private void Start()
        {
            mRenderer = this.GetComponent<Renderer>();
            if (mRenderer == null)
            {
                mRenderer = this.GetComponentInChildren<Renderer>();
            }
        }

        private void Update()
        {
            // Runs until mDelay drops below zero. On that frame the renderer is shown and falling
            // switches on; later frames skip this block.
            if (mDelay >= 0)
            {
                float deltaTime = GameProperties.getInstance().getGameTimeDelta();
                mDelay -= deltaTime;

                if (mRenderer != null)
                {
                    mRenderer.enabled = mDelay <= 0;
                }
                falling = mDelay <= 0;
            }

            if (falling)
            {
                float deltaTime = GameProperties.getInstance().getGameTimeDelta();
                Vector3 position = this.transform.position;
                float x = position.x + mVx * deltaTime;
                mVy += g * deltaTime;
                float y = position.y + mVy * deltaTime;

                // check ground
                if (y <= mHeight)
                {
                    // absorb force
                    mVy = Mathf.Abs(mVy) - Mathf.Abs(mVy) * absorbY;
                    // The bounce ends once the rebound is no more than one frame of gravity. For
                    // example, with g at -10 and a step of 0.02 s, any rebound at or below 0.2
                    // stops the coin.
                    if (mVy <= Mathf.Abs(g * deltaTime))
                    {
                        mVy = 0;
                        falling = false;

                        if (mFlyingCollect)
                        {
                            // The destination is the top-left corner of the main camera's view,
                            // computed from its centre and size.
                            Camera cam = CameraRenderer.instance.getMainCamera();
                            Vector2 camCenter = cam.transform.position;
                            Vector2 camSize = UIHelper.getCameraSize(cam);
                            Vector2 topLeft = camCenter + new Vector2(-camSize.x * 0.5f, camSize.y * 0.5f);
                            Transform t = this.transform;
                            Vector3 firstPos = t.position;
                            // The tween lerps from the landing point over 0.15 seconds. The corner
                            // is captured now, so camera movement during the tween is not
                            // followed.
                            LeanTween.value(0, 1, 0.15f).setOnUpdate((float val) =>
                            {
                                t.position = Vector3.Lerp(firstPos, topLeft, val);
                            });
                        }
                    }
                    y = mHeight;

                    // absorb Vx
                    float prevVx = mVx;
                    mVx -= mVx * absorbX;
                    // If absorption flips or zeroes the horizontal speed, which happens with
                    // absorbX of 1 or more, the coin stops sliding and this frame's horizontal
                    // step is undone.
                    if (prevVx * mVx <= 0)
                    {
                        mVx = 0;
                        x = position.x; // reset x
                    }
                }

                transform.position = new Vector3(x, y, transform.position.z);
            }
        }

        public void release(float pDelay, bool pFlyingCollect)
        {
            this.mDelay = pDelay;
            // A zero or negative delay lets the coin fall from the next Update; a positive delay
            // hides it until the delay runs out.
            this.falling = mDelay <= 0;
            this.mVx = this.startVx;
            this.mVy = this.startVy;
            this.mFlyingCollect = pFlyingCollect;
        }
    }
}
