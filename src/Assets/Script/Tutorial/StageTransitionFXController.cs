/*
 * Drives an animated full-screen mask for stage transitions and sends its callbacks to the game
 * manager. StageTransitionFXController lays out four panels around a hole in the same way as
 * FocusFX, but it rereads the canvas size every frame. Each start*FX method shows the mask, sets
 * the animator flags and registers which GameManager method StageFXListener should run.
 * StageFXListener clears the flags and runs the start callback in onNewWorldStart, and hides the
 * controller and runs the end callback in onNewWorldAnimEnd. setUp must run before any start*FX
 * call, because those methods read mGameManager.
 */
using UnityEngine;
using UnityEngine.UI;
namespace IdleDefense
{
    public class StageFXListener : MonoBehaviour
    {
        public StageTransitionFXController stageFxCtr;
        /// <summary>
        /// Each slot holds one callback: a set call replaces it, and null disables it.
        /// </summary>
        private System.Action mNewWorldStart;
        private System.Action mNewWorldEnd;
        public void setOnNewWorldStartListener(System.Action pNewWorldStart)
        {
            mNewWorldStart = pNewWorldStart;
        }
        public void setOnNewWorldEndListener(System.Action pNewWorldEnd)
        {
            mNewWorldEnd = pNewWorldEnd;
        }
        public void onNewWorldStart()
        {
            // Both animator flags go back to false before the callback runs.
            stageFxCtr.resetVariables();
            if (mNewWorldStart != null)
            {
                mNewWorldStart.Invoke();
            }
        }
        public void onNewWorldAnimEnd()
        {
            ralderix.UIHelper.setVisible(stageFxCtr, false);
            if (mNewWorldEnd != null)
            {
                mNewWorldEnd.Invoke();
            }
        }
    }
    public class StageTransitionFXController : MonoBehaviour
    {
        private const string CLOSE_SCENE_ON_RESET = "closeSceneOnReset";
        private const string END_WORLD = "endWorld";
        private const string NEW_WORLD = "newWorld";
        public Canvas canvas;
        public Image top, bot, left, right, hole;
        public Animator animator;
        public StageFXListener fxListener;
        RectTransform mTopRt, mBotRt, mLeftRt, mRightRt, mHoleRt, mCanvasRt;
        Vector2 mCanvasSize;
        GameManager mGameManager;
        void Start()
        {
            mTopRt = top.GetComponent<RectTransform>();
            mBotRt = bot.GetComponent<RectTransform>();
            mLeftRt = left.GetComponent<RectTransform>();
            mRightRt = right.GetComponent<RectTransform>();
            mHoleRt = hole.GetComponent<RectTransform>();
            mCanvasRt = canvas.GetComponent<RectTransform>();
            // Unscaled time lets the animation play even while Time.timeScale is 0, which the
            // tutorial steps set.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
        void LateUpdate()
        {
            updateLayout();
        }
        public void setUp(GameManager pGameManger)
        {
            mGameManager = pGameManger;
            // The mask starts hidden, and each start*FX call makes it visible again.
            ralderix.UIHelper.setVisible(transform, false);
        }
        void updateLayout()
        {
            mCanvasSize = mCanvasRt.sizeDelta;
            Vector2 lHoleRtAP = mHoleRt.anchoredPosition;
            Vector2 lHoleRtS = mHoleRt.sizeDelta;
            Vector2 lHoleRtHSize = lHoleRtS * 0.5f;
            Vector2 lMiddleLeftPoint = new Vector2(mCanvasSize.x * 0.5f + (lHoleRtAP.x - lHoleRtHSize.x),
               mCanvasSize.y * 0.5f + (lHoleRtAP.y - lHoleRtHSize.y));
            Vector2 lMiddleRightPoint = new Vector2(-(mCanvasSize.x * 0.5f - (lHoleRtAP.x + lHoleRtHSize.x)),
                -(mCanvasSize.y * 0.5f - (lHoleRtAP.y + lHoleRtHSize.y)));
            mTopRt.offsetMin = new Vector2(0, lMiddleRightPoint.y);
            mTopRt.offsetMax = new Vector2(0, 0);
            mBotRt.offsetMin = new Vector2(0, 0);
            mBotRt.offsetMax = new Vector2(0, lMiddleLeftPoint.y);
            mLeftRt.anchoredPosition = new Vector2(lMiddleLeftPoint.x * 0.5f, lHoleRtAP.y);
            mLeftRt.sizeDelta = new Vector2(lMiddleLeftPoint.x, lHoleRtS.y);
            mRightRt.anchoredPosition = new Vector2(lMiddleRightPoint.x * 0.5f, lHoleRtAP.y);
            mRightRt.sizeDelta = new Vector2(-lMiddleRightPoint.x, lHoleRtS.y);
        }
        /// <summary>
        /// Reset path: closeSceneOnReset is true and endWorld is false. When the listener's start
        /// hook fires, the game restarts from the beginning, and no end callback is left
        /// registered.
        /// </summary>
        public void startResetFX()
        {
            ralderix.UIHelper.setVisible(transform, true);
            animator.SetBool(CLOSE_SCENE_ON_RESET, true);
            animator.SetBool(END_WORLD, false);
            fxListener.setOnNewWorldStartListener(mGameManager.startGameFromBegin);
            fxListener.setOnNewWorldEndListener(null);
        }
        /// <summary>
        /// New-world path: the flags are the reverse of startResetFX, and the start hook moves the
        /// game to the next world.
        /// </summary>
        public void startNewWorldFX()
        {
            ralderix.UIHelper.setVisible(transform, true);
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, true);
            fxListener.setOnNewWorldStartListener(mGameManager.startGameNextWorld);
            fxListener.setOnNewWorldEndListener(null);
        }
        public void resetVariables()
        {
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
        }
        /// <summary>
        /// Plays the newWorldTransition state on layer 0 directly, with both flags false. Only the
        /// end hook is set, so onGameOpened runs from the listener's onNewWorldAnimEnd and the
        /// start hook does nothing.
        /// </summary>
        public void startOpenGameFX()
        {
            ralderix.UIHelper.setVisible(transform, true);
            animator.SetBool(CLOSE_SCENE_ON_RESET, false);
            animator.SetBool(END_WORLD, false);
            animator.Play("newWorldTransition", 0);
            fxListener.setOnNewWorldStartListener(null);
            fxListener.setOnNewWorldEndListener(mGameManager.onGameOpened);
        }
    }
}
