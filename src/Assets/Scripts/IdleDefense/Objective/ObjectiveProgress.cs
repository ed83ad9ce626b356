/*
 * Draws one row of an objective list from an ObjectiveData: title, description, reward icon or
 * currency amount, progress bar, claim button and a row icon. The row redraws whenever the data
 * raises onProgressChanged. The owning panel calls setUp once to wire the claim button, then show
 * with the data, the row index and the list type; show moves the progress subscription from any
 * earlier data to the new one. Pressing claim plays an effect toward the panel's gem or gold hub,
 * may slide a clone of the row out, and then calls claim on the data.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class ObjectiveProgress : MonoBehaviour
    {
        [Header("* Interact")]
        [SerializeField]
        private Image mImgBackground;
        [SerializeField]
        private Color mDarkColor;
        [SerializeField]
        private Color mLightColor;

        [Header("* Info")]
        [SerializeField]
        private Image mIcon;
        [SerializeField]
        private Text mTxtTitle;
        [SerializeField]
        private Text mTxtDescription;
        [SerializeField]
        private Image mImgRewardCurrency;
        [SerializeField]
        private Text mTxtRewardCurrency;
        [SerializeField]
        private Image mImgRewardIcon;
        [SerializeField]
        private Button mBtnClaim;
        [SerializeField]
        private Text mTxtRewardDes;
        [SerializeField]
        private Animator mAnimatorButton;

        [Header("* Process")]
        [SerializeField]
        private Image mNonProcessBar;
        [SerializeField]
        private Image mProcessBar;
        [SerializeField]
        private Text mTxtCompleted;
        [SerializeField]
        private Image mImgProgressValue;
        [SerializeField]
        private Text mTxtProgress;

        /// <summary>
        /// The objective currently drawn; it is null until the first show call, which is why the
        /// unsubscribe paths check it.
        /// </summary>
        private ObjectiveData mObjectiveData;
        /// <summary>
        /// List type chosen by the panel: 1, 2 and 3 select the daily-quest, milestone and
        /// achievement row icons, type 2 never shows a claim button, and the claim analytics event
        /// depends on it.
        /// </summary>
        private int mType;
        /// <summary>
        /// Row position in the list; its parity picks the background colour.
        /// </summary>
        private int mIndex;
        /// <summary>
        /// Owning panel, which supplies the gem and gold hubs and clones rows for the claim slide.
        /// </summary>
        private ObjectivePanel mObjectivePanel;

        private void Start()
        {
        }

        /// <summary>
        /// Unsubscribing stops a hidden row from redrawing on progress changes; only show adds the
        /// subscription back.
        /// </summary>
        private void OnDisable()
        {
            if (mObjectiveData != null)
            {
                mObjectiveData.onProgressChanged -= onProgressChanged;
            }
        }

        internal void setUp(ObjectivePanel pObjectivePanel)
        {
            mObjectivePanel = pObjectivePanel;
            // Clearing listeners first keeps repeated setUp calls from registering
            // btnClaim_Pressed more than once.
            mBtnClaim.onClick.RemoveAllListeners();
            mBtnClaim.onClick.AddListener(btnClaim_Pressed);
        }

        internal void show(ObjectiveData pObjecitveData, int pIndex, int pType)
        {
            // Detaching from the previous data keeps a reused row from redrawing when an objective
            // it no longer shows changes.
            if (mObjectiveData != null)
            {
                mObjectiveData.onProgressChanged -= onProgressChanged;
            }
            mObjectiveData = pObjecitveData;
            mIndex = pIndex;
            mType = pType;
            // pObjecitveData must be non-null, since this subscription and updateInfo dereference
            // it.
            mObjectiveData.onProgressChanged += onProgressChanged;
            updateInfo();
        }

        internal int getIndex()
        {
            return mIndex;
        }

        internal ObjectiveData getData()
        {
            return mObjectiveData;
        }

        internal int getType()
        {
            return mType;
        }

        internal void removeEvents()
        {
            if (mObjectiveData != null)
            {
                mObjectiveData.onProgressChanged -= onProgressChanged;
            }
            mBtnClaim.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Rebuilds every visual from the current data, so it runs both on show and on each
        /// progress change.
        /// </summary>
        private void updateInfo()
        {
            // Even indexes get the dark colour and odd ones the light colour, e.g. rows 0, 1, 2
            // come out dark, light, dark.
            if (mIndex % 2 == 0)
            {
                mImgBackground.color = mDarkColor;
            }
            else
            {
                mImgBackground.color = mLightColor;
            }
            //default
            mTxtRewardCurrency.transform.parent.gameObject.SetActive(false);
            // Both reward displays start hidden and each reward case switches on only the one it
            // uses; reward types missing from the switch below show neither.
            mImgRewardIcon.gameObject.SetActive(false);
            mTxtRewardDes.SetActive(false);

            int rewardId = mObjectiveData.rewardId;
            int amount = mObjectiveData.getRewardAmount();
            int rewardType = mObjectiveData.rewardType;
            GameData gameData = GameData.getInstance();
            AlliesGroup alliesGroup = gameData.getAlliesGroup();

            bool isFinished = mObjectiveData.isFinished();
            int target = mObjectiveData.getCurrentTarget();

            // Types 1, 2 and 9 show an amount next to a currency sprite, gold shortened with a
            // unit suffix by formatUnit; the other listed types show only a reward icon.
            switch (rewardType)
            {
                case 1:
                    mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                    mTxtRewardCurrency.text = amount.ToString();
                    mImgRewardCurrency.sprite = SpritesCollection.instance.getCachedSprites("iconGem");
                    mTxtRewardCurrency.color = Utils.hexToColor("E880FFFF");
                    break;
                case 2:
                    mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                    mTxtRewardCurrency.text = LogicGeneral.formatUnit(amount.ToString(), 3);
                    mImgRewardCurrency.sprite = SpritesCollection.instance.getCachedSprites("iconGold");
                    mTxtRewardCurrency.color = Utils.hexToColor("FFB800FF");
                    break;
                case 9:
                    mTxtRewardCurrency.transform.parent.gameObject.SetActive(true);
                    mTxtRewardCurrency.text = amount.ToString();
                    mImgRewardCurrency.sprite = SpritesCollection.instance.getCachedSprites("iconFood");
                    mTxtRewardCurrency.color = Utils.hexToColor("67E8FBFF");
                    break;
                case 10:
                    mImgRewardIcon.gameObject.SetActive(true);

                    // Chest sprite is picked by rewardId 0, 1 or 2; any other id falls back to the
                    // wooden chest.
                    if (rewardId == 0)
                    {
                        setRewardIcon("iconChestWooden");
                    }
                    else if (rewardId == 1)
                    {
                        setRewardIcon("iconChestSilver");
                    }
                    else if (rewardId == 2)
                    {
                        setRewardIcon("iconChestGolden");
                    }
                    else
                    {
                        setRewardIcon("iconChestWooden");
                    }
                    break;
                case 3:
                    mImgRewardIcon.gameObject.SetActive(true);
                    // A rewardId of -1 skips the item lookup and uses the generic reward_item
                    // sprite; an id with no ItemAtt leaves the icon's previous sprite in place.
                    if (rewardId == -1)
                    {
                        setRewardIcon("reward_item");
                        break;
                    }
                    ItemAtt itemAtt = gameData.getItemAtt(rewardId);
                    if (itemAtt != null)
                    {
                        mImgRewardIcon.sprite = itemAtt.getIcon();
                    }
                    break;
                case 4:
                case 5:
                case 6:
                case 7:
                case 16:
                    mImgRewardIcon.gameObject.SetActive(true);
                    // With rewardId -1, types 4, 5 and 6 get card sprites, while 7 and 16 get the
                    // square32 placeholder and a log line.
                    if (rewardId == -1)
                    {
                        if (rewardType == 4)
                        {
                            setRewardIcon("reward_normal_card");
                            break;
                        }
                        if (rewardType == 5)
                        {
                            setRewardIcon("reward_rare_card");
                            break;
                        }
                        if (rewardType == 6)
                        {
                            setRewardIcon("reward_epic_card");
                            break;
                        }
                        setRewardIcon("square32");
                        Debug.Log("this type does not have icon yet!");
                        break;
                    }
                    CharacterData characterData = alliesGroup.getCharacterById(rewardId);
                    if (characterData != null)
                    {
                        // Only an unfinished type-16 reward shows the black-and-white icon;
                        // finished ones and the other types show the unlocked icon.
                        if (isFinished)
                        {
                            mImgRewardIcon.sprite = characterData.getUnlockedIcon();
                        }
                        else if (rewardType == 16)
                        {
                            mImgRewardIcon.sprite = characterData.GetBWIcon();
                        }
                        else
                        {
                            mImgRewardIcon.sprite = characterData.getUnlockedIcon();
                        }
                    }                    
                    break;
                case 12:
                    mImgRewardIcon.gameObject.SetActive(true);
                    if (rewardId == -1)
                    {
                        setRewardIcon("BgLock");
                        Debug.Log("this type does not have icon yet!");
                        break;
                    }
                    CharacterData characterData1 = alliesGroup.getCharacterById(rewardId);
                    if (characterData1 != null)
                    {
                        // For type 12 the icons run the other way: finished shows the
                        // black-and-white icon, unfinished the inactive icon.
                        if (isFinished)
                        {
                            mImgRewardIcon.sprite = characterData1.GetBWIcon();
                        }
                        else
                        {
                            mImgRewardIcon.sprite = characterData1.getInactiveIcon();
                        }
                    }
                    break;
                case 8:
                    mImgRewardIcon.SetActive(true);
                    if (rewardId == -1)
                    {
                        setRewardIcon("square32");
                        Debug.Log("this type does not have icon yet!");
                        break;
                    }
                    PowerUpGroup powerUpGroup = gameData.getPowerUpGroup();
                    PowerUpData powerUpData = powerUpGroup.getPowerUpById(rewardId);
                    mImgRewardIcon.sprite = powerUpData.getIcon();
                    break;
                case 13:
                    mImgRewardIcon.SetActive(true);
                    // Type 13 always uses the lucky-spin sprite, whatever the rewardId.
                    setRewardIcon("iconLuckySpin");
                    break;
            }
            mTxtDescription.text = mObjectiveData.getDescription();
            mTxtTitle.text = mObjectiveData.getName();
            // These defaults matter when shouldDisplay is false: the fill stays 0, so the row icon
            // below falls to its not-reached variant.
            mImgProgressValue.fillAmount = 0;
            mTxtCompleted.SetActive(false);
            mBtnClaim.SetActive(true);

            // Objectives that should not display progress show the plain bar and a disabled claim
            // button.
            if (!mObjectiveData.shouldDisplay())
            {
                mProcessBar.SetActive(false);
                mNonProcessBar.SetActive(true);
                enableButton(false);
            }
            else
            {
                mProcessBar.SetActive(true);
                mNonProcessBar.SetActive(false);
                mTxtProgress.text = mObjectiveData.getCurrentProgressText();
                mImgProgressValue.fillAmount = mObjectiveData.getCurrentProgress();
                mImgProgressValue.transform.parent.gameObject.SetActive(true);
                // Claim is enabled only when the bar is full and the objective is not finished,
                // e.g. fill 1 with isFinished false enables it, while a finished objective hides
                // the button and the bar and shows the completed label instead.
                if (mImgProgressValue.fillAmount >= 1 && !mObjectiveData.isFinished())
                {
                    enableButton(true);
                }
                else
                {
                    enableButton(false);
                }
                if (mObjectiveData.isFinished())
                {
                    mImgProgressValue.transform.parent.gameObject.SetActive(false);
                    mTxtCompleted.SetActive(true);
                    mBtnClaim.SetActive(false);
                }
            }
            string iconName = string.Empty;
            // Row icon depends on list type and a full bar; for achievements the target picks the
            // sprite, e.g. target 3 gives iconAchievement3 when full and iconAchievement2 at fill
            // 0.5.
            switch (mType)
            {
                case 3:
                    if (mImgProgressValue.fillAmount >= 1)
                    {
                        iconName = string.Format("iconAchievement{0}", target);
                    }
                    else
                    {
                        iconName = string.Format("iconAchievement{0}", target - 1);
                    }
                    break;
                case 1:
                    if (mImgProgressValue.fillAmount >= 1)
                    {
                        iconName = "iconDailyquest1";
                    }
                    else
                    {
                        iconName = "iconDailyquest0";
                    }

                    break;
                case 2:
                    if (mImgProgressValue.fillAmount >= 1)
                    {
                        iconName = "iconMilestone1";
                    }
                    else
                    {
                        iconName = "iconMilestone0";
                    }
                    break;
            }
            setIcon(iconName);
        }

        /// <summary>
        /// Switches the claim button between its active and disabled looks: sprite, outline colour
        /// and animator.
        /// </summary>
        private void enableButton(bool pValue)
        {
            // List type 2 hides the claim button whatever pValue is.
            if (mType == 2)
            {
                mBtnClaim.SetActive(false);
                return;
            }
            // Acting only on a change keeps the frequent updateInfo calls from rebinding the
            // animator and reloading sprites on every progress tick.
            if (this.mBtnClaim.enabled != pValue)
            {
                this.mBtnClaim.enabled = pValue;

                if (pValue)
                {
                    mAnimatorButton.enabled = true;
                    mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenSquare");
                    mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
                }
                else
                {
                    // Rebind resets the animator to its default state before disabling it, so the
                    // button does not stay in a mid-animation pose.
                    mAnimatorButton.Rebind();
                    mAnimatorButton.enabled = false;                   
                    mBtnClaim.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenSquareDisable");
                    mBtnClaim.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
                }
            }

        }

        private void setIcon(string pIconName)
        {
            mIcon.sprite = SpritesCollection.instance.getCachedSprites(pIconName);

        }

        private void setRewardIcon(string pIconName)
        {
            mImgRewardIcon.sprite = SpritesCollection.instance.getCachedSprites(pIconName);
        }

        private void onProgressChanged()
        {
            updateInfo();
        }

        /// <summary>
        /// Plays the reward effect first and only then calls claim on the data, as the existing
        /// comment below notes.
        /// </summary>
        private void btnClaim_Pressed()
        {
            int rewardType = mObjectiveData.rewardType;
            switch (rewardType)
            {
                case 1:
                    var fxGem = CanvasFX.playGemMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    // The flight delay grows with distance at 0.08 s per unit, e.g. a distance of
                    // 5 gives 0.4 s, so the hub holds its counter update for 0.7 s until the
                    // particles arrive; the movement callback sets the hold back to 0.
                    float gemDelay = Vector2.Distance(fxGem.container.transform.position, mObjectivePanel.getGemHub().transform.position) * 0.08f;
                    mObjectivePanel.getGemHub().setDelayUpdate(0.3f + gemDelay);
                    StartCoroutine(fxGem.iEmoveEmitsSeparately(mObjectivePanel.getGemHub().transform, 0.3f, gemDelay, LeanTweenType.easeInCirc));
                    fxGem.onFinishedMovement = () =>
                    {
                        fxGem.clear();
                        fxGem.stop();
                        mObjectivePanel.getGemHub().setDelayUpdate(0);
                    };
                    // Gem claims are logged per list type with the rewardAmount field, not the
                    // getRewardAmount value shown in the row.
                    switch (mType)
                    {
                        case 2:
                            RFirebaseAnalytics.LogEvent("total_gem_from_milestones", "total_gem", mObjectiveData.rewardAmount);
                            break;
                        case 3:
                            RFirebaseAnalytics.LogEvent("total_gem_from_achievements", "total_gem", mObjectiveData.rewardAmount);
                            break;
                        case 1:
                            RFirebaseAnalytics.LogEvent("total_gem_from_daily_quests", "total_gem", mObjectiveData.rewardAmount);
                            break;
                    }
                    break;
                case 2:
                    var fxGold = CanvasFX.playGoldMinimalFX(mTxtRewardCurrency.transform.parent.position);

                    float goldDelay = Vector2.Distance(fxGold.container.transform.position, mObjectivePanel.getGemHub().transform.position) * 0.08f;
                    mObjectivePanel.getGoldHub().setDelayUpdate(0.3f + goldDelay);
                    StartCoroutine(fxGold.iEmoveEmitsSeparately(mObjectivePanel.getGoldHub().transform, 0.3f, goldDelay, LeanTweenType.easeInCirc));
                    fxGold.onFinishedMovement = () =>
                    {
                        fxGold.clear();
                        fxGold.stop();
                        mObjectivePanel.getGoldHub().setDelayUpdate(0);
                    };

                    break;
                case 9:
                    // Type 9 plays a rune effect and all other non-currency types a star effect,
                    // both from the currency text's parent position.
                    CanvasFX.playRuneMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    break;
                default:
                    CanvasFX.playStarMinimalFX(mTxtRewardCurrency.transform.parent.position);
                    break;
            }

            // The slide-out runs only when another target follows.
            if (mObjectiveData.hasNextTarget())
            {
                PlayClaimFX();
            }

            //show reward first, then processate reward.
            mObjectiveData.claim();
            // Claim sound plays after the data has been claimed.
            SoundManager.getInstance().onRewardClaimed();
        }

        /// <summary>
        /// Slides a clone of the row one row width to the right while the row itself is moved one
        /// width left and slides back into place, both over 1 s after 0.25 s; e.g. width 600 at x 0
        /// moves the clone 0 to 600 and the row -600 to 0. The clone is deactivated when done.
        /// </summary>
        private void PlayClaimFX()
        {
            var rect = this.GetComponent<RectTransform>();
            float width = (rect.sizeDelta.x);
            var clone = mObjectivePanel.CloneObj(this);
            clone.transform.position = this.transform.position;
            var cloneRect = clone.GetComponent<RectTransform>();
            LeanTween.value(cloneRect.anchoredPosition.x, cloneRect.anchoredPosition.x + width, 1f)
                .setDelay(0.25f)
                .setEase(LeanTweenType.easeInOutCubic)
                .setOnUpdate(delegate (float val)
                {
                    cloneRect.SetX(val);
                })
                .setOnComplete(delegate ()
                {
                    clone.SetActive(false);
                });

            // The row is shifted before the tween reads anchoredPosition, so the tween starts from
            // the shifted x and ends at the original x.
            rect.SetX(rect.anchoredPosition.x - width);
            LeanTween.value(rect.anchoredPosition.x, rect.anchoredPosition.x + width, 1f)
                .setDelay(0.25f)
                .setEase(LeanTweenType.easeInOutCubic)
                .setOnUpdate(delegate (float val)
                {
                    rect.SetX(val);
                });
        }
    }
}
