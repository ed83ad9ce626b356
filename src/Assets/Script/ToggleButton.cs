/*
 * A two-state button that swaps sprites on parallel Image slots and text on parallel Text slots.
 * Once Start has wired the listener, each click flips the value. setValue notifies onValueChanged
 * and redraws only when the value really changes. setUp always redraws, so the visuals match even
 * when the value is unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace ralderix {
	public class ToggleButton : MonoBehaviour {

		public Action<bool> onValueChanged;

		[SerializeField]
		private Button mButton;

		[SerializeField]
		private Sprite[] mSpritesEnable;

		[SerializeField]
		private Sprite[] mSpritesDisable;

		[SerializeField]
		private Image[] mImgObjects;

		[SerializeField]
		private Text[] mTxtObjects;

		[SerializeField]
		private string[] mStringsEnable;

		[SerializeField]
		private string[] mStringsDisable;

		private bool mValue;

		// Use this for initialization
		public void Start () {
			mButton.onClick.AddListener (() => {
				setValue(!mValue);
			});
		}

		public void setUp(bool pValue){
			setValue (pValue);
			// All the arrays are read at the same index up to the image count, so each sprite,
			// text and string array needs at least that many entries.
			for (int i = 0; i < mImgObjects.Length; i++) {
				if (pValue) {
					mImgObjects [i].sprite = mSpritesEnable [i];
					mTxtObjects [i].text = mStringsEnable [i];
				} else {
					mImgObjects [i].sprite = mSpritesDisable [i];
					mTxtObjects [i].text = mStringsDisable [i];
				}
			}
		}

		public void setValue(bool pValue){
			if (mValue != pValue) {
				mValue = pValue;
				// The callback fires before the visuals are updated.
				if(onValueChanged != null){onValueChanged(mValue);}
				for (int i = 0; i < mImgObjects.Length; i++) {
					if (mValue) {
						mImgObjects [i].sprite = mSpritesEnable [i];
						mTxtObjects [i].text = mStringsEnable [i];
					} else {
						mImgObjects [i].sprite = mSpritesDisable [i];
						mTxtObjects [i].text = mStringsDisable [i];
					}
				}
			}
		}

		public Button getButton(){
			return mButton;
		}
	}
}
