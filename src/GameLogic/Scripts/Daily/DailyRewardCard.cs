/*
 * Displays one day of the daily reward list. setShow fills the day label, amount, icon and claimed
 * mark from its data and stores the owning panel; pressing the card's button asks that panel to
 * focus on this card's transform.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class DailyRewardCard : MonoBehaviour
    {
        [SerializeField]
        private Text mTxtDay = null;
        [SerializeField]
        private Text mTxtAmount = null;
        [SerializeField]
        private Image mImgRewardIcon = null;
        [SerializeField]
        private Image mImgCheckedIcon = null;
        [SerializeField]
        private Button mBtnFocus = null;

        private DailyRewardPanel mDailyRewardPanel;

        private void Start()
        {
            mBtnFocus.onClick.AddListener(btnFocus_Pressed);
        }

        /// <summary>
        /// Labels are built by concatenation with no space; for example, day 3 and amount 50 give
        /// "DAY3" and "x50".
        /// </summary>
        public void setShow(DailyRewardData pDailyRewardData, DailyRewardPanel pDailyRewardPanel)
        {
            mDailyRewardPanel = pDailyRewardPanel;

            mTxtDay.text = "DAY" + pDailyRewardData.day;
            mTxtAmount.text = "x" + pDailyRewardData.rewardAmount;
            mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pDailyRewardData.rewardType, pDailyRewardData.rewardId);
            if (pDailyRewardData.isClaimed())
            {
                mImgCheckedIcon.SetActive(true);
            }
            else
            {
                mImgCheckedIcon.SetActive(false);
            }
            // Assigning replaces any earlier onClaimed handler, so a later claim marks the card
            // that last called setShow with this data.
            pDailyRewardData.onClaimed = () =>
            {
                mImgCheckedIcon.SetActive(true);
            };
        }

        /// <summary>
        /// Relies on setShow having run first, since the panel reference comes from it.
        /// </summary>
        private void btnFocus_Pressed()
        {
            mDailyRewardPanel.focusToGift(transform);
        }
    }
}
