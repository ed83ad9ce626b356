/*
 * Pops the target in on every enable. Its scale starts at zero and follows mCurve over mCurveTime
 * seconds, ignoring time scale so it still plays while the game is paused.
 */
using UnityEngine;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    
    public class MessageBoardFX : MonoBehaviour
    {
        [SerializeField]
        float mCurveTime;
        [SerializeField]
        AnimationCurve mCurve;
        [SerializeField]
        Transform mTarget;

        private void OnEnable()
        {
            mTarget.localScale = Vector3.zero;

            LeanTween.value(0, 1, mCurveTime)
                     .setIgnoreTimeScale(true)
                     .setOnUpdate((val) =>
                     {
                         float sc = mCurve.Evaluate(val);
                         mTarget.localScale = Vector3.one * sc;
                     });
        }
    }
}
