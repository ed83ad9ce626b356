/*
 * Shows a power-up countdown as a world-space sprite and text that track a UI slot through the
 * camera mapping. Enabling the object starts a vertical scale-in and an update coroutine that
 * waits for setup. The coroutine then ticks once per second: it writes the remaining time, turns a
 * pulsing warning on below ten seconds and off otherwise, and hides both itself and the slot when
 * the timer stops. setWaring tracks the warning state so the pulse is started and stopped only on
 * changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ralderix;
using System.Collections.Generic;


namespace IdleDefense
{
    public class PowerUpCoutdownShowV2 : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve mAnimationCurve;
        [SerializeField]
        private SpriteRenderer mImgPowerupIcon;
        [SerializeField]
        private TextMesh mTxtCoutdown;
        public Transform iconCenter;

        private Transform mRelatedUIObj;
        private TimerTask mTimerTask;
        private bool mWarning;

        private WaitForSeconds mSecond = new WaitForSeconds(1f);
        private int mTweenId;
        private Coroutine mWarningCoroutine;
        private bool mInitialized;
        private int mPowerUpType;
        private Vector3 mDefaultTextScale;

        void Start()
        {
            mTxtCoutdown.text = string.Empty;
            // The text renderer takes the icon's sorting layer and one order higher, so the
            // countdown draws over the icon.
            mTxtCoutdown.GetComponent<MeshRenderer>().enabled = true;
            mTxtCoutdown.GetComponent<MeshRenderer>().sortingLayerName = mImgPowerupIcon.sortingLayerName;
            mTxtCoutdown.GetComponent<MeshRenderer>().sortingOrder = mImgPowerupIcon.sortingOrder + 1;
            // Captured once so the warning pulse can restore the text to its prefab scale.
            mDefaultTextScale = mTxtCoutdown.transform.localScale;
        }

        private void OnEnable()
        {
            StartCoroutine(iEUpdate());
            ScaleFX();
        }

        private IEnumerator iEUpdate()
        {
            // Reset so that, after re-enabling, the first tick under ten seconds starts a new
            // pulse.
            mWarning = false;
            while (!mInitialized) yield return null;
            while (true)
            {
                if (mTimerTask == null)
                {
                    yield return mSecond;
                    continue;
                }
                if (mTimerTask.isRunning())
                {
                    long seconds = mTimerTask.getRemainSeconds();
                    mTxtCoutdown.text = ralderix.Utils.FormatTimeHHMMss(seconds);
                    // Example: 12 seconds left keeps the warning off, and at 9 it turns on; if the
                    // timer is extended to 60, it turns off and the text returns to its default
                    // scale.
                    if (seconds < 10)
                    {
                        setWaring(true);
                    }
                    else
                    {
                        setWaring(false);
                    }
                }
                else
                {
                    // Hiding the slot as well frees the matching row in PowerUpTimersHUD, which
                    // treats a row with an inactive slot as reusable.
                    mRelatedUIObj.SetActive(false);
                    gameObject.SetActive(false);
                }
                yield return mSecond;
            }
        }

        /// <summary>
        /// Must be called for the countdown to start, because both the update loop and Update wait
        /// on mInitialized.
        /// </summary>
        public void setup(TimerTask pTimerTask, Sprite pIcon, Transform pRelatedUIObj)
        {
            mTimerTask = pTimerTask;
            mImgPowerupIcon.sprite = pIcon;
            mRelatedUIObj = pRelatedUIObj;
            mInitialized = true;
        }

        void Update()
        {
            if (!mInitialized) return;
            transform.position = CameraRenderer.instance.getCorrespondingPositionInMainCamera(mRelatedUIObj);
        }

        private void setWaring(bool value)
        {
            // Only a change of state does anything, so the per-second calls with an unchanged
            // value do not restart the pulse.
            if (mWarning != value)
            {
                mWarning = value;
                if (value)
                {
                    // Any running pulse tween and coroutine are stopped before a new one starts,
                    // so at most one pulse runs at a time.
                    LeanTween.cancel(mTweenId);
                    if (mWarningCoroutine != null) StopCoroutine(mWarningCoroutine);
                    mWarningCoroutine = StartCoroutine(iEShowWarning());
                }
                else
                {
                    LeanTween.cancel(mTweenId);
                    if (mWarningCoroutine != null) StopCoroutine(mWarningCoroutine);
                    mTxtCoutdown.transform.localScale = mDefaultTextScale;
                }
            }
        }

        private void OnDisable()
        {
            setWaring(false);
            LeanTween.cancel(gameObject);
        }

        private IEnumerator iEShowWarning()
        {
            yield return null;
            while (true)
            {
                // Each pulse starts from the default scale, and the next starts only after
                // Bubble2's completion callback, so pulses run back to back without overlapping.
                mTxtCoutdown.transform.localScale = mDefaultTextScale;
                bool waiting = true;
                mTweenId = FXController.Bubble2(mTxtCoutdown.transform, .3f, .05f, () =>
                {
                    waiting = false;
                });
                yield return new WaitUntil(() => !waiting);
            }
        }

        internal int GetPowerUpType()
        {
            return mPowerUpType;
        }
    
        private void ScaleFX()
        {
            // Drives the Y scale over 0.6 seconds from the curve sampled at 0 to 1, then sets it
            // to exactly 1, so the end state does not depend on the curve's last key.
            LeanTween.value(0, 1, .6f).setOnUpdate((float lerp) =>
            {
                float yValue = mAnimationCurve.Evaluate(lerp);
                transform.SetScaleY(yValue);
            }).setOnComplete(() =>
            {
                transform.SetScaleY(1);
            });
        }
    }
}
