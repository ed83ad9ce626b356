/*
 * Mirrors a boss's health and a 120-second countdown onto the game scene's two fill bars each
 * frame, once a boss has been set. startGame loads the countdown. The enable flag is only stored
 * for callers and is not read by the update.
 */
using UnityEngine.SceneManagement;

namespace IdleDefense
{
    class BigBossManager
    {
        private GameCharacterController mBoss;
        private GameScene mGameScene;
        private float mRemainingSeconds;

        private int mBackgroundId;
        private bool mEnable;

        public BigBossManager(GameScene pGameScene)
        {
            this.mGameScene = pGameScene;
        }

        public void onManagedUpdate(float pSecondsElapsed)
        {
            // Nothing is drawn or counted down until setBoss supplies a boss.
            if (mBoss != null)
            {
                //Update hp
                mGameScene.bigBossHpProgress.fillAmount = mBoss.getHealthController().getHpPercentage();
                //Update timer
                mGameScene.bigBossTimeProgress.fillAmount = mRemainingSeconds / 120f;
                // The bar is filled before this subtraction, so it shows the time left at the
                // start of the frame; 60 seconds left fills it to 0.5.
                this.mRemainingSeconds -= pSecondsElapsed;
            }
        }

        public bool isEnable()
        {
            return mEnable;
        }

        public int getBackgroundId()
        {
            return mBackgroundId;
        }

        public void setEnable(bool pEnable)
        {
            mEnable = pEnable;
        }
        public void setBoss(GameCharacterController pBoss)
        {
            this.mBoss = pBoss;
        }

        public void startGame()
        {
            // Must run before updates begin for the timer bar to start full; 120 matches the
            // divisor used in onManagedUpdate.
            mRemainingSeconds = 120;
        }
    }
}
