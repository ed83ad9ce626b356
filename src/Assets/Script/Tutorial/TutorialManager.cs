/*
 * Owns the tutorial steps and runs queued ones one at a time. The constructor registers nine steps
 * in a fixed order. onManagedUpdate passes each frame's elapsed time to every uncompleted step in
 * that order, so steps can detect their own conditions. QueueTutorial adds a step and starts the
 * processing coroutine on the GameManager if none is running. The coroutine waits for open panels
 * and transitions to clear, raises StartTutorialEvent, calls process and waits for the step to
 * reach DEACTIVATED before moving on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IdleDefense
{
    public class TutorialManager
    {
        TutorialScene mTutorialScene;
        GameManager mGameManager;
        List<TutStep> mTutList;
        bool mIsProcessing;
        /// <summary>
        /// The head of the queue is the running or next step, and it is dequeued only after it
        /// deactivates.
        /// </summary>
        Queue<TutStep> mProcessingTut = new Queue<TutStep>();
        //instance --------------------------------------->
        static TutorialManager mInstance = null;
        ralderix.RGame mRGame { get { return ralderix.RGame.getInstance(); } }
        TutorialManager(GameManager pGameManager, TutorialScene pTutorialScene)
        {
            mGameManager = pGameManager;
            mTutorialScene = pTutorialScene;
            mTutList = new List<TutStep>();
            mTutList.Add(new TutActiveSkill(TutGroup.TUT_ACTIVE_SKILL, this));
            mTutList.Add(new TutUpgradeHero(TutGroup.TUT_UPGRADE_HERO, this));
            mTutList.Add(new TutEquipHero(TutGroup.TUT_EQUIP_HERO, this));
            mTutList.Add(new TutRecieveItem(TutGroup.TUT_RECIEVE_ITEM, this));
            mTutList.Add(new TutRecieveSameSlotItem(TutGroup.TUT_RECIEVE_SAME_SLOT_ITEM, this));
            mTutList.Add(new TutGoHome(TutGroup.TUT_GO_HOME, this));
            mTutList.Add(new TutAfterGoHome(TutGroup.TUT_AFTER_GO_HOME, this));
            mTutList.Add(new TutPowerUp(TutGroup.TUT_POWER_UP, this));
            mTutList.Add(new TutFreeChest(TutGroup.TUT_FREE_CHEST, this));

        }
        /// <summary>
        /// Only the first call creates the instance, and later calls are ignored even when they
        /// pass different arguments.
        /// </summary>
        public static void newInstance(GameManager pGameManager, TutorialScene pTutorialScene)
        {
            if (mInstance == null)
            {
                mInstance = new TutorialManager(pGameManager, pTutorialScene);
            }
        }

        public static TutorialManager getInstance()
        {
            return mInstance;
        }
        //-------------------------------------------------> instance

        public GameManager getGameManager()
        {
            return mGameManager;
        }
        public TutorialScene getTutorialScene()
        {
            return mTutorialScene;
        }

        /// <summary>
        /// Returns the first registered step of type T, or null if none matches.
        /// </summary>
        public T getTutorial<T>() where T : TutStep
        {

            foreach (TutStep tutStep in mTutList)
            {
                if (tutStep is T)
                {
                    return tutStep as T;
                }
            }
            return null;
        }
        public void QueueTutorial(TutStep pTutStep, float pLaunchDelay)
        {
            // Contains stops the same step from being queued twice, including the one still
            // running at the head.
            if (!mProcessingTut.Contains(pTutStep))
            {
                mProcessingTut.Enqueue(pTutStep);
            }
            // StartCoroutine runs the coroutine up to its first yield, which sets mIsProcessing,
            // so a second call in the same frame does not start another loop. A delay passed while
            // the loop is processing is ignored.
            if (!mIsProcessing && mGameManager != null)
            {
                mGameManager.StartCoroutine(iEProcessTutorial(pLaunchDelay));
            }
        }
        IEnumerator iEProcessTutorial(float pLaunchDelay)
        {
            GameData lGameData = GameData.getInstance();
            // The start_tutorial event is logged only the first time, as tracked by the play
            // tracking flag.
            if (!lGameData.getPlayTrackingGroup().startTutorial)
            {
                lGameData.getPlayTrackingGroup().startTutorial = true;
                RFirebaseAnalytics.LogEvent("start_tutorial");
            }
            mIsProcessing = true;
            while (mProcessingTut.Count > 0)
            {
                TutStep lFirstTutStep = mProcessingTut.Peek();
                int lFirstStepId = lFirstTutStep.getId();
                yield return null;
                // The delay from the call that started the loop is applied in real time before
                // every queued step, not only the first.
                if (pLaunchDelay > 0)
                {
                    yield return mGameManager.StartCoroutine(ralderix.CoroutineUtil.WaitForRealSeconds(pLaunchDelay));
                }
                while (MenuScene.instance.isThereAnyPanelActive() || GameManager.instance.isPlayingTransition())
                {
                    yield return null;
                }
                ralderix.RGame.getInstance().getEventDispatcher().raise(new StartTutorialEvent { tutorialId = lFirstTutStep.getId() });
                lFirstTutStep.process();
                while (lFirstTutStep.getCurrentState() != TutStep.State.DEACTIVATED)
                {
                    yield return null;
                }
                mProcessingTut.Dequeue();
                yield return null;
            }
            mIsProcessing = false;
        }
        public void onManagedUpdate(float pSecondsElapsed)
        {
            foreach (TutStep tutStep in mTutList)
            {
                if (!tutStep.isCompleted())
                {
                    tutStep.onManagedUpdate(pSecondsElapsed);
                }
            }
        }

        internal bool isProcessing()
        {
            return mIsProcessing;
        }
        /// <summary>
        /// Returns true if any touch began this frame; mouse input is not counted.
        /// </summary>
        internal bool checkTap()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    return true;
                }
            }
            return false;
        }
        internal void skipTutorial()
        {
            // Skips the step at the head of the queue, which is the one running or about to run.
            if (mProcessingTut.Count > 0)
            {
                mProcessingTut.Peek().skip();
            }
        }
    }
}
