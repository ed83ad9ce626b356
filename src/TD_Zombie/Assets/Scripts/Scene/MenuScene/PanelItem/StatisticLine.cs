/*
 * One row of a statistics list showing a value and an icon, with a background colour that
 * alternates by row index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
	public class StatisticLine : MonoBehaviour
	{
		[SerializeField]
		private Image mImgBackground;

		[SerializeField]
		private Text mTxtValue;

		[SerializeField]
		private Color mDarkColor;

		[SerializeField]
		private Color mLightColor;

		[SerializeField]
		private Image mImgIcon;

        public void setShow(string pValue, Sprite pIcon,int mIndex)
        {
            mTxtValue.text = pValue;
            mImgIcon.sprite = pIcon;
            // Odd indices get the dark colour and even ones (including 0) the light colour.
            // Negative odd indices also count as odd.
            if (mIndex % 2 != 0)
            {
                mImgBackground.color = mDarkColor;
            }
            else
            {
                mImgBackground.color = mLightColor;
            }
        }

	}
}
