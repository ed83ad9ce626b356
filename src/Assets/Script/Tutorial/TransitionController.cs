/*
 * Plays a shrinking-hole transition shown through a dedicated camera, as a singleton reached
 * through instance. Both activeTranstion overloads start a coroutine that shows mRootTransition,
 * enables mSubCamera, sets mHole to full scale and tweens it down with LeanTween while keeping the
 * sub camera and the root on the main camera's X. Afterwards the coroutine hides everything and
 * invokes the callback. The position overload also turns the UI camera off and back on, and it
 * cleans up inside the coroutine. The Transform overload leaves the UI camera alone, makes the
 * hole track the target and cleans up in the tween's completion callback. Both overloads share
 * mHole, mRootTransition and mSubCamera, so overlapping calls act on the same objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using UnityEngine.Events;
namespace IdleDefense
{
    public class TransitionController : MonoBehaviour
    {
        static TransitionController mInstance = null;
        Camera mMainCamera;
        Camera uICamera;
        [SerializeField]
        Camera mSubCamera;
        [SerializeField]
        GameObject mRootTransition;
        [SerializeField]
        GameObject mHole;
        bool mWaitForTransition;
        Transform mTarget;
        /// <summary>
        /// Each transition tweens the hole's localScale from FULL_SIZE_HOLE (15.5) down to
        /// TRANSITION_SIZE_HOLE (3.5).
        /// </summary>
        readonly Vector2 FULL_SIZE_HOLE = new Vector2(15.5f, 15.5f);
        readonly Vector2 TRANSITION_SIZE_HOLE = new Vector2(3.5f, 3.5f);
        public static TransitionController instance
        {
            get
            {
                return mInstance;
            }

        }

        /// <summary>
        /// The first instance to wake becomes the singleton, and any later instance destroys its
        /// own GameObject.
        /// </summary>
        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }

            else if (mInstance != null)
            {
                Destroy(gameObject);
            }
        }
        /// <summary>
        /// The transition starts hidden. mMainCamera is not serialized, so it falls back to
        /// Camera.main here.
        /// </summary>
        void Start()
        {
            mRootTransition.SetActive(false);
            mSubCamera.enabled = false;
            if (mMainCamera == null)
            {
                mMainCamera = Camera.main;
            }
        }
        public void activeTranstion(Vector2 pPosition, float pDuration, float pStartDelay = 0, float pEndDelay = 0, UnityAction pOnFinished = null)
        {
            StartCoroutine(iEActiveTranstion(pPosition, pDuration, pStartDelay, pEndDelay, pOnFinished));
        }
        public void activeTranstion(Transform pTarget, float pDuration, float pDelay = 0, UnityAction pOnFinished = null)
        {
            mTarget = pTarget;
            StartCoroutine(iEActiveTranstion(pTarget, pDuration, pDelay, pOnFinished));
        }
        IEnumerator iEActiveTranstion(Vector2 pPosition, float pDuration, float pStartDelay, float pEndDelay, UnityAction pOnFinished)
        {
            CameraRenderer.instance.setActiveUICamera(false);
            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);
            mWaitForTransition = true;
            mRootTransition.SetActive(true);
            mSubCamera.enabled = true;
            mHole.transform.localScale = FULL_SIZE_HOLE;
            mHole.transform.SetX(pPosition.x);
            mHole.transform.SetY(pPosition.y);

            // WaitForSeconds uses scaled time, so this delay does not pass while Time.timeScale is
            // 0.
            yield return new WaitForSeconds(pStartDelay);
            bool process = true;
            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration)
            .setOnUpdate((Vector2 val) =>
            {
                mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                mMainCamera.transform.SetX(mMainCamera.transform.position.x);
            }).setOnComplete(() =>
            {
                process = false;
            });
            // process flips only in the tween's completion callback, so the coroutine resumes
            // after the hole reaches 3.5 and only then runs the end delay and cleanup.
            yield return new WaitUntil(() => !process);
            if (pEndDelay > 0)
            {
                yield return new WaitForSeconds(pEndDelay);
            }
            mWaitForTransition = false;
            mRootTransition.SetActive(false);
            mSubCamera.enabled = false;
            CameraRenderer.instance.setActiveUICamera(true);
            if (pOnFinished != null) pOnFinished.Invoke();
        }
        IEnumerator iEActiveTranstion(Transform pTarget, float pDuration, float pDelay, UnityAction pOnFinished)
        {
            mSubCamera.transform.SetX(mMainCamera.transform.position.x);
            mRootTransition.transform.SetX(mMainCamera.transform.position.x);
            mMainCamera.transform.SetX(mMainCamera.transform.position.x);
            mWaitForTransition = true;
            mRootTransition.SetActive(true);
            mSubCamera.enabled = true;
            mHole.transform.localScale = FULL_SIZE_HOLE;
            yield return new WaitForSeconds(pDelay);
            // In this overload the coroutine ends once the tween starts. Teardown and the callback
            // run in setOnComplete, and the hole copies the target's full position on each update
            // so it follows a moving target.
            LeanTween.scale(mHole, TRANSITION_SIZE_HOLE, pDuration).setOnStart(() =>
            {
                mHole.transform.SetX(pTarget.position.x);
                mHole.transform.SetY(pTarget.position.y);
            })
            .setOnUpdate((Vector2 val) =>
            {
                mSubCamera.transform.SetX(mMainCamera.transform.position.x);
                mRootTransition.transform.SetX(mMainCamera.transform.position.x);
                mMainCamera.transform.SetX(mMainCamera.transform.position.x);
                mHole.transform.position = pTarget.position;
            }).setOnComplete(() =>
            {
                mWaitForTransition = false;
                mRootTransition.SetActive(false);
                mSubCamera.enabled = false;
                if (pOnFinished != null) pOnFinished.Invoke();
            });
        }
    }
}
