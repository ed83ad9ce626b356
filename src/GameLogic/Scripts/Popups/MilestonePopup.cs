/*
 * Shows a reached milestone's stage number, reward icon and amount. When hidden, it claims the
 * reward if the milestone is complete.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class MilestonePopup : BasePanel
    {
        [SerializeField]
        private Text mTxtStageNumber = null;
        [SerializeField]
        private Image mRewardIcon = null;
        [SerializeField]
        private Text mTxtRewardAmount = null;

        private MilestoneData mMilestoneData;     

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        public override void initialize()
        {
            base.initialize();
            // Sets the popup type after base initialization has run.
            mType = Type.Popup;
        }

        internal void setInfo(MilestoneData pMileStoneData)
        {
            mMilestoneData = pMileStoneData;
            mTxtStageNumber.text = mMilestoneData.stage.ToString();
            mRewardIcon.sprite = LogicGeneral.getRewardIcon(pMileStoneData.rewardType, pMileStoneData.rewardId);
            // The amount label appears only above one: 1 hides it, and 3 shows "x3".
            if (pMileStoneData.rewardAmount > 1)
            {
                mTxtRewardAmount.SetActive(true);
                mTxtRewardAmount.text = "x" + pMileStoneData.rewardAmount;
            }
            else
            {
                mTxtRewardAmount.SetActive(false);
            }
        }

        public override void hidePanel()
        {
            base.hidePanel();

            // Hides first, then claims only when progress has reached 1; below that, closing
            // claims nothing. setInfo must have run before this, since it supplies mMilestoneData.
            if (mMilestoneData.getCurrentProgress() < 1)
                return;

            mMilestoneData.claimFromPopup();
            // Logs the reward amount to Firebase Analytics after each claim made here.
            RFirebaseAnalytics.LogEvent("total_gem_from_milestones", "total_gem", mMilestoneData.rewardAmount);
        }
    }
}
