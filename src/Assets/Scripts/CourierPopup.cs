/*
 * Shows a modal reward popup. setShow picks either a single confirm button or a watch-ads/ignore
 * pair, then fills a grid with one view per reward kind present in the reward info. The game is
 * paused in onDidShow and unpaused in onDidHide. Button listeners are added in showPanel and
 * removed in hidePanel, so each showing holds one set. mHandled links the button handlers to
 * onDidHide: a button press runs its own callback, and onDidHide runs a callback only when the
 * panel closed without a press, so at most one callback fires per close.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CourierPopup : BasePanel
    {
        /// <summary>
        /// Invoked by the watch-ads button, and by onDidHide when mSelectedYes is set and no button
        /// was pressed.
        /// </summary>
        public UnityEngine.Events.UnityAction onWatchingAds;
        /// <summary>
        /// Invoked by the ignore button, and by onDidHide whenever the panel closes with no button
        /// pressed and mSelectedYes false.
        /// </summary>
        public UnityEngine.Events.UnityAction onIgnoredAds;
        /// <summary>
        /// Invoked only by the confirm button of the simple option; closing without a press never
        /// calls it.
        /// </summary>
        public UnityEngine.Events.UnityAction onConfirmed;

        [SerializeField]
        private Text mTxtMessage;

        // rewards
        [SerializeField]
        private Transform mRewardGrid;

        /// <summary>
        /// Reward views placed under mRewardGrid; setShow fills them through free/obtain, while
        /// getDisplayReward reuses an inactive entry or clones entry 0.
        /// </summary>
        [SerializeField]
        private List<SimpleRewardView> mDisplayRewards;

        // watch ads
        [SerializeField]
        private GameObject mWatchAdsOption;

        [SerializeField]
        private Button mBtnWatchAds;

        [SerializeField]
        private Button mBtnIgnoreAds;

        // simple
        [SerializeField]
        private GameObject mSimpleOption;

        [SerializeField]
        private Button mBtnConfirm;

        /// <summary>
        /// Chooses which callback onDidHide fires on a close that no button handled.
        /// </summary>
        private bool mSelectedYes;
        /// <summary>
        /// Set by every button handler before hidePanel, so onDidHide does not fire a second
        /// callback for the same close.
        /// </summary>
        private bool mHandled;

        protected override void OnEnable()
        {
            base.OnEnable();

            // Reset on each enable so a flag left from the previous showing cannot suppress or
            // redirect this showing's close callback.
            mSelectedYes = false;
            mHandled = false;
        }

        /// <summary>
        /// pHasAds chooses the button set: true shows watch/ignore, false shows only confirm. Rows
        /// are added in a fixed order (gem, gold, rune, cards, power-up, items, free spins, chest,
        /// power-up duration, silo), so a reward holding both gems and gold shows the gem row
        /// first.
        /// </summary>
        internal void setShow(LogicGeneral.RewardInfoTemp pRewardInfo, bool pHasAds)
        {
            mSimpleOption.SetActive(!pHasAds);
            mWatchAdsOption.SetActive(pHasAds);

            if (pRewardInfo.rewardType == (int)LogicGeneral.RewardType.CHEST ||
                pRewardInfo.rewardType == (int)LogicGeneral.RewardType.FOR_RING ||
                pRewardInfo.rewardType == (int)LogicGeneral.RewardType.POWERUP)
            {
                mTxtMessage.text = Lang.get(196); ;
            }
            else
            {
                mTxtMessage.text = Lang.get(195);
            }

            // Called before any obtain, so views from an earlier setShow are released before this
            // reward's views are requested.
            mDisplayRewards.free();

            if (pRewardInfo.gem > 0)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                // Plain currency rows pass -1 as the icon variant; only the chest and power-up
                // duration rows pass a real key. The gem text color is the same one
                // CurrencyHub.createGem uses.
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, -1), pRewardInfo.gem.ToString(), false, ralderix.Utils.hexToColor("E880FFFF"), SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            // gold is a NetBigInteger, so it is null-checked and compared against Zero instead of
            // using > 0; a null or zero amount adds no row.
            if (pRewardInfo.gold != null && pRewardInfo.gold.CompareTo(NetBigInteger.Zero) > 0)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, -1), pRewardInfo.gold.ToString(), false, ralderix.Utils.hexToColor("FFB800FF"), SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            if (pRewardInfo.rune > 0)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, -1), pRewardInfo.rune.ToString(), false, ralderix.Utils.hexToColor("67E8FBFF"), SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            // Card rewards show the card's own icon with a fixed count of "1" instead of the
            // reward-type icon.
            if (pRewardInfo.collectableCharacterCard != null)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);

                iconView.setShow(pRewardInfo.collectableCharacterCard.getIcon(), "1", true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            if (pRewardInfo.unlockedCharacterCard != null)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);

                iconView.setShow(pRewardInfo.unlockedCharacterCard.getIcon(), "1", true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            // Pair-valued rewards count as absent only when equal to the default pair (null key,
            // zero value); a pair with a key but a zero count still gets a row showing "0".
            if (!pRewardInfo.collectedCharacterCard.Equals(default(KeyValuePair<CharacterData, int>)))
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);

                iconView.setShow(pRewardInfo.collectedCharacterCard.Key.getIcon(), pRewardInfo.collectedCharacterCard.Value.ToString(), true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            if (!pRewardInfo.powerup.Equals(default(KeyValuePair<PowerUpData, int>)))
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);

                iconView.setShow(pRewardInfo.powerup.Key.getIcon(), pRewardInfo.powerup.Value.ToString(), true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            // Each item gets its own row with count "1" and its star count, so three items add
            // three rows.
            if (pRewardInfo.itemsData != null)
            {
                foreach (var item in pRewardInfo.itemsData)
                {
                    var iconView = mDisplayRewards.obtain(mRewardGrid);

                    iconView.setShow(item.getIcon(), "1", true, Color.white, SimpleRewardView.DisplayType.number, item.getStars());
                    iconView.SetActive(true);
                }
            }


            if (pRewardInfo.freeSpin > 0)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, -1), pRewardInfo.freeSpin.ToString(), true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            if (!pRewardInfo.chest.Equals(default(KeyValuePair<int, int>)))
            {
                // The key is the chest level and selects the icon variant; the value is the count
                // shown. A (0, 0) pair is skipped, but (3, 0) still shows a level-3 chest icon
                // with "0".
                int lvl = pRewardInfo.chest.Key;
                int count = pRewardInfo.chest.Value;

                var iconView = mDisplayRewards.obtain(mRewardGrid);
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, lvl), count.ToString(), true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }

            if (!pRewardInfo.powerUpDuration.Equals(default(KeyValuePair<int, float>)))
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                // The only row using DisplayType.seconds: the key picks the icon variant and the
                // float value is shown as a duration.
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, pRewardInfo.powerUpDuration.Key), pRewardInfo.powerUpDuration.Value.ToString(), true, Color.white, SimpleRewardView.DisplayType.seconds);
                iconView.SetActive(true);
            }

            if (pRewardInfo.upgradeSilo > 0)
            {
                var iconView = mDisplayRewards.obtain(mRewardGrid);
                iconView.setShow(LogicGeneral.getRewardIcon(pRewardInfo.rewardType, -1), pRewardInfo.upgradeSilo.ToString(), true, Color.white, SimpleRewardView.DisplayType.number);
                iconView.SetActive(true);
            }
        }

        protected override void onDidShow()
        {
            base.onDidShow();

            // Paired with the unpause at the end of onDidHide, so the game stays paused from show
            // until hide completes.
            GameManager.instance.pauseGame(true);
        }

        protected override void onDidHide()
        {
            base.onDidHide();

            // Runs callbacks only for closes not caused by a button; with mSelectedYes false, an
            // unhandled close counts as ignoring the ad.
            if (mSelectedYes && !mHandled)
            {
                if (onWatchingAds != null)
                {
                    onWatchingAds();
                }
            }
            else
            {
                if (!mHandled && onIgnoredAds != null)
                {
                    onIgnoredAds();
                }
            }

            // Unpauses only after the callback has returned, so the callback itself runs while the
            // game is still paused.
            GameManager.instance.pauseGame(false);
        }

        /// <summary>
        /// Returns the first view whose icon's parent object is inactive. When all are active, it
        /// clones entry 0, parents the clone under mRewardGrid and appends it, so the list needs at
        /// least one entry.
        /// </summary>
        private SimpleRewardView getDisplayReward()
        {
            for (int i = 0; i < mDisplayRewards.Count; i++)
            {
                if (!mDisplayRewards[i].imgIcon.transform.parent.gameObject.activeSelf)
                {
                    return mDisplayRewards[i];
                }
            }

            var newReward = Instantiate(mDisplayRewards[0]);
            newReward.transform.SetParent(mRewardGrid);
            mDisplayRewards.Add(newReward);

            return newReward;
        }

        protected override void showPanel()
        {
            base.showPanel();

            // Added per showing and removed again in hidePanel, which keeps one listener per
            // button across repeated showings.
            mBtnConfirm.onClick.AddListener(btnConfirm_Pressed);
            mBtnWatchAds.onClick.AddListener(btnWatchAds_Pressed);
            mBtnIgnoreAds.onClick.AddListener(btnIgnoreAds_Pressed);
        }

        public override void hidePanel()
        {
            base.hidePanel();

            mBtnConfirm.onClick.RemoveListener(btnConfirm_Pressed);
            mBtnWatchAds.onClick.RemoveListener(btnWatchAds_Pressed);
            mBtnIgnoreAds.onClick.RemoveListener(btnIgnoreAds_Pressed);
        }

        private void btnWatchAds_Pressed()
        {
            if (onWatchingAds != null)
            {
                onWatchingAds();
            }

            // Set after the callback but before hidePanel, so onDidHide does not also fire a
            // callback for this close.
            mHandled = true;
            hidePanel();
        }

        private void btnConfirm_Pressed()
        {
            if (onConfirmed != null)
            {
                // Confirm has no counterpart in onDidHide; it is reached only through this button.
                onConfirmed();
            }

            mHandled = true;
            hidePanel();
        }

        private void btnIgnoreAds_Pressed()
        {
            if (onIgnoredAds != null)
            {
                onIgnoredAds();
            }

            mHandled = true;
            hidePanel();
        }
    }
}
