/*
 * Drives the artifact screen: a grid of artifact cards, a preview of what a reset grants, and
 * popups for reset details and attribute totals. create must run once before refresh, because it
 * builds the card list, the reset detail popup and the attributes panel that the other methods
 * use. The reset button is enabled or greyed out from the same stage check, both when the view is
 * enabled and whenever a StageChangeEvent arrives. refresh rebuilds card contents from GameData
 * and reuses pooled ArtifactReward entries for the reward preview.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ralderix;

namespace IdleDefense {
	public class ArtifactView : MonoBehaviour {
		const int ITEMS_PER_ROW = 5;
		const int DEFAULT_ROWS = 4;
		private const int MAX_RESET_REWARD_ROWS = 3;

		public Button buttonReset;
		public Transform artifactContentPanel;
		public ArtifactInfoBoard artifactInfoBoard;

		private List<ArtifactCard> mArtifactCardList;
		private BigPopUpScene mScene;

		[Header("Prefabs")]
		public ArtifactRowList artifactRowList;

		[Header("* reset detail")]
		[SerializeField] private Text mResetNote;
		[SerializeField] private ResetDetailPopup mResetDetail;
		[SerializeField] private Image mImgResetButton;
		[SerializeField] private Transform mArtifactsRewardGrid;
		[SerializeField] private ArtifactReward mArtifactRewardPrefab;
		private List<ArtifactReward> mArtifactRewards = new List<ArtifactReward>();

		[Header("* attributes detail")]
		[SerializeField] private Button mBtnAttributesStatic;
		[SerializeField] private Text mTxtAttributesTotal;
		[SerializeField] private AttributesStaticPanel mAttributesStaticPanel;


		private RGame rgame {
			get {
				return RGame.getInstance();
			}
		}

		/// <summary>
		/// Applies the same reset-button state as the stage-change listener in create, so the
		/// button is correct when the popup is reopened and not only after a stage change.
		/// </summary>
		private void OnEnable() {
			if (LogicGeneral.checkReachStage(LogicGeneral.calcStage(399))) {
				mResetNote.enabled = false;
				buttonReset.enabled = true;
				mImgResetButton.sprite = SpritesCollection.instance.getCachedSprites("btnGreenBig");
				mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
			} else {
				mResetNote.enabled = true;
				buttonReset.enabled = false;
				mImgResetButton.sprite = SpritesCollection.instance.getCachedSprites("btnGreenBigDisable");
				mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
			}
		}

		/// <summary>
		/// Closes both child popups, which are parented to the scene rather than to this view and
		/// so stay up unless closed here.
		/// </summary>
		private void OnDisable() {
			mAttributesStaticPanel.hidePanel();
			mResetDetail.hidePanel();
		}

		public void create(BigPopUpScene pScene) {
			mScene = pScene;
			mArtifactCardList = new List<ArtifactCard>();
			// The prefab is placed in the pool list and freed, so the list's first entry serves as
			// the template that refresh passes to obtain.
			mArtifactRewards.Add(mArtifactRewardPrefab);
			mArtifactRewards.free();

			rgame.getEventDispatcher().addListener<StageChangeEvent>((StageChangeEvent e) => {
				// Guards against events arriving after this component is destroyed (Unity's null
				// check) or while it is inactive; OnEnable updates the state on the next show.
				if (this == null || !isActiveAndEnabled) {
					return;
				}

				if (LogicGeneral.checkReachStage(LogicGeneral.calcStage(399))) {
					mResetNote.enabled = false;
					buttonReset.enabled = true;
					mImgResetButton.sprite = SpritesCollection.instance.getCachedSprites("btnGreenBig");
					mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
				} else {
					mResetNote.enabled = true;
					buttonReset.enabled = false;
					mImgResetButton.sprite = SpritesCollection.instance.getCachedSprites("btnGreenBigDisable");
					mImgResetButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
				}
			});

			buttonReset.onClick.AddListener(btnReset_pressed);

			artifactInfoBoard.create();

			// The popup is created under the scene's transform and the serialized field is
			// replaced by the instance, so getResetDetailPanel returns the live popup.
			mResetDetail = Object.Instantiate<ResetDetailPopup>(mResetDetail, mScene.transform);
			mResetDetail.initialize();
			mResetDetail.setArtifactView(this);
			mResetDetail.SetActive(false);

			mBtnAttributesStatic.onClick.AddListener(btnAttributesStatic_Pressed);
			mAttributesStaticPanel = Object.Instantiate<AttributesStaticPanel>(mAttributesStaticPanel, mScene.transform);
			mResetDetail.SetActive(false);
			mResetNote.text = string.Format("Available at stage {0}", LogicGeneral.calcStage(399) - 1);
		}

		private void btnReset_pressed() {
			GameData gameData = GameData.getInstance();
			ArtifactGroup artifactGroup = gameData.getArtifactGroup();
			RewardGroup rewardGroup = gameData.getRewardGroup();

			int currentWave = gameData.getGamePlayGroup().getCurrentWave();
			int stage = LogicGeneral.calcStage(currentWave);

			long runeForWave = LogicGeneral.calcRunePoint(currentWave, 0);
			// The artifact bonus is the rune amount with attribute 8 applied minus the amount
			// without it; for example 130 with the attribute and 100 without gives 30.
			long artifactBonus = LogicGeneral.calcRunePoint(currentWave, artifactGroup.getAlliesArtifactBonus().getAttribute(new int[] { 8 })) - runeForWave;

			List<ResetDetailPopup.AdventureInfoLine> lines = new List<ResetDetailPopup.AdventureInfoLine>();
			lines.Add(new ResetDetailPopup.AdventureInfoLine {
				description = string.Format("Defeat {0} bosses", gameData.getPlayTrackingGroup().bossKillCount)
			});

			lines.Add(new ResetDetailPopup.AdventureInfoLine {
				description = string.Format("Complete {0} stages", stage - 1)
			});

			// The singular text is used for any count below 2, so both 0 and 1 read "item".
			int numberOfItems = gameData.getAlliesGroup().countTotalItem();
			lines.Add(new ResetDetailPopup.AdventureInfoLine {
				description = string.Format(numberOfItems >= 2 ? "Found {0} items" : "Found {0} item", numberOfItems),
				note = "(!) Reset after going Home"
			});

			// The total shown is the wave rune amount plus the artifact bonus plus saved runes,
			// formatted by formatUnit.
			lines.Add(new ResetDetailPopup.AdventureInfoLine {
				description = string.Format("Collect {0}", LogicGeneral.formatUnit((runeForWave + artifactBonus + rewardGroup.getSavedRune()).ToString(), 3)),
				icon = SpritesCollection.instance.getCachedSprites("iconFoodSmall"),
			});

			var powerUpData = gameData.getPowerUpGroup().getPowerUpById(4);
			lines.Add(new ResetDetailPopup.AdventureInfoLine {
				description = string.Format("Collect {0}", 1),
				icon = powerUpData.getIcon(),
			});
			mResetDetail.SetActive(true);
			mResetDetail.show(lines);
		}

		public void hideScene() {
			mAttributesStaticPanel.hidePanel();
			mResetDetail.hidePanel();
			mScene.hideScene();
		}

		internal ResetDetailPopup getResetDetailPanel() {
			return mResetDetail;
		}

		public void refresh() {
			artifactInfoBoard.hideBoard();

			GameData gameData = GameData.getInstance();
			ArtifactGroup artifactGroup = gameData.getArtifactGroup();

			int currentCount = artifactGroup.getTotalUnlocked();
			// Integer division sets the row count: 12 unlocked gives 12/5 = 2, plus 1 is 3, raised
			// to DEFAULT_ROWS 4; 31 unlocked gives 7, capped at 6.
			int minRows = (int)(MathUtils.floorToInt(artifactGroup.getTotalUnlocked() / ITEMS_PER_ROW) + 1);
			if (minRows > 6) {
				minRows = 6;
			}
			if (minRows < DEFAULT_ROWS) {
				minRows = DEFAULT_ROWS;
			}

			int totalRow = artifactContentPanel.childCount;
			// Rows are only ever added, never removed, so the card list grows to the most rows
			// ever needed, and each new card is wired to open the info board.
			if (totalRow < minRows) {
				for (int i = totalRow; i < minRows; i++) {
					ArtifactRowList obj = UIHelper.instantiate<ArtifactRowList>(artifactRowList, artifactContentPanel).create(this, ITEMS_PER_ROW);
					foreach (ArtifactCard pCard in obj.getCardsArray()) {
						mArtifactCardList.Add(pCard);
						pCard.setShowInfoOnclick(showArtifactInfo);
					}
				}
			}

			int totalArtifactCards = mArtifactCardList.Count;
			for (int i = 0; i < totalArtifactCards; i++) {
				ArtifactCard pCard = mArtifactCardList[i];
				// Cards below the unlocked count show their artifact, the card at exactly that
				// index offers the next purchase, and the rest are empty; if every card slot is
				// unlocked, no buy card appears.
				if (i < currentCount) {
					pCard.setData(artifactGroup.getArtifactByIndex(i));
				} else if (i == currentCount) {
					pCard.showBuyCard(artifactGroup.getNextArtifactCost());
				} else {
					pCard.showEmptyCard();
				}
			}

			// Reset detail

			mArtifactRewards.free();

			int wave = gameData.getGamePlayGroup().getCurrentWave();
			int stage = LogicGeneral.calcStage(wave);
			long runeForWave = LogicGeneral.calcRunePoint(wave, 0);
			long artifactBonus = LogicGeneral.calcRunePoint(wave, artifactGroup.getAlliesArtifactBonus().getAttribute(new int[] { 8 })) - runeForWave;
			long savedRune = gameData.getRewardGroup().getSavedRune();

			// Each reward entry is taken from the pool using the first list entry as template,
			// then activated with its transform reset.
			ArtifactReward lReward = mArtifactRewards.obtain<ArtifactReward>(mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
			lReward.setReward(Utils.formatString("Stage {0}", stage), runeForWave, SpritesCollection.instance.getCachedSprites("iconFoodSmall"));
			lReward.SetActive(true).transform.Reset();

			// Rune reset
			lReward = mArtifactRewards.obtain<ArtifactReward>(mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
			lReward.setReward("Bonus", artifactBonus + savedRune, SpritesCollection.instance.getCachedSprites("iconFoodSmall"));
			lReward.SetActive(true).transform.Reset();

			PowerUpData lPowerUpData2 = gameData.getPowerUpGroup().getPowerUpById(4);

			// Power up
			lReward = mArtifactRewards.obtain<ArtifactReward>(mArtifactRewards[0].gameObject, mArtifactsRewardGrid);
			lReward.setReward("Power Up", 1, lPowerUpData2.getIcon());
			lReward.SetActive(true).transform.Reset();

			// Shows unlocked artifacts against the number of card slots built, such as 12/20 with
			// four rows of five.
			mTxtAttributesTotal.text = string.Format("{0}/{1}", currentCount, totalArtifactCards);
		}

		private void showArtifactInfo(ArtifactCard pCard) {
			artifactInfoBoard.showInfo(pCard);
		}

		public ArtifactCard getFistArtifactCard() {
			return mArtifactCardList.Count > 0 ? mArtifactCardList[0] : null;
		}

		private void btnAttributesStatic_Pressed() {
			mAttributesStaticPanel.SetActive(true);
		}
	}
}
