/*
 * Scrolls the credits content in an endless loop: each enable resets its Y to zero and tweens it
 * to the top marker's Y. It then jumps to the bottom marker's Y and tweens to the top again.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class CreditSubPanel : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect mScroll;
        [SerializeField]
        private RectTransform mContent;
        [SerializeField]
        private RectTransform mTop;
        [SerializeField]
        private RectTransform mBot;

        private int mTweenId;

        void Start()
        {
            // Turns off manual vertical scrolling so only the tween moves the content.
            mScroll.vertical = false;
        }

        private void OnEnable()
        {
            mContent.SetY(0);
            moveSlowly();
        }

        private void moveSlowly()
        {
            float startY = mContent.anchoredPosition.y;
            float endY = mTop.anchoredPosition.y;
            float deltaY = Mathf.Abs(startY - endY);
            // Duration is the distance divided by 60, a speed of 60 units per second: going from 0
            // to a top of 1200 takes 20 seconds.
            mTweenId = LeanTween.value(startY, endY, deltaY / 60).setOnUpdate((float val) =>
            {
                mContent.SetY(val);
            }).setOnComplete(() =>
            {
                mContent.SetY(mBot.anchoredPosition.y);
                moveSlowly();
            }).id;
        }

        private void OnDisable()
        {
            // Cancels the current loop by its tween id; the next enable starts over from zero.
            LeanTween.cancel(mTweenId);
        }
    }
}
