/*
 * Shows objectives under three tabs, 1 for daily quests, 2 for milestones and 3 for achievements.
 * The list is rebuilt from a pool of progress rows whose first element, the inactive root row,
 * acts as the template. initialize must run first: it seeds that pool, creates the currency hubs
 * and subscribes to finished-objective events, and OnEnable does nothing until then. While the
 * panel is hidden, a finished objective records its type in notificationTab, and the next enable
 * opens that tab instead of the last one used. After a rebuild, the scroll view is moved one frame
 * later to bring a chosen row into view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ralderix;
namespace IdleDefense
{
    public class ObjectivePanel : BasePanel
    {
        /// <summary>
        /// Kept inactive and used as the template for every row in progressObjs and mClones.
        /// </summary>
        [SerializeField] private ObjectiveProgress progressRootObj = null;
        private List<ObjectiveProgress> progressObjs = new List<ObjectiveProgress>();
        [SerializeField] private ScrollRect mScrollView = null;
        [SerializeField] private RectTransform mContentRect = null;
        [SerializeField] private Transform mGrid = null;

        //start of header
        [Header("* Header")]
        [SerializeField] private Image mImgIcon = null;
        [SerializeField] private Text mTxtTitle = null;
        [SerializeField] private CurrencyHub mGoldHub = null;
        [SerializeField] private CurrencyHub mGemHub = null;
        [SerializeField] private Button mButtonClosePanel = null;
        [SerializeField] private Text mTxtRemainingTime = null;
        //end of header

        //start buttons
        [Header("* Tab")]
        [SerializeField] private TabButton mBtnDailyQuest = null;
        [SerializeField] private TabButton mBtnMilesStone = null;
        [SerializeField] private TabButton mBtnAchievement = null;

        [System.Serializable]
        public class TabButton
        {
            public Image background;
            public Button button;
        }
        [SerializeField] private Sprite mSpriteActiveTab = null;
        [SerializeField] private Color mColorActiveText;
        [SerializeField] private int mHeightActiveTab;

        [SerializeField] private Sprite mSpriteInactiveTab = null;
        [SerializeField] private Color mColorInactiveText;

        [SerializeField] private int mHeightInactiveTab = 0;
        /// <summary>
        /// Takes the objective type from FinishedObjectiveEvent directly as a tab index, so those
        /// types must use the same 1–3 numbering.
        /// </summary>
        public int notificationTab = -1;
        //end buttons

        private RGame rgame
        {
            get { return RGame.getInstance(); }
        }

        protected void Start()
        {
            mBtnDailyQuest.button.onClick.AddListener(() =>
            {
                show(1);
            });
            mBtnMilesStone.button.onClick.AddListener(() =>
            {
                show(2);
            });
            mBtnAchievement.button.onClick.AddListener(() =>
            {
                show(3);
            });

            if (mButtonClosePanel != null)
            {
                mButtonClosePanel.onClick.AddListener(hidePanel);
            }
        }

        private int mLastTabIndex = -1;
        protected override void OnEnable()
        {
            if (!mInitialized)
            {
                return;
            }
            // Called by hand here because the panel skips base.OnEnable; the tab is chosen in
            // priority order: notification, then the last tab, then daily quests.
            onDidShow();
            if (notificationTab != -1)
            {
                show(notificationTab);
            }
            else if (mLastTabIndex != -1)
            {
                show(mLastTabIndex);
            }
            else
            {
                show(1);
            }
            StartCoroutine(iEUpdate());
        }

        private WaitForSeconds mUpdateDelay = new WaitForSeconds(1);
        /// <summary>
        /// Updates the reset countdown once a second; it only ends when the coroutine is stopped.
        /// </summary>
        private IEnumerator iEUpdate()
        {
            TimerTask dailyTimer = GameData.getInstance().getPlayTrackingGroup().getDailyTimerTask();
            while (true)
            {
                mTxtRemainingTime.text = ralderix.Utils.FormatTimeHHMMss(dailyTimer.getRemainSeconds());

                yield return mUpdateDelay;
            }
        }

        private void OnDestroy()
        {
            if (rgame != null)
            {
                // Pairs with the addListener in initialize, so the dispatcher drops this panel's
                // handler when it is destroyed.
                rgame.getEventDispatcher().removeListener<FinishedObjectiveEvent>(onFinishedAnObjective);
            }
        }

        public override void initialize()
        {
            base.initialize();

            mType = Type.Panel;

            mGoldHub.createGold();
            mGemHub.createGem();

            if (rgame != null)
            {
                rgame.getEventDispatcher().addListener<FinishedObjectiveEvent>(onFinishedAnObjective);
            }

            // Runs only while the pool is empty, so calling initialize again adds no second
            // template.
            if (progressObjs.Count == 0)
            {
                progressRootObj.SetActive(false);
                progressObjs.Add(progressRootObj);
            }
        }



        /// <summary>
        /// Records the tab, returns every row to the pool, marks all tabs inactive and then
        /// activates and fills only the chosen one. Any index outside 1–3 leaves every tab inactive
        /// and the list empty.
        /// </summary>
        public void show(int tabIndex)
        {
            mLastTabIndex = tabIndex;
            //need to refesh scroll rect, or there's some bug
            mScrollView.StopMovement();

            GameData data = GameData.getInstance();
            ObjectiveGroup objectiveGroup = data.getObjectiveGroup();

            //free all quest
            progressObjs.free();

            activeTab(mBtnDailyQuest, false);
            activeTab(mBtnMilesStone, false);
            activeTab(mBtnAchievement, false);

            //auto scroll to front unfinished objective
            GameObject frontUnfinish = null;
            GameObject frontAchieved = null;
            int siblingIndex = 0;
            switch (tabIndex)
            {
                case 1:
                    // Daily quests and achievements reset the content to the top, while milestones
                    // keep their current scroll position.
                    mContentRect.SetY(0);
                    activeTab(mBtnDailyQuest, true);

                    DataGroup dailyQuestsData = objectiveGroup.dailyQuestsData;
                    foreach (DailyQuestData questData in dailyQuestsData.getChildDatas())
                    {
                        ObjectiveProgress progess = progressObjs.obtain(progressObjs[0].gameObject, mGrid);
                        progess.setUp(this);
                        progess.show(questData, siblingIndex, 1);
                        progess.SetActive(true);

                        // The first daily quest that has started but is not finished becomes the
                        // row to scroll to.
                        if (frontUnfinish == null && !questData.isFinished() && questData.getCurrentProgress() >= 1)
                        {
                            frontUnfinish = progess.gameObject;
                        }
                        siblingIndex++;
                    }
                    break;

                case 2:
                    activeTab(mBtnMilesStone, true);
                    foreach (MilestoneData milestonesData in objectiveGroup.getMilestones())
                    {
                        ObjectiveProgress progess = progressObjs.obtain(progressObjs[0].gameObject, mGrid);
                        progess.setUp(this);
                        progess.show(milestonesData, siblingIndex, 2);
                        progess.SetActive(true);

                        // Overwritten on every finished milestone, so the last finished one in
                        // list order is kept.
                        if (milestonesData.isFinished())
                        {
                            frontAchieved = progess.gameObject;
                        }
                        siblingIndex++;
                    }
                    break;

                case 3:
                    // Achievement status is refreshed before the rows read it.
                    objectiveGroup.checkAchievements(-1);

                    mContentRect.SetY(0);
                    activeTab(mBtnAchievement, true);

                    DataGroup achievementsData = objectiveGroup.achievementsData;
                    foreach (AchievementData data2 in achievementsData.getChildDatas())
                    {
                        ObjectiveProgress progesses = progressObjs.obtain(progressObjs[0].gameObject, mGrid);
                        progesses.setUp(this);
                        progesses.show(data2, siblingIndex, 3);
                        progesses.SetActive(true);

                        if (frontUnfinish == null && !data2.isFinished() && data2.getCurrentProgress() >= 1)
                        {
                            frontUnfinish = progesses.gameObject;
                        }
                        siblingIndex++;
                    }
                    break;
            }

            // An unfinished row takes priority; milestones only ever set frontAchieved.
            if (frontUnfinish != null)
            {
                StartCoroutine(iEClamp(frontUnfinish));
            }
            else if (frontAchieved != null)
            {
                StartCoroutine(iEClamp(frontAchieved));
            }
        }

        internal void doNothing()
        {
        }

        /// <summary>
        /// Switches the sprite, the height and the label colour of the first Text found in the
        /// tab's children; the width stays unchanged.
        /// </summary>
        private void activeTab(TabButton pTab, bool pValue)
        {
            if (pValue)
            {
                pTab.background.sprite = mSpriteActiveTab;

                RectTransform rectTran = pTab.background.GetComponent<RectTransform>();
                Vector2 sizeDelta = rectTran.sizeDelta;
                rectTran.sizeDelta = new Vector2(sizeDelta.x, mHeightActiveTab);

                pTab.background.GetComponentInChildren<Text>().color = mColorActiveText;
            }
            else
            {
                pTab.background.sprite = mSpriteInactiveTab;
                RectTransform rectTran = pTab.background.GetComponent<RectTransform>();
                Vector2 sizeDelta = rectTran.sizeDelta;
                rectTran.sizeDelta = new Vector2(sizeDelta.x, mHeightInactiveTab);

                pTab.background.GetComponentInChildren<Text>().color = mColorInactiveText;
            }
        }

        /// <summary>
        /// A pool separate from progressObjs, so show() freeing the list rows leaves clones alone.
        /// </summary>
        private List<ObjectiveProgress> mClones = new List<ObjectiveProgress>();
        /// <summary>
        /// Builds a display-only copy of a row under the grid. On first use, a LayoutElement with
        /// ignoreLayout stops the grid from placing it and copies the original's size. Later reuses
        /// skip that step, so the size set the first time is kept. removeEvents runs after show so
        /// the copy does not react to input.
        /// </summary>
        public ObjectiveProgress CloneObj(ObjectiveProgress pOriginal)
        {
            ObjectiveProgress ClonePrgBar = mClones.obtain(progressObjs[0].gameObject, mGrid);
            if (ClonePrgBar.GetComponent<LayoutElement>() == null)
            {
                LayoutElement layout = ClonePrgBar.gameObject.AddComponent<LayoutElement>();
                layout.ignoreLayout = true;

                ClonePrgBar.GetComponent<RectTransform>().sizeDelta = pOriginal.GetComponent<RectTransform>().sizeDelta;
            }
            ClonePrgBar.name = pOriginal.name + "_CLONE";
            ClonePrgBar.transform.Reset();
            ClonePrgBar.SetActive(true);

            ClonePrgBar.setUp(this);
            ClonePrgBar.show(pOriginal.getData(), pOriginal.getIndex(), pOriginal.getType());
            ClonePrgBar.removeEvents();

            return ClonePrgBar;
        }

        internal CurrencyHub getGemHub()
        {
            return mGemHub;
        }
        internal CurrencyHub getGoldHub()
        {
            return mGoldHub;
        }

        internal void disableNotificationTab()
        {
            notificationTab = -1;
        }

        private IEnumerator iEClamp(GameObject pTarget)
        {
            // Waits one frame so the content rect and row positions reflect the rebuilt list.
            yield return null;

            float contentMaxHeight = mContentRect.rect.height;
            float viewPortHeight = mContentRect.parent.GetComponent<RectTransform>().rect.height;

            RectTransform objRecttransform = pTarget.GetComponent<RectTransform>();

            // Content above the viewport is the furthest the content can move. Example: content
            // 1000 high in a viewport of 400 allows at most 600, so a row at anchored y −750 asks
            // for 750 and gets 600.
            float minContentRectPosY = contentMaxHeight - viewPortHeight;

            float targetPos = -objRecttransform.anchoredPosition.y;

            if (targetPos > minContentRectPosY)
            {
                targetPos = minContentRectPosY;
            }
            mContentRect.SetY(targetPos);
            mScrollView.StopMovement();
        }

        private void onFinishedAnObjective(FinishedObjectiveEvent e)
        {
            // `this == null` catches a destroyed panel whose handler is still registered; while
            // the panel is visible, no tab is recorded.
            if (this == null || isActiveAndEnabled)
            {
                return;
            }
            notificationTab = e.objectiveType;
        }
    }
}
