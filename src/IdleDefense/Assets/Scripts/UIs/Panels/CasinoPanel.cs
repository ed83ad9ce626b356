/*
 * Runs a prize wheel panel: a spin is paid for by a timed free spin, a stocked spin or 60 gems,
 * then the reward is picked up front and the wheel is tweened so that reward's item lands in
 * place. initialize lays the reward items around the wheel and collects the highlight pieces, and
 * OnEnable sets up the free-spin countdown and gem listener. The spin button and the price box are
 * refreshed from checkFreeSpin, falling back to checkPrice when no spin is available. After the
 * tween, iEShowReward grants the reward, plays a currency effect and unlocks the panel.
 * mIsSpinning, toggled through spinning(), blocks new spins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ralderix;
using UnityEngine.UI;
using System;
using Firebase.Analytics;
using Spine;
using Spine.Unity;

namespace IdleDefense
{
	public class CasinoPanel : BasePanel
	{
		/// <summary>
		/// Number of full turns added to every spin before the final landing offset.
		/// </summary>
		private const float ROUNDS = 5f;
		/// <summary>
		/// Cached one-second wait, reused on each pass of the countdown poll loop.
		/// </summary>
		private WaitForSeconds mDelayUpdate = new WaitForSeconds(1);
		
		[Header("* Reward")]
		[SerializeField] private GameObject mRewardInfo;
		
		[Header(" *Roulette")]
		[SerializeField] private Transform mWheel;
		[SerializeField] private Transform mChecker;
		[SerializeField] private GameObject mItemPrefab;
		[SerializeField] private Transform mItemGroup;
		[SerializeField] private float mWheelRadius;
		[SerializeField] private AnimationCurve mRouletteAnim;
		[SerializeField] private Button mBtnSpin;
		[SerializeField] private Animator mArrowAnimator;
		[SerializeField] private Sprite mHightLightPiece;
		[SerializeField] private Transform pieceRoot;
		[SerializeField] private WheelAnimation wheelAnimation;
		[SerializeField] private Text mTxtSpinQuantity;

		[Serializable]
		public class SpinPiece
		{
			public Image image;
			public Transform center;
			public Sprite defaultSprite;

			public void reset() {
				image.sprite = defaultSprite;
			}

			public void setSprite(Sprite sprite) {
				image.sprite = sprite;
			}
		}
		private List<SpinPiece> spinPieces;

		[Serializable]
		public class WheelAnimation {
			public SkeletonGraphic skeleton;

			[SpineAnimation]
			public string runAnimation;
			[SpineAnimation]
			public string idleAnimation;
			[SpineAnimation]
			public string stopAnimation;

			public void run() {
				skeleton.play(runAnimation, true);
			}

			public void idle() {
				skeleton.play(idleAnimation, true);
			}

			public void stop() {
				skeleton.play(stopAnimation, false, null, trackEntry => {
					idle();
				});
			}
		}

		/// <summary>
		/// Index of the piece nearest the checker on the last highlight pass, or -1 when none was
		/// within range.
		/// </summary>
		int mCurrentPieceIndex = -1;
		List<ItemOnWheel> mItemsOnWheel;
		float mAverageAngle;
		bool mIsSpinning;
		RouletteStaticData mRouletteReward;
		CustomFX mCustomFX;

		[Header("* Check price")]
		[SerializeField] private GameObject mPriceBox;
		[SerializeField] private Text mTxtPrice;
		[SerializeField] private Image mImgButton;
		[SerializeField] private Text mTxtFreeSpinCountdown;
		[SerializeField] private Text mTxtSpin;
		[SerializeField] private Image mImgCurrencyIcon;
		[SerializeField] private GameObject mWaitingBox;
		/// <summary>
		/// Seconds left until the next free spin; created once in OnEnable and written by
		/// checkFreeSpin, which fires onCountdownChanged.
		/// </summary>
		private ObservedValue<int> mFreeSpinCoutdown;
		/// <summary>
		/// True once the free-spin cooldown has reached zero; it also ends the polling loop in
		/// iECustomUpdate.
		/// </summary>
		private bool mIsTimeOut;
		/// <summary>
		/// Spins available right now: the stocked spins, plus one when the free spin is ready.
		/// </summary>
		private int mQuantity;
		private RGame mRGame {
			get {
				return RGame.getInstance();
			}
		}

		void OnDrawGizmos()
        {
			if (mItemsOnWheel == null) return;
            for (int i = 0; i < mItemsOnWheel.Count; i++)
            {
                Gizmos.DrawLine(mWheel.position, mItemsOnWheel[i].transform.position);
                Gizmos.DrawCube(mItemsOnWheel[i].transform.position, new Vector2(0.1f, 0.1f));
            }
        }

		protected override void OnEnable()
        {
			// Does nothing until initialize has run. The countdown must exist before checkFreeSpin
			// is called, because checkFreeSpin writes to it.
			if(!mInitialized) return;
			base.OnEnable();
			if(mFreeSpinCoutdown == null) {
				mFreeSpinCoutdown = new ObservedValue<int>(0);
				mFreeSpinCoutdown.onValueChange += onCountdownChanged;
			}
			// Shows the free-spin look if any spin is available; otherwise it shows the gem price.
			if(!checkFreeSpin()) checkPrice();
			updateCoutdown();
			mRewardInfo.SetActive(false);
			if(mRGame != null) mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
			wheelAnimation.idle();
			mBtnClose.enabled = true;
        }

		void Start() {
			wheelAnimation.idle();
		}

        protected override void OnDisable()
        {
			base.OnDisable();
			if(mCustomFX != null) {
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}
			if(mRGame != null) mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
        }

		private Coroutine mUpdateCoroutine;
		private void updateCoutdown() {
			// Stops any running poll loop first, so that only one loop polls the cooldown at a
			// time.
			if(mUpdateCoroutine != null) StopCoroutine(mUpdateCoroutine);
			mUpdateCoroutine = StartCoroutine(iECustomUpdate());
		}

		IEnumerator iECustomUpdate() {
			// Re-reads the cooldown once a second. The loop ends when the timer runs out, so
			// updateCoutdown must be called again after the free spin is used.
			while(!mIsTimeOut) {
				checkFreeSpin();
				yield return mDelayUpdate;
			}
		}

		public override void initialize()
		{
			base.initialize();
			mType = Type.Panel;
			mBtnSpin.onClick.AddListener(btnSpin_Pressed);

			spinPieces = new List<SpinPiece>();
			
			// Each direct child of pieceRoot is one wheel piece, and the first child of that piece
			// marks its center for the nearest-to-checker test.
			foreach(Transform child in pieceRoot) {
				SpinPiece spinPiece = new SpinPiece();
				spinPiece.image = child.GetComponent<Image>();
				spinPiece.defaultSprite = spinPiece.image.sprite;
				spinPiece.center = child.GetChild(0);
				spinPieces.Add(spinPiece);
			}

			mRewardInfo.SetActive(false);
			GameData gameData = GameData.getInstance();
			List<RouletteStaticData> listRouletteData = gameData.getRoulettesData();
			int totalRewards = listRouletteData.Count;
			// The division is done on integers before it becomes a float, so 8 rewards give 45
			// degrees and 7 give 51. The roulette data must not be empty.
			mAverageAngle = 360/totalRewards;
			
			mItemsOnWheel = new List<ItemOnWheel>();
			
			for (int i = 0; i < totalRewards; i++)
			{
				ItemOnWheel item = Instantiate(mItemPrefab, mWheel).GetComponent<ItemOnWheel>();
				item.gameObject.SetActive(true);
				float angle =  mAverageAngle * i;
				
				// Places item i on a circle of mWheelRadius, counterclockwise from the +x axis.
				// For example, with 4 rewards item 1 sits at 90 degrees, which is (0, radius).
				float x = mWheelRadius * Mathf.Cos(angle * Mathf.Deg2Rad);			
				float y = mWheelRadius * Mathf.Sin(angle * Mathf.Deg2Rad);
				
				item.transform.SetParent(mItemGroup);
				item.transform.localPosition = new Vector2(x, y);
				
				// The -90 turns each item so that its local up axis points outward from the wheel
				// center.
				item.transform.eulerAngles = new Vector3(0, 0, angle - 90);
				item.initialize(angle, listRouletteData[i], i);
				mItemsOnWheel.Add(item);
			}
			// The arrow animation stays frozen until a spin drives its speed.
			mArrowAnimator.speed = 0;
			wheelAnimation.idle();
			mInitialized = true;
		}

		protected override void onDidShow() {
            base.onDidShow();
			showHightLightPiece();
        }

		private void btnSpin_Pressed()
		{
			if(mIsSpinning) return;
			GameData gameData = GameData.getInstance();
			RewardGroup rewardGroup = gameData.getRewardGroup();
			mQuantity = rewardGroup.getSpinQuantity();

			// Payment is tried in order: the timed free spin, which restarts its cooldown and the
			// poll loop, then a stocked spin, then 60 gems. A failed gem payment returns before
			// any state changes.
			if(mIsTimeOut) {
				gameData.cooldownFreeSpin();
				checkFreeSpin();
				updateCoutdown();
				RFirebaseAnalytics.LogEvent("use_casino_spin_free");
			}  else if (mQuantity > 0) {
				rewardGroup.addSpinToStock(-1);
			} else {
				CurrencyGroup currencyGroup = gameData.getCurrencyGroup();
				if(!currencyGroup.payGem(NetBigInteger.create(60))) {
					return;
				}
				RFirebaseAnalytics.LogEvent("buy_casino_spin");
			}
			// Refreshes the button for the remaining spins, then locks closing and spinning until
			// iEShowReward finishes.
			if(!checkFreeSpin()) checkPrice();
			mBtnClose.enabled = false;
			spinning(true);
			
			// The reward is decided here, before the animation starts; spin only rotates the wheel
			// to show it.
			mRouletteReward = LogicGeneral.calRouletteReward();
			spin(mRouletteReward.id);
			gameData.getObjectiveGroup().addAchievementCount(14, 1);
		}

		private void spin(int targetId)
		{
			// The target item's start angle and the current rotation are subtracted so that the
			// final z equals 90 minus startAngle, mod 360. For example, startAngle 45 and currentZ
			// 30 give 1890-45-30=1815, and 30+1815=1845 is 45 degrees. If no item matches, the
			// full 1890 is used.
			float totalAngle = 360 * ROUNDS + 90;
			float currentZ = mWheel.rotation.eulerAngles.z;
			for (int i = 0; i < mItemsOnWheel.Count; i++)
			{
				if(mItemsOnWheel[i].itemId == targetId) {
					totalAngle = totalAngle - mItemsOnWheel[i].startAngle - currentZ;
					break;
				}
			}

			// Mean rotation speed over the 6-second tween, in degrees per second; it is the
			// baseline for the arrow's animation speed.
			float averageSpeed = totalAngle / 6;

			float previousAngle = 0;
			wheelAnimation.run();
			SoundManager.PlayUISFX(SoundsCollection.KEY.casino_spin_slash);
			// Over 6 seconds val goes from 0 to 1, and the curve maps it to the fraction of
			// totalAngle covered so far.
			LeanTween.value(0, 1, 6).setOnUpdate((float val) => {
				showHightLightPiece();
				float ratio = mRouletteAnim.Evaluate(val);
				float deltaAngle = ratio * totalAngle;
				mWheel.transform.eulerAngles = new Vector3(0, 0, currentZ + deltaAngle);
				// Frame speed divided by mean speed, so the arrow flaps at normal rate at average
				// wheel speed and slows as the curve eases out.
				float speed = (deltaAngle - previousAngle) / Time.deltaTime;
				float ratioSpeed = speed / averageSpeed;
				mArrowAnimator.speed = Mathf.Abs(ratioSpeed);
				previousAngle = deltaAngle; 
			}).setOnComplete(() => {
				wheelAnimation.stop();
				showHightLightPiece();
				StartCoroutine(iEShowReward());
			});
		}

		IEnumerator iEShowReward() {
			yield return new WaitForSeconds(1);
			GameData gameData = GameData.getInstance();
			string displayStr = string.Empty;
			// Type 11 pays the offline-gold value of the matching wheel item, found by reference
			// equality with the chosen data. Every other type goes through collectRewards.
			if(mRouletteReward.rewardType != 11) {
				displayStr = LogicGeneral.collectRewards(mRouletteReward.rewardType, mRouletteReward.rewardAmount, mRouletteReward.rewardId, true, null, false);
			} else {
				foreach(ItemOnWheel reward in mItemsOnWheel) {
					if(reward.rewardData == mRouletteReward) {
						GameData.getInstance().getCurrencyGroup().addGold(reward.offlineGold);
						displayStr = LogicGeneral.formatUnit(reward.offlineGold);
						break;
					}
				}
			}
			
			// Types 2 and 11 play the gold effect and type 1 the gem effect. Other types show no
			// reward info.
			switch(mRouletteReward.rewardType) {
				case 2: 
				case 11: 
				{
					mRewardInfo.SetActive(true);
					rewardCurrency(0, displayStr);
				} break;
				case 1:
				{
					mRewardInfo.SetActive(true);
					rewardCurrency(1, displayStr);
				} break;
			}

			
			// Unlocks spinning before the 2.5 second display ends, and refreshes the button for
			// the spins that remain.
			spinning(false);
			if(!checkFreeSpin()) checkPrice();
			
			yield return new WaitForSeconds(2.5f);
			mRewardInfo.SetActive(false);
			if(mCustomFX != null) {
				mCustomFX.stop();
				mCustomFX.enabled = false;
			}
			mBtnClose.enabled = true;
		}

		private void btnBack_Pressed()
		{
			if(mIsSpinning) return;
			gameObject.SetActive(false);
		}

		// ==================================== Event Start ===============================================
		private void onCountdownChanged() {
			// Shows the "Free in" timer only when no stocked spins are left. mQuantity is set by
			// checkFreeSpin before it assigns the countdown value.
			if(mQuantity == 0) {
				mTxtFreeSpinCountdown.SetActive(true);
				mTxtFreeSpinCountdown.text = string.Format("Free in: {0}", Utils.FormatTimeHHMMss(mFreeSpinCoutdown.Value));
			} else  {
				mTxtFreeSpinCountdown.SetActive(false);
			}
		}

		/// <summary>
		/// Keeps the started effect in mCustomFX so that iEShowReward and OnDisable can stop it.
		/// </summary>
		private void rewardCurrency(int currencyType, string pQuantity)
		{
			if (currencyType == 1) //Gem
			{
				mCustomFX = CanvasFX.playGemFX(mWheel.position, pQuantity);
			}
			else if (currencyType == 0) // gold
			{
				mCustomFX = CanvasFX.playGoldFX(mWheel.position, pQuantity);                // reward via FX
			}
		}

		/// <summary>
		/// Resets every piece to its default sprite, then highlights the single piece whose center
		/// is closest to the checker.
		/// </summary>
		void showHightLightPiece() {
			int findIndex = -1;
			// Pieces 100 or more world units from the checker are never highlighted.
			float smallDist = 100f; 
			for(int i = 0; i < spinPieces.Count; i++) {
				spinPieces[i].reset();
				float dist =  Vector2.Distance(spinPieces[i].center.position, mChecker.position);
				if(dist < smallDist) {
					smallDist = dist;
					findIndex = i;
				}
			}
			if(mCurrentPieceIndex != findIndex) {
				mCurrentPieceIndex = findIndex;
            }
			if(findIndex != -1) {
				spinPieces[findIndex].setSprite(mHightLightPiece);
			}				
		}

		/// <summary>
		/// Matches the 60-gem spin cost. If the gem string does not parse as an int, the button
		/// keeps its current state, but the price label is still shown.
		/// </summary>
		private void checkPrice() {
			GameData gameData = GameData.getInstance();
			CurrencyGroup currencyGroup = gameData.getCurrencyGroup();		
			string strGem = currencyGroup.getCurrentGem();
			int intGem;
			if(int.TryParse(strGem, out intGem)) {
				if(intGem >= 60) {
					mImgButton.sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
					mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("6A1370FF");
					mBtnSpin.enabled = true;
				} else {
					mImgButton.sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
					mImgButton.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
					mBtnSpin.enabled = false;
				}
			}		
			
			mTxtFreeSpinCountdown.SetActive(true);
			mTxtPrice.text = 60.ToString();
			mTxtSpin.text = "SPIN ";

			mTxtPrice.SetActive(true);
			mImgCurrencyIcon.SetActive(true);
		}

		/// <summary>
		/// Returns true when at least one spin can be used without paying gems. For example, with 2
		/// stocked spins and the cooldown at 0, the button reads x3.
		/// </summary>
		private bool checkFreeSpin() {
			RewardGroup rewardGroup = GameData.getInstance().getRewardGroup();
			mQuantity = rewardGroup.getSpinQuantity();
			float leftTime = GameData.getInstance().getFreeSpinCooldown();
			// Negative cooldowns are clamped to 0 and then truncated to whole seconds.
			leftTime = leftTime > 0 ? leftTime : 0;
			mFreeSpinCoutdown.Value = (int)leftTime;
			if(mFreeSpinCoutdown.Value == 0) {
				mQuantity ++;
				mIsTimeOut = true;
				mTxtFreeSpinCountdown.SetActive(false);
				mTxtFreeSpinCountdown.text = string.Empty;
			} else {
				mIsTimeOut = false;
			} 

			if(mQuantity > 0) {
				mTxtSpin.text = "FREE NOW";
				mTxtSpinQuantity.SetActive(true);
				mTxtSpinQuantity.text = "x" + mQuantity;				
				mTxtPrice.SetActive(false);
				mImgCurrencyIcon.SetActive(false);
				mImgButton.sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
				mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
				mBtnSpin.enabled = !mIsSpinning;
				return true;
			} else {
				mTxtSpinQuantity.SetActive(false);
				return false;
			}

		}

		/// <summary>
		/// Gem changes can flip the price button between affordable and disabled.
		/// </summary>
		private void onGemChanged(GemChangeEvent e) {
			if(!checkFreeSpin()) checkPrice();
		}

		/// <summary>
		/// While spinning, the price box is swapped for the waiting box and the spin button is
		/// greyed out and disabled. Clearing the flag does not restore the button sprite; the
		/// checkFreeSpin or checkPrice call that follows does that.
		/// </summary>
		private void spinning(bool value) {
			mIsSpinning = value;
			mPriceBox.SetActive(!value);
			mWaitingBox.SetActive(value);
			mBtnSpin.enabled = !value;
			if(value) {
				mImgButton.sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
				mBtnSpin.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
			}
		}
	}
}
