/*
 * Shows a newly bought artifact: its info is hidden on enable, revealed by a Spine open animation
 * with a short fade of the icon and stars, and on close a copy of the icon flies to the artifact
 * card's position. setInfo has to be called before showing, since it supplies the sprite, texts,
 * stars and the card position the closing flight targets. mDone blocks closing until the icon fade
 * has begun and is forced true on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using Spine.Unity;

namespace IdleDefense {
	public class PurchaseArtifactPopup : BasePanel {
		const float ICON_FX_TIME = 1.5f;

		[Header("* Info")]
		[SerializeField] private GameObject mArtifactInfoBox;
		[SerializeField] private Image mImgArtifactIcon;
		[SerializeField] private Button mBtnSubmit;
		[SerializeField] private Text mTxtName;
		[SerializeField] private Text mTxtDescription;
		[SerializeField] private CanvasGroup mStarsGroup;
		[SerializeField] private HorizontalLayoutGroup mStarsGrid;
		[SerializeField] private List<Image> mStars;

		[Header("* FX")]
		[SerializeField] private SkeletonGraphic mOpenArtifactFX;
		[SerializeField] [SpineAnimation] string mOpenAnimation;

		private Vector3 mCardPosition;
		private bool mDone;

		/// <summary>
		/// Every piece of info starts hidden and mDone is cleared, so hidePanel ignores close
		/// requests until showIcon starts its fade.
		/// </summary>
		protected override void OnEnable() {
			mArtifactInfoBox.SetActive(false);
			mTxtDescription.gameObject.SetActive(false);
			mTxtName.gameObject.SetActive(false);
			mBtnSubmit.gameObject.SetActive(false);
			mImgArtifactIcon.gameObject.SetActive(false);
			base.OnEnable();
			mDone = false;
		}

		protected override void OnDisable() {
			base.OnDisable();
			mDone = true;
		}

		protected override void onDidShow() {
			base.onDidShow();
			mArtifactInfoBox.SetActive(true);
			// The three callbacks hide the icon and stars, reveal the name, description and submit
			// button, and play the sound and fade the icon in; when each one fires is decided by
			// playFromStart.
			mOpenArtifactFX.playFromStart(mOpenAnimation, false, () => {
				hideIcon();
			}, trackEntry => {
				mTxtDescription.gameObject.SetActive(true);
				mTxtName.gameObject.SetActive(true);
				mBtnSubmit.gameObject.SetActive(true);
			}, (trackEntry, e) => {
				SoundManager.PlayUISFX(SoundsCollection.KEY.get_new_artifact);
				showIcon();
			});
		}

		public override void initialize() {
			base.initialize();
			mType = Type.Popup;
			mBtnSubmit.onClick.AddListener(btnSubmit);
		}

		/// <summary>
		/// Logs the buy_artifact analytics event on every call, so calling it more than once per
		/// purchase logs more than once.
		/// </summary>
		internal void setInfo(ArtifactData artifactData, Vector3 pCardPosition) {
			mImgArtifactIcon.sprite = artifactData.getIcon();
			mTxtDescription.text = artifactData.getInfo();
			mTxtName.text = artifactData.getName();
			mCardPosition = pCardPosition;

			displayStars2(artifactData.getStars(), mStars, mStarsGrid);

			RFirebaseAnalytics.LogEvent("buy_artifact");
		}

		IEnumerator iESortStars() {
			yield return null;
			mStarsGrid.enabled = false;
			mStars.Reverse();
			for (int i = 0; i < mStars.Count; i++)
				mStars[i].transform.SetSiblingIndex(i);
		}

		private void btnSubmit() {
			hidePanel();
		}

		private void hideIcon() {
			Color iconColor = Color.white;
			iconColor.a = 0;
			mImgArtifactIcon.color = iconColor;
			mStarsGroup.alpha = 0;
		}

		private void showIcon() {
			mImgArtifactIcon.gameObject.SetActive(true);
			// mDone is set on every tween update, so closing becomes possible from the first frame
			// of the fade.
			LeanTween.value(0, 1, 0.2f).setOnUpdate((val) => {
				mStarsGroup.alpha = val;
				Color iconColor = Color.white;
				iconColor.a = 1f * val;
				mImgArtifactIcon.color = iconColor;
				mDone = true;
			});
		}

		public override void hidePanel() {
			if(!mDone) {
				return;
			}

			if (mProcess) {
				return;
			}
			if (mBtnClose != null)
				mBtnClose.onClick.RemoveListener(hidePanel);
			mProcess = true;

			// The icon is copied under the popup's parent so the flying copy stays visible while
			// the popup itself closes.
			GameObject iconFx = Instantiate(mImgArtifactIcon.gameObject);
			iconFx.transform.SetParent(transform.parent);
			iconFx.transform.position = mImgArtifactIcon.transform.position;
			iconFx.transform.localScale = Vector3.one;
			iconFx.GetComponent<Image>().color = Color.white;
			mImgArtifactIcon.gameObject.SetActive(false);

			// Flight time is distance divided by 9, for example 4.5 world units gives 0.5 seconds.
			float _desFloat = Vector2.Distance(iconFx.transform.position, mCardPosition) / 9;
			// onDidHideEvent fires when the icon lands, separately from onDidHide, which the close
			// animation calls.
			LeanTween.move(iconFx.gameObject, mCardPosition, _desFloat).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => {
				if (onDidHideEvent != null) {
					onDidHideEvent();
				}
				Destroy(iconFx);
			});

			FXController.ClosePopup(mMainHub.transform, () => {
				onDidHide();
				mProcess = false;
			});
		}

		private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid) {
			pStarsGrid.enabled = true;
			SpritesCollection.populateStars15(pStars, pNumberStar, pStarsGrid);
		}
	}
}
