/*
 * Hosts the menu-layer UI as a scene-wide singleton. Each popup or panel is held as a serialized
 * reference and copied under this canvas the first time its property is read. Most panels open
 * through showPanel, which tracks them in mCurrentPanels, raises them to the front and listens for
 * their hide event so the list drops inactive entries. Escape closes the last tracked panel, or
 * asks to quit when none is tracked. Coroutines hold some popups back until no tracked panel,
 * transition or tutorial is running, and queue milestone and item-choice popups so they appear one
 * at a time. init must run before Update does anything; it wires the check-in reward event and the
 * timed like request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
//using Zenrolor.Popups.ChestRewards;
using ralderix;
using UnityEngine.UI;

namespace IdleDefense
{
    [RequireComponent(typeof(Canvas))]
    public class MenuScene : MonoBehaviour
    {
        /// <summary>
        /// Delay in seconds passed to Invoke for the like request popup. It appears 180 s (three
        /// minutes) after init or after a reset event, counted in scaled game time.
        /// </summary>
        private const int LIKE_POPUP_COUNTDOWN = 180;
      
        /// <summary>
        /// Set by the first MenuScene to wake. Later copies destroy their own game object and leave
        /// this unchanged.
        /// </summary>
        private static MenuScene mInstance = null;
        public static MenuScene instance
        {
            get { return mInstance; }
        }

        private GameManager mGameManager
        {
            get { return GameManager.instance; }
        }

        private GameData mGameData
        {
            get { return GameData.getInstance(); }
        }

        /// <summary>
        /// Starts as a reference to a template. The getter below swaps it for a live copy parented
        /// to this canvas, and every later read returns that copy.
        /// </summary>
        [SerializeField]
        private EquipCharacterScene mEquipCharacterScene = null;
        public EquipCharacterScene equipCharacterScene
        {
            get
            {
                // Creation is gated on the component's own isInitialized check. The first read
                // instantiates and initializes a copy, and because the field now holds that copy,
                // later reads skip this block. The other panel properties below follow the same
                // pattern.
                if (!mEquipCharacterScene.isInitialized())
                {
                    mEquipCharacterScene = ralderix.UIHelper.instantiate<EquipCharacterScene>(mEquipCharacterScene, transform, false);
                    // Unlike the other panels, this copy also gets the canvas's world camera and
                    // the game manager; the camera is set before initialize runs.
                    mEquipCharacterScene.renderCamera = GetComponent<Canvas>().worldCamera;
                    mEquipCharacterScene.initialize();
                    mEquipCharacterScene.setGameManager(mGameManager);
                }
                return mEquipCharacterScene;
            }
        }

        [SerializeField]
        private ArtifactScene mArtifactScene = null;
        public ArtifactScene artifactScene
        {
            get
            {
                if (!mArtifactScene.isInitialized())
                {
                    mArtifactScene = ralderix.UIHelper.instantiate<ArtifactScene>(mArtifactScene, transform, false);
                    mArtifactScene.initialize();
                }
                return mArtifactScene;
            }
        }

        [SerializeField]
        private ChestDetailPopup mChestDetailPopup = null;
        public ChestDetailPopup chestDetailPopup
        {
            get
            {
                if (!mChestDetailPopup.isInitialized())
                {
                    mChestDetailPopup = ralderix.UIHelper.instantiate<ChestDetailPopup>(mChestDetailPopup, transform, false);
                    mChestDetailPopup.initialize();
                }
                return mChestDetailPopup;
            }
        }

        [SerializeField]
        private ChestRewardPopup mChestRewardPopup = null;
        public ChestRewardPopup chestRewardPopup
        {
            get
            {
                if (!mChestRewardPopup.isInitialized())
                {
                    mChestRewardPopup = ralderix.UIHelper.instantiate<ChestRewardPopup>(mChestRewardPopup, transform, false);
                    mChestRewardPopup.initialize();
                }
                return mChestRewardPopup;
            }
        }

        /// <summary>
        /// Shown by the item-choice coroutines through UIHelper.setVisible rather than showPanel.
        /// It is therefore never added to mCurrentPanels, and Escape never targets it.
        /// </summary>
        [SerializeField]
        private SelectItemPopup mSelectItemPopup = null;
        public SelectItemPopup selectItemPopup
        {
            get
            {
                if (!mSelectItemPopup.isInitialized())
                {
                    mSelectItemPopup = ralderix.UIHelper.instantiate<SelectItemPopup>(mSelectItemPopup, transform, false);
                    mSelectItemPopup.initialize();
                }
                return mSelectItemPopup;
            }
        }

        [SerializeField]
        private PurchaseArtifactPopup mPurchaseArtifactPopup = null;
        public PurchaseArtifactPopup purchaseArtifactPopup
        {
            get
            {
                if (!mPurchaseArtifactPopup.isInitialized())
                {
                    mPurchaseArtifactPopup = ralderix.UIHelper.instantiate<PurchaseArtifactPopup>(mPurchaseArtifactPopup, transform, false);
                    mPurchaseArtifactPopup.initialize();
                }
                return mPurchaseArtifactPopup;
            }
        }

        [SerializeField]
        private PurchaseCharacterPopup mPurchaseCharacterPopup = null;
        public PurchaseCharacterPopup purchaseCharacterPopup
        {
            get
            {
                if (!mPurchaseCharacterPopup.isInitialized())
                {
                    mPurchaseCharacterPopup = ralderix.UIHelper.instantiate<PurchaseCharacterPopup>(mPurchaseCharacterPopup, transform, false);
                    mPurchaseCharacterPopup.initialize();
                }
                return mPurchaseCharacterPopup;
            }
        }

        [SerializeField]
        private RerollArtifactPopup mRerollArtifactPopup = null;
        public RerollArtifactPopup rerollArtifactPopup
        {
            get
            {
                if (!mRerollArtifactPopup.isInitialized())
                {
                    mRerollArtifactPopup = ralderix.UIHelper.instantiate<RerollArtifactPopup>(mRerollArtifactPopup, transform, false);
                    mRerollArtifactPopup.initialize();
                }
                return mRerollArtifactPopup;
            }
        }

        [SerializeField]
        private CasinoPanel mCasinoPanel = null;
        public CasinoPanel casinoPanel
        {
            get
            {
                if (!mCasinoPanel.isInitialized())
                {
                    mCasinoPanel = ralderix.UIHelper.instantiate<CasinoPanel>(mCasinoPanel, transform, false);
                    mCasinoPanel.initialize();
                }
                return mCasinoPanel;
            }
        }

        /// <summary>
        /// Opened directly by iEShowEquipmentPackResultSceneV2 rather than through showPanel. It is
        /// likewise left out of mCurrentPanels and is not counted by isThereAnyPanelActive.
        /// </summary>
        [SerializeField]
        private NewItemNotificationPanel mNewItemNotiPanel = null;
        public NewItemNotificationPanel newItemNotiPanel
        {
            get
            {
                if (!mNewItemNotiPanel.isInitialized())
                {
                    mNewItemNotiPanel = ralderix.UIHelper.instantiate<NewItemNotificationPanel>(mNewItemNotiPanel, transform, false);
                    mNewItemNotiPanel.initialize();
                }
                return mNewItemNotiPanel;
            }
        }

        [SerializeField]
        private ObjectivePanel mObjectivePanel = null;
        public ObjectivePanel objectivePanel
        {
            get
            {
                if (!mObjectivePanel.isInitialized())
                {
                    mObjectivePanel = ralderix.UIHelper.instantiate<ObjectivePanel>(mObjectivePanel, transform, false);
                    mObjectivePanel.initialize();
                }
                return mObjectivePanel;
            }
        }

        [SerializeField]
        private StorePanel mStorePanel = null;
        public StorePanel storePanel
        {
            get
            {
                if (!mStorePanel.isInitialized())
                {
                    mStorePanel = ralderix.UIHelper.instantiate<StorePanel>(mStorePanel, transform, false);
                    mStorePanel.initialize();
                }
                return mStorePanel;
            }
        }

        [SerializeField]
        private OfflineGoldPopup mOfflineGoldPopup = null;
        public OfflineGoldPopup offlineGoldPopup
        {
            get
            {
                if (!mOfflineGoldPopup.isInitialized())
                {
                    mOfflineGoldPopup = ralderix.UIHelper.instantiate<OfflineGoldPopup>(mOfflineGoldPopup, transform, false);
                    mOfflineGoldPopup.initialize();
                }
                return mOfflineGoldPopup;
            }
        }

        [SerializeField]
        private SettingPanel mSettingPanel = null;
        public SettingPanel settingPanel
        {
            get
            {
                if (!mSettingPanel.isInitialized())
                {
                    mSettingPanel = ralderix.UIHelper.instantiate<SettingPanel>(mSettingPanel, transform, false);
                    mSettingPanel.initialize();
                }
                return mSettingPanel;
            }
        }

        /// <summary>
        /// Opened only by iEShowMilestonePopup, which shows queued milestones one after another.
        /// </summary>
        [SerializeField]
        private MilestonePopup mMilestonePopup = null;
        public MilestonePopup milestonePopup
        {
            get
            {
                if (!mMilestonePopup.isInitialized())
                {
                    mMilestonePopup = ralderix.UIHelper.instantiate<MilestonePopup>(mMilestonePopup, transform, false);
                    mMilestonePopup.initialize();
                }
                return mMilestonePopup;
            }
        }

        [SerializeField]
        private ServerNotificationPopup mServerNotiPopup = null;
        public ServerNotificationPopup serverNotiPopup
        {
            get
            {
                if (!mServerNotiPopup.isInitialized())
                {
                    mServerNotiPopup = ralderix.UIHelper.instantiate<ServerNotificationPopup>(mServerNotiPopup, transform, false);
                    mServerNotiPopup.initialize();
                }
                return mServerNotiPopup;
            }
        }

        [SerializeField]
        private RewardPopup mRewardPopup = null;
        public RewardPopup rewardPopup
        {
            get
            {
                if (!mRewardPopup.isInitialized())
                {
                    mRewardPopup = ralderix.UIHelper.instantiate<RewardPopup>(mRewardPopup, transform, false);
                    mRewardPopup.initialize();
                }
                return mRewardPopup;
            }
        }

        [SerializeField]
        private CourierPopup mCourierPopup = null;
        public CourierPopup courierPopup
        {
            get
            {
                if (!mCourierPopup.isInitialized())
                {
                    mCourierPopup = ralderix.UIHelper.instantiate<CourierPopup>(mCourierPopup, transform, false);
                    mCourierPopup.initialize();
                }
                return mCourierPopup;
            }
        }

        [SerializeField]
        private DailyRewardPanel mDailyRewardPanel = null;
        public DailyRewardPanel dailyRewardPanel
        {
            get
            {
                if (!mDailyRewardPanel.isInitialized())
                {
                    mDailyRewardPanel = ralderix.UIHelper.instantiate<DailyRewardPanel>(mDailyRewardPanel, transform, false);
                    mDailyRewardPanel.initialize();
                }
                return mDailyRewardPanel;
            }
        }

        /// <summary>
        /// Opened by method name through Invoke and CancelInvoke, so renaming showLikeRequestPopup
        /// breaks the timer without any compile error.
        /// </summary>
        [SerializeField]
        private LikeRequestPopup mLikeRequestPopup = null;
        public LikeRequestPopup likeRequestPopup
        {
            get
            {
                if (!mLikeRequestPopup.isInitialized())
                {
                    mLikeRequestPopup = ralderix.UIHelper.instantiate<LikeRequestPopup>(mLikeRequestPopup, transform, false);
                    mLikeRequestPopup.initialize();
                }
                return mLikeRequestPopup;
            }
        }

        /// <summary>
        /// Fallback for Escape when no tracked panel exists. Once shown it is tracked, so the next
        /// Escape closes it.
        /// </summary>
        [SerializeField]
        private QuitGamePopup mQuitGamePopup = null;
        public QuitGamePopup quitGamePopup
        {
            get
            {
                if(!mQuitGamePopup.isInitialized())
                {
                    mQuitGamePopup = ralderix.UIHelper.instantiate<QuitGamePopup>(mQuitGamePopup, transform, false);
                    mQuitGamePopup.initialize();
                }
                return mQuitGamePopup;
            }
        }

        /// <summary>
        /// Panel being closed by iECloseTopPanel. It is non-null only while that coroutine waits
        /// for the panel to finish hiding.
        /// </summary>
        private IPanel mTopPanel;
        private bool mInitialized = false;
        /// <summary>
        /// True while iEShowMilestonePopup is draining mMilestonesData, so any extra start of that
        /// coroutine exits at once.
        /// </summary>
        private bool mProcessingMilestone = false;
        /// <summary>
        /// True while either item-choice coroutine runs. addItemsMustBeChosen starts a new run only
        /// when this is false, and iEShowWaitingItems waits until it clears.
        /// </summary>
        private bool mIsShowingItem = false;
        /// <summary>
        /// Panels opened through showPanel, in the order they were added and without duplicates.
        /// Re-showing a panel that is still listed keeps its position, and the last entry is
        /// treated as the top one on Escape.
        /// </summary>
        private List<IPanel> mCurrentPanels = new List<IPanel>();
        /// <summary>
        /// Milestones waiting for the milestone popup. The head stays queued while it is on screen
        /// and is dequeued only after the popup closes.
        /// </summary>
        private Queue<MilestoneData> mMilestonesData = new Queue<MilestoneData>();
        /// <summary>
        /// Item choices waiting for selectItemPopup. addItemsMustBeChosen rejects duplicates by
        /// comparing the struct field by field.
        /// </summary>
        private Queue<ItemWillShow> mItemsWillShow = new Queue<ItemWillShow>();

        /// <summary>
        /// One pending choice: the character, the item it has now, and the item offered in its
        /// place.
        /// </summary>
        public struct ItemWillShow
        {
            public CharacterData equipCharacter;
            public ItemData currentItem;
            public ItemData newItem;
        }

        /// <summary>
        /// Keeps one instance reachable through MenuScene.instance; a second MenuScene destroys its
        /// whole game object here.
        /// </summary>
        private void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }
            else if (mInstance != this)
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Subscribed here and removed in OnDestroy, so every reset re-arms the like request
            // timer for as long as this scene lives.
            RGame.getInstance().getEventDispatcher().addListener<ResetToBeginEvent>(onResetToBegin);
        }

        private void OnDestroy()
        {
            // Unhooks the handler that init added; removing a handler that was never added has no
            // effect.
            mGameData.getRewardGroup().onHasNewCheckinReward -= onHasNewReward;
            RGame.getInstance().getEventDispatcher().removeListener<ResetToBeginEvent>(onResetToBegin);
        }

        private void Update()
        {
            // Neither sound focus nor Escape handling runs until init has been called.
            if (!mInitialized)
                return;

            // Re-evaluated every frame: UI sound effects while any tracked panel is active, battle
            // sound effects otherwise.
            if(isThereAnyPanelActive())
            {
                SoundManager.getInstance().FocusToUISFX();
            }
            else
            {
                SoundManager.getInstance().FocusToBattleSFX();
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is ignored entirely while a tutorial is in progress.
                if (TutorialManager.getInstance().isProcessing())
                    return;

                if (mCurrentPanels.Count > 0)
                {
                    // Walks backwards so removals don't shift entries still to be visited. Entries
                    // whose panel or game object no longer exists, and panels that are hidden, are
                    // dropped before choosing the top.
                    for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
                    {
                        IPanel panel = mCurrentPanels[i];
                        if (panel == null || panel.gameObject == null)
                        {
                            mCurrentPanels.RemoveAt(i);
                        }
                        else if (!panel.gameObject.activeSelf)
                        {
                            mCurrentPanels.Remove(panel);
                        }
                    }

                    // After pruning, the last remaining entry is the top panel. If every entry was
                    // pruned, this press does nothing and does not open the quit popup.
                    if (mCurrentPanels.Count > 0)
                    {
                        mTopPanel = mCurrentPanels[mCurrentPanels.Count - 1];
                        StartCoroutine(iECloseTopPanel());
                    }
                }
                else
                {
                    // Only when the list was already empty before pruning does Escape open the
                    // quit popup, and only if it is not already showing.
                    if (!quitGamePopup.gameObject.activeSelf)
                    {
                        showPanel(quitGamePopup);
                    }
                }
            }
        }

        public void init()
        {
            // The handler is attached before checkClaimableDailyReward runs, so any event raised
            // during that check is already handled.
            mGameData.getRewardGroup().onHasNewCheckinReward += onHasNewReward;
            mGameData.getRewardGroup().checkClaimableDailyReward();
            int resetTime = GameData.getInstance().getGamePlayGroup().getResetTimes();
            Debug.Log("resetTime:" + resetTime);
            // Scheduled only for players who have reset at least once and have not pressed like.
            // For example, resetTime 0 schedules nothing here, though onResetToBegin can schedule
            // it later.
            if (resetTime > 0 && !GameData.getInstance().getPlayTrackingGroup().pressedLike)
            {
                Invoke("showLikeRequestPopup", LIKE_POPUP_COUNTDOWN);
            }
            // Reading the property forces the purchase character popup to be instantiated and
            // initialized now rather than on first show.
            purchaseCharacterPopup.doNothing();
            // Set last, so Update starts its checks only after the wiring above is done.
            mInitialized = true;
        }

        /// <summary>
        /// Asks the panel to hide, then waits frame by frame until its object is inactive, which
        /// covers hide sequences that take time to deactivate. mTopPanel is cleared only after
        /// that.
        /// </summary>
        private IEnumerator iECloseTopPanel()
        {
            hidePanel(mTopPanel);
            while (mTopPanel != null && mTopPanel.gameObject.activeSelf)
                yield return null;
            mTopPanel = null;
        }

        private void showLikeRequestPopup()
        {
            showPanel(likeRequestPopup);
        }
        #region SHOW_PANELS
        public void showEquipCharacterScene()
        {
            equipCharacterScene.refresh();
            equipCharacterScene.showScene();
            showPanel(equipCharacterScene);
        }

        public void showArtifactScene()
        {
            artifactScene.showScene();
            artifactScene.refresh();
            showPanel(artifactScene);
        }

        public void showStorePanel()
        {
            showPanel(storePanel);
        }

        public void showChestDetailPanel(int pChestType, int pChestCost)
        {
            chestDetailPopup.setInfo(pChestType, pChestCost);
            showPanel(chestDetailPopup);
        }

        /// <summary>
        /// The chest is opened through LogicGeneral.openChest at call time, before the popup shows,
        /// and the result goes to the popup. Each call opens another chest.
        /// </summary>
        public void showChestRewardPanel(int pChestType)
        {
            chestRewardPopup.setInfo(LogicGeneral.openChest(pChestType));
            showPanel(chestRewardPopup);
        }

        public void showCasinoPanel()
        {
            showPanel(casinoPanel);
        }

        public void showOfflineGoldPanel(ralderix.NetBigInteger pValue)
        {
            StartCoroutine(iEShowOfflineGoldPnale(pValue));
        }

        /// <summary>
        /// Waits until no tracked panel is active, no transition is playing and no tutorial is
        /// running; the tutorial check tolerates a missing TutorialManager instance. The value
        /// captured at call time is shown unchanged.
        /// </summary>
        private IEnumerator iEShowOfflineGoldPnale(ralderix.NetBigInteger pValue)
        {
            while (isThereAnyPanelActive() || mGameManager.isPlayingTransition() || 
                (TutorialManager.getInstance() != null && TutorialManager.getInstance().isProcessing()))
            {
                yield return null;
            }
            offlineGoldPopup.setInfo(pValue);
            showPanel(offlineGoldPopup);
        }

        /// <summary>
        /// pDailyOfferIndex defaults to -1 and is passed through as given.
        /// </summary>
        public void showPurchaseCharacterPanel(CharacterData pCharacterData, int pDailyOfferIndex = -1)
        {
            purchaseCharacterPopup.setInfo(pCharacterData, pDailyOfferIndex);
            showPanel(purchaseCharacterPopup);
        }

        public void showPurchaseArtifactPanel(ArtifactData pArtifactData, Vector3 pCardPosition)
        {
            purchaseArtifactPopup.setInfo(pArtifactData, pCardPosition);
            showPanel(purchaseArtifactPopup);
        }

        public void showRerollArtifactPanel(ArtifactData pCurrentArtifact, ArtifactData pNewArtifact, ArtifactCard pArtifactCard)
        {
            rerollArtifactPopup.setInfo(pCurrentArtifact, pNewArtifact, pArtifactCard);
            showPanel(rerollArtifactPopup);
        }

        public void showSettingPanel()
        {
            showPanel(settingPanel);
        }

        /// <summary>
        /// A milestone already queued, including the one on screen, is not added again. The
        /// coroutine is started on every call but exits at once if a run is active.
        /// </summary>
        public void showMilestonePopup(MilestoneData pMilestoneData)
        {
            if (!mMilestonesData.Contains(pMilestoneData))
            {
                mMilestonesData.Enqueue(pMilestoneData);
            }
            StartCoroutine(iEShowMilestonePopup());
        }
       
        /// <summary>
        /// For each head of the queue it plays the milestone sound, shows the popup and waits until
        /// the popup is inactive before dequeuing. It then yields one extra frame before the next
        /// entry.
        /// </summary>
        private IEnumerator iEShowMilestonePopup()
        {
            if (mProcessingMilestone)
                yield break;
            mProcessingMilestone = true;

            while (mMilestonesData.Count > 0)
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.milestone_reach);
                MilestoneData data = mMilestonesData.Peek();
                milestonePopup.setInfo(data);
                showPanel(milestonePopup);
                while (milestonePopup.gameObject.activeSelf)
                {
                    yield return null;
                }
                // Dequeuing only after the popup closes keeps the shown milestone in the queue, so
                // showMilestonePopup's Contains check rejects it while it is visible.
                mMilestonesData.Dequeue();

                yield return null;
            }
            // Cleared only once the queue is empty, so milestones queued during the run are shown
            // by this same loop.
            mProcessingMilestone = false;
        }

        public void showObjectivePanel()
        {
            showPanel(objectivePanel);
        }

        public void showServerNotiPopup(string pMessage)
        {
            serverNotiPopup.setMessage(pMessage);
            showPanel(serverNotiPopup);
        }

        public void showRewardPopup(int pRewardType, int pRewardId, int pRewardAmount)
        {
            rewardPopup.setData(pRewardType, pRewardId, pRewardAmount);
            showPanel(rewardPopup);
        }      

        /// <summary>
        /// With alwayOnTop set, the notification skips waiting for other panels and transitions.
        /// </summary>
        public void showNewItemsNotification(Dictionary<CharacterData, List<ItemData>> droppedItems, bool alwayOnTop, Transform fromEgg)
        {
            StartCoroutine(iEShowEquipmentPackResultSceneV2(droppedItems, alwayOnTop, fromEgg));
        }

        /// <summary>
        /// Each call overwrites all three callbacks, so only the handlers from the latest call are
        /// invoked.
        /// </summary>
        public void showCourierPopup(UnityAction pOnConfirmed, UnityAction pOnWatchingAds, UnityAction pOnIgnoredAds, 
            LogicGeneral.RewardInfoTemp rewardInfo, bool pHasAds)
        {
            courierPopup.setShow(rewardInfo, pHasAds);
            courierPopup.onWatchingAds = pOnWatchingAds;
            courierPopup.onIgnoredAds = pOnIgnoredAds;
            courierPopup.onConfirmed = pOnConfirmed;
            showPanel(courierPopup);
        }

        public void showCheckinRewardPanel()
        {
            StartCoroutine(iEShowCheckinRewardPanel());
        }

        /// <summary>
        /// Does nothing unless LogicGeneral.checkDailyGiftCondition passes. Otherwise it waits out
        /// any tutorial, refreshes the panel in place if it is already open, then shows it, which
        /// also brings it to the front.
        /// </summary>
        private IEnumerator iEShowCheckinRewardPanel()
        {
            if (LogicGeneral.checkDailyGiftCondition())
            {
                while (TutorialManager.getInstance().isProcessing())
                {
                    yield return null;
                }
                if (dailyRewardPanel.gameObject.activeSelf)
                {
                    dailyRewardPanel.manuallyRefesh();
                }
                showPanel(dailyRewardPanel);
            }
        }

        #endregion

        /// <summary>
        /// Returns true as soon as one tracked panel is active; an empty list gives false.
        /// </summary>
        public bool isThereAnyPanelActive()
        {
            for (int i = 0; i < mCurrentPanels.Count; i++)
            {
                if (mCurrentPanels[i].gameObject.activeSelf)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unless alwayOnTop is set, waits for every tracked panel to close and any transition to
        /// finish. It then activates the notification panel, moves it last among siblings and hands
        /// it the dropped items.
        /// </summary>
        private IEnumerator iEShowEquipmentPackResultSceneV2(Dictionary<CharacterData, List<ItemData>> droppedItems, bool alwayOnTop, Transform fromEgg)
        {
            while (!alwayOnTop && (isThereAnyPanelActive() || mGameManager.isPlayingTransition()))
            {
                yield return null;
            }
            newItemNotiPanel.gameObject.SetActive(true);
            newItemNotiPanel.transform.SetSiblingIndex(transform.childCount);
            newItemNotiPanel.show(droppedItems, alwayOnTop, fromEgg);
        }

        /// <summary>
        /// Adds the panel once, activates it and places it last among the canvas's children so it
        /// draws over them.
        /// </summary>
        private void showPanel(IPanel pPanel)
        {
            if (!mCurrentPanels.Contains(pPanel))
                mCurrentPanels.Add(pPanel);
            pPanel.gameObject.SetActive(true);
            pPanel.gameObject.transform.SetSiblingIndex(transform.childCount);
            // Removing the handler before adding it keeps exactly one subscription however often
            // the same panel is shown.
            pPanel.onDidHideEvent -= onPanelDidHide;
            pPanel.onDidHideEvent += onPanelDidHide;
            // Drops tracked panels that are no longer active, walking backwards so removals don't
            // skip entries.
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel panel = mCurrentPanels[i];
                if (!panel.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(panel);
                }
            }
        }

        /// <summary>
        /// Runs on a panel's hide event and repeats the same sweep, so a hidden panel leaves
        /// mCurrentPanels and the Escape stack stays current.
        /// </summary>
        private void onPanelDidHide()
        {
            for (int i = mCurrentPanels.Count - 1; i >= 0; i--)
            {
                IPanel panel = mCurrentPanels[i];
                if (!panel.gameObject.activeSelf)
                {
                    mCurrentPanels.Remove(panel);
                }
            }
        }

        /// <summary>
        /// Uses BasePanel's own hidePanel when the object has one, so subclasses run their hide
        /// logic; any other IPanel is simply deactivated.
        /// </summary>
        private void hidePanel(IPanel pPanel)
        {
            if(pPanel.gameObject.GetComponent<BasePanel>() != null)
            {
                pPanel.gameObject.GetComponent<BasePanel>().hidePanel();
            }
            else
                pPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Deduplicates by comparing all three fields: the same character, current item and new
        /// item passed twice queue one entry. A new run starts only if none is active; a running
        /// loop picks up the new entry.
        /// </summary>
        public void addItemsMustBeChosen(CharacterData pEquipCharacter, ItemData pCurrentItem, ItemData pSelectItem)
        {
            ItemWillShow data = new ItemWillShow() { currentItem = pCurrentItem, equipCharacter = pEquipCharacter, newItem = pSelectItem };
            if (!mItemsWillShow.Contains(data))
            {
                mItemsWillShow.Enqueue(data);
            }
            if (!mIsShowingItem)
            {
                StartCoroutine(iEShowSelectItemScene());
            }
        }

        private IEnumerator iEShowSelectItemScene()
        {
            mIsShowingItem = true;

            while (mItemsWillShow.Count > 0)
            {
                // While the store, equipment or artifact scene is open, the loop waits a frame and
                // checks again, leaving the head queued. Reading equipCharacterScene and
                // artifactScene here creates them if they don't exist yet.
                if (mStorePanel.gameObject.activeSelf || equipCharacterScene.gameObject.activeSelf ||
                    artifactScene.gameObject.activeSelf)
                {
                    yield return null;
                }
                else
                {
                    ItemWillShow data = mItemsWillShow.Peek();

                    // Places the popup last among its parent's children before showing it. The
                    // entry is dequeued only after the popup deactivates.
                    selectItemPopup.transform.SetSiblingIndex(selectItemPopup.transform.parent.childCount);
                    UIHelper.setVisible(selectItemPopup, true);
                    selectItemPopup.setData(data.equipCharacter, data.currentItem, data.newItem);
                    while (selectItemPopup.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    mItemsWillShow.Dequeue();
                }
            }
            mIsShowingItem = false;
        }

        public void showWaitingItems(CharacterData pCharacterData, List<ItemData> pWaitingItems)
        {
            StartCoroutine(iEShowWaitingItems(pCharacterData, pWaitingItems));
        }

        /// <summary>
        /// Waits for any running item-choice sequence to finish. It then takes each waiting item
        /// off the character's waiting list and pairs it with the item equipped in the same slot,
        /// so the items leave the character before any popup is shown.
        /// </summary>
        private IEnumerator iEShowWaitingItems(CharacterData pCharacterData, List<ItemData> pWaitingItems)
        {
            while (mIsShowingItem)
            {
                yield return null;
            }

            // Add để show waiting items
            Queue<ItemWillShow> listWillShow = new Queue<ItemWillShow>();

            for (int i = 0; i < pWaitingItems.Count; i++)
            {
                ItemData newItem = pWaitingItems[i];
                pCharacterData.getWaitingItems().Remove(newItem);
                ItemData currentItem = pCharacterData.getEquippedItemAtSlot(newItem.getItemType());

                ItemWillShow willShow = new ItemWillShow();
                willShow.currentItem = currentItem;
                willShow.newItem = newItem;
                willShow.equipCharacter = pCharacterData;

                listWillShow.Enqueue(willShow);
            }

            // This local queue is shown by the overload below, separately from mItemsWillShow.
            StartCoroutine(iEShowSelectItemScene(listWillShow));
        }

        /// <summary>
        /// Shows the given queue without the store, equipment or artifact checks. Because the flag
        /// is set, entries added to mItemsWillShow meanwhile don't start their own run, so this run
        /// restarts the main loop at the end if any are waiting.
        /// </summary>
        private IEnumerator iEShowSelectItemScene(Queue<ItemWillShow> pItemsWillShow)
        {
            mIsShowingItem = true;

            while (pItemsWillShow.Count > 0)
            {
                ItemWillShow data = pItemsWillShow.Peek();

                selectItemPopup.transform.SetSiblingIndex(selectItemPopup.transform.parent.childCount);
                UIHelper.setVisible(selectItemPopup, true);
                selectItemPopup.setData(data.equipCharacter, data.currentItem, data.newItem);
                while (selectItemPopup.gameObject.activeSelf)
                {
                    yield return null;
                }
                pItemsWillShow.Dequeue();
            }
            mIsShowingItem = false;
            if (mItemsWillShow.Count > 0)
            {
                StartCoroutine(iEShowSelectItemScene());
            }
        }

        /// <summary>
        /// Restarts the like request countdown on each reset unless like was pressed. Cancelling
        /// first leaves at most one pending call.
        /// </summary>
        private void onResetToBegin(ResetToBeginEvent e)
        {
            if (!mGameData.getPlayTrackingGroup().pressedLike)
            {
                CancelInvoke("showLikeRequestPopup");
                Invoke("showLikeRequestPopup", LIKE_POPUP_COUNTDOWN);
            }
        }

        /// <summary>
        /// Forwards the check-in reward event to showCheckinRewardPanel, which applies the daily
        /// gift and tutorial checks.
        /// </summary>
        private void onHasNewReward()
        {
            showCheckinRewardPanel();
        }
    }
}
