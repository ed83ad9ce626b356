/*
 * Shows one reward card: its icon, quantity and stars, an appear animation that settles into idle
 * after one second, and an optional rank-up burst. show restarts the card and cancels any effect
 * left from a previous show, using the tween ids that playRankUpFx records.
 */
using ralderix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class AnimatedRewardView : MonoBehaviour
    {
        [SerializeField] private Image mImgRewardIcon;
        [SerializeField] private Text mTxtRewardQuantity;
        [SerializeField] CustomUAnimationFX mAnimatorController;

        [SerializeField] private Image mImgBloom;
        /// <summary>
        /// Members are passed to the animation controller through GetHashCode, which for these enum
        /// members yields 1 and 2.
        /// </summary>
        public enum RewardCardAnimationState
        {
            Appear = 1,
            Idle,
        }

        /// <summary>
        /// mCoroutine is never cleared, so every show after the first goes through the cancel
        /// branch.
        /// </summary>
        Coroutine mCoroutine;
        bool mIsBussy;

        public StarViewer starViewerPrefab;
        private StarViewer mStarViewer;
        private CustomParticleFX mRankUpParticle;

        private void Start()
        {
        }

        /// <summary>
        /// pQuantity is shown as "x" plus the number, for example "x5".
        /// </summary>
        public void show(Sprite pIcon, int pQuantity, int pStars = 0)
        {
            StarViewer.showStar(ref mStarViewer, pStars, starViewerPrefab, transform, 1F);
            gameObject.SetActive(true);
            if (mRankUpParticle != null)
            {
                mRankUpParticle.clear();
            }

            mImgRewardIcon.sprite = pIcon;
            mTxtRewardQuantity.text = "x" + pQuantity;

            if (mCoroutine != null)
            {
                // Stop Animation from old Reward Card
                foreach (var pId in mCurrentTweenIds)
                {
                    LeanTween.cancel(pId);
                }
                mCurrentTweenIds.Clear();
                mImgBloom.color = Color.white;
                StopCoroutine(mCoroutine);
            }

            mCoroutine = StartCoroutine(iEPlayFX());
        }

        private IEnumerator iEPlayFX()
        {
            // isAvailable reports false during this one-second appear phase; WaitForSeconds counts
            // scaled time.
            mIsBussy = true;

            mAnimatorController.play(RewardCardAnimationState.Appear.GetHashCode());

            yield return new WaitForSeconds(1.0F);
            mAnimatorController.play(RewardCardAnimationState.Idle.GetHashCode());
            mIsBussy = false;
        }

        public bool isAvailable()
        {
            return !mIsBussy;
        }

        /// <summary>
        /// Ids of tweens started by playRankUpFx, kept so the next show can cancel them and reset
        /// the bloom image to white.
        /// </summary>
        private List<int> mCurrentTweenIds = new List<int>();

        internal void playRankUpFx()
        {
            mRankUpParticle = CanvasFX.playStarFX(transform.position);
            var updId = FXController.SingleHightLight(mImgBloom, 0.25F);
            mCurrentTweenIds.Add(updId);
            var bId = FXController.Bubble(transform, 0.25F);
            mCurrentTweenIds.Add(bId);
        }
    }
}
