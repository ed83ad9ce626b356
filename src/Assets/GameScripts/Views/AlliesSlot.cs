/*
 * Drives one ally's card in the party list. It shows the equipped character's level, damage, hp,
 * upgrade cost and milestone bar, spends gold on level-ups, and shows the skill cooldown and
 * manual skill use. equipData supplies the data and refreshes the text; equipSkill then binds the
 * spawned character and hooks its skill-progress callback into updateSkillProgress. The owner must
 * call onManagedUpdate every frame: it runs hold-to-upgrade repeats, mirrors the respawn cooldown,
 * shows the skill range after a long press and fades the progress image. Pointer handlers only set
 * the flags and timers that onManagedUpdate reads, and updateButtonState keeps mEnableUpgrade in
 * step with affordability.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class AlliesSlot : MonoBehaviour
    {
        [Header("Base Info")]
        public Text levelText;
        public Text dmgPerSeconds;
        public Text hp;
        public Image characterImage;
        public RectTransform milestoneProgressHub;
        public RectTransform milestoneProgress;
        public RectTransform selfBorder;
        public RectTransform border;
        public Transform upgradeButton;
        public Transform skillButton;
        public Transform upgradeHub;


        [Header("Upgrade Info")]
        public Text cost;
        public ToggleTransform buttonUpgradeView;

        [Header("Skill Info")]
        public Image skillProgress;
        public RectTransform progressTransform;

        public GameObject notification;

        /// <summary>
        /// Null while no character is bound; every skill path checks it or runs only after a hold
        /// that required it.
        /// </summary>
        private GameCharacterController mCharacter;
        private float mLastFillPercentage;
        private AlliesEquipSlot mAlliesSlot;
        /// <summary>
        /// Set while the equip slot reports a pending respawn, so the first frame after the respawn
        /// can reset the skill fill once.
        /// </summary>
        private bool mUpdateSpawnCoolDown;
        private GameManager mGameManager;
        private CharacterData mData;
        /// <summary>
        /// Hold-to-upgrade state. mTouchSecondsElapsed counts time toward the next repeat and
        /// mTotalHoldSeconds the whole hold, which shortens the repeat interval; both are reset
        /// only in onUpgradePointerDown.
        /// </summary>
        private bool mTouchDown;
        private float mTouchSecondsElapsed;
        private float mTotalHoldSeconds;
        /// <summary>
        /// True only while the next upgrade is affordable (see updateButtonState); gates both the
        /// pointer-down upgrade and the repeat loop.
        /// </summary>
        private bool mEnableUpgrade;
        private float mSkillHoldingSeconds;
        private bool mSkillHolding;
        private SkillRangeViewer mSkillRangeViewer;
        [SerializeField]
        private Image mImgUpgrade;
        [SerializeField]
        private Sprite mSpriteMilestoneUpgradeBtn;
        [SerializeField]
        private Sprite mSpriteUpgradeBtn;
        /// <summary>
        /// Alpha bytes for skillProgress: 150 over a black tint while the fill is above zero, 200
        /// over white once it reaches zero.
        /// </summary>
        private const byte BLACK_OPACITY = 150;
        private const byte WHITE_OPACITY = 200;

        /// <summary>
        /// Repeat interval for held upgrades starts at 0.75 s and falls by 2 s per second held,
        /// clamped at 0.1 s. After 0.2 s held the interval is 0.75 - 0.4 = 0.35 s, and from 0.325 s
        /// on it stays at 0.1 s.
        /// </summary>
        private const float HOLD_INTERVAL_START = 0.75F;
        private const float HOLD_INTERVAL_ACCEL = 2F;
        private const float HOLD_INTERVAL_MIN = 0.1F;

        /// <summary>
        /// Once a hold lasts this long, each repeat buys as many levels as the gold allows.
        /// </summary>
        private const float ALL_IN_SECONDS = 3;

        public AlliesSlot setSkillRangeView(SkillRangeViewer pSkillRangeView)
        {
            mSkillRangeViewer = pSkillRangeView;
            return this;
        }

        public CharacterData getCharacterData()
        {
            return mData;
        }

        public bool isCanUpgrade()
        {
            return mEnableUpgrade;
        }

        /// <summary>
        /// Fade of the image on progressTransform. It starts when the skill fill hits zero and
        /// onManagedUpdate runs it over FADING_SECONDS, from mFromAlpha down to zero.
        /// </summary>
        private bool mFading;
        private float mFadingSecondsElapsed;
        private float mFromAlpha;
        private const float FADING_SECONDS = 0.5F;

        private Image mProgressImage;

        /// <summary>
        /// Caches the Image on progressTransform on first use.
        /// </summary>
        private Image getProgressImage()
        {
            if (mProgressImage == null)
            {
                mProgressImage = progressTransform.GetComponent<Image>();
            }
            return mProgressImage;
        }

        /// <summary>
        /// Must run before any upgrade, since upgrade reads mGameManager for the pooled effect.
        /// Clears the upgrade flag and the badge until updateButtonState sets them again.
        /// </summary>
        public void setUp(GameManager pGameManager)
        {
            mGameManager = pGameManager;
            mEnableUpgrade = false;
            notification.SetActive(false);
        }

        /// <summary>
        /// Null is accepted: the old icon sprite stays, and updateInfo hides the texts, the bar and
        /// the image and disables upgrading.
        /// </summary>
        public void equipData(CharacterData pData)
        {
            mData = pData;

            if (mData != null)
            {
                characterImage.sprite = mData.getIcon();
            }

            updateInfo();
        }

        /// <summary>
        /// Ignored until equipData has given data. A null character hides the whole slot. Otherwise
        /// the skill controller's progress callback is pointed at this slot and the fill starts
        /// full.
        /// </summary>
        public void equipSkill(AlliesEquipSlot pAlliesSlot, GameCharacterController pCharacter)
        {
            if (mData == null)
            {
                return;
            }

            mAlliesSlot = pAlliesSlot;

            var hasCharacter = pCharacter != null;

            UIHelper.setVisible(this, hasCharacter);

            if (hasCharacter)
            {
                mCharacter = pCharacter;
                characterImage.sprite = mData.getIcon();

                var lSkillController = mCharacter.getSkillController();
                if (lSkillController != null)
                {
                    lSkillController.setSkillProgressUpdate(updateSkillProgress);
                }

                updateSkillProgress(1F);
            }
            else
            {
                mCharacter = null;
            }
        }

        /// <summary>
        /// Writes the skill fill only when it differs from the last value. Above zero the bar is
        /// tinted black at alpha 150. At zero it turns white at alpha 200, is drawn full, and the
        /// fade of the progress image restarts from that image's current alpha.
        /// </summary>
        private void updateSkillProgress(float pFillPercentage)
        {
            if (mLastFillPercentage != pFillPercentage)
            {
                mLastFillPercentage = pFillPercentage;
                skillProgress.fillAmount = mLastFillPercentage;

                var lOpacity = mLastFillPercentage > 0 ? BLACK_OPACITY : WHITE_OPACITY;
                if (skillProgress.color.a != lOpacity)
                {
                    byte lColor = (byte)(mLastFillPercentage > 0 ? 0 : 255);
                    skillProgress.color = new Color32(lColor, lColor, lColor, lOpacity);

                    if (lOpacity == WHITE_OPACITY)
                    {
                        skillProgress.fillAmount = 1F;
                        mFading = true;
                        mFromAlpha = getProgressImage().color.a;
                        mFadingSecondsElapsed = 0F;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame driver; pSecondsElapsed is the frame delta.
        /// </summary>
        public void onManagedUpdate(float pSecondsElapsed)
        {
            #region hold-upgrade

            if (mEnableUpgrade)
            {
                // With auto-upgrade on, repeats run without a touch. Because mTotalHoldSeconds is
                // only reset on pointer down it keeps growing, so after 3 s every frame buys all
                // affordable levels.
                if (mTouchDown || GameProperties.getInstance().isAutoUpgrade())
                {
                    mTotalHoldSeconds += pSecondsElapsed;

                    var lInterval = HOLD_INTERVAL_START - (HOLD_INTERVAL_ACCEL * mTotalHoldSeconds);

                    if (lInterval < HOLD_INTERVAL_MIN)
                    {
                        lInterval = HOLD_INTERVAL_MIN;
                    }

                    mTouchSecondsElapsed += pSecondsElapsed;

                    var lAllIn = mTotalHoldSeconds >= ALL_IN_SECONDS;

                    // Subtracting rather than zeroing carries leftover time into the next repeat.
                    // From ALL_IN_SECONDS on, the upgrade fires every frame regardless of the
                    // interval.
                    if (mTouchSecondsElapsed > lInterval || lAllIn)
                    {
                        mTouchSecondsElapsed -= lInterval;
                        upgrade(lAllIn);
                    }
                }
            }

            #endregion hold-upgrade

            // While the ally waits to respawn, the skill bar shows the remaining cooldown
            // (progress 0.25 gives fill 0.75) next to the black-and-white icon. On the first frame
            // afterwards the fill is set back to full once.
            if (mAlliesSlot != null && mAlliesSlot.needSpawn())
            {
                updateSkillProgress(1F - mAlliesSlot.getCooldownProgress());
                mUpdateSpawnCoolDown = true;
                characterImage.sprite = mData.GetBWIcon();
            }
            else if (mUpdateSpawnCoolDown)
            {
                mUpdateSpawnCoolDown = false;
                updateSkillProgress(1F);
            }

            #region skillrange

            if (mSkillHolding)
            {
                mSkillHoldingSeconds += pSecondsElapsed;

                // The range preview appears only after the skill button has been held 0.5 s. It is
                // then refreshed every frame until pointer up or exit.
                if (mSkillHoldingSeconds >= 0.5F)
                {
                    if (mSkillRangeViewer)
                    {
                        var skillController = mCharacter.getSkillController();
                        if (skillController)
                        {
                            mSkillRangeViewer.showRange(skillController.getActiveSkill());
                        }
                    }
                }
            }

            #endregion skillrange

            #region skill

            if (mFading)
            {
                mFadingSecondsElapsed += pSecondsElapsed;

                // Linear fade: with mFromAlpha 0.8, after 0.25 s progress is 0.5 and alpha is 0.4.
                // At progress 1 the fade stops at alpha 0.
                var progress = mFadingSecondsElapsed / FADING_SECONDS;
                if (progress >= 1F)
                {
                    progress = 1F;
                    mFading = false;
                }

                var image = getProgressImage();
                var color = image.color;

                image.color = new Color(color.r, color.g, color.b, mFromAlpha + (progress * (0 - mFromAlpha)));
            }

            #endregion skill
        }

        /// <summary>
        /// Buys one level, or with pAllIn as many as the gold covers, then saves, refreshes the
        /// card and plays the effects. Nothing changes if payGold fails.
        /// </summary>
        private void upgrade(bool pAllIn)
        {
            if (mData != null)
            {
                var lLevel = mData.getLevel() + 1;

                var lCost = mData.getUpgradeCost();

                var lCurrency = GameData.getInstance().getCurrencyGroup();

                // Sums successive level costs until the running total can't be paid, keeping the
                // last payable total in lCost. Example: from level 5 with getUpgradeCost a and
                // calcUpgradeCost(6) b, gold covers a+b but not a+b+calcUpgradeCost(7). The loop
                // then exits with lLevel 8, the decrement gives 7, and lCost is a+b.
                if (pAllIn)
                {
                    var lNewCost = lCost;
                    while (lCurrency.canPayGold(lNewCost))
                    {
                        lLevel++;
                        lCost = lNewCost;
                        lNewCost = lNewCost.Add(mData.calcUpgradeCost(lLevel - 1));
                    }
                    // Undoes the increment made before the failed check. If even the first cost
                    // was unaffordable, this brings lLevel back to the current level.
                    lLevel--;
                }

                if (lCurrency.payGold(lCost))
                {
                    GameData.getInstance().getObjectiveGroup().addDailyQuestCount(1, 1);

                    SoundManager.PlayUISFX(SoundsCollection.KEY.upgrade);

                    mData.setLevel(lLevel);
                    mData.save();
                    updateInfo();

                    var lPoolsManager = mGameManager.getPoolsManager();
                    // The pooled effect is placed at the slot's local position and returned to the
                    // pool after 1.5 s.
                    var lTransform = lPoolsManager.spawnUpgradeEffect();
                    lTransform.localPosition = transform.localPosition;
                    lTransform.GetComponent<ParticleSystem>().Play();
                    lPoolsManager.freeTransform(lTransform, 1.5F);

                    #region tutorial

                    // Buying a level while the hero-upgrade tutorial is in its trigger step ends
                    // that tutorial.
                    var lTutorialManager = TutorialManager.getInstance();

                    if (lTutorialManager != null)
                    {
                        var lTutUpgradeHero = lTutorialManager.getTutorial<TutUpgradeHero>();

                        if (lTutUpgradeHero != null)
                        {
                            if (lTutUpgradeHero.getCurrentState() == TutStep.State.TRIGGER)
                            {
                                lTutUpgradeHero.deactivate();
                            }
                        }
                    }

                    #endregion tutorial
                }
            }
        }

        /// <summary>
        /// Refreshes all card text from mData. It also re-checks affordability through
        /// updateButtonState, which overrides the mEnableUpgrade value set here.
        /// </summary>
        public void updateInfo()
        {
            var lHaveData = mData != null;

            levelText.gameObject.SetActive(lHaveData);
            cost.gameObject.SetActive(lHaveData);
            dmgPerSeconds.gameObject.SetActive(lHaveData);
            milestoneProgress.gameObject.SetActive(lHaveData);
            characterImage.gameObject.SetActive(lHaveData);

            mEnableUpgrade = lHaveData;

            if (lHaveData)
            {
                var level = mData.getLevel();
                UIHelper.setText(levelText, Utils.formatString("{0}", level));
                UIHelper.setText(cost, LogicGeneral.formatUnit(mData.getUpgradeCost().ToString()));

                UIHelper.setText(dmgPerSeconds, LogicGeneral.formatUnit(mData.getBiggestAttackData().getDamage(false).ToString()));
                UIHelper.setText(hp, LogicGeneral.formatUnit(mData.getHp().ToString()));

                // The milestone bar fills in steps of ten levels. Level 23 gives 3/10, so the bar
                // is 0.3 of the hub width; levels 20 and 30 show it empty.
                float lMilestoneProgress = (level % 10) * 1f / 10f;
                var lOldSize = milestoneProgress.sizeDelta;
                milestoneProgress.sizeDelta = new Vector2(((float)lMilestoneProgress) * milestoneProgressHub.sizeDelta.x, lOldSize.y);
            }

            updateButtonState();

            if (mData != null)
            {
                // The level just before a multiple of ten (29, whose next level is 30) gets the
                // milestone button sprite and a different bar color.
                if (((mData.getLevel() + 1) % 10) == 0)
                {
                    mImgUpgrade.sprite = mSpriteMilestoneUpgradeBtn;
                    milestoneProgress.GetComponent<Image>().color = Utils.hexToColor("FC6320FF");
                }
                else
                {
                    mImgUpgrade.sprite = mSpriteUpgradeBtn;
                    milestoneProgress.GetComponent<Image>().color = Utils.hexToColor("7BD13AFF");
                }
            }
        }

        /// <summary>
        /// Turns the button off first, so a null mData leaves upgrading disabled. The badge shows
        /// only when an upgrade is affordable and the upgrade panel is hidden.
        /// </summary>
        public void updateButtonState()
        {
            mEnableUpgrade = false;

            buttonUpgradeView.onValueChanged(false);

            if (mData != null)
            {
                var lHaveMoney = GameData.getInstance().getCurrencyGroup().canPayGold(mData.getUpgradeCost());

                mEnableUpgrade = lHaveMoney;

                buttonUpgradeView.onValueChanged(lHaveMoney);
            }

            notification.SetActive(mEnableUpgrade && !upgradeHub.gameObject.activeSelf);
        }

        /// <summary>
        /// Starts a skill hold only for a character that canBeTarget; any range preview is hidden
        /// either way.
        /// </summary>
        public void onSkillPointerDown()
        {
            if (mCharacter != null && mCharacter.canBeTarget())
            {
                mSkillHolding = true;
                mSkillHoldingSeconds = 0F;
            }

            mSkillRangeViewer.hideRange();
        }

        /// <summary>
        /// The skill fires on release only if the hold started and onSkillPointerExit didn't cancel
        /// it.
        /// </summary>
        public void onSkillPointerUp()
        {
            if (mSkillHolding)
            {
                mSkillHolding = false;
                mSkillRangeViewer.hideRange();

                doSkill();
            }
        }

        public void onSkillPointerExit()
        {
            mSkillHolding = false;
            mSkillRangeViewer.hideRange();
        }

        /// <summary>
        /// Buys one level at once, then resets both timers so the repeat cadence counts from this
        /// press.
        /// </summary>
        public void onUpgradePointerDown()
        {
            if (mEnableUpgrade)
            {
                mTouchDown = true;
                upgrade(false);
                mTouchSecondsElapsed = 0F;
                mTotalHoldSeconds = 0F;
            }
        }

        public void onUpgradePointerUp()
        {
            mTouchDown = false;
        }

        /// <summary>
        /// Manual skill use. Only a successful cast advances the active-skill tutorial, and only
        /// while that tutorial waits in its trigger step.
        /// </summary>
        private void doSkill()
        {
            if (mCharacter != null)
            {
                var lDoSkill = mCharacter.doSkillManual();

                #region tutorial

                if (lDoSkill)
                {
                    var lTutorialManager = TutorialManager.getInstance();

                    if (lTutorialManager != null)
                    {
                        var lTutActiveSkill = lTutorialManager.getTutorial<TutActiveSkill>();

                        if (lTutActiveSkill != null)
                        {
                            if (lTutActiveSkill.getCurrentState() == TutStep.State.TRIGGER)
                            {
                                lTutActiveSkill.onSkillActive();
                            }
                        }
                    }
                }

                #endregion tutorial
            }
        }

        /// <summary>
        /// Collapsed card: border height 208 with the upgrade panel hidden, so the badge shows
        /// plain affordability.
        /// </summary>
        public void switchToSkillState()
        {
            UIHelper.setVisible(skillButton, true);
            UIHelper.setVisible(upgradeButton, false);

            var _border = border.sizeDelta;
            border.sizeDelta = new Vector2(_border.x, 208f);
            selfBorder.sizeDelta = new Vector2(_border.x, 208f);

            UIHelper.setVisible(upgradeHub, false);
            notification.SetActive(mEnableUpgrade);
        }

        /// <summary>
        /// Expanded card: border height 340 with the upgrade panel shown, so the badge is hidden.
        /// </summary>
        public void switchToUpgradeState()
        {
            UIHelper.setVisible(skillButton, true);
            UIHelper.setVisible(upgradeButton, true);
            var _border = border.sizeDelta;
            border.sizeDelta = new Vector2(_border.x, 340f);
            selfBorder.sizeDelta = new Vector2(_border.x, 340f);

            UIHelper.setVisible(upgradeHub, true);
            notification.SetActive(false);
        }
    }
}
