/*
 * Shows the previous and current stage numbers and animates a progress bar's width toward a target
 * over 0.3 seconds. onWaveChange sets the labels, records the start width and the change needed,
 * and restarts the timer. Update counts the timer down and interpolates the width linearly.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;
using ralderix;

namespace IdleDefense {
	public class WaveStateProgress : MonoBehaviour {

		public Text preStateText;
		public Text nextStateText;

		public RectTransform waveProgessFrame;
		public RectTransform waveProgess;
		public RectTransform waveProgessLineCaption;

		void Update () {
			if (mSecondsElapsed > 0) {
				mSecondsElapsed -= Time.deltaTime;

				// t runs from 0 to 1 as the 0.3-second timer counts down, and is capped at 1 when
				// the last frame overshoots.
				float t = 1 - mSecondsElapsed / 0.3f;
				if (t > 1) {
					t = 1;
				}

				waveProgess.sizeDelta = new Vector2 (mStartWidth + t * mDWidth, waveProgess.sizeDelta.y);
			}
		}

		float mStartWidth;
		float mSecondsElapsed;
		float mDWidth = -1;
		public void onWaveChange (int pCurrentStage, float pWaveProgress) {
			UIHelper.setText (preStateText, pCurrentStage <= 1 ? "GO" : "" + (pCurrentStage - 1));
			UIHelper.setText (nextStateText, "" + pCurrentStage);

			mStartWidth = waveProgess.sizeDelta.x;
			// The target is the progress fraction of the frame width, minus the caption width. For
			// example, a frame of 400, a caption of 20 and progress 0.5 give 180.
			mDWidth = pWaveProgress * waveProgessFrame.sizeDelta.x - waveProgessLineCaption.sizeDelta.x - mStartWidth;

			mSecondsElapsed = 0.3f;
		}
	}
}
