/*
 * Fills one row of the reset summary list from an AdventureInfoLine, showing its text, an optional
 * icon and alternating row colours picked from the row's index.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense {
	public class AdventureInfoNote : MonoBehaviour {
		[SerializeField] private Color mLightColor;
		[SerializeField] private Color mDarkColor;
		[SerializeField] private Color mLightColorText;
		[SerializeField] private Color mDarkColorText;
		[SerializeField] private Image mImgBackground;
		[SerializeField] private Text mTxtDescription;
		[SerializeField] private Text mTxtNote;
		[SerializeField] private Image mIcon;

		private int mIndex;

		public void setInfo(int pIndex, ResetDetailPopup.AdventureInfoLine pLine) {
			mIndex = pIndex;

			mTxtDescription.text = pLine.description;
			mTxtNote.text = pLine.note;
			// With an icon, a tab is appended to the description and the icon is shown; without
			// one the icon is hidden, so a reused row never keeps the previous sprite.
			if (pLine.icon != null) {
				mTxtDescription.text += "\t";
				mIcon.sprite = pLine.icon;
				mIcon.SetActive(true);
			} else {
				mIcon.SetActive(false);
			}

			// Even indices (0, 2, 4) get the dark background with light note text, and odd ones
			// get the light background with dark note text.
			if (mIndex % 2 == 0) {
				mImgBackground.color = mDarkColor;
				mTxtNote.color = mLightColorText;
			} else {
				mImgBackground.color = mLightColor;
				mTxtNote.color = mDarkColorText;
			}
		}
	}

}
