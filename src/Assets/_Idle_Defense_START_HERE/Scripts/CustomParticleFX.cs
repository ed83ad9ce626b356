/*
 * Shows a UI particle effect. play activates the object and starts its ParticleSystem, which is
 * looked up on the first play. autoDeactive hides the object after mLifeTime plus a delay and then
 * runs an optional callback. A new call cancels the earlier timer, because all coroutines on this
 * component are stopped first. clear and stop hide at once. iEmoveEmitsSeparately tweens the whole
 * object to a target and then raises onFinishedMovement.
 */
using System;
using System.Collections;
using UnityEngine;

namespace IdleDefense
{
    // A particle effect of the UI (CanvasFX): played at a position, hidden again after its life time,
    // and able to fly its particles to a currency hub (ObjectiveProgress).
    public class CustomParticleFX : ralderix.CustomFX
    {
        [SerializeField]
        private float mLifeTime = 1f;
        /// <summary>
        /// Stays null until the first play; it is also null when the object has no ParticleSystem.
        /// </summary>
        private ParticleSystem mParticleSystem;

        /// <summary>
        /// Raised once the move started by iEmoveEmitsSeparately has had its full time.
        /// </summary>
        public Action onFinishedMovement;

        public GameObject container
        {
            get { return gameObject; }
        }

        public void setPosition(Vector3 pPosition)
        {
            transform.position = pPosition;
        }

        public void play()
        {
            gameObject.SetActive(true);
            if (mParticleSystem == null)
            {
                mParticleSystem = GetComponent<ParticleSystem>();
            }
            if (mParticleSystem != null)
            {
                mParticleSystem.Play();
            }
        }

        public void autoDeactive(int pDelay = 0, Action pOnDeactive = null)
        {
            // Stops a pending hide, so only the latest timer and callback apply.
            StopAllCoroutines();
            // The delay is whole seconds. For example, a life time of 1 and a delay of 2 hide the
            // object after 3 seconds.
            StartCoroutine(iEAutoDeactive(mLifeTime + pDelay, pOnDeactive));
        }

        private IEnumerator iEAutoDeactive(float pSeconds, Action pOnDeactive)
        {
            yield return new WaitForSeconds(pSeconds);
            // The callback runs only after the object is hidden.
            gameObject.SetActive(false);
            if (pOnDeactive != null)
            {
                pOnDeactive();
            }
        }

        // removes the particles at once
        public override void clear()
        {
            // Cancels any pending hide, so its callback never runs.
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        // stops the effect: no particle outlives it here
        public override void stop()
        {
            clear();
        }

        public IEnumerator iEmoveEmitsSeparately(Transform pTarget, float pDelay, float pMoveTime, LeanTweenType pEase)
        {
            yield return new WaitForSeconds(pDelay);
            // The target's position is read once, so a target that moves during the tween is not
            // followed.
            LeanTween.move(gameObject, pTarget.position, pMoveTime).setEase(pEase);
            // Waits the tween's own duration before reporting that the move is finished.
            yield return new WaitForSeconds(pMoveTime);
            if (onFinishedMovement != null)
            {
                onFinishedMovement();
            }
        }
    }
}
