using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class GameScene : MonoBehaviour
    {
        #region INSPECTOR

        /// <summary>
        /// The game manager.
        /// </summary>
        public GameManager gameManager;

        public Image alliesTowerHpProgress;
        public Image enemyTowerHpProgress;
        public WaveStateProgress waveStateProgess;
        public CurrencyView currencyHub;
        public PowerUpTimersHUD powerUpTimersShow;
        public Transform battleView;
        /// <summary>
        /// The tutorial scene.
        /// </summary>
        public TutorialScene tutorialScene;

        public Image bigBossHpProgress;
        public Image bigBossTimeProgress;

        public Transform alliesTowerHpHub;
        public Transform enemiesTowerHpHub;
        public Transform bigBossHpHub;

        [Header("* Buttons")]
        /// <summary>
        /// The buttons that popup shows when pressing on
        /// </summary>
        public Button btnArtifactsPanel;

        public Button btnSettingPanel;
        public Button btnObjectivePanel;
        public Button btnChallengePanel;
        public Button btnStorePanel;
        public Button btnCharactersPanel;

        public Button btnCasino;
        #region Upgrade HUD
        [Header("* Upgrade HUD")]
        public Toggle buttonToggleSpellAllies;

        public Transform upgradeButtonHub;
        public Transform upgradeButtonHubEffect;
        public List<AlliesSlot> mUpgradeAlliesButtons;
        #endregion //Upgrade HUD

        [Header("* Popup")]
        /// <summary>
        /// The game menu scene.
        /// </summary>
        public MenuScene menuScene;

        [Header("* Prefabs")]
        public ButtonSkill skillButtonPrefab;

        public AlliesSlot alliesSlotPrefab;
        public SkillRangeViewer skillRangeView;

        [Header("* Notifications")]
        public GameObject notification;

        public GameObject objectiveNotification;
        #endregion INSPECTOR

        #region METHODS REGION

        private const string METHOD_CHECKING_FREE_SPIN = "checkFreeSpinCasino";

        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        public Image getTowerProgress(GameCharacterType pCharacterType)
        {
            return (pCharacterType == GameCharacterType.ALLIES ? alliesTowerHpProgress : enemyTowerHpProgress);
        }

        public AlliesSlot getNearestHeroCanUpgrade()
        {
            foreach (var hAlliesButton in this.mUpgradeAlliesButtons)
            {
                if (hAlliesButton.isCanUpgrade())
                {
                    return hAlliesButton;
                }
            }
            return null;
        }
        //======================================
        /// <summary>
        /// Use this for initialization
        /// </summary>
        void Start()
        {
#if UNITY_ANDROID
            if (GamePayment.getInstance() == null)
            {
                GamePayment.newInstance();
            }
#endif
            skillRangeView = UIHelper.instantiate(skillRangeView, this.battleView);
            skillRangeView.hideRange();

            this.mUpgradeAlliesButtons = new List<AlliesSlot>();
            for (int hI = 0; hI < 5; hI++)
            {
                AlliesSlot hSlot = UIHelper.instantiate(this.alliesSlotPrefab, this.upgradeButtonHub);
                hSlot.setUp(this.gameManager);
                hSlot.setSkillRangeView(skillRangeView);
                this.mUpgradeAlliesButtons.Add(hSlot);
            }
            createButtonsListener();

            this.mRGame.getEventDispatcher().addListener<GoldChangeEvent>(onGoldChanged);
            this.mRGame.getEventDispatcher().addListener<AchievedNewItemsEvent>(onHasNewWeapons);
            this.mRGame.getEventDispatcher().addListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            this.mRGame.getEventDispatcher().addListener<FinishedMilestoneEvent>(onFinishedMilestone);
            this.mRGame.getEventDispatcher().addListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            this.mRGame.getEventDispatcher().addListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            this.mRGame.getEventDispatcher().addListener<StartTutorialEvent>(onStartTutorial);
            this.mRGame.getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
            this.mRGame.getEventDispatcher().addListener<StageChangeEvent>(onStageChanged);
            this.mRGame.getEventDispatcher().addListener<CollectOfflineGoldEvent>(onCollectOfflineGold);

            this.tutorialScene.init(this);
            this.gameManager.init(this);
            this.menuScene.init();
            this.currencyHub.setUp();
            this.powerUpTimersShow.setUp();

            this.mGameData.getObjectiveGroup().checkClaimableObjective();
            this.mGameData.getObjectiveGroup().checkClaimableMilestone();
            // check new tutorials
            // enable others if needed
            if (!this.mGameData.getTutGroup().isReadyOrComplete(new int[] { (int)TutorialId.Start_Recruitment_Tut, (int)TutorialId.Start_Recruitment_Tut2 }))
            {
                enableButton(btnCharactersPanel, false);
            }

            if (!this.mGameData.getTutGroup().isReadyOrComplete(new int[] { (int)TutorialId.Start_Armory, (int)TutorialId.Start_Armory2 }) && this.mGameData.getGamePlayGroup().getResetTimes() <= 0 && !LogicGeneral.checkReachStage(LogicGeneral.calcStage(399)))
            {
                enableButton(btnArtifactsPanel, false);
                this.mEnableArtifactsPanel = false;
            }
            else
            {
                this.mEnableArtifactsPanel = true;
            }
            enableButton(btnChallengePanel, false);
        }

        private void OnDestroy()
        {
            this.mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(onGoldChanged);
            this.mRGame.getEventDispatcher().removeListener<AchievedNewItemsEvent>(onHasNewWeapons);
            this.mRGame.getEventDispatcher().removeListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            this.mRGame.getEventDispatcher().removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            this.mRGame.getEventDispatcher().removeListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            this.mRGame.getEventDispatcher().removeListener<StartTutorialEvent>(onStartTutorial);
            this.mRGame.getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
            this.mRGame.getEventDispatcher().removeListener<StageChangeEvent>(onStageChanged);
            this.mRGame.getEventDispatcher().removeListener<CollectOfflineGoldEvent>(onCollectOfflineGold);
            this.mGameData.getRewardGroup().onFreeSpinQuantityChanged -= this.onFreeSpinQuantityChanged;
#if UNITY_ANDROID
            GamePayment.onDestroy();
#endif
        }

        private void enableButton(Button pButton, bool pValue)
        {
            CanvasGroup hCanvasGroup = pButton.GetComponent<CanvasGroup>();
            if (hCanvasGroup == null)
            {
                hCanvasGroup = pButton.gameObject.AddComponent<CanvasGroup>();
            }
            if (!pValue)
            {
                hCanvasGroup.alpha = 0.65f;
                hCanvasGroup.interactable = false;
            }
            else
            {
                hCanvasGroup.alpha = 1f;
                hCanvasGroup.interactable = true;
            }
        }
        //======================================
        private void createButtonsListener()
        {
            btnCharactersPanel.onClick.AddListener(this.menuScene.showEquipCharacterScene);
            btnArtifactsPanel.onClick.AddListener(this.menuScene.showArtifactScene);
            btnStorePanel.onClick.AddListener(this.menuScene.showStorePanel);
            btnObjectivePanel.onClick.AddListener(this.menuScene.showObjectivePanel);
            btnSettingPanel.onClick.AddListener(this.menuScene.showSettingPanel);
            btnCasino.onClick.AddListener(this.menuScene.showCasinoPanel);

            this.btnCasino.gameObject.SetActive(false);
            this.Invoke(METHOD_CHECKING_FREE_SPIN, 1f);

            this.buttonToggleSpellAllies.onValueChanged.AddListener((pOn) =>
            {
                this.toggleSpellAlliesView(pOn);
            });
            this.buttonToggleSpellAllies.isOn = true;
        }

        private void toggleSpellAlliesView(bool pShowUpgrade)
        {
            foreach (var hAlliesButton in this.mUpgradeAlliesButtons)
            {
                if (pShowUpgrade)
                {
                    hAlliesButton.switchToUpgradeState();
                }
                else
                {
                    hAlliesButton.switchToSkillState();
                }
            }
        }

        #endregion METHODS REGION

        #region HANDLER REGION
        /// <summary>
        /// Ons the gold changed.
        /// </summary>
        /// <param name="pEvent">P event.</param>
        public void onGoldChanged(GoldChangeEvent pEvent)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<GoldChangeEvent>(onGoldChanged);
            }
            foreach (var hAlliesButton in this.mUpgradeAlliesButtons)
            {
                hAlliesButton.updateButtonState();
            }
        }

        public void onAlliesEquipped(int pSlotIndex, CharacterData pData)
        {
            this.mUpgradeAlliesButtons[pSlotIndex].equipData(pData);
            this.mUpgradeAlliesButtons[pSlotIndex].transform.SetSiblingIndex(pSlotIndex);
            UIHelper.setVisible(this.mUpgradeAlliesButtons[pSlotIndex], pData != null);
        }

        public void updateCurrentWaveWave(int pCurrentStage, float pWaveProgress)
        {
            this.waveStateProgess.onWaveChange(pCurrentStage, pWaveProgress);
        }

        public void onAlliesSpawn(AlliesEquipSlot pSlot, GameCharacterController pAllies)
        {
            this.mUpgradeAlliesButtons[pSlot.getSlotIndex()].equipSkill(pSlot, pAllies);
        }

        public void showHeroNotification(bool show)
        {
            this.notification.SetActive(show);
        }

        private void showObjectiveNotification(bool show)
        {
            // because fabric crashlytics catched undefine menuScene.objectivePanel!
            this.menuScene.objectivePanel.doNothing();

            this.objectiveNotification.SetActive(show);
            if (!show)
            {
                this.menuScene.objectivePanel.disableNotificationTab();
            }
        }

        private void checkFreeSpinCasino()
        {
            float needTimeSpin = GameData.getInstance().getFreeSpinCooldown();

            // and if we don't apply for waiting free spin
            if (needTimeSpin <= 0)
            {
                if (!this.mGameData.getTutGroup().isReadyOrComplete(new int[] { (int)TutorialId.Start_Spin_1, (int)TutorialId.Start_Spin_2 }))
                {
                    this.btnCasino.gameObject.SetActive(false);
                    this.Invoke(METHOD_CHECKING_FREE_SPIN, 5f);
                }
                else
                {
                    this.btnCasino.gameObject.SetActive(true);
                    this.Invoke(METHOD_CHECKING_FREE_SPIN, 5f);
                }
            }
            else
            {
                this.mGameData.getRewardGroup().onFreeSpinQuantityChanged -= this.onFreeSpinQuantityChanged;
                this.mGameData.getRewardGroup().onFreeSpinQuantityChanged += this.onFreeSpinQuantityChanged;
                int totalFreeSpin = this.mGameData.getRewardGroup().getSpinQuantity();
                if (totalFreeSpin > 0)
                {
                    this.btnCasino.gameObject.SetActive(true);
                }
                else
                {
                    this.btnCasino.gameObject.SetActive(false);
                    this.Invoke(METHOD_CHECKING_FREE_SPIN, needTimeSpin);
                }
            }
        }

        private void onFreeSpinQuantityChanged(int pQuantity)
        {
            this.CancelInvoke(METHOD_CHECKING_FREE_SPIN);
            this.checkFreeSpinCasino();
        }

        public void updateInput(float pSecondsElapsed)
        {
            for (int i = 0; i < this.mUpgradeAlliesButtons.Count; i++)
            {
                this.mUpgradeAlliesButtons[i].onManagedUpdate(pSecondsElapsed);
            }
        }
        #endregion HANDLER REGION

        #region G_E_T_T_E_R_S
        /// <summary>
        /// Callback sent when weapons have achieved new items.
        /// </summary>
        /// <param name="e">The event passed in.</param>
        private void onHasNewWeapons(AchievedNewItemsEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<AchievedNewItemsEvent>(onHasNewWeapons);
            }

            this.showHeroNotification(true);
        }

        /// <summary>
        /// Callback show finished objective.
        /// </summary>
        /// <param name="e">The event passed in.</param>
        private void onFinishedObjecitve(FinishedObjectiveEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<FinishedObjectiveEvent>(onFinishedObjecitve);
            }
            if (e.objectiveType != -1)
            {
                this.showObjectiveNotification(true);
            }
            else
            {
                this.showObjectiveNotification(false);
            }
        }

        /// <summary>
        /// Callback show finished milestone.
        /// </summary>
        /// <param name="e">The event passed in.</param>
        private void onFinishedMilestone(FinishedMilestoneEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<FinishedMilestoneEvent>(onFinishedMilestone);
            }

            MenuScene.instance.showMilestonePopup(e.milestoneData);
        }

        /// <summary>
        /// Callback called when the player has CharactersRankedUp.
        /// </summary>
        /// <param name="e">The event passed in.</param>
        private void onCharacterRankedUp(CharacterRankedUpEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<CharacterRankedUpEvent>(onCharacterRankedUp);
            }

            this.showHeroNotification(true);
        }

        /// <summary>
        /// Refreshes the info of the slot holding the given character.
        /// </summary>
        /// <param name="pData">The character data.</param>
        public void refreshCharacterInfo(CharacterData pData)
        {
            foreach (var hAlliesButton in this.mUpgradeAlliesButtons)
            {
                if (hAlliesButton.getCharacterData() == pData)
                {
                    hAlliesButton.updateInfo();
                    break;
                }
            }
        }

        /// <summary>
        /// Callback called when the player unlock a new character
        /// </summary>
        /// <param name="e"></param>
        private void onUnlockedNewCharacter(UnlockNewCharactersEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<UnlockNewCharactersEvent>(onUnlockedNewCharacter);
            }

            // notification
            this.showHeroNotification(true);
            this.mGameData.getObjectiveGroup().checkAchievements((int)AchievementIDs.Total_Unlock_Hero);
        }

        private void onStartTutorial(StartTutorialEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<StartTutorialEvent>(onStartTutorial);
            }
            if ((int)e.tutorialId == (int)TutorialId.Start_Recruitment_Tut
                || (int)e.tutorialId == (int)TutorialId.Start_Recruitment_Tut2)
            {
                this.enableButton(btnCharactersPanel, (int)e.tutorialId == (int)TutorialId.Start_Recruitment_Tut || (int)e.tutorialId == (int)TutorialId.Start_Recruitment_Tut2 ? true : false);
            }
            else if ((int)e.tutorialId == (int)TutorialId.Start_Armory
                || (int)e.tutorialId == (int)TutorialId.Start_Armory2)
            {
                this.enableButton(btnArtifactsPanel, (int)e.tutorialId == (int)TutorialId.Start_Armory || (int)e.tutorialId == (int)TutorialId.Start_Armory2 ? true : false);
            }
        }

        private void onResetToBegin(ResetToBeginEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
            }
            this.showHeroNotification(false);
        }

        private bool mEnableArtifactsPanel = true;
        private void onStageChanged(StageChangeEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<StageChangeEvent>(onStageChanged);
            }

            if (!this.mEnableArtifactsPanel && LogicGeneral.checkReachStage(LogicGeneral.calcStage(399)))
            {
                this.enableButton(btnArtifactsPanel, true);
            }
        }

        private void onCollectOfflineGold(CollectOfflineGoldEvent e)
        {
            if (this == null)
            {
                this.mRGame.getEventDispatcher().removeListener<CollectOfflineGoldEvent>(onCollectOfflineGold);
            }
            GiftsManager.instance.giftGold(e.offlineGold, null, e.bonusWithAds);

            if (e.afterSleep)
            {
                this.mGameData.getGamePlayGroup().onGoldReceivedInBattle();
            }
        }
        #endregion G_E_T_T_E_R_S
    }
}
