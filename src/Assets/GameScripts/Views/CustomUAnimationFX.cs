using UnityEngine;

namespace IdleDefense
{
    // Plays the states of an Animator by index (AnimatedRewardView passes its RewardCardAnimationState values).
    public class CustomUAnimationFX : MonoBehaviour
    {
        [SerializeField]
        private Animator mAnimator;
        [SerializeField]
        private string[] mStateNames;

        public void play(int pState)
        {
            gameObject.SetActive(true);
            if (mAnimator != null && mStateNames != null && pState >= 0 && pState < mStateNames.Length)
            {
                mAnimator.Play(mStateNames[pState], 0);
            }
        }
    }
}
