using System;
using UnityEngine;
using UnityEngine.UI;
using IdleDefense;

namespace ralderix {
	// Small UI tweens; each returns its LeanTween id. They run in real time, so they also play while the game is paused.
	public static class FXController {

		const float BUBBLE_SCALE = 1.2f;
		const float POPUP_START_SCALE = 0.8f;
		const float POPUP_TIME = 0.2f;

		// grows and shrinks back
		public static int Bubble (Transform pTarget, float pTime, Action pOnComplete = null) {
			return Bubble2 (pTarget, pTime, 0, pOnComplete);
		}

		public static int Bubble2 (Transform pTarget, float pTime, float pDelay, Action pOnComplete = null) {
			Vector3 scale = pTarget.localScale;
			return tween (pTime, pOnComplete, pValue => {
				pTarget.localScale = scale * (1 + (BUBBLE_SCALE - 1) * Mathf.Sin (pValue * Mathf.PI));
			}).setDelay (pDelay).id;
		}

		// fades the image in and out once
		public static int SingleHightLight (Image pImage, float pTime, Action pOnComplete = null) {
			return tween (pTime, pOnComplete, pValue => {
				Color color = pImage.color;
				color.a = Mathf.Sin (pValue * Mathf.PI);
				pImage.color = color;
			}).id;
		}

		public static void OpenPopup (Transform pTarget, Action pOnComplete) {
			tween (POPUP_TIME, pOnComplete, pValue => {
				pTarget.localScale = Vector3.one * (POPUP_START_SCALE + (1 - POPUP_START_SCALE) * pValue);
			}).setEase (LeanTweenType.easeOutCubic);
		}

		public static void ClosePopup (Transform pTarget, Action pOnComplete) {
			tween (POPUP_TIME, pOnComplete, pValue => {
				pTarget.localScale = Vector3.one * (1 - (1 - POPUP_START_SCALE) * pValue);
			}).setEase (LeanTweenType.easeInQuad);
		}

		public static void PlayStarFX (Transform pTarget) {
			CanvasFX.playStarFX (pTarget.position);
		}

		// no feather particles ship with the game: the hit chicken bubbles
		public static void PlayFeatherFX (Transform pTarget) {
			Bubble (pTarget, POPUP_TIME);
		}

		static LTDescr tween (float pTime, Action pOnComplete, Action<float> pOnUpdate) {
			return LeanTween.value (0f, 1f, pTime).setIgnoreTimeScale (true).setOnUpdate (pOnUpdate).setOnComplete (() => {
				pOnUpdate (1f);
				if (pOnComplete != null) {
					pOnComplete ();
				}
			});
		}
	}
}
