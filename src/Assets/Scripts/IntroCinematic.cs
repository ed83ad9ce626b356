/*
 * Runs the intro timing. playIntro stores an end callback and starts a coroutine that marks the
 * intro as playing, waits 8.5 seconds, fades the sound out over one unscaled second, and then
 * calls the callback through skip.
 */
using System;
using System.Collections;
using ralderix;
using Spine.Unity;
using UnityEngine;

namespace IdleDefense
{
    public class IntroCinematic : MonoBehaviour
    {
        public SkeletonAnimation introCinematic;
        public AudioSource introSoundController;

        private Action mSkipAction;

        private bool mIsPlaying;

        public void playIntro(Action pEnd)
            {
            mSkipAction = pEnd;

            StartCoroutine(iESwitchToGameScene());
        }

        private IEnumerator iESwitchToGameScene()
        {           
            yield return new WaitForEndOfFrame(); //For loading scene data

            mIsPlaying = true;
        
            // Uses scaled time, so a zero time scale also stops this wait, unlike the unscaled
            // fade below.
            yield return new WaitForSeconds(8.5f);
            
            var limitTime = 1f;
            var time = 0f;

            while (true)
            {
                time += Time.unscaledDeltaTime;
                // Linear fade from 1 to 0: after 0.25 s of unscaled time the volume is 0.75, and
                // the loop ends once a full second has passed.
                var val = Mathf.Lerp(1f, 0f, time / limitTime);

                if (val <= 0)
                {
                    val = 1f;
                    introSoundController.volume = val;

                    break;
                }

                introSoundController.volume = val;

                yield return null;
            }

            introSoundController.volume = 0f;

            yield return new WaitForSeconds(0.1f);

            skip();
        }

        /// <summary>
        /// Can also be called directly to end early, but only after playIntro has stored the
        /// callback, since the callback is invoked without a null check.
        /// </summary>
        public void skip()
        {
            mSkipAction();
        }

        public bool isPlaying(){
            return mIsPlaying;
        }
    }
}
