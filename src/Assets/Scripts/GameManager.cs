/*
 * Runs the battle loop of a two-tower lane defence game as a scene singleton. init(GameScene)
 * builds the pools, both towers, the equip manager and the camera effects, then calls resetGame on
 * the saved wave; resetGame calls startWave, which spawns that wave's enemies. Each frame, Update
 * ticks a state machine on mCurrentGameState: while playing it spawns waves and allies, and a
 * tower HP listener reaches onTowerDestroy, which starts a timed win or lose transition that ends
 * in switchStage. init must run before Update does any work, because Update uses the scene, camera
 * shake and managers that init creates. Focus, pause and quit callbacks track play time, save
 * data, schedule a notification and grant offline gold.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Firebase.Analytics;

namespace IdleDefense
{
    /// <summary>
    /// Awake keeps the first instance as the static singleton and destroys the GameObject of any
    /// later instance, so `instance` always returns the first GameManager that woke.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [SerializeField]
        public CameraFollower cameraFollower;

        [SerializeField]
        public PoolsManager poolsManager;

        [SerializeField]
        public StageTransitionFXController stageFxController;

        [SerializeField]
        public GameBackgroundManager gameBgManager;

        /// <summary>
        /// When not null, refreshEquip reads this array as (ally id, quantity) pairs and equips
        /// from it instead of the saved equipped allies; null uses the saved equipped allies.
        /// </summary>
        private int[] CHEAT_ALLIES_WAVE = null;

        /// <summary>
        /// When not null, spawnEnemy(WaveData) spawns this wave in place of whatever wave data it
        /// is given, for every wave.
        /// </summary>
        private WaveData CHEAT_ENEMY_WAVE = null;

        static GameManager mInstance;

        public static GameManager instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Only startWave writes this value, and it mirrors each new value into the game play
        /// group; reads go through getCurrentWave.
        /// </summary>
        ralderix.ProtectedInteger mCurrentWave;
        /// <summary>
        /// Holds one of the STATE_ constants and picks the branch Update runs; pauseGame stores the
        /// previous value in mPreGameState.
        /// </summary>
        int mCurrentGameState;
        /// <summary>
        /// Countdown in seconds that must reach zero before updateEnemySpawnHandler starts another
        /// wave; setTowerHp also reads it to decide whether a boss wave starts now or is deferred.
        /// </summary>
        float mDelayToNextWaveSeconds;

        AlliesEquipManager mAlliesEquipManager;

        /// <summary>
        /// Count of living allies per lane, four lanes indexed 0 to 3; spawnAllies increments it
        /// and onAlliesRemovedFromList decrements it, and getLaneToSpawn uses it to balance lanes.
        /// </summary>
        int[] mAlliesEachLane;

        //======

        int[] mEnemiesEachLane;

        private GameScene mGameScene;
        /// <summary>
        /// Set by startWave from LogicGeneral.isBossWave; while true, hits on the enemy tower no
        /// longer force a boss wave and waves are replaced by one-at-a-time spawns.
        /// </summary>
        bool mIsBossWave;
        /// <summary>
        /// First wave of the next stage, from the z of LogicGeneral.calcStartWaveStage; the code
        /// uses mStartWaveOfNextStage - 1, the last wave of the current stage, as the boss wave.
        /// </summary>
        int mStartWaveOfNextStage;
        /// <summary>
        /// First waves of the current and previous stages (y and x of calcStartWaveStage); a lost
        /// stage restarts at mStartWaveOfCurrentStage.
        /// </summary>
        int mStartWaveOfCurrentStage, mStartWaveOfPreStage;
        const float DELAY_NEXT_ENEMY_WAVE = 0.0f;
        bool mWaitForNewStage;
        /// <summary>
        /// Horizontal gap between the two tower start positions, set in init; with local x values
        /// -8.5 and 20.3 it is 28.8 when the parent is unscaled. switchStage moves a tower by this
        /// much, and the boss wave uses half of it as a spawn cutoff.
        /// </summary>
        float mTowerDistanceX;
        Vector3 mAlliesTowerStartPosition, mEnemyTowerStartPosition;
        /// <summary>
        /// Seconds between a tower falling, or a prestige, and the next step of the stage change.
        /// </summary>
        const float SECONDS_TO_SWITCH_STAGE = 3.0f;
        /// <summary>
        /// World number from GamePlayGroup.onReachWave, set in startWave; spawnNormalEnemy uses it
        /// to shift enemy ids.
        /// </summary>
        int mCurrentWorld;
        /// <summary>
        /// Countdown decremented by Update and clamped to 0 only while positive, so the -1.0 value
        /// set in the START_GAME branch and in switchStage survives as a marker that the reset
        /// effect already ran or must not run.
        /// </summary>
        float mSecondsToChangeStage;
        /// <summary>
        /// Win-transition timers set by switchStage: mSecondsToRetreat runs first, and
        /// mSecondsToStart only starts counting down once it reaches zero.
        /// </summary>
        float mSecondsToStart;
        float mSecondsToRetreat;

        /// <summary>
        /// These properties fetch the singletons and data groups on every access and keep no cached
        /// copy.
        /// </summary>
        private ralderix.RGame mRGame
        {
            get
            {
                return ralderix.RGame.getInstance();
            }
        }

        GameData mGameData
        {
            get
            {
                return GameData.getInstance();
            }
        }

        private PlayTrackingGroup mPlayTrackingGroup
        {
            get
            {
                return mGameData.getPlayTrackingGroup();
            }
        }

        private RewardGroup mRewardGroup
        {
            get
            {
                return mGameData.getRewardGroup();
            }
        }

        private ObjectiveGroup mObjectiveGroup
        {
            get
            {
                return mGameData.getObjectiveGroup();
            }
        }

        GamePlayGroup mGamePlayGroup
        {
            get
            {
                return mGameData.getGamePlayGroup();
            }
        }

        /// <summary>
        /// Created in init on the view camera's transform; Update ticks it and onTowerDestroy
        /// triggers it.
        /// </summary>
        ralderix.ShakingEffect mShakingEffect;

        /// <summary>
        /// Set when the enemy tower is hit during a normal wave while the wave delay is still
        /// running; updateEnemySpawnHandler consumes it to start the boss wave once the delay ends.
        /// </summary>
        bool mSpawnBossWaveNext;

        private int getCurrentWave()
        {
            return mCurrentWave.getValue();
        }

        /// <summary>
        /// Called through the tower HP listeners. It updates the HUD bar; zero or less HP ends the
        /// stage through onTowerDestroy. A real hit on the enemy tower during a normal wave jumps
        /// straight to the boss wave (mStartWaveOfNextStage - 1), or flags it for later if
        /// mDelayToNextWaveSeconds is still above zero. setUpTower calls this with 1.0 and pGetHit
        /// false, which only refills the bars.
        /// </summary>
        private void setTowerHp(float pPercentage, GameCharacterType pCharacterType, bool pGetHit)
        {
            Image progressImage = mGameScene.getTowerProgress(pCharacterType);
            progressImage.fillAmount = pPercentage;

            if (pPercentage <= 0.0f)
            {
                onTowerDestroy(pCharacterType);
            }
            else
            {
                if (pGetHit && pCharacterType == GameCharacterType.ENEMY)
                {
                    if (!mIsBossWave)
                    {
                        // spawn boss wave
                        mSpawnBossWaveNext = mDelayToNextWaveSeconds > 0.0f;
                        if (!mSpawnBossWaveNext)
                        {
                            startWave(mStartWaveOfNextStage - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enemies held for the boss wave; their count is taken off the alive count when deciding
        /// whether the field is clear, and startWave marks each one ready and clears the list when
        /// a boss wave begins.
        /// </summary>
        List<GameCharacterController> mPreSpawnBossWaveEnemies;
        /// <summary>
        /// Enemies added by the latest WaveData.spawn; their HP sums drive the wave-HP boss
        /// trigger, and onEnemyRemovedFromList subtracts only enemies found in this list.
        /// </summary>
        List<GameCharacterController> mJustSpawnEnemies;

        public List<GameCharacterController> getAliveEnemies()
        {
            return getPoolsManager().getAliveEnemies();
        }

        public List<GameCharacterController> getAliveTroops()
        {
            return getPoolsManager().getAliveTroops();
        }

        private int getTotalEnemiesAlives()
        {
            return getAliveEnemies().Count;
        }

        private int getTotalTroopsAlives()
        {
            return getAliveTroops().Count;
        }

        /// <summary>
        /// Lanes 0 and 1 form the lower pair and 2 and 3 the upper pair (see getLanePositionY). The
        /// emptier pair wins, then the emptier lane within it, with ties decided at random.
        /// Example: counts [1,0,2,2] give lower 1 and upper 4, so the lower pair is chosen and lane
        /// 1 wins because 0 &lt; 1. The array must hold at least four entries.
        /// </summary>
        private int getLaneToSpawn(int[] pQuantityEachLane)
        {
            int topLanes = pQuantityEachLane[2] + pQuantityEachLane[3];
            int downLanes = pQuantityEachLane[0] + pQuantityEachLane[1];

            if (downLanes < topLanes)
            {
                return getLaneToSpawnHelper(0, 1, pQuantityEachLane);
            }
            else
            {
                if (downLanes > topLanes)
                {
                    return getLaneToSpawnHelper(2, 3, pQuantityEachLane);
                }
            }

            if (ralderix.MathUtils.randomBoolean())
            {
                return getLaneToSpawnHelper(0, 1, pQuantityEachLane);
            }

            return getLaneToSpawnHelper(2, 3, pQuantityEachLane);
        }

        /// <summary>
        /// Returns the less crowded of the two given lanes, or a random one of the two when their
        /// counts are equal.
        /// </summary>
        int getLaneToSpawnHelper(int pLane1Index, int pLane2Index, int[] pQuantityEachLane)
        {
            if (pQuantityEachLane[pLane1Index] < pQuantityEachLane[pLane2Index])
            {
                return pLane1Index;
            }
            else
            {
                if (pQuantityEachLane[pLane1Index] > pQuantityEachLane[pLane2Index])
                {
                    return pLane2Index;
                }
            }

            return ralderix.MathUtils.randomBoolean() ? pLane1Index : pLane2Index;
        }

        //works only with 4 lane
        private float getLanePositionY(int pLane, int pTotalLane, float pBaseLaneHeight)
        {
            // Splits the lanes into bands of pBaseLaneHeight centred on y = 0 and returns the band
            // centre lowered by 0.65. With 4 lanes and height 1: lane 0 spans -2 to -1, giving
            // -1.5 - 0.65 = -2.15; lane 3 spans 1 to 2, giving 0.85.
            float bottomY = (pLane - (pTotalLane / 2.0f)) * pBaseLaneHeight;
            float topY = bottomY + pBaseLaneHeight;
            return ((topY + bottomY) * 0.5f) - 0.65f;
        }

        /// <summary>
        /// switchStage swaps the alliesTower and enemyTower references, so these helpers return
        /// whichever tower object plays that side's role at present.
        /// </summary>
        public TowerController getOpponentTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ALLIES ? enemyTower : alliesTower;
        }

        public TowerController getMyTower(GameCharacterType pCharacterType)
        {
            return pCharacterType == GameCharacterType.ALLIES ? alliesTower : enemyTower;
        }

        public PoolsManager getPoolsManager()
        {
            return poolsManager;
        }

        /// <summary>
        /// Finds the GameScene in the scene only when no scene has been set; init normally supplies
        /// it.
        /// </summary>
        public GameScene getGameScene()
        {
            if (mGameScene == null)
            {
                mGameScene = FindObjectOfType<GameScene>();
            }

            return mGameScene;
        }

        public List<GameCharacterController> getMySideArmy(GameCharacterType pCharType)
        {
            return pCharType == GameCharacterType.ALLIES ? getAliveTroops() : getAliveEnemies();
        }

        public List<GameCharacterController> getOpponentArmy(GameCharacterType pCharType)
        {
            return pCharType == GameCharacterType.ALLIES ? getAliveEnemies() : getAliveTroops();
        }

        /// <summary>
        /// GAME_MODE_NORMAL or GAME_MODE_BOSS, as last set by init or startGame.
        /// </summary>
        public int getCurrentGameMode()
        {
            return mCurrentGameMode;
        }

        /// <summary>
        /// Values of mCurrentGameState; any other value, including the default 0, matches no branch
        /// of Update's switch.
        /// </summary>
        const int STATE_PLAYING = 1;
        const int STATE_PAUSED = 2;
        const int STATE_WILL_SWITCH_STAGE_WIN = 3;
        const int STATE_WILL_SWITCH_STAGE_LOSE = 4;
        const int STATE_START_GAME = 5;

        /// <summary>
        /// Game modes passed to startGame; GAME_MODE_BOSS enables the big boss manager, which
        /// changes HUD, spawning, ranges and backgrounds.
        /// </summary>
        public const int GAME_MODE_NORMAL = 0;
        public const int GAME_MODE_BOSS = 1;

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// On regaining focus it grants offline gold (only after init and once onGameOpened has
        /// cleared the disable flag) and clears local notifications. On losing focus after init it
        /// stamps the offline-gold check time and saves. If the daily timer runs and notifications
        /// are on, it schedules one for the end of the day; remaining seconds are multiplied by
        /// 1000L to give milliseconds.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (mInit && !mDisableOfflineGoldCheck)
                {
                    checkOfflineGold();
                }

                LocalNotification.ClearNotifications();
            }
            else
            {
                if (!mInit)
                {
                    return;
                }

                mPlayTrackingGroup.saveLastTimeCheckingOfflineGold();

                mGameData.saveGame();

                if (mPlayTrackingGroup.getDailyTimerTask().isRunning())
                {
                    if (Setting.enableNotification)
                    {
                        LocalNotification.SendNotification(1, mPlayTrackingGroup.getRemainSecondsOfDay() * 1000L, "Semi Heroes", Lang.get(328), Color.red, true, true, true, string.Empty, null, "default");
                    }
                }
            }
        }

        /// <summary>
        /// A paused game returns before any work, so power-ups, effects, input, timers and play
        /// time all freeze. Other states first tick power-ups, effects, input and the stage-change
        /// countdown, then run the branch for the current state.
        /// </summary>
        void Update()
        {
            if (mCurrentGameState == STATE_PAUSED)
            {
                return;
            }

            mGameData.getPowerUpGroup().updatePowerUp();

            // The first argument tells the pool whether the game speed is above 1; the camera
            // position is passed along with it.
            poolsManager.updateOnScreenFx(GameProperties.getInstance().getGameSpeed() > 1, cameraFollower.viewCamera.transform.position);

            // The scaled game delta drives every game timer below; the play-time counters at the
            // end use Unity's deltaTime instead.
            float secondsElapsed = GameProperties.getInstance().getGameTimeDelta();

            mGameScene.updateInput(secondsElapsed);

            if (mSecondsToChangeStage > 0.0f)
            {
                mSecondsToChangeStage -= secondsElapsed;

                if (mSecondsToChangeStage <= 0.0f)
                {
                    mSecondsToChangeStage = 0.0f;
                }
            }

            mShakingEffect.onManagedUpdate(secondsElapsed);

            switch (mCurrentGameState)
            {
                case STATE_PLAYING:
                    {
                        // Units, camera and boss checks run each frame while playing; new waves
                        // and ally spawns only happen while both towers stand, while the big boss
                        // manager always updates.
                        updateCharacterBaseInfo(secondsElapsed);

                        // True only when neither tower is dead, despite the variable's wording.
                        bool alliesOrEnemyTowerAlive = (!alliesTower.getCharacterState().isDead() && !enemyTower.getCharacterState().isDead());

                        if (alliesOrEnemyTowerAlive)
                        {
                            updateEnemySpawnHandler(secondsElapsed);

                            // update allies handler
                            mAlliesEquipManager.update(secondsElapsed);
                        }

                        mBigBossManager.onManagedUpdate(secondsElapsed);
                    }
                    break;
                // Shared by win and lose. mSecondsToStart is only raised above zero by switchStage
                // on a win, so a fresh transition waits for mSecondsToChangeStage (3 s from
                // onTowerDestroy) and then calls switchStage. After a win, the retreat timer (1 s
                // if enemies remain, else 0) runs out first, then enemies are freed every frame
                // while the start timer and camera animation run; when the start timer ends the
                // field is cleared, allies respawn and the next stage's first wave starts.
                case STATE_WILL_SWITCH_STAGE_WIN:
                case STATE_WILL_SWITCH_STAGE_LOSE:
                    {
                        if (mSecondsToStart > 0.0f)
                        {
                            mSecondsToRetreat -= secondsElapsed;

                            if (mSecondsToRetreat <= 0.0f)
                            {
                                bool win = (mCurrentGameState == STATE_WILL_SWITCH_STAGE_WIN);

                                if (win)
                                {
                                    // enemy tower destroyed
                                    getPoolsManager().freeAllEnemies();
                                }

                                mSecondsToStart -= secondsElapsed;

                                cameraFollower.updateCameraMovingAnimation(secondsElapsed);

                                if (mSecondsToStart <= 0.0f && win)
                                {
                                    getPoolsManager().freeAll();
                                    mAlliesEquipManager.fullSpawn();
                                    startWave(mStartWaveOfNextStage);
                                    setGameState(GameManager.STATE_PLAYING);
                                }
                            }
                        }
                        else if (mSecondsToChangeStage <= 0.0f)
                        {
                            // Runs once the countdown has ended; switchStage either sets up the
                            // next stage or, on a world change, moves to STATE_START_GAME.
                            switchStage(mCurrentGameState == STATE_WILL_SWITCH_STAGE_WIN);
                        }
                    }

                    break;
                case STATE_START_GAME:
                    {
                        // Fires once when the countdown started by startGame or prestige reaches
                        // zero; setting -1.0 blocks repeats because Update only counts positive
                        // values down. switchStage sets -1.0 directly on a world change, so this
                        // reset effect does not fire then.
                        if (mSecondsToChangeStage <= 0.0f && mSecondsToChangeStage > -1.0f)
                        {
                            //-1.0f to make sure only run one time

                            mSecondsToChangeStage = -1.0f;

                            stageFxController.startResetFX();

                            SoundManager.PlayUISFX(SoundsCollection.KEY.go_home);
                        }
                    }
                    break;
            }

            //============= play time 
            if (Time.timeScale > 0.0f)
            {
                mTotalPlayTime += Time.deltaTime / Time.timeScale;
                mCurrentSessionPlayTime += Time.deltaTime / Time.timeScale;
            }
        }

        /// <summary>
        /// Set when a wave contains a boss; updateCharacterBaseInfo clears it and notifies the
        /// sound manager once no living enemy is a boss, and startWave clears it at every new wave.
        /// </summary>
        bool mCheckingBossDisapper = false;

        /// <summary>
        /// These references swap objects on each same-world stage switch, so they name roles rather
        /// than fixed GameObjects.
        /// </summary>
        private TowerController alliesTower;
        private TowerController enemyTower;
        private int mCurrentGameMode;
        private BigBossManager mBigBossManager;
        /// <summary>
        /// Game state and time scale saved by pauseGame and restored on resume.
        /// </summary>
        private int mPreGameState;
        private float mPreTimeScale;

        /// <summary>
        /// Ignored before init. On pause it forces a garbage collection and stores the whole
        /// seconds of total play time in the tracking group.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!mInit)
                return;

            if (pause)
            {
                CollectGC();
                mPlayTrackingGroup.totalPlayTime = (int)mTotalPlayTime;
            }
        }

        void CollectGC()
        {
            System.GC.Collect();
        }

        /// <summary>
        /// Logs this session's play time to analytics, then zeroes the session counter.
        /// </summary>
        void OnApplicationQuit()
        {
            RFirebaseAnalytics.LogEvent("play_time", new Parameter("play_time", mCurrentSessionPlayTime));
            mCurrentSessionPlayTime = 0.0f;
        }

        /// <summary>
        /// Order matters: pools come first because the tower prefab and its parent are read from
        /// the pools manager. Both towers are built from that one prefab and then typed. Lanes are
        /// four-entry arrays to match getLaneToSpawn. resetGame runs on the saved wave before mInit
        /// is set. Offline gold stays disabled until onGameOpened, so focus events during startup
        /// grant none.
        /// </summary>
        public void init(GameScene pGameScene)
        {
            mGameScene = pGameScene;

            mCurrentGameMode = GAME_MODE_NORMAL;
            mBigBossManager = new BigBossManager(mGameScene);

            {
                mCurrentWave = ralderix.ProtectedInteger.create();
                mPreSpawnBossWaveEnemies = new List<GameCharacterController>();
                mJustSpawnEnemies = new List<GameCharacterController>();

                // The tower prefab and the battle view parent both come from the pools manager.
                getPoolsManager().createPools(this);
                alliesTower = ralderix.UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);
                enemyTower = ralderix.UIHelper.instantiate(getPoolsManager().prefabCollection.towerPrefab, getPoolsManager().battleView.parent);

                // Local start positions; the matching world positions are saved below and restored
                // by every resetGame.
                alliesTower.transform.localPosition = new Vector3(-8.5f, -1);
                enemyTower.transform.localPosition = new Vector3(20.3f, -1);

                alliesTower.onCreate(this, alliesTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ALLIES);
                enemyTower.onCreate(this, enemyTower.GetComponent<GameCharacterInfo>()).setCharacterType(GameCharacterType.ENEMY);

                mAlliesTowerStartPosition = alliesTower.transform.position;
                mEnemyTowerStartPosition = enemyTower.transform.position;

                mTowerDistanceX = mEnemyTowerStartPosition.x - mAlliesTowerStartPosition.x;

                mAlliesEquipManager = new AlliesEquipManager(this, 5);
                mAlliesEachLane = new int[4];
                mEnemiesEachLane = new int[4];
            }

            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);

            stageFxController.setUp(this);
            gameBgManager.create(getPoolsManager().prefabCollection.backgrounds, getPoolsManager().prefabCollection.bossbackgrounds);
            mShakingEffect = ralderix.ShakingEffect.create(cameraFollower.viewCamera.transform);

            //----------------------------
            Test.test();

            // The wave stored in the game play group is where the battle resumes.
            int currentWave = mGamePlayGroup.getCurrentWave();

            resetGame(currentWave);

            mPlayTrackingGroup.checkNewDay();
            mTotalPlayTime = mPlayTrackingGroup.totalPlayTime;

            // Set last so the focus and pause handlers ignore callbacks until setup is complete.
            mDisableOfflineGoldCheck = true;
            mInit = true;

            {
                ralderix.UIHelper.setVisible(stageFxController, true);
                stageFxController.startOpenGameFX();
            }
        }

        /// <summary>
        /// Advances all pooled units, points the camera at the farthest ally (or nothing when there
        /// is none), and ends the camera's free transition once the allies tower is in its legal
        /// range. While a boss is being watched, it scans living enemies each frame and signals
        /// boss disappearance once none is a boss.
        /// </summary>
        private void updateCharacterBaseInfo(float pSecondsElapsed)
        {
            getPoolsManager().onManagedUpdate(pSecondsElapsed);

            GameCharacterController firstUnitController = getPoolsManager().getFarestAllies();

            cameraFollower.setFollowTarget(firstUnitController != null ? firstUnitController.transform : null);
            cameraFollower.onManagedUpdate(pSecondsElapsed);

            if (cameraFollower.isFreeTransition())
            {
                if (cameraFollower.isInLegalRange(alliesTower.transform))
                {
                    cameraFollower.setFreeTransition(false);
                }
            }

            if (mCheckingBossDisapper)
            {
                bool hasBoss = false;
                List<GameCharacterController> aliveEnemies = getPoolsManager().getAliveEnemies();

                for (int i = 0, l = aliveEnemies.Count; i < l; ++i)
                {
                    GameCharacterController gameCharacterController = aliveEnemies[i];

                    if (gameCharacterController.getData().isBoss())
                    {
                        hasBoss = true;
                        break;
                    }
                }

                if (!hasBoss)
                {
                    SoundManager.getInstance().onBossDisappear(true);
                    mCheckingBossDisapper = false;
                }
            }
        }

        /// <summary>
        /// Decides when the next wave starts. The boss trigger needs the farthest ally on screen, a
        /// normal wave, and the camera's right edge within 6 units of the enemy tower. It also
        /// needs the field effectively clear, a single latest enemy at 40% HP or less, or the
        /// wave's remaining HP at about 40% or less: current * 10 / max compared to 4. Example: max
        /// 1000, current 400 gives 4000 / 1000 = 4, which triggers.
        /// </summary>
        private void updateEnemySpawnHandler(float pSecondsElapsed)
        {
            if (mDelayToNextWaveSeconds > 0.0f)
            {
                mDelayToNextWaveSeconds -= pSecondsElapsed;

                if (mDelayToNextWaveSeconds <= 0.0f)
                {
                    mDelayToNextWaveSeconds = 0.0f;
                }
            }

            int totalEnemyAlive = getTotalEnemiesAlives();
            bool spawnBossWave = false;

            // spawn boss cheat
            GameCharacterController firstUnitController = getPoolsManager().getFarestAllies();

            if (firstUnitController != null && firstUnitController.isInsideGameView())
            {
                float rightMostCameraPos = cameraFollower.viewCamera.transform.position.x + (ralderix.UIHelper.getCameraSize(cameraFollower.viewCamera).x * 0.5f);

                spawnBossWave = !mIsBossWave && rightMostCameraPos >= enemyTower.transform.position.x - 6.0f;

                if (spawnBossWave)
                {
                    // Enemies held for the boss wave do not count, so a field holding only them
                    // counts as clear.
                    spawnBossWave = totalEnemyAlive <= 0 ||
                        !((totalEnemyAlive - mPreSpawnBossWaveEnemies.Count) > 0);

                    if (!spawnBossWave)
                    {
                        if (mJustSpawnEnemies.Count == 1)
                        {
                            spawnBossWave = (mJustSpawnEnemies[0].getHealthController().getHpPercentage() <= 0.4f);
                        }
                        else
                        {
                            spawnBossWave = (mCurrentEnemyHpCurrentWave.Multiply(ralderix.NetBigInteger.Ten).Divide(mMaxEnemyHpCurrentWave).CompareTo(ralderix.NetBigInteger.create(4)) <= 0);
                        }
                    }
                }
            }

            // A new spawn needs an empty field, only held boss enemies left, or the boss trigger,
            // and the wave delay must be over.
            if (totalEnemyAlive <= 0 ||
                (totalEnemyAlive - mPreSpawnBossWaveEnemies.Count) <= 0 ||
                spawnBossWave)
            {
                if (mDelayToNextWaveSeconds <= 0.0f)
                {
                    // During a boss wave, waves are replaced by spawning enemy id 1 one at a time,
                    // but only while the farthest ally is short of the halfway point between the
                    // towers; with no ally alive nothing spawns.
                    if (mIsBossWave)
                    {
                        if (firstUnitController != null)
                        {
                            bool underBossTrigger = firstUnitController.transform.position.x >= (alliesTower.transform.position.x + (mTowerDistanceX * 0.5f));

                            if (!underBossTrigger)
                            {
                                spawnEnemy(1);
                            }
                        }
                    }
                    else
                    {
                        if (spawnBossWave)
                        {
                            startWave(mStartWaveOfNextStage - 1);
                            mDelayToNextWaveSeconds = 0.0f;
                        }
                        else
                        {
                            // A boss wave deferred by setTowerHp takes priority over the next
                            // normal wave.
                            if (mSpawnBossWaveNext)
                            {
                                mSpawnBossWaveNext = false;
                                startWave(mStartWaveOfNextStage - 1);
                            }
                            else
                            {
                                startWave(getCurrentWave() + 1);
                            }

                            mDelayToNextWaveSeconds = 0.0f;
                        }
                    }
                }
            }
        }

        public bool isGameRunning()
        {
            return isGameState(GameManager.STATE_PLAYING);
        }

        public bool isGameState(int pGameState)
        {
            return mCurrentGameState == pGameState;
        }

        /// <summary>
        /// Stores the state with no checks; callers pass one of the STATE_ constants.
        /// </summary>
        public void setGameState(int pState)
        {
            mCurrentGameState = pState;
        }

        //===========================GAME LOGIC

        public void resetGame(int pToWave)
        {
            // Rebuilds the battle at pToWave. It sets the HUD for the mode, frees every unit, and
            // gives ranged attacks -1 range in boss mode and 0 otherwise. It puts towers back at
            // their start positions and updates levels before setUpTower so the towers get data
            // for that wave. Then it resets camera, lane counts and currency display, and
            // re-equips allies as a new game. Waves below 1 start at wave 1.
            mSpawnBossWaveNext = false;

            bool isBossGameMode = mBigBossManager.isEnable();

            ralderix.UIHelper.setVisible(mGameScene.alliesTowerHpHub, !isBossGameMode);
            ralderix.UIHelper.setVisible(mGameScene.enemiesTowerHpHub, !isBossGameMode);
            ralderix.UIHelper.setVisible(mGameScene.waveStateProgess, !isBossGameMode);
            ralderix.UIHelper.setVisible(mGameScene.bigBossHpHub, isBossGameMode);

            getPoolsManager().freeAll();
            mJustSpawnEnemies.Clear();
            mPreSpawnBossWaveEnemies.Clear();

            AlliesGroup troopsList = mGameData.getAlliesGroup();

            for (int i = 0, j = troopsList.getTotalUnit(); i < j; ++i)
            {
                CharacterData unit = troopsList.getUnitByIndex(i);
                List<AttackData> abilities = unit.getAttackAbility();

                for (int k = 0, m = abilities.Count; k < m; ++k)
                {
                    AttackData attack = abilities[k];

                    if (attack.isRange())
                    {
                        attack.setRangeAddition(mBigBossManager.isEnable() ? -1 : 0);
                    }
                }
            }

            // Undoes the tower moves from earlier switchStage calls; after swaps, whichever object
            // now holds each role goes to that role's start.
            alliesTower.transform.position = mAlliesTowerStartPosition;
            enemyTower.transform.position = mEnemyTowerStartPosition;

            updateEnemyAndTowerLevel(pToWave);
            setUpTower();

            cameraFollower.setFreeTransition(!isBossGameMode);
            cameraFollower.setUp(alliesTower.transform, enemyTower.transform);

            if (isBossGameMode)
            {
                // In boss mode the camera range is set to zero.
                cameraFollower.setCameraRange(Vector2.zero);
            }

            cameraFollower.moveToStartPosition();

            {
                for (int i = 0; i < mAlliesEachLane.Length; ++i)
                {
                    mAlliesEachLane[i] = 0;
                    mEnemiesEachLane[i] = 0;
                }
            }

            {
                CurrencyGroup currencyGroup = mGameData.getCurrencyGroup();
                string savedGold = currencyGroup.getCurrentGold();
                string savedGem = currencyGroup.getCurrentGem();

                mGameScene.currencyHub.setAmount(savedGold, savedGem);
            }

            mDelayToNextWaveSeconds = 0.0f;

            // Equipping runs as a new game, then one zero-length update lets the equip manager act
            // before the first wave spawns.
            refreshEquip(true);

            mAlliesEquipManager.update(0.0f);

            {
                int startFrom = ralderix.MathUtils.max(1, pToWave);
                startWave(startFrom);
            }

            setGameState(STATE_PLAYING);
        }

        /// <summary>
        /// Re-initialises both towers at their current positions with fresh data from GameData and
        /// rebinds the HP listeners. It refills both HUD bars without triggering a boss wave and
        /// hides both towers in boss mode. It also clears the wave delay and any deferred boss
        /// wave.
        /// </summary>
        private void setUpTower()
        {
            mDelayToNextWaveSeconds = 0.0f;
            mSpawnBossWaveNext = false;

            alliesTower.onItemObtain();
            alliesTower.setCharacterType(GameCharacterType.ALLIES).
                setStandingPosition(alliesTower.transform.position).
                setData(mGameData.getAlliesTower()).
                setInsideGameView(true).
                startGame().
                setToIdle();

            enemyTower.onItemObtain();
            enemyTower.setCharacterType(GameCharacterType.ENEMY).
                setStandingPosition(enemyTower.transform.position).
                setData(mGameData.getEnemyTower()).
                setInsideGameView(true).
                startGame().
                setToIdle();

            alliesTower.setHpUpdateListener(updateAlliesTowerHp);
            enemyTower.setHpUpdateListener(updateEnemyTowerHp);

            setTowerHp(1.0f, GameCharacterType.ALLIES, false);
            setTowerHp(1.0f, GameCharacterType.ENEMY, false);

            bool isNotBoss = !mBigBossManager.isEnable();
            ralderix.UIHelper.setVisible(alliesTower, isNotBoss);
            ralderix.UIHelper.setVisible(enemyTower, isNotBoss);
        }

        /// <summary>
        /// Wave HP totals: max is the summed HP of the latest spawned wave, and current drops by
        /// each enemy's HP as onEnemyRemovedFromList removes it, so it measures HP still present
        /// rather than damage dealt. Example: enemies of 400, 300 and 300 give max 1000; after the
        /// 400 and one 300 are removed current is 300, and 3000 / 1000 = 3 meets the boss trigger.
        /// </summary>
        ralderix.NetBigInteger mMaxEnemyHpCurrentWave;
        ralderix.NetBigInteger mCurrentEnemyHpCurrentWave;

        /// <summary>
        /// Spawns the wave (or the CHEAT_ENEMY_WAVE override) into mJustSpawnEnemies, sums its HP
        /// into both totals, and on the first boss found shows the warning, plays the boss sound
        /// and starts watching for the boss to vanish; later bosses in the same wave trigger
        /// nothing more.
        /// </summary>
        private void spawnEnemy(WaveData pWaveData)
        {
            WaveData waveData = pWaveData;

            if (CHEAT_ENEMY_WAVE != null)
            {
                waveData = CHEAT_ENEMY_WAVE;
            }

            waveData.spawn(this, mJustSpawnEnemies);

            mMaxEnemyHpCurrentWave = ralderix.NetBigInteger.Zero;
            bool showWarning = false;

            for (int i = 0, j = mJustSpawnEnemies.Count; i < j; ++i)
            {
                GameCharacterController gcc = mJustSpawnEnemies[i];
                mMaxEnemyHpCurrentWave = mMaxEnemyHpCurrentWave.Add(gcc.getData().getHp());
                // Reassigned on each pass, so after the loop current equals max.
                mCurrentEnemyHpCurrentWave = mMaxEnemyHpCurrentWave;

                if (gcc.getData().isBoss() && !showWarning)
                {
                    getPoolsManager().showBossWarning();
                    showWarning = true;

                    SoundManager.getInstance().onBossApprear();

                    mCheckingBossDisapper = true;
                }
            }
        }

        /// <summary>
        /// Shifts the enemy id by five per world and wraps at 25: id 2 in world 3 gives (2 + 15) %
        /// 25 = 17. If GameData has no unit for the shifted id, the original id's data is used,
        /// though the pooled object is still obtained with the shifted id.
        /// </summary>
        private GameCharacterController spawnNormalEnemy(int pEnemyId)
        {
            const int STAGE_COUNT = 5;
            const int WORLD_STEP = 25;

            int targetId = (pEnemyId + (mCurrentWorld * STAGE_COUNT)) % WORLD_STEP;

            GameCharacterController ec = getPoolsManager().obtainEnemy(targetId);
            EnemiesGroup enemiesGroup = mGameData.getEnemyGroup();
            CharacterData srcData = enemiesGroup.getUnitById(targetId);

            if (srcData == null)
            {
                srcData = enemiesGroup.getUnitById(pEnemyId);
            }

            ec.setData(srcData); // deepclone // set here, after spawn

            return ec;
        }

        /// <summary>
        /// Ignores pEnemyId: it takes boss pool entry 0, uses the mEB1Data object from GameData
        /// with its level set to 10, faces it in direction -1 and registers it with the big boss
        /// manager.
        /// </summary>
        private GameCharacterController spawnBossEnemy(int pEnemyId)
        {
            GameCharacterController ec = getPoolsManager().obtainBossEnemy(0);
            CharacterData srcData = mGameData.mEB1Data;

            srcData.setLevel(10);

            ec.setData(srcData); // DEEPCLONE // set here, after spawn
            ec.setInitDirection(-1);
            mBigBossManager.setBoss(ec);

            return ec;
        }

        /// <summary>
        /// Negative ids spawn nothing and return null. The spawn x starts at the camera's right
        /// edge. Past the enemy tower it is clamped to the tower; otherwise, if no ally is on
        /// screen, it becomes allies tower x - 3 + camera width. Then 2.5 to 7 units are added at
        /// random. Example: right edge 18, tower at 20.3, one ally visible gives x between 20.5 and
        /// 25. Boss mode overrides the position with (0, 1.5, 0).
        /// </summary>
        public GameCharacterController spawnEnemy(int pEnemyId)
        {
            if (pEnemyId >= 0)
            {
                GameCharacterController ec = mBigBossManager.isEnable() ? spawnBossEnemy(pEnemyId) : spawnNormalEnemy(pEnemyId);
                int laneToSpawn = getLaneToSpawn(mEnemiesEachLane);

                Vector2 cameraSize = ralderix.UIHelper.getCameraSize(cameraFollower.viewCamera);
                float rightmostXPosition = cameraFollower.viewCamera.transform.position.x + (cameraSize.x * 0.5f);
                bool soldierInsideCamera = false;
                float enemyTowerPosX = enemyTower.transform.position.x;

                if (rightmostXPosition < enemyTowerPosX)
                {
                    List<GameCharacterController> playerUnits = getAliveTroops();

                    for (int i = 0, j = playerUnits.Count; i < j; ++i)
                    {
                        GameCharacterController gcc = playerUnits[i];
                        if (gcc.isInsideGameView())
                        {
                            soldierInsideCamera = true;
                            break;
                        }
                    }
                }

                if (rightmostXPosition > enemyTowerPosX)
                {
                    rightmostXPosition = enemyTowerPosX;
                }
                else if (!soldierInsideCamera)
                {
                    rightmostXPosition = alliesTower.transform.position.x - 3.0f + cameraSize.x;
                }

                Vector3 spawnStandingPosition = new Vector3(rightmostXPosition + (ralderix.MathUtils.random(2.5f, 7f)), getLanePositionY(laneToSpawn, mEnemiesEachLane.Length, 1.0f));

                if (mBigBossManager.isEnable())
                {
                    spawnStandingPosition = new Vector3(0.0f, 1.5f, 0.0f);
                }

                ec.transform.position = spawnStandingPosition;

                ec.setLane(laneToSpawn);
                // Counted even in boss mode, so onEnemyRemovedFromList's decrement stays matched.
                ++mEnemiesEachLane[laneToSpawn];

                // Enemies are given a standing position 4 units behind the allies tower on their
                // lane.
                ec.setStandingPosition(new Vector3(alliesTower.transform.position.x - 4.0f, spawnStandingPosition.y, spawnStandingPosition.z)).
                    startGame();

                mRGame.getEventDispatcher().raise(new GameCharacterSpawn(ec));

                return ec;
            }

            return null;
        }

        /// <summary>
        /// Takes a pooled ally for the slot's character, informs the equip manager, picks the least
        /// crowded lane, and places the unit 2.5 to 7 units behind the allies tower. Its standing
        /// position is 5 units past the enemy tower on that lane, then the scene and event
        /// dispatcher are told of the spawn.
        /// </summary>
        public GameCharacterController spawnAllies(AlliesEquipSlot pSlot)
        {
            CharacterData characterData = pSlot.getData();

            GameCharacterController ac = getPoolsManager().obtainAllies(characterData.getId());
            ac.setData(characterData);

            onAlliesQuantityChanged(ac, true);

            int laneToSpawn = getLaneToSpawn(mAlliesEachLane);
            ac.setLane(laneToSpawn);
            ++mAlliesEachLane[laneToSpawn];

            Vector3 createdStandingPosition = createStandingPosition(characterData, ac.getLane());

            ac.transform.position = new Vector3(alliesTower.transform.position.x - ralderix.MathUtils.random(2.5f, 7f), createdStandingPosition.y, createdStandingPosition.z);

            ac.setStandingPosition(createdStandingPosition).
                startGame();

            mGameScene.onAlliesSpawn(pSlot, ac);

            mRGame.getEventDispatcher().raise(new GameCharacterSpawn(ac));

            return ac;
        }

        private void onAlliesQuantityChanged(GameCharacterController pTroop, bool pAdd)
        {
            mAlliesEquipManager.onAlliesQuantityChanged(pTroop, pAdd);
        }

        /// <summary>
        /// Draws a 0.05-wide line from pFrom to pTo + pDeviation in the given colour with a new
        /// additive-particle material, and destroys the object after 0.5 seconds.
        /// </summary>
        public static void testFireBullet(string pName, Vector3 pFrom, Vector3 pTo, Color pColor, Vector3 pDeviation)
        {
            LineRenderer lineRenderer = new GameObject(pName + "_bullet").AddComponent<LineRenderer>();
            lineRenderer.startWidth = 0.05f;
            lineRenderer.endWidth = 0.05f;
            lineRenderer.positionCount = 2;
            lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
            lineRenderer.startColor = pColor;
            lineRenderer.endColor = pColor;
            lineRenderer.SetPositions(new Vector3[] { pFrom, pTo + pDeviation });

            Destroy(lineRenderer.gameObject, 0.5f);
        }

        /// <summary>
        /// Undoes spawnAllies' lane count and notifies the equip manager that a unit left.
        /// </summary>
        public void onAlliesRemovedFromList(GameCharacterController pAllies)
        {
            --mAlliesEachLane[pAllies.getLane()];
            onAlliesQuantityChanged(pAllies, false);
        }

        /// <summary>
        /// Undoes the lane count, and lowers the remaining wave HP only for enemies that belong to
        /// the latest spawned wave.
        /// </summary>
        public void onEnemyRemovedFromList(GameCharacterController pEnemy)
        {
            --mEnemiesEachLane[pEnemy.getLane()];

            if (mJustSpawnEnemies.Contains(pEnemy))
            {
                mCurrentEnemyHpCurrentWave = mCurrentEnemyHpCurrentWave.Subtract(pEnemy.getData().getHp());
            }
        }

        //update slot

        public void refreshEquip(bool pNewGame)
        {
            // With the override array, pairs with zero or less quantity are skipped without using
            // a slot, and slots stop at the manager's maximum. On a new game each saved slot index
            // is equipped in order. Otherwise a first pass moves the UI button of each
            // already-equipped id to its saved position. A second pass equips ids that have no
            // slot yet, using the current sibling index of button i as the slot index.
            if (CHEAT_ALLIES_WAVE != null)
            {
                int slotIndex = 0;

                for (int i = 0; i < CHEAT_ALLIES_WAVE.Length; i += 2)
                {
                    int quantity = CHEAT_ALLIES_WAVE[i + 1];

                    if (quantity > 0 && slotIndex < mAlliesEquipManager.getMaxAlliesType())
                    {
                        equipAllies(CHEAT_ALLIES_WAVE[i], slotIndex, pNewGame, quantity);
                        ++slotIndex;
                    }
                }
            }
            else
            {
                ralderix.IntArrayString equippedAlliesIds = mGamePlayGroup.getEquippedAllies();

                if (pNewGame)
                {
                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        equipAllies(equippedAlliesIds.getValueAt(i), i, pNewGame, -1);
                    }
                }
                else
                {
                    //do a swap if there's any change of equipping position

                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        int alliesId = equippedAlliesIds.getValueAt(i);

                        if (alliesId >= 0)
                        {
                            AlliesEquipSlot alliesEquipSlot = mAlliesEquipManager.getSlotForId(alliesId);

                            if (alliesEquipSlot != null)
                            {
                                if (alliesEquipSlot.getSlotIndex() != i)
                                {
                                    // Reorders only the button at the slot's index; the slot index
                                    // stored in the equip manager is not changed here.
                                    mGameScene.mUpgradeAlliesButtons[alliesEquipSlot.getSlotIndex()].transform.SetSiblingIndex(i);
                                }
                            }
                        }
                    }

                    for (int i = 0; i < mAlliesEquipManager.getMaxAlliesType(); ++i)
                    {
                        int alliesId = equippedAlliesIds.getValueAt(i);

                        if (alliesId >= 0)
                        {
                            AlliesEquipSlot alliesEquipSlot = mAlliesEquipManager.getSlotForId(alliesId);

                            if (alliesEquipSlot == null)
                            {
                                int siblingIndex = mGameScene.mUpgradeAlliesButtons[i].transform.GetSiblingIndex();
                                equipAllies(alliesId, siblingIndex, pNewGame, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the unit in the scene's slot before handing it to the equip manager; a quantity of
        /// -1 is passed for saved equips.
        /// </summary>
        private void equipAllies(int pAlliesId, int pSlotIndex, bool pNewGame, int pQuantity)
        {
            CharacterData characterData = mGameData.getAlliesGroup().getUnitById(pAlliesId);
            mGameScene.onAlliesEquipped(pSlotIndex, characterData);
            mAlliesEquipManager.equipAllies(pSlotIndex, characterData, pNewGame, pQuantity);
        }

        public void refreshCharacterInfo(CharacterData pData)
        {
            mGameScene.refreshCharacterInfo(pData);
        }

        /// <summary>
        /// Returns a point 5 units past the enemy tower on the lane's y, with z forced to 0 (the
        /// Vector2 step drops z, and Set writes 0 again); a null character gives Vector3.zero.
        /// </summary>
        public Vector3 createStandingPosition(CharacterData pAllies, int pLaneToSpawn)
        {
            if (pAllies != null)
            {
                float yPos = getLanePositionY(pLaneToSpawn, mAlliesEachLane.Length, 1.0f);

                Vector3 vec = enemyTower.transform.position + new Vector3(5.0f, 0.0f);
                vec = new Vector2(vec.x, yPos);
                vec.Set(vec.x, vec.y, 0);
                return vec;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// HP listeners bound in setUpTower; they only tag the side before calling setTowerHp.
        /// </summary>
        private void updateAlliesTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ALLIES, pGetHit);
        }

        private void updateEnemyTowerHp(float pPercentage, bool pGetHit)
        {
            setTowerHp(pPercentage, GameCharacterType.ENEMY, pGetHit);
        }

        /// <summary>
        /// Records the wave, derives the stage boundaries and boss flag, and updates the HUD,
        /// levels, world and background. It raises events, with stage-change achievements and
        /// tutorial events on a new stage. Finally it either releases held boss enemies or spawns
        /// the stored wave data.
        /// </summary>
        private void startWave(int pWave)
        {
            SoundManager.getInstance().onStartNewWave();
            mCheckingBossDisapper = false;

            // Read before the overwrite below so a stage change can be detected further down.
            int previousWave = getCurrentWave();

            mCurrentWave.setValue(pWave);
            mGamePlayGroup.setCurrentWave(mCurrentWave.getValue());

            int currentWave = mCurrentWave.getValue();

            Vector3 calcedStage = LogicGeneral.calcStartWaveStage(currentWave);
            mStartWaveOfPreStage = (int)calcedStage.x;
            mStartWaveOfCurrentStage = (int)calcedStage.y;
            mStartWaveOfNextStage = (int)calcedStage.z;

            mIsBossWave = LogicGeneral.isBossWave(currentWave, mStartWaveOfNextStage);

            //this is debug trigger only

            if (DebugManager.instance != null)
            {
                DebugManager.instance.updateWaveInfo(ralderix.Utils.formatString("wave boss {0}", mIsBossWave));
            }

            mRGame.getEventDispatcher().raise(new WaveChangeEvent(currentWave));

            mGameScene.updateCurrentWaveWave(LogicGeneral.calcStage(currentWave), LogicGeneral.calcStageProgress(currentWave, mStartWaveOfCurrentStage, mStartWaveOfNextStage));

            updateEnemyAndTowerLevel(currentWave);

            Vector2 earnBackground = mGamePlayGroup.onReachWave(currentWave);

            mCurrentWorld = (int)earnBackground.x;

            // Boss mode uses the big boss manager's background; otherwise the one from
            // onReachWave.
            int bgId = mBigBossManager.isEnable() ? mBigBossManager.getBackgroundId() : (int)earnBackground.y;

            gameBgManager.setCurrentBackground(bgId, mCurrentGameMode);

            int oldStage = LogicGeneral.calcStage(previousWave);
            int newStage = LogicGeneral.calcStage(pWave);

            if (oldStage != newStage)
            {
                mObjectiveGroup.setAchievementCount(4, newStage);
                mRGame.getEventDispatcher().raise(new StageChangeEvent() { currentStage = newStage });

                if (LogicGeneral.checkReachStage(30))
                {
                    mRGame.getEventDispatcher().raise(new ReachedTutorialMilestoneEvent() { tutorialId = TutGroup.TUT_FREE_CHEST, launchDelay = 4.0f });
                }
            }

            // A boss wave with held enemies only marks them ready and spawns no new wave data.
            if (mIsBossWave && mPreSpawnBossWaveEnemies.Count > 0)
            {
                for (int i = 0, j = mPreSpawnBossWaveEnemies.Count; i < j; ++i)
                {
                    GameCharacterController gcc = mPreSpawnBossWaveEnemies[i];
                    gcc.setCharacterReady(true);
                }

                mPreSpawnBossWaveEnemies.Clear();
            }
            else
            {
                spawnEnemy(mGameData.getEnemyWave(getCurrentWave()));
            }
        }

        private void updateEnemyAndTowerLevel(int pCurrentWave)
        {
            mGameData.updateEnemyAndTowerLevel(pCurrentWave);
        }

        /// <summary>
        /// The destroyed side's army retreats 10 units beyond its own tower, outward (right of the
        /// enemy tower on a win, left of the allies tower on a loss). A1Rabbit units are freed
        /// instead. The winning army goes idle and plays idle2 once when that animation exists. It
        /// then shakes the camera and starts the 3-second stage-change countdown.
        /// </summary>
        private void onTowerDestroy(GameCharacterType pDestroySide)
        {
            mCurrentGameState = (pDestroySide == GameCharacterType.ENEMY) ? STATE_WILL_SWITCH_STAGE_WIN : STATE_WILL_SWITCH_STAGE_LOSE;

            float retreatDistantPositive = (mCurrentGameState == STATE_WILL_SWITCH_STAGE_WIN) ? 10.0f : -10.0f;
            TowerController retreatTarget = (mCurrentGameState == STATE_WILL_SWITCH_STAGE_WIN) ? enemyTower : alliesTower;

            List<GameCharacterController> deFensingArmy = getMySideArmy(pDestroySide);

            // Iterates from the end so that if freeing removes the unit from the list, no other
            // entry is skipped.
            for (int i = deFensingArmy.Count - 1; i >= 0; --i)
            {
                GameCharacterController gcc = deFensingArmy[i];

                if (gcc is A1Rabbit)
                {
                    gcc.freeCharacter();
                }
                else
                {
                    gcc.retreat(retreatTarget.transform.position + new Vector3(retreatDistantPositive, 0.0f, 0.0f));
                }
            }

            deFensingArmy = getOpponentArmy(pDestroySide);

            for (int i = deFensingArmy.Count - 1; i >= 0; --i)
            {
                GameCharacterController gcc = deFensingArmy[i];

                if (gcc is A1Rabbit)
                {
                    gcc.freeCharacter();
                }
                else
                {
                    gcc.setToIdle(); // to attack again after tower reborn!
                    AnimationController ac = gcc.getAnimationController();

                    if (ac.getAnimationSecondDuration("idle2") > 0.0f)
                    {
                        ac.playAnimation("idle2", false, 1.0f, "idle");
                    }
                }
            }

            mShakingEffect.shake(1.25f, 1.5f);

            mSecondsToChangeStage = SECONDS_TO_SWITCH_STAGE;

            // A loss after wave 399 is reached, with no resets yet, raises the go-home tutorial.
            if (retreatTarget == alliesTower) // defeated
            {
                if (LogicGeneral.checkReachWave(399) && mGamePlayGroup.getResetTimes() == 0)
                {
                    mRGame.getEventDispatcher().raise(new ReachedTutorialMilestoneEvent() { tutorialId = TutGroup.TUT_GO_HOME, launchDelay = 1.0f });
                }
            }
        }

        /// <summary>
        /// A win targets the next stage's first wave and a loss replays the current stage. A win
        /// that crosses a world step saves, plays the new-world effect and waits in
        /// STATE_START_GAME; startGameNextWorld later resets to the next stage. Otherwise the
        /// towers swap roles and the new opposite tower moves by mTowerDistanceX. Example: towers
        /// at -8.5 and 20.3 with a 28.8 gap: a win makes 20.3 the allies tower and moves the other
        /// to 49.1, and a loss moves the new allies tower to -37.3.
        /// </summary>
        private void switchStage(bool pWin)
        {
            int nextWave = pWin ? mStartWaveOfNextStage : mStartWaveOfCurrentStage;

            int currentWorldNumber = LogicGeneral.calcWorldStep(getCurrentWave());
            int nextWorldNumber = LogicGeneral.calcWorldStep(nextWave);

            mGameData.saveGame();

            bool change_world = currentWorldNumber != nextWorldNumber && pWin;

            if (change_world)
            {
                ralderix.UIHelper.setVisible(stageFxController, true);
                stageFxController.startNewWorldFX();

                setGameState(GameManager.STATE_START_GAME);
                mSecondsToChangeStage = -1.0f;

                mRGame.getEventDispatcher().raise(new WorldChangedEvent());
            }
            else
            {
                Vector3 towerMovePosition = new Vector3(pWin ? mTowerDistanceX : -mTowerDistanceX, 0.0f, 0.0f);

                TowerController tempController = alliesTower;
                alliesTower = enemyTower;
                enemyTower = tempController;

                if (pWin)
                {
                    enemyTower.transform.position = alliesTower.transform.position + towerMovePosition;
                }
                else
                {
                    alliesTower.transform.position = enemyTower.transform.position + towerMovePosition;
                }

                mJustSpawnEnemies.Clear();
                mPreSpawnBossWaveEnemies.Clear();

                cameraFollower.setFreeTransition(true);
                cameraFollower.setUp(alliesTower.transform, enemyTower.transform);

                setUpTower();

                // A win hands control to Update's win branch through the two timers and a camera
                // move 1.5 past its minimum x; a loss restarts the stage at once.
                if (pWin)
                {
                    mSecondsToStart = 1.0f;
                    mSecondsToRetreat = getAliveEnemies().Count > 0 ? 1.0f : 0.0f;

                    float camMoveDist = cameraFollower.getMinCameraX() + 1.5f;
                    cameraFollower.applyMinCameraXForNow(camMoveDist); // need this camera animation to go to next stage
                    cameraFollower.startMoveTo(camMoveDist, 0.65f); 
                }
                else
                {
                    getPoolsManager().freeAll();
                    mAlliesEquipManager.fullSpawn();
                    startWave(nextWave);
                    setGameState(GameManager.STATE_PLAYING);
                }

                // MISSION
                if (pWin)
                {
                    mObjectiveGroup.addDailyQuestCount(3, 1);
                }
            }
        }

        //public functions
        public void prestige()
        {
            // startGame runs first, then the saved wave is read before mGameData.prestige runs,
            // because runes are based on it. Runes from calcRunePoint plus saved runes are
            // collected, one power-up 4 is added and runes are marked received. The 3-second
            // countdown replaces startGame's 0.5 s, so the reset effect in STATE_START_GAME fires
            // after 3 seconds. Then objectives, boss kill count, saving and analytics follow.
            startGame(GAME_MODE_NORMAL);

            int totalWaveBeforePrestige = mGamePlayGroup.getCurrentWave();
            int savedRune = mRewardGroup.getSavedRune();

            int totalRune = (int)LogicGeneral.calcRunePoint(
                    totalWaveBeforePrestige,
                    mGameData.getArtifactGroup().getAlliesArtifactBonus().getAttribute(8)
                    );

            {
                LogicGeneral.collectRewards(9, totalRune + savedRune, -1, true);
            }

            PowerUpData powerUpData = mGameData.getPowerUpGroup().getPowerUpById(4);
            powerUpData.addToStock(1);
            mRewardGroup.receivedRune();

            mGameData.prestige();

            mSecondsToChangeStage = SECONDS_TO_SWITCH_STAGE;

            mObjectiveGroup.addAchievementCount(7, 1);
            mObjectiveGroup.addDailyQuestCount(2, 1);

            mPlayTrackingGroup.bossKillCount = 0; // on every reset

            mGameData.saveGame();

            {
                GamePlayGroup gpg = mGamePlayGroup;

                //log stage statistic
                var idsEquippedAllies = gpg.getIdsEquippedAllies();

                var resetTime = mGamePlayGroup.getResetTimes();

                var moreInfo = resetTime + "# " + idsEquippedAllies;

                // The stage of the wave reached before the reset, minus 1, is logged; a second
                // event pairs the reset count with the equipped ally ids.
                RFirebaseAnalytics.LogEvent("reset", new Parameter("stage", LogicGeneral.calcStage(totalWaveBeforePrestige) - 1));
                RFirebaseAnalytics.LogEvent("reset_at_n_time", new Parameter("reset_time_and_current_team", moreInfo));
                RFirebaseAnalytics.SetUserProperty("reset_times", gpg.getResetTimes() + "");
                RFirebaseAnalytics.ResetDailyLogStages();
            }
        }

        /// <summary>
        /// Restarts from wave 1; after any reset it raises the reset event, and after exactly one
        /// reset it also queues two tutorials.
        /// </summary>
        public void startGameFromBegin()
        {
            resetGame(1);

            int resetTimes = mGamePlayGroup.getResetTimes();

            if (resetTimes > 0)
            {
                mRGame.getEventDispatcher().raise(new ResetToBeginEvent());
            }

            if (resetTimes == 1)
            {
                mRGame.getEventDispatcher().raise(new ReachedTutorialMilestoneEvent() { tutorialId = TutGroup.TUT_AFTER_GO_HOME, launchDelay = 1.0f });
                mRGame.getEventDispatcher().raise(new ReachedTutorialMilestoneEvent() { tutorialId = TutGroup.TUT_POWER_UP, launchDelay = 3.0f });
            }
        }

        public void startGameNextWorld()
        {
            resetGame(mStartWaveOfNextStage);
        }

        /// <summary>
        /// Clears the startup block on offline gold and checks it at once.
        /// </summary>
        public void onGameOpened()
        {
            mDisableOfflineGoldCheck = false;
            checkOfflineGold();
        }

        /// <summary>
        /// The transition counts as playing while the effect controller's GameObject is active.
        /// </summary>
        public bool isPlayingTransition()
        {
            return stageFxController.gameObject.activeSelf;
        }

        /// <summary>
        /// Skipped while in STATE_START_GAME. It needs both tutorials complete and a non-null gold
        /// amount; it then shows the offline gold panel when the tracking group's time check
        /// passes, and otherwise adds the gold directly.
        /// </summary>
        private void checkOfflineGold()
        {
            if (mCurrentGameState == STATE_START_GAME)
            {
                Debug.Log("Just prestige");
                return;
            }

            bool tut1Clear = mGameData.getTutGroup().isTutCompleted(TutGroup.TUT_ACTIVE_SKILL);
            bool tut2Clear = mGameData.getTutGroup().isTutCompleted(TutGroup.TUT_UPGRADE_HERO);

            if (tut1Clear && tut2Clear)
            {
                ralderix.NetBigInteger offlineGold = LogicGeneral.calcOfflineGold();

                if (offlineGold != null)
                {
                    if (mPlayTrackingGroup.checkLastTimeCheckingOfflineGold())
                    {
                        MenuScene.instance.showOfflineGoldPanel(offlineGold);
                    }
                    else
                    {
                        mGameData.getCurrencyGroup().addGold(offlineGold);
                    }
                }
            }
        }

        bool mDisableOfflineGoldCheck = false;

        public string getMinutesPlayTime()
        {
            return ralderix.Utils.FormatTImeHM(mTotalPlayTime);
        }

        public float getTotalPlayTime()
        {
            return mTotalPlayTime;
        }

        public float getCurrentPlayTime()
        {
            return mCurrentSessionPlayTime;
        }

        bool mInit = false;
        float mTotalPlayTime = 0.0f;
        float mCurrentSessionPlayTime = 0.0f;

        /// <summary>
        /// Pausing twice keeps the first saved state and time scale, and resuming does nothing
        /// unless paused, so unmatched calls cannot overwrite the saved values. Pausing also forces
        /// a garbage collection.
        /// </summary>
        public void pauseGame(bool pause)
        {
            if (pause)
            {
                if (mCurrentGameState != STATE_PAUSED)
                {
                    mPreGameState = mCurrentGameState;
                    mPreTimeScale = Time.timeScale;
                    Time.timeScale = 0.0f;
                    mCurrentGameState = STATE_PAUSED;

                    CollectGC();
                }
            }
            else
            {
                if (mCurrentGameState == STATE_PAUSED)
                {
                    Time.timeScale = mPreTimeScale;
                    mCurrentGameState = mPreGameState;
                }
            }
        }

        /// <summary>
        /// Sets the mode and boss manager, enters STATE_START_GAME, shows the transition effect and
        /// idles every living unit. The 0.5-second countdown lets Update start the reset effect
        /// shortly after; the battle itself is not rebuilt here.
        /// </summary>
        public void startGame(int pGameMode)
        {
            mCurrentGameMode = pGameMode;
            mBigBossManager.setEnable(mCurrentGameMode == GAME_MODE_BOSS);
            mBigBossManager.setBoss(null);
            mBigBossManager.startGame();

            setGameState(GameManager.STATE_START_GAME);

            ralderix.UIHelper.setVisible(stageFxController, true);

            List<GameCharacterController> troops = getAliveTroops();
            int troopCount = troops.Count;

            for (int i = 0; i < troopCount; ++i)
            {
                GameCharacterController controller = troops[i];
                controller.setToIdle();
            }

            List<GameCharacterController> enemies = getAliveEnemies();
            troopCount = enemies.Count;

            for (int i = 0; i < troopCount; ++i)
            {
                GameCharacterController controller = enemies[i];
                controller.setToIdle();
            }

            mSecondsToChangeStage = 0.5f;
        }
    }
}
