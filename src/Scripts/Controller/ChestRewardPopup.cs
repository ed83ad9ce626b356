/*
 * Slides a chest into view, opens it, then reveals the rewards of a RewardSet one at a time,
 * applying each one to game data as it is shown. setInfo resets the info boxes, stores the set and
 * its count, and tweens the chest in; the opening animation's callback raises mCanGetNextReward
 * and calls openChest for the first reward. Later reveals come from the get-reward button, and
 * each reveal lowers the flag until the chest's contChest callback raises it again, so clicks
 * cannot overlap. showReward picks a coroutine by reward type: a hero card with an animated rank
 * bar, a currency FX, or an item or power-up card. mProcessCoroutine and leanIds let a new reveal
 * stop an unfinished hero animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class ChestRewardPopup : BasePanel
    {
        [Header("* Config")]
        [SerializeField] private AnimatedRewardView mRewardCardPrefab;
        [SerializeField] private GameObject          mInfoBox;

        [Header("* Reward info (Hero)")]
        [SerializeField] private GameObject mHeroInfoBox;
        [SerializeField] private Text       mTxtRewardName;
        [SerializeField] private Text       mTxtBarValue;
        [SerializeField] private Image      mImgProcessBorder;
        [SerializeField] private Image      mImgProcessValue;
        [SerializeField] private Text       mTxtProcessValue;
        [SerializeField] private Transform  mChest;
        [SerializeField] private Button     mBtnGetReward;
        [SerializeField] private Sprite     normalBarSprite;
        [SerializeField] private Sprite     rareBarSprite;
        [SerializeField] private Sprite     epicBarSprite;

        [Header("* Reward info (Currency)")]
        [SerializeField] private GameObject mCurrencyInfoBox;

        [Header("* Reward info (Power Up/Item)")]
        [SerializeField] private GameObject mOtherInfoBox;

        [Header("* FX")]
        [SerializeField] private Transform      mChestPoint1;
        [SerializeField] private Transform      mChestPoint2;
        [SerializeField] private ChestAnimation mChestAnimation;
        [SerializeField] private Image          mImgProcessBarBloom;

        /// <summary>
        /// Rewards not yet revealed; it also serves as the index into the set. For a set of size 3,
        /// rewards are shown at indices 2, 1 and 0, and the fourth call to openChest takes it to -1
        /// and closes the popup.
        /// </summary>
        private       int              mRewardsCount;
        /// <summary>
        /// Gate for openChest; true only after the chest has finished opening or continuing, so
        /// clicks during an animation are ignored.
        /// </summary>
        private       bool             mCanGetNextReward;
        private       RewardSet        mRewardSet;
        private       AnimatedRewardView mRewardCard;
        /// <summary>
        /// Last reward coroutine started, kept so showReward can stop it when the player moves on
        /// early.
        /// </summary>
        private       Coroutine        mProcessCoroutine;
        /// <summary>
        /// FX started by a currency reward, stopped before the next reveal and when the popup is
        /// disabled.
        /// </summary>
        private       CustomFX         mCustomFX;
        /// <summary>
        /// Ids of the tweens started by the hero coroutine, cancelled together when a new reveal
        /// interrupts it.
        /// </summary>
        private       List<int>        leanIds = new List<int>();

        protected override void OnEnable()
        {
            onDidShow();
        }

        /// <summary>
        /// Hides the card and stops any running currency FX, so the next time the popup opens it
        /// does not show the last reward.
        /// </summary>
        protected override void OnDisable()
        {
            if (mRewardCard != null)
            {
                mRewardCard.gameObject.SetActive(false);
            }

            if (mCustomFX != null)
            {
                mCustomFX.stop();
                mCustomFX.enabled = false;
            }

            base.OnDisable();
        }

        public override void initialize()
        {
            base.initialize();
            mType = Type.Popup;

            // Clicks go through openChest, which does nothing until mCanGetNextReward is set.
            mBtnGetReward.onClick.AddListener(openChest);

            // The reward card is created once under mInfoBox and reused for every reward, hidden
            // until a reward calls show on it.
            if (mRewardCard == null)
            {
                mRewardCard = Instantiate(mRewardCardPrefab, mInfoBox.transform).GetComponent<AnimatedRewardView>();
                mRewardCard.transform.localPosition = Vector2.zero;
                mRewardCard.transform.rotation      = Quaternion.identity;
                mRewardCard.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Expects initialize to have run, because openChest reads mRewardCard as soon as the chest
        /// opens.
        /// </summary>
        public void setInfo(RewardSet pRewardSet)
        {
            // Hides every info box so nothing from a previous set is visible while the chest moves
            // in.
            mInfoBox.SetActive(false);
            mHeroInfoBox.SetActive(false);
            mCurrencyInfoBox.SetActive(false);
            mOtherInfoBox.SetActive(false);

            mRewardSet    = pRewardSet;
            mRewardsCount = pRewardSet.size();

            mChestAnimation.setType(mRewardSet.getSetType());
            mChestAnimation.close();

            // The chest snaps to the first point and moves to the second over 0.25 s; only when
            // that move completes do the sound and the opening animation play, and the opening
            // animation's callback reveals the first reward without a click.
            mChest.transform.position = mChestPoint1.transform.position;
            LeanTween.move(mChest.gameObject, mChestPoint2, 0.25f).setOnComplete(() =>
                {
                    SoundManager.PlayUISFX(SoundsCollection.KEY.open_chest);
                    mChestAnimation.openChest(() =>
                    {
                        mCanGetNextReward = true;
                        openChest();
                    });
                }
            );
        }

        private void openChest()
        {
            // Ignored while a chest animation is running or while the card reports it is not
            // available.
            if (!mCanGetNextReward || !mRewardCard.isAvailable())
            {
                return;
            }

            if (mCustomFX != null)
            {
                mCustomFX.stop();
                mCustomFX.enabled = false;
            }

            mCanGetNextReward = false;
            mRewardsCount--;
            // Goes below zero only after the last reward has been revealed, so this click closes
            // the chest and hides the popup.
            if (mRewardsCount < 0)
            {
                mChestAnimation.close();
                UIHelper.setVisible(transform, false);
            }
            else
            {
                showReward();
                // Re-enables the button flag only once the chest's continue animation reports
                // completion.
                mChestAnimation.contChest(() => { mCanGetNextReward = true; });
            }
        }

        private void showReward()
        {
            // An interrupted hero animation would otherwise keep tweening the bar; its tweens are
            // cancelled, the bloom colour is reset and the coroutine is stopped before the next
            // reward draws.
            if (mProcessCoroutine != null)
            {
                foreach (var item in leanIds)
                {
                    LeanTween.cancel(item);
                }

                leanIds.Clear();

                mImgProcessBarBloom.color = Color.white;

                StopCoroutine(mProcessCoroutine);
            }

            mInfoBox.SetActive(true);
            mHeroInfoBox.SetActive(false);
            mCurrencyInfoBox.SetActive(false);
            mOtherInfoBox.SetActive(false);

            // Reads the reward at the current count, which openChest has already decremented.
            var reward = mRewardSet.getDataByIndex<RewardData>(mRewardsCount);
            switch ((LogicGeneral.RewardObjectType) reward.getRewardType())
            {
                // NONE and any type not listed only turn on the empty info box; no coroutine
                // starts.
                case LogicGeneral.RewardObjectType.NONE:
                    break;
                case LogicGeneral.RewardObjectType.GEM:
                case LogicGeneral.RewardObjectType.GOLD:
                case LogicGeneral.RewardObjectType.OFFLINE_GOLD:
                    mProcessCoroutine = StartCoroutine(iEProcessCurrencyReward(reward));
                    break;
                case LogicGeneral.RewardObjectType.ITEM:
                case LogicGeneral.RewardObjectType.POWER_UP:
                    mProcessCoroutine = StartCoroutine(iEProcessRewardItemOrPowerUp(reward));
                    break;
                case LogicGeneral.RewardObjectType.CHARACTER:
                case LogicGeneral.RewardObjectType.WARRIOR:
                case LogicGeneral.RewardObjectType.RANGER:
                case LogicGeneral.RewardObjectType.SUPPORTER:
                    mProcessCoroutine = StartCoroutine(iEProcessRewardHero(reward));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the cards to the character at once, then replays the gain on the bar from the
        /// pre-reward state, one rank-up at a time, and finishes by syncing the panel with the
        /// updated data.
        /// </summary>
        private IEnumerator iEProcessRewardHero(RewardData reward)
        {
            mHeroInfoBox.SetActive(true);

            var alliesGroup = GameData.getInstance().getAlliesGroup();
            var characterData = alliesGroup.getUnitById(reward.getItemId());

            mRewardCard.transform.localPosition = Vector2.zero;
            mRewardCard.transform.rotation      = Quaternion.identity;
            mRewardCard.show(characterData.getUnlockedIcon(), reward.getRewardQuantity());

            updateHeroInfo(characterData);

            // Bar fill colour and border sprite follow the unit's rarity; other rarities keep
            // whatever the previous reward set.
            switch ((UnitRarity) characterData.getRarity())
            {
                case UnitRarity.NORMAL:

                    mImgProcessValue.color  = Utils.hexToColor("57D2FFFF");
                    mImgProcessBorder.sprite = normalBarSprite;
                    break;
                case UnitRarity.RARE:
                    mImgProcessValue.color  = Utils.hexToColor("E84FFFFF");
                    mImgProcessBorder.sprite = rareBarSprite;
                    break;
                case UnitRarity.EPIC:
                    mImgProcessValue.color  = Utils.hexToColor("F6C547FF");
                    mImgProcessBorder.sprite = epicBarSprite;
                    break;
                default:
                    break;
            }

            // These values are read before collectCard so the animation starts from the state the
            // player had before this reward.
            var currentRank    = characterData.getCurrentRank();
            var currentCollected = characterData.getCardCollected();
            var nextTarget       = characterData.getNextTargetOfRank(currentRank);
            // A rank-0 unit is displayed one rank higher after each rank-up in this loop.
            var offsetRank       = currentRank == 0 ? 1 : 0;
            var rewardQuantity   = long.Parse(reward.getRewardQuantity().ToString());

            characterData.collectCard(rewardQuantity);

            // Each pass fills the bar to the target, shows the rank-up, empties the bar and
            // subtracts what was needed. With 3 collected, a target of 5 and a reward of 10, the
            // first pass leaves 8 and starts from 0; if the next target is 10 the loop ends and
            // the leftover 8 is animated as 0→8 of 10.
            while (rewardQuantity + currentCollected >= nextTarget)
            {
                var wait   = true;
                // The callback clears the local flag and the coroutine polls it every frame, so
                // each step waits for the previous tween to finish.
                var leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, () => { wait = false; });
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                wait   = true;
                leanId = LeanTween.value(currentCollected, nextTarget, GetTimeTween(nextTarget - currentCollected)).setOnUpdate((float increaseValue) => updateProgress(increaseValue, nextTarget)).setOnComplete(() => { wait = false; }).id;
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                currentRank++;
                mTxtBarValue.text = formatRank(currentRank + offsetRank);
                mRewardCard.playRankUpFx();

                yield return new WaitForSeconds(0.25f);

                wait = true;

                leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, () => { wait = false; });
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                wait   = true;
                // Drains the bar from full to empty against the same target before the next rank's
                // values are loaded.
                leanId = LeanTween.value(nextTarget, 0f, GetTimeTween(nextTarget)).setOnUpdate((float decreaseValue) => updateProgress(decreaseValue, nextTarget)).setOnComplete(() => { wait = false; }).id;
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                rewardQuantity -= nextTarget - currentCollected;

                currentCollected = 0;
                nextTarget       = characterData.getNextTargetOfRank(currentRank);

                mTxtProcessValue.text = string.Format("{0}/{1}", 0, nextTarget);
            }

            // Animates whatever remains below the next target after all rank-ups.
            if (rewardQuantity > 0)
            {
                var wait   = true;
                var leanId = FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, () => { wait = false; });
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                wait   = true;
                leanId = LeanTween.value(currentCollected, currentCollected + rewardQuantity, GetTimeTween(rewardQuantity)).setOnUpdate((float increaseValue) => updateProgress(increaseValue, nextTarget)).setOnComplete(() => { wait = false; }).id;
                leanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }
            }

            // Replaces the animated text and fill with the values stored in the character data.
            updateHeroInfo(characterData);
        }

        /// <summary>
        /// Fills the hero panel from the character's stored values: name, rank (at least 1), fill
        /// from getCollectedProgress and a "collected/target" label.
        /// </summary>
        private void updateHeroInfo(CharacterData pData)
        {
            var rank         = pData.getCurrentRank();
            var collectedNum = pData.getCardCollected();
            var nextTarget   = pData.getNextTarget();

            mTxtRewardName.text    = pData.getName();
            mTxtBarValue.text      = formatRank(rank);
            mImgProcessValue.fillAmount = pData.getCollectedProgress();
            mTxtProcessValue.text  = string.Format("{0}/{1}", collectedNum, nextTarget);
        }

        /// <summary>
        /// Called on every tween update; value 7.6 with target 10 shows "7/10" and a fill of 0.76.
        /// </summary>
        private void updateProgress(double value, long target)
        {
            mTxtProcessValue.text = $"{(int) value}/{target}";
            mImgProcessValue.fillAmount = (float) (value / target);
        }

        /// <summary>
        /// 0.1 s per unit, so 3 units take 0.3 s while 12 units would take 1.2 s and are held to
        /// the cap.
        /// </summary>
        private float GetTimeTween(long value)
        {
            float time = value * 0.1f;
            
            // max tween time is 0.7f
            if (time > 0.7f)
            {
                time = 0.7f;
            }

            return time;
        }

        /// <summary>
        /// Applies a currency reward and starts a floating FX stored in mCustomFX; GOLD and
        /// RESTRICTED_ARTEFACT only log. OFFLINE_GOLD multiplies the quantity by
        /// GameConfig.CONST_SECOND_IN_MIN before passing it to calcOfflineGold, and the resulting
        /// gold is added and displayed.
        /// </summary>
        private IEnumerator iEProcessCurrencyReward(RewardData reward)
        {
            mCurrencyInfoBox.SetActive(true);
            var rewardQuantity = reward.getRewardQuantity();
            var currencyGroup = GameData.getInstance().getCurrencyGroup();
            switch ((LogicGeneral.RewardObjectType) reward.getRewardType())
            {
                case LogicGeneral.RewardObjectType.GOLD:
                    Debug.Log("Gold not available yet!");
                    break;
                case LogicGeneral.RewardObjectType.OFFLINE_GOLD:
                    var goldGainPerMin = LogicGeneral.calcOfflineGold(rewardQuantity * GameConfig.CONST_SECOND_IN_MIN, -1);
                    currencyGroup.addGold(goldGainPerMin);
                    mCustomFX = CanvasFX.playGoldFX(transform.position, LogicGeneral.formatUnit(goldGainPerMin.ToString(), 3));
                    break;
                case LogicGeneral.RewardObjectType.GEM:
                    var data = NetBigInteger.create(rewardQuantity);
                    currencyGroup.addGem(data);
                    mCustomFX = CanvasFX.playGemFX(transform.position, LogicGeneral.formatUnit(data.ToString(), 3));
                    break;
                case LogicGeneral.RewardObjectType.RESTRICTED_ARTEFACT:
                    Debug.Log("Rune not available yet!");
                    break;
                default:
                    break;
            }

            yield return null;
        }

        /// <summary>
        /// A power-up's quantity goes straight into its stock, while an item is passed as a list
        /// holding the same ItemAtt once per unit, so a quantity of 0 adds an empty list.
        /// </summary>
        private IEnumerator iEProcessRewardItemOrPowerUp(RewardData reward)
        {
            mOtherInfoBox.SetActive(true);
            if ((LogicGeneral.RewardObjectType) reward.getRewardType() == LogicGeneral.RewardObjectType.POWER_UP)
            {
                var powerUpGroup = GameData.getInstance().getPowerUpGroup();
                var powerUpData  = powerUpGroup.getPowerUpById(reward.getItemId());

                mRewardCard.transform.localPosition = Vector2.zero;
                mRewardCard.transform.rotation      = Quaternion.identity;

                int quantility = reward.getRewardQuantity();
                mRewardCard.show(powerUpData.getIcon(), quantility);
                powerUpData.addToStock(quantility);
            }
            else if ((LogicGeneral.RewardObjectType) reward.getRewardType() == LogicGeneral.RewardObjectType.ITEM)
            {
                var itemAtt = GameData.getInstance().getItemAtt(reward.getItemId());

                mRewardCard.transform.localPosition = Vector2.zero;
                mRewardCard.transform.rotation      = Quaternion.identity;

                int quantility = reward.getRewardQuantity();
                mRewardCard.show(itemAtt.getIcon(), quantility);
                var items = new List<ItemAtt>();
                for (int i = 0; i < quantility; i++)
                {
                    items.Add(itemAtt);
                }
                LogicGeneral.addItemsToCharacter(items);
            }

            yield return null;
        }

        /// <summary>
        /// Rank values below 1 are shown as 1, so rank 0 prints "1".
        /// </summary>
        private string formatRank(int rank)
        {
            return Utils.formatString("{0}", MathUtils.max(1, rank));
        }
    }
}
