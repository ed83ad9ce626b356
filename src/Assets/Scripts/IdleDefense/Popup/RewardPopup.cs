/*
 * Fills a reward popup with the icon from LogicGeneral.getRewardIcon and the plain amount, and
 * tints the amount text by reward type over a fixed dark outline.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class RewardPopup : BasePanel
    {
        [SerializeField]
        private Image mImgRewardIcon;
        [SerializeField]
        private Text mTxtRewardAmount;

        public void setData(int pRewardType, int pRewardId, int pRewardAmount)
        {
            mImgRewardIcon.sprite = LogicGeneral.getRewardIcon(pRewardType, pRewardId);
            mTxtRewardAmount.text = pRewardAmount.ToString();

            Color amountShadowColor = Color.white;
            // Types 1, 9 and the group 2, 11, 15 get the same gem, food and gold tints that
            // ObjectiveProgress uses for currency amounts; every other type stays white.
            switch (pRewardType)
            {
                case 1:
                    amountShadowColor = Utils.hexToColor("E880FFFF");//#E880FFFF
                    break;
                case 2:
                case 11:
                case 15:
                    amountShadowColor = Utils.hexToColor("FFB800FF");//#FFB800FF
                    break;
                case 9:
                    amountShadowColor = Utils.hexToColor("67E8FBFF");//#67E8FBFF
                    break;
                default:
                    amountShadowColor = Color.white;
                    break;
            }
            mTxtRewardAmount.color = amountShadowColor;
            mTxtRewardAmount.GetComponent<Outline>().effectColor = Utils.hexToColor("1A3D69FF");
        }
    }
}
