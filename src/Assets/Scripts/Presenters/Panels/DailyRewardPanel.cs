/*
 * Shows a row of daily check-in reward cards, a countdown to the next daily reset and a claim card
 * placed over today's reward. Enabling the panel rebuilds the cards through refesh and starts a
 * countdown coroutine that ticks once a second. onDidShow or manuallyRefesh then loads today's
 * reward into mTodayReward and, if it is unclaimed, places the claim card over the matching card
 * one frame later. Both claim buttons route to btnClaim_Pressed. focusToGift enlarges one card
 * until another card is focused or the panel is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using UnityEngine.UI;
namespace IdleDefense
{
    public class DailyRewardPanel : BasePanel
    {
        [SerializeField] private HorizontalLayoutGroup mRewardCardGrid = null;
        [SerializeField] private List<DailyRewardCard> mDailyRewardCards = new List<DailyRewardCard>();
        [SerializeField] private ClaimCard mClaimCard = null;
        [SerializeField] private GameObject mClaimCardShow = null;
        [SerializeField] private Button mBtnClaimAnyWhere = null;
        [SerializeField] private Text mTxtRemainTime = null;
        /// <summary>
        /// Gets Lang entry 329 or 330 in refesh, depending on currentCheckinRewardKind being 0 or
        /// 1; any other kind leaves the previous text in place.
        /// </summary>
        [SerializeField] private Text mtxtMessage;

        [System.Serializable]
        public class ClaimCard
        {
            public Text txtDay;
            public Text txtAmount;
            public Image imgRewardIcon;
            public Button btnClaim;
        }

        /// <summary>
        /// Read fresh from GameData on every access, so the panel keeps no reward state of its own
        /// besides mTodayReward.
        /// </summary>
        private RewardGroup mRewardGroup
        {
            get { return GameData.getInstance().getRewardGroup(); }
        }
        /// <summary>
        /// One cached yield instruction shared by every tick of the countdown coroutine.
        /// </summary>
        private WaitForSeconds mUpdateDelay = new WaitForSeconds(1);

        /// <summary>
        /// Set by showDailyRewards and read by refesh and btnClaim_Pressed, so it stays null until
        /// the panel has been shown once.
        /// </summary>
        private DailyRewardData mTodayReward;
        /// <summary>
        /// Zero-based card index for today, derived from the one-based day: day 3 gives index 2.
        /// </summary>
        private int mIndex;
        private ralderix.CustomFX mCurrenFX;
        private void Start()
        {
            mBtnClaimAnyWhere.onClick.AddListener(btnClaim_Pressed);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs before showDailyRewards, so the anywhere button's visibility here reflects the
            // reward loaded on the previous show.
            refesh();
            StartCoroutine(iECustomUpdate());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (mCurrenFX != null)
            {
                mCurrenFX.stop();
            }
            if (mFocusedGift != null)
            {
                // Puts the enlarged card back at its old position and size, so the next opening
                // starts from the normal layout.
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }
            mRewardCardGrid.enabled = true;
        }

        private IEnumerator iECustomUpdate()
        {
            // The timer task is fetched once, and each tick reads its remaining seconds again.
            ralderix.TimerTask timerTask = GameData.getInstance().getPlayTrackingGroup().getDailyTimerTask();
            while (true)
            {
                mTxtRemainTime.text = "Remaining: " + ralderix.Utils.FormatTimeHHMMss(timerTask.getRemainSeconds());
                yield return mUpdateDelay;
            }
        }
        public override void initialize()
        {
            base.initialize();
        }

        int mFocusedSiblingIndex;
        Transform mFocusedGift;

        /// <summary>
        /// Turns off the layout group so that moving the target to the last sibling, which draws it
        /// on top, and scaling it by 1.2 do not shift the other cards. The previously focused card
        /// first gets back its own sibling index and a scale of 1.
        /// </summary>
        internal void focusToGift(Transform pTarget)
        {
            mRewardCardGrid.enabled = false;
            if (mFocusedGift != null)
            {
                mFocusedGift.SetSiblingIndex(mFocusedSiblingIndex);
                mFocusedGift.localScale = Vector3.one;
            }

            mFocusedSiblingIndex = pTarget.GetSiblingIndex();
            mFocusedGift = pTarget;

            mFocusedGift.localScale = Vector3.one * 1.2f;
            mFocusedGift.SetAsLastSibling();
        }

        internal void refesh()
        {
            int currentRewardKind = GameData.getInstance().getRewardGroup().currentCheckinRewardKind;
            if (currentRewardKind == 0)
            {
                mtxtMessage.text = Lang.get(329);
            }
            else if(currentRewardKind ==1)
            {
                mtxtMessage.text = Lang.get(330);
            }
            mRewardCardGrid.enabled = true;
            if (mTodayReward == null || mTodayReward.isClaimed())
            {
                mBtnClaimAnyWhere.SetActive(false);
            }
            else
            {
                mBtnClaimAnyWhere.SetActive(true);
            }
            // Returns the cards to their pool and takes one per reward, with element 0 as the
            // template, so the list must keep at least that one card.
            mDailyRewardCards.free();
            List<DailyRewardData> rewards = mRewardGroup.getCheckinRewardsData(-1);
            foreach (DailyRewardData data in rewards)
            {
                DailyRewardCard card = mDailyRewardCards.obtain(mDailyRewardCards[0].gameObject, mRewardCardGrid.transform);
                card.SetActive(true);
                card.setShow(data, this);
            }
            mClaimCardShow.SetActive(false);
        }

        internal void manuallyRefesh()
        {
            refesh();

            showDailyRewards();
        }

        protected override void onDidShow()
        {
            base.onDidShow();

            showDailyRewards();
        }

        private void showDailyRewards()
        {
            // Null means there is no check-in entry for today; the claim card then stays hidden.
            mTodayReward = mRewardGroup.getToDayCheckinRewardData(); //get today data
            if (mTodayReward != null)
            {
                mBtnClaimAnyWhere.SetActive(true);
                // Listeners are cleared before adding, because this runs on every show and would
                // otherwise stack handlers.
                mClaimCard.btnClaim.onClick.RemoveAllListeners();
                mClaimCard.btnClaim.onClick.AddListener(btnClaim_Pressed);
                mClaimCard.txtDay.text = "DAY" + mTodayReward.day;
                mClaimCard.txtAmount.text = "x" + mTodayReward.rewardAmount;
                mClaimCard.imgRewardIcon.sprite = LogicGeneral.getRewardIcon(mTodayReward.rewardType, mTodayReward.rewardId);
                mIndex = mTodayReward.day - 1;
            }

            if (mTodayReward != null && !mTodayReward.isClaimed())//show todays reward card
            {
                mClaimCardShow.SetActive(false);
                StartCoroutine(iEShow());
            }
            else
            {
                mClaimCardShow.SetActive(false);
                mClaimCard.btnClaim.SetActive(false);
            }
        }

        private IEnumerator iEShow()
        {
            // Without this wait the claim card would copy the card's position before the layout
            // group has placed it.
            yield return null;//wait for contens to update their position
            // Guards against a day beyond the number of cards, in which case the claim card keeps
            // its last position.
            if (mDailyRewardCards.Count > mIndex)
            {
                mClaimCardShow.transform.position = mDailyRewardCards[mIndex].transform.position;
            }
            mClaimCardShow.SetActive(true);
            mClaimCard.btnClaim.SetActive(true);
        }

        private void btnClaim_Pressed()
        {
            // The anywhere button is hidden before the check, so a press also dismisses it when
            // there is nothing to claim.
            this.mBtnClaimAnyWhere.SetActive(false);
            if (mTodayReward == null || mTodayReward.isClaimed())
            {
                return;
            }

            // The claimed state is recorded here, so a second press returns early through the
            // isClaimed check above.
            mRewardGroup.claimCheckinReward(mTodayReward);
            RFirebaseAnalytics.LogEvent("total_gem_from_daily_checkin", "total_gem", (double)mTodayReward.rewardAmount);
            
            mCurrenFX = CanvasFX.playStarFX(mClaimCardShow.transform.position);
            mClaimCard.btnClaim.SetActive(false);
            // The call is found by its method name as a string, so renaming DisableClaimCard
            // breaks it silently; the one-second delay lets the star effect play over the card
            // first.
            Invoke("DisableClaimCard", 1);
        }

        private void DisableClaimCard()
        {
            mClaimCardShow.SetActive(false);
        }
    }
}
