/*
 * Runs two reward features on one scene object. A courier appears after a delay and patrols back
 * and forth past the camera along a bezier path. Tapping it opens a reward popup, optionally
 * behind a video ad, and drops an egg whose explosion collects the reward. Gold, gem and rune
 * pickups from a shared pool are thrown out and then flown to the currency icons or faded.
 * IE_LerpValue is the common game-speed-scaled timer behind the patrol, the courier's exit and the
 * flights to the icons. Event listeners hide the courier on a world change and clear everything on
 * a reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
//using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using UnityEngine.Advertisements;
//using Com.LuisPedroFonseca.ProCamera2D;

namespace IdleDefense
{
    public class GiftsManager : MonoBehaviour
    {
        public const float MAX_FLYING_TIME = 2f;

        private static GiftsManager mInstance;
        public static GiftsManager instance { get { return mInstance; } }
        /// <summary>
        /// Fetched again on every access; Start and OnDestroy check it for null before touching the
        /// dispatcher.
        /// </summary>
        private RGame rgame { get { return RGame.getInstance(); } }
        [Header("* Time Gift")]
        [SerializeField]
        private Courier mCourier;
        [SerializeField]
        private GameObject mCourierEggPrefab;
        [SerializeField]
        private LeanTweenPath mTweenPath;
        /// <summary>
        /// Created on the first createEgg call and reused after that.
        /// </summary>
        private CourierEgg mCourierEgg;
        private CameraFollower mCameraFollower;
        /// <summary>
        /// Ensures the courier is cloned and its tap handler subscribed only once.
        /// </summary>
        private bool mCreatedCourier;
        private LTBezierPath mTweenBezierPath;
        /// <summary>
        /// 1 while the path runs in its stored node order and the courier leaves by the left edge;
        /// -1 while it is reversed and leaves by the right.
        /// </summary>
        private int mDirection = 1;
        /// <summary>
        /// True from activeCourier until courierDisapears; lets courierDisapears ignore repeated
        /// calls.
        /// </summary>
        private bool mActiveCourier = false;
        /// <summary>
        /// Tap position, used as the egg's spawn point.
        /// </summary>
        private Vector3 mLastCourierPos;
        /// <summary>
        /// Set just before an ad reward is collected; giftGold and giftGem read it to add extra
        /// clones, then clear it.
        /// </summary>
        private bool mJustWatchAds;

        [Header("* New World Gift")]
        [SerializeField]
        private DropableItem mDropableItemPrefab;

        /// <summary>
        /// Holds the most recent collection or rune timer; each gift call overwrites it, and
        /// moveCurrencies stops it.
        /// </summary>
        private Coroutine mCollectCoroutine;
        /// <summary>
        /// Holds the tween that currently moves the courier, either a patrol leg or the exit rise;
        /// the tap handler and courierDisapears stop it.
        /// </summary>
        private Coroutine mCourierCoroutine;
        /// <summary>
        /// Parent object for the courier clone, the egg and every pooled pickup; created in Start.
        /// </summary>
        private GameObject mTempPool;

        private LogicGeneral.RewardInfoTemp mRewardInfo;
        /// <summary>
        /// Start pre-fills this list with five inactive items, and later items come from obtain
        /// with the prefab and pool parent. moveCurrencies, the rune fade and reset walk the whole
        /// list and use activeSelf to find live items.
        /// </summary>
        List<DropableItem> mDropableItems = new List<DropableItem>();

        /// <summary>
        /// The first instance becomes the shared one; any later instance destroys its whole
        /// GameObject.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(this.gameObject);
            }
        }

        void Start()
        {
            mCameraFollower = FindObjectOfType<CameraFollower>();
            // The first courier appears after 60 seconds. Later appearances are scheduled by
            // courierDisapears. Invoke works by method name, so renaming activeCourier breaks both
            // calls.
            Invoke("activeCourier", 60f);

            mTempPool = new GameObject("GiftsPool");
            if (rgame != null)
            {
                rgame.getEventDispatcher().addListener<UsedPowerUpEvent>(onUsedPowerUp);
                rgame.getEventDispatcher().addListener<WorldChangedEvent>(onWorldChanged);
                rgame.getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
            }
            // Pre-warms five inactive pickups under the pool object.
            for (int i = 0; i < 5; i++)
            {
                DropableItem newItem = Instantiate(mDropableItemPrefab.gameObject).GetComponent<DropableItem>();
                newItem.transform.SetParent(mTempPool.transform);
                newItem.gameObject.SetActive(false);
                mDropableItems.Add(newItem);
            }
        }

        private void OnDestroy()
        {
            if (rgame != null)
            {
                rgame.getEventDispatcher().removeListener<UsedPowerUpEvent>(onUsedPowerUp);
                rgame.getEventDispatcher().removeListener<WorldChangedEvent>(onWorldChanged);
                rgame.getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
            }
        }

        //#region Time Gift
        private void activeCourier()
        {
            // Makes the courier tappable and starts a new patrol.
            mActiveCourier = true;
            mCourier.allowGetHit = true;
            StartCoroutine(iECourierMoves());
            RFirebaseAnalytics.LogEvent("chicken_appear");
        }

        /// <summary>
        /// Makes six passes along the path, reversing it after each one. A pass ends when its
        /// 9-second tween finishes or when the courier crosses the camera edge on its exit side.
        /// After the sixth pass the courier leaves.
        /// </summary>
        private IEnumerator iECourierMoves()
        {
            // Turns the path back to stored order if it was left reversed, so that mDirection == 1
            // again means stored order.
            if (mDirection == -1)
            {
                mTweenPath.reverse();
                mDirection = 1;
            }
            if (!mCreatedCourier)
            {
                mCourier = Instantiate(mCourier, mTempPool.transform);
                // Parks the clone far off-screen at (100, 100) until the first leg moves it.
                mCourier.transform.position = Vector2.one * 100f;
                mCreatedCourier = true;
                mCourier.onHit += onHitCourier;
            }
            mCourier.gameObject.SetActive(true);
            Vector2 camSize = mCameraFollower.getSize();
            bool moveOutScreen = false;
            bool turn = false;
            Vector2 leftBorderNodePos = (Vector2)mTweenPath.getLastNode().localPosition;
            // Anchors this object to the camera; with camera x 0, width 20 and last node x -12, it
            // goes to x 0 + 12 - 10 = 2. It is also centred vertically on the camera.
            transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Mathf.Abs(leftBorderNodePos.x) - camSize.x / 2));
            transform.SetY(mCameraFollower.viewCamera.transform.position.y);
            int numTurnToLeft = 0;
            while (numTurnToLeft < 6)
            {
                turn = false;
                // Each leg builds a fresh bezier in onStart from the path's current node order, so
                // the reversal at the end of the previous leg takes effect.
                mCourierCoroutine = StartCoroutine(IE_LerpValue(time: 9f,
                onStart: () => mTweenBezierPath = new LTBezierPath(mTweenPath.vec3),
                onUpdate: lerp =>
                {
                    mCourier.transform.position = mTweenBezierPath.point(lerp);
                    mCourier.transform.rotation = Quaternion.identity;
                    Vector2 camPos = mCameraFollower.viewCamera.transform.position;
                    Vector2 camSize2 = mCameraFollower.getSize();
                    // The edges are widened by 1 unit on the left and 2 on the right, and only the
                    // edge on the current exit side is checked.
                    float minXCam = camPos.x - camSize2.x / 2 - 1;
                    float maxXCam = camPos.x + camSize2.x / 2 + 2;
                    if (mDirection == 1 && mCourier.transform.position.x < minXCam)
                    {
                        // The leg stops its own tween from inside its update; setting turn
                        // releases the WaitUntil below.
                        StopCoroutine(mCourierCoroutine);
                        moveOutScreen = true;
                        turn = true;
                    }
                    else if (mDirection == -1 && mCourier.transform.position.x > maxXCam)
                    {
                        StopCoroutine(mCourierCoroutine);
                        moveOutScreen = true;
                        turn = true;
                    }
                }, onFinished: () => turn = true,
                delay: 0f
               ));
                yield return new WaitUntil(() => turn == true);
                // After an off-screen exit, the object is re-anchored to where the camera is now,
                // one unit further left than at the start. The camera size used is the one
                // measured at the start of the patrol.
                if (moveOutScreen)
                {
                    moveOutScreen = false;
                    leftBorderNodePos = (Vector2)mTweenPath.getLastNode().localPosition;
                    transform.SetX(mCameraFollower.viewCamera.transform.position.x + (Mathf.Abs(leftBorderNodePos.x) - camSize.x / 2) - 1);
                    transform.SetY(mCameraFollower.viewCamera.transform.position.y);
                }
                // Flips the path and the direction flag together so the next leg runs the other
                // way.
                mTweenPath.reverse();
                mDirection *= -1;
                numTurnToLeft++;
            }
            courierDisapears();
        }

        /// <summary>
        /// Drives progress from 0 to 1 over time seconds of game-speed-scaled time, after an
        /// optional delay. The first onUpdate call happens in the same frame the coroutine is
        /// started. onUpdate gets the value before it is clamped, so with time 1 and steps of 0.3
        /// it receives 0.3, 0.6, 0.9 and then 1.2, after which onFinished runs.
        /// </summary>
        private IEnumerator IE_LerpValue(float time,
            Action onStart,
            Action<float> onUpdate,
            Action onFinished,
            float delay = 0)
        {
            if (delay > 0)
            {
                // The delay is scaled as well; at speed 2, a 0.5 delay waits 0.25 real seconds.
                yield return new WaitForSeconds(delay / GameProperties.getInstance().getGameSpeed());
            }

            if (onStart != null)
            {
                onStart();
            }

            var value = 0f;
            var coutdown = time;

            while (true)
            {
                var speed = GameProperties.getInstance().getGameSpeed();
                // The countdown and the value move in lockstep, and the countdown alone decides
                // when the loop ends.
                coutdown -= Time.deltaTime * speed;
                value += Time.deltaTime * speed / time;
                if (onUpdate != null)
                {
                    onUpdate.Invoke(value);
                }
                if (value > 1)
                {
                    value = 1;
                }
                if (coutdown <= 0)
                {
                    coutdown = 0;
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                    yield break;

                }

                yield return null;
            }
        }

        /// <summary>
        /// Picks a random egg, rerolling while it needs a video and no ad is ready. It then builds
        /// the reward, logs analytics by reward type for video eggs, and opens the popup with the
        /// confirm, watch and ignore callbacks.
        /// </summary>
        private void checkEgg()
        {
            GameData gameData = GameData.getInstance();
            ChickenEggCollection eggCol = gameData.getChickenEggsCollection();
            ChickenEggStaticData randomEgg = eggCol.getRandomEgg();
            while (randomEgg.video && !AdManager.getInstance().isAdReady())
                randomEgg = eggCol.getRandomEgg();
            mRewardInfo = LogicGeneral.getRewards(randomEgg.rewardType, randomEgg.rewardAmount, randomEgg.rewardId);
            bool eggHaveAds = false;
            // Readiness is checked again here; eggHaveAds tells the popup whether to offer the
            // video choice.
            if (randomEgg.video && AdManager.getInstance().isAdReady())
            {
                switch (randomEgg.rewardType)
                {
                    case StringUtils.REWARD_TYPE_GOLD:
                    case StringUtils.REWARD_TYPE_BLOODSTONE:
                    case StringUtils.REWARD_TYPE_ALLSTATES:
                        RFirebaseAnalytics.LogEvent("chicken_show_ads_gold");
                        break;
                    case StringUtils.REWARD_TYPE_GEM:
                        RFirebaseAnalytics.LogEvent("chicken_show_ads_gem");
                        break;
                    case StringUtils.REWARD_TYPE_ITEM:
                        RFirebaseAnalytics.LogEvent("chicken_show_ads_item");
                        break;
                    case StringUtils.REWARD_TYPE_POWERUP:
                        if (randomEgg.rewardId == PowerUpStaticData.TYPE_DOUBLE_GOLD)
                        {
                            RFirebaseAnalytics.LogEvent("chicken_show_ads_fastforward");
                        }
                        else if (randomEgg.rewardId == PowerUpStaticData.TYPE_CRITICAL)
                        {
                            RFirebaseAnalytics.LogEvent("chicken_show_ads_attack_up");
                        }
                        break;
                    case StringUtils.REWARD_TYPE_RUNE:
                        break;
                    case StringUtils.REWARD_TYPE_PREMIUM_CURRENCY:
                        break;
                }
                eggHaveAds = true;
            }
            MenuScene.instance.showCourierPopup(onConfirmedGift, onWatchingAdsGift, onIgnoreAdsGift, mRewardInfo, eggHaveAds);
        }

        /// <summary>
        /// Declining the ad only sends the courier away, with no reward.
        /// </summary>
        private void onIgnoreAdsGift()
        {
            courierDisapears();
        }
        private void onWatchingAdsGift()
        {
            // On the ad callback, whose string is not read, the courier leaves and the egg drops.
            // mJustWatchAds is set before collectReward so that a gold or gem gift reached during
            // collection adds the extra ad clones.
            AdManager.getInstance().showVideoAd((string callback) =>
            {
                courierDisapears();
                createEgg(()=> {
                    mJustWatchAds = true;
                    LogicGeneral.collectReward(mRewardInfo, false, mCourierEgg.transform, false);
                    switch(mRewardInfo.rewardType)
                    {
                        case StringUtils.REWARD_TYPE_GOLD:
                        case StringUtils.REWARD_TYPE_BLOODSTONE:
                        case StringUtils.REWARD_TYPE_ALLSTATES:
                            RFirebaseAnalytics.LogEvent("chicken_reward_gold_video");
                            break;
                        case StringUtils.REWARD_TYPE_GEM:
                            RFirebaseAnalytics.LogEvent("chicken_reward_gem_video");
                            break;
                        case StringUtils.REWARD_TYPE_ITEM:
                            RFirebaseAnalytics.LogEvent("chicken_reward_item_video");
                            break;
                        case StringUtils.REWARD_TYPE_POWERUP:
                            if (mRewardInfo.rewardId == PowerUpStaticData.TYPE_DOUBLE_GOLD)
                            {
                                RFirebaseAnalytics.LogEvent("chicken_watch_ads_fastforward");
                            }
                            else if (mRewardInfo.rewardId == PowerUpStaticData.TYPE_CRITICAL)
                            {
                                RFirebaseAnalytics.LogEvent("chicken_watch_ads_attack_up");
                            }
                            break;
                        case StringUtils.REWARD_TYPE_RUNE:
                            break;
                        case StringUtils.REWARD_TYPE_PREMIUM_CURRENCY:
                            break;
                    }
                });
            });
        }

        private void onConfirmedGift()
        {
            // The egg drops at the tap position right away, and the courier leaves 0.3 seconds
            // later through Invoke by name.
            Invoke("courierDisapears", 0.3f);
            createEgg(() => {
                LogicGeneral.collectReward(mRewardInfo, false, mCourierEgg.transform, false);
            });
        }
        /// <summary>
        /// Records the tap position for the egg, opens the reward popup and stops the current
        /// patrol leg, so the courier stays where it was tapped while the popup is shown. Also
        /// counts one tap toward the tap achievement.
        /// </summary>
        private void onHitCourier()
        {
            FXController.PlayFeatherFX(mCourier.transform);
            mLastCourierPos = mCourier.transform.position;
            checkEgg();
            StopCoroutine(mCourierCoroutine);

            //play tap chicken sfx
            SoundManager.PlayUISFX(SoundsCollection.KEY.tap_chicken);

            GameData.getInstance().getObjectiveGroup().addAchievementCount(ObjectiveStaticData.ACHIEVEMENT_TAP, 1);

            RFirebaseAnalytics.LogEvent("chicken_tapped");
        }

        /// <summary>
        /// Runs only once per appearance because of mActiveCourier. After a 0.5-second delay the
        /// courier rises 5 units over 0.75 seconds, is then parked off-screen, and the next
        /// appearance is set for 120 seconds later. CancelInvoke removes any pending call first, so
        /// only one is queued.
        /// </summary>
        private void courierDisapears()
        {
            if (!mActiveCourier)
                return;
            mActiveCourier = false;
            mCourier.allowGetHit = false;
            // Stops the leg tween so two coroutines don't both write the courier's position.
            StopCoroutine(mCourierCoroutine);
            Vector3 stopPos = mCourier.transform.position;
            Vector3 lastPos = mCourier.transform.position;
            lastPos.y += 5;
            mCourierCoroutine = StartCoroutine(IE_LerpValue(time: 0.75f,
                onStart: null,
                onUpdate: lerp =>
                {
                    mCourier.transform.position = Vector3.Lerp(stopPos, lastPos, lerp);
                },
                onFinished: () => {
                    mCourier.gameObject.SetActive(false);
                    mCourier.transform.position = Vector2.one * 100f;
                    CancelInvoke("activeCourier");
                    Invoke("activeCourier", 120f);
                }, delay: 0.5f));
        }

        /// <summary>
        /// Reuses one egg, placing it at the last tap position and making it fall. onExplosion is
        /// replaced on each call, so only the latest callback fires.
        /// </summary>
        public void createEgg(Action pOnExplostion)
        {
            if (mCourierEgg == null)
            {
                mCourierEgg = Instantiate(mCourierEggPrefab, mTempPool.transform).GetComponent<CourierEgg>();
            }
            mCourierEgg.gameObject.SetActive(true);
            mCourierEgg.transform.position = mLastCourierPos;
            mCourierEgg.fall();
            mCourierEgg.onExplosion = () =>
            {
                if (pOnExplostion != null)
                    pOnExplostion();
            };
        }
        //#endregion

        //#region New World Gift

        private void releaseItem(DropableItem pItem, Transform pEgg)
        {
            // The sign comes from (-1)^randomDir: even values throw right and odd values throw
            // left. With randomDir 3 and magnitude 2.5, the force is x = -2.5 and y between 10 and
            // 12.
            int randomDir = UnityEngine.Random.Range(0, 10);

            if (pEgg == null)
            {
                // With no egg the item drops somewhere in view; the integer Range gives 10 to 14,
                // because the maximum is exclusive.
                pItem.DropRandomlyInCamera(UnityEngine.Random.Range(10, 15));
            }
            else
            {
                var x = (UnityEngine.Random.Range(1f, 4f) * Mathf.Pow(-1f, randomDir));
                var y = UnityEngine.Random.Range(10f, 12f);

                Vector2 force = new Vector2(x, y);
                pItem.Throw(pEgg, force);
            }
        }

        /// <summary>
        /// Above 3, the amount is split into three equal piles plus a remainder pile, each carrying
        /// its value; for 10 that gives 3, 3, 3 and 1. Amounts from 1 to 3 go out as a single item.
        /// The display is then topped up to 10 pieces with clones, plus 15 more after an ad. Zero
        /// or less drops no valued item but still throws 10 clones.
        /// </summary>
        public void giftGold(NetBigInteger pGoldQuantityBig, Transform pEgg = null, bool pJustWatchAds = false)
        {
            if (pGoldQuantityBig == null) return;
            int displayCount = 0;
            NetBigInteger gold = pGoldQuantityBig;
            if (pGoldQuantityBig.CompareTo(NetBigInteger.Three) > 0)
            {
                gold = pGoldQuantityBig.Divide(NetBigInteger.Three);
                for (int i = 0; i < 3; i++)
                {
                    DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                    newItem.gameObject.SetActive(true);
                    newItem.initialize(gold);
                    releaseItem(newItem, pEgg);
                    displayCount++;
                }

                var mod = pGoldQuantityBig.Mod(NetBigInteger.Three);

                if (mod.CompareTo(NetBigInteger.Zero) > 0)
                {
                    DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                    newItem.gameObject.SetActive(true);
                    newItem.initialize(mod);
                    releaseItem(newItem, pEgg);
                    displayCount++;
                }
            }
            else if (pGoldQuantityBig.CompareTo(NetBigInteger.Zero) > 0)
            {
                DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                newItem.gameObject.SetActive(true);
                newItem.initialize(gold);
                releaseItem(newItem, pEgg);
                displayCount++;
            }
            // The collection timer starts before the clones are thrown, but it only reads the pool
            // once it ends, so the clones fly too.
            mCollectCoroutine = StartCoroutine(iEWaitToCollectEmAll());

            if (displayCount < 10)
            {
                makeCloneGolds(10 - displayCount, pEgg);
            }
            if (mJustWatchAds || pJustWatchAds)
            {
                //We reward more if watch ads 
                makeCloneGolds(15, pEgg);
                mJustWatchAds = false;
            }
        }

        /// <summary>
        /// Splits the amount the same way as gold above 3, but for 1 to 3 it drops one item per
        /// gem, each worth one. Extra clones make up the gap between the amount and the items
        /// shown, capped at 12. For 10 that is 4 items and 6 clones, and for 100 it is 4 items and
        /// 12 clones. After an ad with 2 gems the gap is 0, so no clone is added.
        /// </summary>
        public void giftGem(NetBigInteger pGemQuantityBig, Transform pEgg = null, bool pJustWatchAds = false)
        {
            int displayCount = 0;
            NetBigInteger gem = pGemQuantityBig;
            if (pGemQuantityBig.CompareTo(NetBigInteger.Three) > 0)
            {
                gem = pGemQuantityBig.Divide(NetBigInteger.Three);
                for (int i = 0; i < 3; i++)
                {
                    displayCount++;
                    DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                    newItem.gameObject.SetActive(true);
                    newItem.initialize(gem, DropableItem.ITEM_TYPE_GEM);
                    releaseItem(newItem, pEgg);
                }

                var mod = pGemQuantityBig.Mod(NetBigInteger.Three);

                if (mod.CompareTo(NetBigInteger.Zero) > 0)
                {
                    displayCount++;
                    DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                    newItem.gameObject.SetActive(true);
                    newItem.initialize(mod, DropableItem.ITEM_TYPE_GEM);
                    releaseItem(newItem, pEgg);
                }
            }
            else if (pGemQuantityBig.CompareTo(NetBigInteger.Zero) > 0)
            {
                for (int i = 0; i < pGemQuantityBig.IntValue; i++)
                {
                    displayCount++;
                    DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                    newItem.gameObject.SetActive(true);
                    newItem.initialize(NetBigInteger.One, DropableItem.ITEM_TYPE_GEM);
                    releaseItem(newItem, pEgg);
                }
            }
            mCollectCoroutine = StartCoroutine(iEWaitToCollectEmAll());
            int pGemQuantityInt = pGemQuantityBig.IntValue;
            if (mJustWatchAds || pJustWatchAds || pGemQuantityInt > displayCount)
            {
                int gemsToMake = pGemQuantityInt - displayCount;
                if (gemsToMake > 12)
                {
                    makeCloneGems(12, pEgg);
                }
                else
                {
                    makeCloneGems(gemsToMake, pEgg);
                }
                mJustWatchAds = false;
            }
        }

        /// <summary>
        /// The runes are credited at once, and the pickups are only visual: at most 30 are shown,
        /// none carries a quantity, and they fade after the timer instead of flying to an icon.
        /// </summary>
        public void giftRune(int pRuneQuantity, Transform pEgg = null)
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            currencyGroup.addRune(pRuneQuantity);
            if (pRuneQuantity > 30)
                pRuneQuantity = 30;

            for (int i = 0; i < pRuneQuantity; i++)
            {
                DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                newItem.gameObject.SetActive(true);
                newItem.initialize(null, DropableItem.ITEM_TYPE_RUNE);
                releaseItem(newItem, pEgg);
            }
            mCollectCoroutine = StartCoroutine(iEWaitToRemoveRunes());
        }

        /// <summary>
        /// Extra gold pieces made with the parameterless initialize, unlike the split piles that
        /// carry an amount.
        /// </summary>
        public void makeCloneGolds(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                newItem.gameObject.SetActive(true);
                newItem.initialize();
                releaseItem(newItem, pEgg);
            }
        }
        /// <summary>
        /// Extra gem pieces with a null quantity.
        /// </summary>
        public void makeCloneGems(int count = 1, Transform pEgg = null)
        {
            for (int i = 0; i < count; i++)
            {
                DropableItem newItem = mDropableItems.obtain(mDropableItemPrefab.gameObject, mTempPool.transform);
                newItem.gameObject.SetActive(true);
                newItem.initialize(null, DropableItem.ITEM_TYPE_GEM);
                releaseItem(newItem, pEgg);
            }
        }

        /// <summary>
        /// Waits 3 seconds of scaled time, then fades every active pooled item, including any gold
        /// or gems still lying out.
        /// </summary>
        private IEnumerator iEWaitToRemoveRunes()
        {
            float time = 3f;
            while (true)
            {
                time -= Time.deltaTime * GameProperties.getInstance().getGameSpeed();

                if (time <= 0)
                {
                    break;
                }

                yield return null;
            }

            for (int i = 0; i < mDropableItems.Count; i++)
            {
                if (mDropableItems[i].gameObject.activeSelf)
                {
                    mDropableItems[i].fadeOut();
                }
            }
        }

        /// <summary>
        /// A mouse press or touch ends the wait after 2.5 scaled seconds, and it ends by itself
        /// after 3.5.
        /// </summary>
        private IEnumerator iEWaitToCollectEmAll()
        {
            float waitTime = 0f;
            while (true)
            {
                if ((Input.GetMouseButtonDown(0) && waitTime > 2.5f) || (Input.touchCount > 0 && waitTime > 2.5f)
                    || waitTime > 3.5f)
                {
                    break;
                }
                waitTime += Time.deltaTime * GameProperties.getInstance().getGameSpeed();
                yield return null;
            }
            moveCurrencies();
        }

        /// <summary>
        /// Flight time is the distance times 0.025, capped at 2: 40 units takes 1 second, while 100
        /// units would take 2.5 and is cut to 2. Every active item that is not gold, runes
        /// included, flies to the gem icon. If no CurrencyView exists, the items stay where they
        /// are.
        /// </summary>
        private void moveCurrencies()
        {
            if (mCollectCoroutine != null)
            {
                StopCoroutine(mCollectCoroutine);
            }

            CurrencyView currencyView = FindObjectOfType<CurrencyView>();
            if (currencyView == null)
                return;
            //Do something to collect them
            Vector3 gemIconPos = currencyView.getGemIconPosition();
            Vector3 goldIconPos = currencyView.getGoldIconPosition();
            for (int i = 0; i < mDropableItems.Count; i++)
            {
                DropableItem item = mDropableItems[i];
                if (!item.gameObject.activeSelf)
                    continue;
                if (item.getItemType() == DropableItem.ITEM_TYPE_GOLD)
                {
                    float timeMove = Vector2.Distance((Vector2)mDropableItems[i].transform.position, (Vector2)goldIconPos) * 0.025f;
                    if (timeMove > 2f)
                        timeMove = 2f;
                    moveToIcon(currencyView, mDropableItems[i], true, timeMove);
                }
                else
                {
                    float timeMove = Vector2.Distance((Vector2)mDropableItems[i].transform.position, (Vector2)gemIconPos) * 0.025f;
                    if (timeMove > 2f)
                        timeMove = 2f;
                    moveToIcon(currencyView, mDropableItems[i], false, timeMove);
                }
            }
        }

        /// <summary>
        /// Turns physics off and moves the item toward the icon, reading the icon's position each
        /// frame so a moving icon is followed. Items deactivated mid-flight, for example by a
        /// reset, are skipped and not counted as collected.
        /// </summary>
        private void moveToIcon(CurrencyView currencyView, DropableItem obj, bool goldIcon, float time)
        {
            Vector3 firstPos = obj.transform.position;
            obj.EnablePhysic(false);
            StartCoroutine(IE_LerpValue(time: time,
                onStart: null,
                onUpdate: lerp =>
                {
                    if (obj.gameObject.activeSelf)
                    {
                        Vector3 lastPos = Vector3.zero;
                        if (goldIcon)
                        {
                            lastPos = currencyView.getGoldIconPosition();
                        }
                        else
                        {
                            lastPos = currencyView.getGemIconPosition();
                        }
                        obj.transform.position = Vector3.Lerp(firstPos, lastPos, lerp);
                    }
                },
                onFinished: () =>
                {
                    if (obj.gameObject.activeSelf)
                    {
                        obj.onCollected();
                        obj.SetActive(false);
                    }
                }, delay: 0
            ));
        }

        private void onUsedPowerUp(UsedPowerUpEvent e)
        {
        }

        /// <summary>
        /// mCourierCoroutine stays set once any courier tween has started, so this mainly relies on
        /// the active-flag check inside courierDisapears.
        /// </summary>
        private void onWorldChanged(WorldChangedEvent e)
        {
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }
        }

        /// <summary>
        /// Hides the courier, the egg and every pooled item; flights already in progress then find
        /// their items inactive and skip onCollected.
        /// </summary>
        private void onResetToBegin(ResetToBeginEvent e)
        {
            if (mCourierCoroutine != null)
            {
                courierDisapears();
            }
            if (mCourierEgg != null) mCourierEgg.SetActive(false);
            for (int i = 0; i < mDropableItems.Count; i++)
            {
                mDropableItems[i].SetActive(false);
            }
        }

        //#endregion
    }
}
