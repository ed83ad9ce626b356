/*
 * Lets the player choose between an artifact's current data and a rerolled one, shown side by side
 * as item 1 and item 2. setInfo resets both cards and fills them, onDidShow slides item 2 in
 * behind a Spine open animation, and a select button either keeps the current data or replaces it
 * with the new one. Closing is locked until a choice is made; the chosen icon then flies to the
 * selected artifact card, which is refreshed when it lands.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ralderix;
using Spine.Unity;

namespace IdleDefense {
	public class RerollArtifactPopup : BasePanel {
		[Header("* Item 1")]
		[SerializeField] private CanvasGroup mStarsGroup1;
		[SerializeField] private HorizontalLayoutGroup mStarsGrid1;
		[SerializeField] private GameObject mItem1;
		[SerializeField] private Image mImgIcon1;
		[SerializeField] private Text mTxtName1;
		[SerializeField] private Text mTxtDescription1;
		[SerializeField] private Button mBtnSelect1;
		[SerializeField] private List<Image> mImgStars1;

		[Header("* Item 2")]
		[SerializeField] private CanvasGroup mStarsGroup2;
		[SerializeField] private HorizontalLayoutGroup mStarsGrid2;
		[SerializeField] private GameObject mItem2;
		[SerializeField] private Image mImgIcon2;
		[SerializeField] private Text mTxtName2;
		[SerializeField] private Text mTxtDescription2;
		[SerializeField] private Button mBtnSelect2;
		[SerializeField] private List<Image> mImgStars2;

		[Header("* FX")]
		[SerializeField] private SkeletonGraphic mOpenArtifactFX;
		[SerializeField] [SpineAnimation] string mOpenAnimation;
		[SerializeField] private Transform mStartMoveFXPoint;
		[SerializeField] private Transform mEndtMoveFXPoint;

		private ArtifactCard mSelectedArtifactCard;
		private ArtifactData mCurrentData;
		private ArtifactData mNewData;
		private Vector3 mDefaultCurrentCardPos;
		private Vector3 mDefaultNewCardPos;
		private GameObject mSelectedIcon;
		private Vector3 mSelectedIconPosition;
		private bool mSelected;

		/// <summary>
		/// The cards' starting positions are saved once here, so setInfo can put them back after
		/// the entry animation or a previous choice has moved or hidden them.
		/// </summary>
		public override void initialize() {
			base.initialize();
			mType = Type.Popup;
			mDefaultCurrentCardPos = mItem1.transform.position;
			mDefaultNewCardPos = mItem2.transform.position;

			mBtnSelect1.onClick.AddListener(() => {
				selectItem(mCurrentData);
			});
			mBtnSelect2.onClick.AddListener(() => {
				selectItem(mNewData);
			});
		}

		/// <summary>
		/// Resets positions, buttons and visibility left over from an earlier reroll, stores both
		/// data sets and clears mSelected, which keeps hidePanel from closing until selectItem
		/// runs.
		/// </summary>
		internal void setInfo(ArtifactData pSrtifact1, ArtifactData pArtifact2, ArtifactCard pSelectedCard) {
			mItem1.transform.position = mDefaultCurrentCardPos;
			mItem2.transform.position = mDefaultNewCardPos;
			mBtnSelect1.gameObject.SetActive(true);
			mBtnSelect2.gameObject.SetActive(true);
			mImgIcon1.gameObject.SetActive(true);
			mImgIcon2.gameObject.SetActive(true);
			mItem2.SetActive(false);
			mItem1.SetActive(false);

			mSelectedArtifactCard = pSelectedCard;

			mCurrentData = pSrtifact1;
			mNewData = pArtifact2;

			mImgIcon1.sprite = mCurrentData.getIcon();
			mTxtName1.text = mCurrentData.getName();
			mTxtDescription1.text = mCurrentData.getInfo();

			mImgIcon2.sprite = mNewData.getIcon();
			mTxtName2.text = mNewData.getName();
			mTxtDescription2.text = mNewData.getInfo();

			displayStars2(mCurrentData.getStars(), mImgStars1, mStarsGrid1);
			displayStars2(mNewData.getStars(), mImgStars2, mStarsGrid2);

			RFirebaseAnalytics.LogEvent("reroll_artifact");

			mSelected = false;
		}

		public override void hidePanel() {

			// Close requests before a choice are ignored, so the popup can only be closed through
			// a select button.
			if (!mSelected) {
				return;
			}

			if (mProcess) {
				return;
			}
			if (mBtnClose != null)
				mBtnClose.onClick.RemoveListener(hidePanel);
			mProcess = true;

			// The chosen icon and its position come from selectItem, so this path must only run
			// after a selection has set mSelectedIcon.
			GameObject iconFx = Instantiate(mSelectedIcon.gameObject);
			iconFx.transform.SetParent(transform.parent);
			iconFx.transform.position = mSelectedIconPosition;
			iconFx.transform.localScale = Vector3.one;
			iconFx.GetComponent<Image>().color = Color.white;
			mSelectedIcon.SetActive(false);


			// Flight time is distance to the selected card divided by 9; on arrival the card
			// refreshes to show the kept or replaced artifact.
			float _desFloat = Vector2.Distance(iconFx.transform.position, mSelectedArtifactCard.transform.position) / 9;
			LeanTween.move(iconFx.gameObject, mSelectedArtifactCard.transform.position, _desFloat).setEase(LeanTweenType.easeOutCubic).setOnComplete(() => {
				if (onDidHideEvent != null) {
					onDidHideEvent();
				}
				mSelectedArtifactCard.refresh();
				Destroy(iconFx);
			});

			FXController.ClosePopup(mMainHub.transform, () => {
				onDidHide();
				mProcess = false;
			});
		}

		IEnumerator iESortStars() {
			yield return null;
			mStarsGrid1.enabled = false;
			mImgStars1.Reverse();
			for (int i = 0; i < mImgStars1.Count; i++)
				mImgStars1[i].transform.SetSiblingIndex(i);

			mStarsGrid2.enabled = false;
			mImgStars2.Reverse();
			for (int i = 0; i < mImgStars2.Count; i++)
				mImgStars2[i].transform.SetSiblingIndex(i);
		}

		protected override void onDidShow() {
			base.onDidShow();
			// Item 2 starts at mStartMoveFXPoint with its text and button hidden; the callbacks
			// hide its icon, tween it to mEndtMoveFXPoint over 0.25 seconds before revealing its
			// details and item 1, and fade its icon in.
			mItem2.SetActive(true);
			mTxtDescription2.gameObject.SetActive(false);
			mTxtName2.gameObject.SetActive(false);
			mBtnSelect2.gameObject.SetActive(false);
			mItem2.transform.position = mStartMoveFXPoint.position;
			mOpenArtifactFX.playFromStart(mOpenAnimation, false, () => {
				hideIcon();
			}, trackEntry => {
				LeanTween.move(mItem2.gameObject, mEndtMoveFXPoint, 0.25f).setOnComplete(() => {
					mTxtDescription2.gameObject.SetActive(true);
					mTxtName2.gameObject.SetActive(true);
					mBtnSelect2.gameObject.SetActive(true);
					mItem1.SetActive(true);
				});
			}, (trackEntry, e) => {
				showIcon();
			});
		}

		private void hideIcon() {
			Color iconColor = Color.white;
			iconColor.a = 0;
			mImgIcon2.color = iconColor;
			mStarsGroup2.alpha = 0;
		}

		/// <summary>
		/// Unlike the purchase popup, this fade does not unlock closing; only a selection does.
		/// </summary>
		private void showIcon() {
			mImgIcon2.gameObject.SetActive(true);
			LeanTween.value(0, 1, 0.2f).setOnUpdate((val) => {
				mStarsGroup2.alpha = val;
				Color iconColor = Color.white;
				iconColor.a = 1f * val;
				mImgIcon2.color = iconColor;
			});
		}

		/// <summary>
		/// Both buttons are hidden at once, so a second click cannot choose again while the panel
		/// closes.
		/// </summary>
		private void selectItem(ArtifactData pArtifactData) {
			mBtnSelect1.gameObject.SetActive(false);
			mBtnSelect2.gameObject.SetActive(false);

			if (pArtifactData == null) {
				Debug.LogError("artifact data can not be null!");
				return;
			}

			// Keeping the current data changes nothing in the game state and just hides item 2;
			// taking the new data copies it into the current artifact and recomputes the group's
			// bonus info before item 1 is hidden.
			if (pArtifactData == mCurrentData) {
				mItem2.SetActive(false);
				mSelectedIcon = mImgIcon1.gameObject;
				mSelectedIconPosition = mImgIcon1.transform.position;
			} else if (pArtifactData == mNewData) {
				mCurrentData.replace(mNewData);
				mCurrentData.getArtifactGroup().updateBonusInfo();
				mItem1.SetActive(false);
				mSelectedIcon = mImgIcon2.gameObject;
				mSelectedIconPosition = mImgIcon2.transform.position;
			}

			mSelected = true;
			hidePanel();
		}

		private void displayStars2(int pNumberStar, List<Image> pStars, HorizontalLayoutGroup pStarsGrid) {
			pStarsGrid.enabled = true;
			SpritesCollection.populateStars15(pStars, pNumberStar, pStarsGrid);
		}
	}
}
