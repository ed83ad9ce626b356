/*
 * Keeps on-screen countdown rows for active power-ups and animates their use. It subscribes to
 * UsedPowerUpEvent while it exists. When an event carries a source object, an icon for that
 * power-up type flies from the source to the visible row of that type, or to the grid if there is
 * none, and then checkTimers runs; without a source, checkTimers runs at once. checkTimers
 * activates a row for each of auto skill, boost damage and speed up that has time left. Each row
 * pairs a slot cloned under the grid with a world-space PowerUpCoutdownShowV2 that follows the
 * slot and hides both when its timer ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class PowerUpTimersHUD : MonoBehaviour
    {
        /// <summary>
        /// Upper bound, in seconds, for the flight to the grid.
        /// </summary>
        public const float MAX_FLYING_TIME = 2;
        [SerializeField]
        private Transform mGrid;
        [SerializeField]
        private GameObject mRootForNonCanvasObj;
        [SerializeField]
        private PowerUpCoutdownShowV2 mCountdownPrefab;
        [SerializeField]
        private Sprite mBonusDamageSprite;
        [SerializeField]
        private Sprite mBoostSeepdSprite;
        [SerializeField]
        private Sprite mAutoSkillSprite;
        [SerializeField]
        private Sprite mBoostGoldSprite;
        [SerializeField]
        private Image mFlyingIcon;

        private List<TimerShow> timersPowerUpShows = new List<TimerShow>();

        /// <summary>
        /// Reads the singleton on every access; Start and OnDestroy skip the listener calls when it
        /// is null.
        /// </summary>
        private RGame mRGame
        {
            get
            {
                return RGame.getInstance();
            }
        }

        private void Start()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<UsedPowerUpEvent>(onUsedPowerUp);
            }
        }

        private void OnDestroy()
        {
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<UsedPowerUpEvent>(onUsedPowerUp);
            }
        }

        /// <summary>
        /// Shows rows for power-ups whose timers are already running, without waiting for an event.
        /// </summary>
        public void setUp()
        {
            checkTimers();
        }

        void onUsedPowerUp(UsedPowerUpEvent e)
        {
            if (e.source != null)
            {
                mFlyingIcon.SetActive(true);
                mFlyingIcon.transform.position = CameraRenderer.instance.getCorrespondingPositionInUICamera(e.source);
                // BOOST_GOLD gets a flying sprite but never a row in checkTimers, so its icon
                // always flies to the grid.
                switch(e.powerUpType)
                {
                    case PowerUpGroup.AUTO_SKILL:
                        mFlyingIcon.sprite = SpritesCollection.instance.getCachedSprites("auto_skill");
                        break;
                    case PowerUpGroup.BOOST_DAMAGE:
                        mFlyingIcon.sprite = SpritesCollection.instance.getCachedSprites("strength");
                        break;
                    case PowerUpGroup.BOOST_GOLD:
                        mFlyingIcon.sprite = SpritesCollection.instance.getCachedSprites("offline_gold");
                        break;
                    case PowerUpGroup.SPEED_UP: 
                        mFlyingIcon.sprite = SpritesCollection.instance.getCachedSprites("speed_up");
                        break;
                }
                TimerShow timerShow = GetCurrentTimerShow(e.powerUpType);
                // A null canvasObj marks the empty TimerShow that GetCurrentTimerShow returns when
                // no visible row has this type.
                if (timerShow.canvasObj == null)
                {
                    float distance = Vector2.Distance(mFlyingIcon.transform.position, mGrid.transform.position);
                    // Flight time grows by 0.045 seconds per unit of distance and is capped: 20
                    // units give 0.9 seconds, and 60 units would give 2.7 but are cut to 2.
                    float time = distance * 0.045f;
                    time = time > MAX_FLYING_TIME ? MAX_FLYING_TIME : time;
                    LeanTween.move(mFlyingIcon.gameObject, mGrid.transform, time).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
                    {
                        CanvasFX.playStarMinimalFX(mGrid.transform.position);
                        mFlyingIcon.SetActive(false);
                        // The new row appears only after the icon lands, because checkTimers runs
                        // in the completion callback.
                        checkTimers();
                    });
                }
                else
                {
                    float distance = Vector2.Distance(mFlyingIcon.transform.position, timerShow.canvasObj.position);
                    float time = distance * 0.045f;
                    time = time > MAX_FLYING_TIME ? MAX_FLYING_TIME : time;
                    // Flights to an existing row take a fixed 0.25 seconds, unlike the
                    // distance-based flight to the grid.
                    LeanTween.move(mFlyingIcon.gameObject, timerShow.canvasObj, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
                    {
                        // The star effect plays at the countdown's icon center, mapped from world
                        // space into the UI camera, rather than at the slot itself.
                        Vector3 newFxPos = CameraRenderer.instance.getCorrespondingPositionInUICamera(timerShow.nonCanvasObjs.iconCenter);
                        CanvasFX.playStarMinimalFX(newFxPos);
                        mFlyingIcon.SetActive(false);
                        checkTimers();
                    });
                }
                
            }
            else
            {
                checkTimers();
            }
        }

        private void checkTimers()
        {
            // Timers with no time left get no row here; rows already showing them hide themselves
            // when their countdown sees the timer stop.
            PowerUpGroup powerUpGroup = GameData.getInstance().getPowerUpGroup();
            TimerTask autoSkillCounter = powerUpGroup.getTimerTaskByType(PowerUpGroup.AUTO_SKILL);
            TimerTask boostDamageCounter = powerUpGroup.getTimerTaskByType(PowerUpGroup.BOOST_DAMAGE);
            TimerTask speedUpCounter = powerUpGroup.getTimerTaskByType(PowerUpGroup.SPEED_UP);

            if (autoSkillCounter.getRemainSeconds() > 0)
            {
                // Reusing the row already bound to a type means a repeated checkTimers call
                // refreshes that row instead of adding a duplicate.
                TimerShow timerShowAutoSkill = GetTimerShow(PowerUpGroup.AUTO_SKILL);
                timerShowAutoSkill.Setup(autoSkillCounter, mAutoSkillSprite, PowerUpGroup.AUTO_SKILL);
                timerShowAutoSkill.SetActive(true);
            }

            if (boostDamageCounter.getRemainSeconds() > 0)
            {
                TimerShow timerShowBoostDamage = GetTimerShow(PowerUpGroup.BOOST_DAMAGE);
                timerShowBoostDamage.Setup(boostDamageCounter, mBonusDamageSprite, PowerUpGroup.BOOST_DAMAGE);
                timerShowBoostDamage.SetActive(true);
            }

            if ( speedUpCounter.getRemainSeconds() > 0)
            {
                TimerShow timerShowSpeedUp = GetTimerShow(PowerUpGroup.SPEED_UP);
                timerShowSpeedUp.Setup(speedUpCounter, mBoostSeepdSprite, PowerUpGroup.SPEED_UP);
                timerShowSpeedUp.SetActive(true);
            }
        }

        /// <summary>
        /// Lookup order: first a row already bound to this type, active or not; then any row whose
        /// slot is inactive, whose type Setup will overwrite; otherwise a new row.
        /// </summary>
        private TimerShow GetTimerShow(int pPowerUpType)
        {
            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (timersPowerUpShows[i].powerUpType == pPowerUpType)
                {
                    return timersPowerUpShows[i];
                }
            }
            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (!timersPowerUpShows[i].canvasObj.gameObject.activeSelf)
                {
                    return timersPowerUpShows[i];
                }
            }

            // The countdown is instantiated without a parent while the slot goes under the grid;
            // canvasObj receives the slot and nonCanvasObjs the countdown.
            PowerUpCoutdownShowV2 countdownCanvasObj = Instantiate(mCountdownPrefab).GetComponent<PowerUpCoutdownShowV2>();
            GameObject nonCancasObj = Instantiate(mRootForNonCanvasObj, mGrid) as GameObject;

            TimerShow timerShow = new TimerShow();
            timerShow.powerUpType = pPowerUpType;
            timerShow.canvasObj = nonCancasObj.transform;
            timerShow.nonCanvasObjs = countdownCanvasObj;
            timersPowerUpShows.Add(timerShow);
            return timerShow;
        }

        /// <summary>
        /// Unlike GetTimerShow, this never creates objects and only matches rows whose slot is
        /// active.
        /// </summary>
        private TimerShow GetCurrentTimerShow(int pPowerUpType)
        {
            for (int i = 0; i < timersPowerUpShows.Count; i++)
            {
                if (timersPowerUpShows[i].canvasObj.gameObject.activeSelf && timersPowerUpShows[i].powerUpType == pPowerUpType)
                {
                    return timersPowerUpShows[i];
                }
            }
            return new TimerShow();
        }

        /// <summary>
        /// One countdown row: the power-up type it shows, the grid slot, and the countdown that
        /// follows that slot.
        /// </summary>
        public class TimerShow
        {
            public int powerUpType;
            public Transform canvasObj;
            public PowerUpCoutdownShowV2 nonCanvasObjs;

            public void SetActive(bool pValue)
            {
                canvasObj.SetActive(pValue);
                nonCanvasObjs.SetActive(pValue);
            }

            public void Setup(TimerTask pTimerTask, Sprite pIcon, int pPowerUpType)
            {
                powerUpType = pPowerUpType;
                // The slot is passed as the countdown's related object, so the countdown tracks
                // the slot's position and deactivates it when the timer ends.
                nonCanvasObjs.setup(pTimerTask, pIcon, canvasObj);
            }
        }
    }
}
