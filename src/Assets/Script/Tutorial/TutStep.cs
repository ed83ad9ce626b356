using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace IdleDefense
{
    /// <summary>
    /// A step goes WAIT → TRIGGER (queued) → DEACTIVATED. ACTIVATED is set only by activate. The
    /// manager runs a queued step through process and waits for DEACTIVATED.
    /// </summary>
    public class TutStep
    {
        public enum State
        {
            WAIT, ACTIVATED, DEACTIVATED, TRIGGER
        }
        protected Coroutine mCoroutine;
        protected TutorialManager mTutorialManager;
        protected State mCurrentState;
        protected int mId;
        protected bool mCompleted;
        protected bool mReady;
        protected float mLaunchDelay;
        public TutStep(int pId, TutorialManager pTutorialManager)
        {
            mTutorialManager = pTutorialManager;
            mCurrentState = State.WAIT;
            mId = pId;
            // Completion and readiness come from saved data, so a step that triggered but never
            // completed is queued again as soon as it is constructed.
            mCompleted = mGameData.getTutGroup().isTutCompleted(mId);
            mReady = mGameData.getTutGroup().isReady(new int[] { mId });
            if (!mCompleted && !mReady)
            {
                ralderix.RGame.getInstance().getEventDispatcher().addListener<ReachedTutorialMilestoneEvent>(onReachTutorialMilestone);
            }
            else if (!mCompleted && mReady)
            {
                // These two steps are not queued here; they decide when to trigger in their own
                // onManagedUpdate.
                if (mId == TutGroup.TUT_ACTIVE_SKILL || mId == TutGroup.TUT_UPGRADE_HERO)
                {
                    return;
                }
                else
                {
                    trigger();
                }
            }
        }
        protected GameScene mGameScene { get { return mTutorialManager.getGameManager().getGameScene(); } }
        protected TutorialScene mTutorialScene { get { return mTutorialManager.getTutorialScene(); } }
        protected MenuScene mMenuScene { get { return MenuScene.instance; } }
        protected GameData mGameData { get { return GameData.getInstance(); } }
        public TutStep setCompleted(bool pCompleted)
        {
            if (pCompleted)
            {
                ralderix.RGame.getInstance().getEventDispatcher().removeListener<ReachedTutorialMilestoneEvent>(onReachTutorialMilestone);
                // The milestone listener is removed and pass_tutorial is logged only when
                // completing.
                RFirebaseAnalytics.LogEvent("pass_tutorial", new Firebase.Analytics.Parameter[] { new Firebase.Analytics.Parameter("tutorial_id", mId.ToString()) });
            }
            mCompleted = pCompleted;
            mGameData.getTutGroup().setTutCompleted(mId);
            return this;
        }
        public bool isCompleted()
        {
            return mCompleted;
        }
        public TutorialManager getTutorialManager()
        {
            return mTutorialManager;
        }
        public State getCurrentState()
        {
            return mCurrentState;
        }
        public virtual void activate()
        {
            mCurrentState = State.ACTIVATED;
        }
        protected virtual void trigger()
        {
            // Readiness is saved before queuing, which lets the constructor re-queue this step
            // after a restart.
            mGameData.getTutGroup().setTutReady(mId);
            mCurrentState = State.TRIGGER;
            // mLaunchDelay stays 0 unless a milestone event supplied one.
            mTutorialManager.QueueTutorial(this, mLaunchDelay);
        }
        public virtual void process()
        {
            mCoroutine = ralderix.CoroutineUtil.StartCoroutine(iEProcess());
        }
        protected virtual IEnumerator iEProcess() { yield return null; }
        public virtual void deactivate()
        {
            mCurrentState = State.DEACTIVATED;
        }
        public int getId()
        {
            return mId;
        }
        public virtual void onManagedUpdate(float pSecondsElapsed) { }
        void onReachTutorialMilestone(ReachedTutorialMilestoneEvent e)
        {
            if (this == null)
            {
                ralderix.RGame.getInstance().getEventDispatcher().removeListener<ReachedTutorialMilestoneEvent>(onReachTutorialMilestone);
                return;
            }
            if (e.tutorialId == getId())
            {
                mLaunchDelay = e.launchDelay;
                trigger();
            }
        }
        /// <summary>
        /// Ends the step from any point. The DEACTIVATED state lets the manager's queue loop move
        /// on.
        /// </summary>
        public void skip()
        {
            if (mCoroutine != null)
            {
                mMenuScene.StopCoroutine(mCoroutine);
            }
            setCompleted(true);
            Time.timeScale = 1;
            mTutorialScene.setSceneVisible(false);
            deactivate();
        }
    }
}
