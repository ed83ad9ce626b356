/*
 * Popup that adds cards to a CharacterData and animates the progress bar through every rank-up the
 * cards cause. Cards either come from one of two gem-priced buy options or are granted free
 * through rewardCharacter. setInfo has to run first: it stores the character and daily offer slot,
 * redraws the info, prices the options and resets the glow effects. process cancels any running
 * tweens and the previous coroutine, then starts iEProcess. iEProcess writes the cards to the data
 * at once and only then plays the animation rank by rank. Prices come from today's buy count for
 * the offer slot and are recomputed after every purchase.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class PurchaseCharacterPopup : BasePanel
    {
        public void doNothing()
        {
            
        }

        /// <summary>
        /// updateRankInfo uses the singular form when one or fewer cards remain and the plural form
        /// otherwise.
        /// </summary>
        private const string DESCRIPTION_1 = "{0} more card to rank {1}";
        private const string DESCRIPTION_2 = "{0} more cards to rank {1}";

        /// <summary>
        /// Cards given by each buy button; OPTION_2_QUANTITY is also added to the buy count when
        /// option 2 is priced.
        /// </summary>
        private const int OPTION_1_QUANTITY = 1;
        private const int OPTION_2_QUANTITY = 10;

        /// <summary>
        /// Bar border sprites for rarity 0, 1 and 2, picked in setInfo.
        /// </summary>
        [SerializeField] private Sprite normalBarSprite;
        [SerializeField] private Sprite rareBarSprite;
        [SerializeField] private Sprite epicBarSprite;

        [Header("Info")]
        [SerializeField] private GameObject mInfoBox;
        [SerializeField] private Text mTxtName;
        [SerializeField] private Text mTxtBarValue;
        [SerializeField] private Image mImgProcessBorder;
        [SerializeField] private Image mImgProcessValue;
        [SerializeField] private Text mTxtProcessValue;
        [SerializeField] private Image mImgIcon;
        [SerializeField] private Text mTxtDescription;

        [Header("Options")]
        [SerializeField] private Button mBtnOption1;
        [SerializeField] private Text mTxtOption1Price;
        [SerializeField] private Button mBtnOption2;
        [SerializeField] private Text mTxtOption2Price;
        [SerializeField] private Text mTxtOption1;
        [SerializeField] private Text mTxtOption2;

        [Header("FX")]
        [SerializeField] private Image mImgProcessBarBloom;
        [SerializeField] private Image mImgIconBloom;

        /// <summary>
        /// Kept so that a new process call can stop an animation that is still running.
        /// </summary>
        private Coroutine mProcessCoroutine;
        /// <summary>
        /// Set in process and cleared inside iEProcess before its first yield. StartCoroutine runs
        /// that part at once, so the flag is false again by the time process returns.
        /// </summary>
        private bool mIsProcessing;

        private CharacterData mCharacterData;

        //current price info for buying
        private int mOption1Cost;
        private int mOption2Cost;

        /// <summary>
        /// Daily offer slot of the shown card; a negative value means no pricing and no buy count
        /// is recorded.
        /// </summary>
        private int mDailyOfferIndex;

        /// <summary>
        /// Ids of every LeanTween tween started by iEProcess, so that process can cancel them all
        /// before a new run.
        /// </summary>
        private System.Collections.Generic.List<int> mLeanIds
            = new System.Collections.Generic.List<int>();

        public override void initialize()
        {
            base.initialize();

            mType = Type.Popup;

            mBtnOption1.onClick.AddListener(btnOption1_Pressed);
            mBtnOption2.onClick.AddListener(btnOption2_Pressed);

            mTxtOption1.text = string.Format("Buy {0} card", OPTION_1_QUANTITY);
            mTxtOption2.text = string.Format("Buy {0} cards", OPTION_2_QUANTITY);
        }

        /// <summary>
        /// Re-shows the buy buttons that rewardCharacter hides. A rarity outside 0 to 2 keeps the
        /// previous bar colour and border.
        /// </summary>
        internal void setInfo(CharacterData pCharacterData, int pDailyOfferIndex)
        {
            mBtnOption1.gameObject.SetActive(true);
            mBtnOption2.gameObject.SetActive(true);

            mDailyOfferIndex = pDailyOfferIndex;
            this.mCharacterData = pCharacterData;
            updateInfo(mCharacterData);

            if (mDailyOfferIndex >= 0)
            {
                updateCosts(mCharacterData.getRarity());
            }

            switch (mCharacterData.getRarity())
            {
                case 0:
                    mImgProcessValue.color = ralderix.Utils.hexToColor("57D2FFFF");
                    mImgProcessBorder.sprite = normalBarSprite;
                    break;
                case 1:
                    mImgProcessValue.color = ralderix.Utils.hexToColor("E84FFFFF");
                    mImgProcessBorder.sprite = rareBarSprite;
                    break;
                case 2:
                    mImgProcessValue.color = ralderix.Utils.hexToColor("F6C547FF");
                    mImgProcessBorder.sprite = epicBarSprite;
                    break;
            }

            // Alpha zero hides both glow images until a highlight plays; process resets the icon
            // scale the same way before cancelling tweens.
            Color transparentColor = Color.white;
            transparentColor.a = 0.0f;

            mImgIconBloom.color = transparentColor;
            mImgProcessBarBloom.color = transparentColor;
            mImgIcon.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Grants cards without charging gems. Hiding the buttons blocks a purchase meanwhile, and
        /// the auto-hide flag closes the panel 2 s after the animation.
        /// </summary>
        internal void rewardCharacter(int pQuantity)
        {
            mBtnOption1.gameObject.SetActive(false);
            mBtnOption2.gameObject.SetActive(false);

            process(pQuantity, true);
        }

        /// <summary>
        /// payGem returns whether the gems were taken; on failure nothing is bought, played or
        /// logged.
        /// </summary>
        private void btnOption1_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.payGem(ralderix.NetBigInteger.create(mOption1Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(OPTION_1_QUANTITY, false);

                RFirebaseAnalytics.LogEvent("total_gem_spent_to_offer", "total_gem", mOption1Cost);
            }
        }

        private void btnOption2_Pressed()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.payGem(ralderix.NetBigInteger.create(mOption2Cost)))
            {
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_offer_bought);
                process(OPTION_2_QUANTITY, false);

                RFirebaseAnalytics.LogEvent("total_gem_spent_to_offer", "total_gem", mOption2Cost);
            }
        }

        /// <summary>
        /// Shared by purchases and rewards. Stopping the old coroutine mid-animation loses no
        /// cards, because iEProcess has already written them to the data, and the new run redraws
        /// from that data first.
        /// </summary>
        private void process(int pQuantity, bool pAutoHide)
        {
            if (mIsProcessing)
            {
                return;
            }

            mIsProcessing = true;

            // The bar glow starts fully visible, while the icon glow and scale are reset in case
            // an earlier run was cut off.
            mImgProcessBarBloom.color = Color.white;


            Color transparentColor = Color.white;
            transparentColor.a = 0.0f;

            mImgIconBloom.color = transparentColor;
            mImgIcon.transform.localScale = Vector3.one;
            foreach (var item in mLeanIds)
            {
                LeanTween.cancel(item);
            }
            mLeanIds.Clear();
            if (mProcessCoroutine != null)
            {
                this.StopCoroutine(mProcessCoroutine);
            }

            mProcessCoroutine = this.StartCoroutine(iEProcess(pQuantity, pAutoHide));

            // Logged for rewarded cards as well as bought ones.
            RFirebaseAnalytics.LogEvent("buy_hero", new Firebase.Analytics.Parameter[] {
                new Firebase.Analytics.Parameter("hero_rarity", mCharacterData.getRarityName()),
                new Firebase.Analytics.Parameter("hero_name", mCharacterData.getName()) });
        }

        /// <summary>
        /// Animates from the pre-purchase state even though the data is updated first. Example: 3
        /// of 5 collected, 10 cards bought. The loop fills 3→5, ranks up, drains to 0, leaves
        /// quantity = 10 − 2 = 8 and reads the new target (say 10). 8 &lt; 10 ends the loop, and
        /// the tail fills 0→8 of 10.
        /// </summary>
        private IEnumerator iEProcess(int pQuantity, bool pAutoHide)
        {
            updateInfo(mCharacterData);

            // Read before collectCard so the animation starts from the old rank and count.
            int currentRank = mCharacterData.getCurrentRank();
            int currentCollected = (int)mCharacterData.getCardCollected();
            int nextTarget = (int)mCharacterData.getNextTarget();
            // A starting rank of 0 is shown as 1 by formatRank, so the rank label shown after each
            // rank-up is raised by one in that case.
            int offsetRank = currentRank == 0 ? 1 : 0;

            int quantity = pQuantity;

            // The cards are stored before any yield, so the result stands even if the coroutine is
            // stopped or the panel closes.
            mCharacterData.collectCard(quantity);

            DailyOfferData pDailyOfferData = GameData.getInstance().getDailyOfferData();
            if (mDailyOfferIndex >= 0)
            {
                // The buy count also grows for rewarded cards whenever the slot is non-negative.
                pDailyOfferData.addBuyCount(mDailyOfferIndex, quantity);
            }

            // Prices are refreshed now, so a purchase made during the animation already pays the
            // new price.
            updateCosts(mCharacterData.getRarity());

            mIsProcessing = false;

            int leanId;
            System.Action callback;

            while (quantity + currentCollected >= nextTarget)
            {
                bool wait = true;

                // Each iteration has its own captured wait; the spin loop below yields frames
                // until the highlight's callback clears it.
                callback = () =>
                {
                    wait = false;
                };

                leanId = ralderix.FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, callback);
                mLeanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                wait = true;
                // Ignores time scale so the fill still plays when game time is slowed or paused.
                leanId = LeanTween.value(currentCollected, nextTarget, getTimeTween(nextTarget - currentCollected))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate(delegate (float increaseValue)
                    {
                        updateProgress(increaseValue, nextTarget);
                    }).setOnComplete(delegate ()
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                // With collected equal to target this shows 0 remaining for the old rank; after
                // the increment the same call names the following rank.
                updateRankInfo(nextTarget, nextTarget, currentRank);
                ++currentRank;

                CanvasFX.playStarFX(mImgIcon.transform.position);

                leanId = ralderix.FXController.SingleHightLight(mImgIconBloom, 0.5f, null);
                mLeanIds.Add(leanId);
                leanId = ralderix.FXController.Bubble(mImgIcon.transform, 0.25f, null);
                mLeanIds.Add(leanId);
                SoundManager.PlayUISFX(SoundsCollection.KEY.card_rank_up);

                // Unlike the tweens, this pause runs on scaled time.
                yield return new WaitForSeconds(0.25f);

                updateRankInfo(nextTarget, nextTarget, currentRank);

                mTxtBarValue.text = formatRank(currentRank + offsetRank);
                
                wait = true;

                callback = () =>
                {
                    wait = false;
                };

                leanId = ralderix.FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, callback);
                mLeanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                wait = true;

                // Drains the full bar back to 0, timed by the whole target.
                leanId = LeanTween.value(nextTarget, 0, getTimeTween(nextTarget))
                         .setIgnoreTimeScale(true)
                         .setOnUpdate(delegate (float decreaseValue)
                         {
                             updateProgress(decreaseValue, nextTarget);
                         }).setOnComplete(delegate ()
                         {
                             wait = false;
                         }).id;
                mLeanIds.Add(leanId);

                while (wait)
                {
                    yield return null;
                }

                // Removes the cards that were used to fill this rank.
                quantity = quantity - (nextTarget - currentCollected);
                currentCollected = 0;

                // The data already holds the final rank, so the target for the animated rank is
                // looked up by rank number instead of through getNextTarget.
                nextTarget = (int)mCharacterData.getNextTargetOfRank(currentRank);
                updateRankInfo(currentCollected, nextTarget, currentRank);
            }

            // Leftover cards below the next target only partly fill the bar.
            if (quantity > 0)
            {
                bool wait = true;

                callback = () =>
                {
                    wait = false;
                };

                int id = ralderix.FXController.SingleHightLight(mImgProcessBarBloom, 0.7f, callback);
                mLeanIds.Add(id);

                while (wait)
                {
                    yield return null;
                }

                wait = true;

                id = LeanTween.value(currentCollected, currentCollected + quantity, getTimeTween(quantity))
                    .setIgnoreTimeScale(true)
                    .setOnUpdate(delegate (float increaseValue)
                    {
                        updateProgress(increaseValue, nextTarget);
                    }).setOnComplete(delegate ()
                    {
                        wait = false;
                    }).id;
                mLeanIds.Add(id);

                while (wait)
                {
                    yield return null;
                }

                updateRankInfo(currentCollected + quantity, nextTarget, currentRank);
            }

            // Redraws everything from the data once the animation ends.
            updateInfo(mCharacterData);

            if (pAutoHide)
            {
                // Invoked by name, so the override runs and skips hiding while a process is in
                // progress.
                this.Invoke("hidePanel", 2.0f);
            }
        }

        /// <summary>
        /// The tween value is fractional: 3.6 of 5 shows "3/5" with a fill of 0.72.
        /// </summary>
        private void updateProgress(double value, long target)
        {
            mTxtProcessValue.text = string.Format("{0}/{1}", (int)value, target);
            mImgProcessValue.fillAmount = (float)(value / target);
        }

        private void updateInfo(CharacterData pData)
        {
            mImgIcon.sprite = pData.getUnlockedIcon();
            mTxtName.text = pData.getName();

            int currentRank = pData.getCurrentRank();
            long currentCollected = pData.getCardCollected();
            long nextTarget = pData.getNextTarget();

            mTxtBarValue.text = formatRank(currentRank);

            mImgProcessValue.fillAmount = pData.getCollectedProgress();
            mTxtProcessValue.text = string.Format("{0}/{1}", currentCollected, nextTarget);

            updateRankInfo(currentCollected, nextTarget, currentRank);
        }

        /// <summary>
        /// The next rank is 2 when the current rank is 0, and current + 1 otherwise. Example: 4 of
        /// 5 collected at rank 2 gives "1 more card to rank 3".
        /// </summary>
        private void updateRankInfo(long currentCollected, long nextTarget, int currentRank)
        {
            if (nextTarget - currentCollected <= 1)
            {
                mTxtDescription.text = string.Format(
                    DESCRIPTION_1, nextTarget - currentCollected, 
                    formatRank(currentRank == 0 ? 2 : currentRank + 1));

            }
            else
            {
                mTxtDescription.text = string.Format(
                    DESCRIPTION_2, nextTarget - currentCollected,
                    formatRank(currentRank == 0 ? 2 : currentRank + 1));
            }
        }

        /// <summary>
        /// 0.1 s per card, capped at 0.7 s: 3 cards take 0.3 s, and 12 cards take 0.7 s.
        /// </summary>
        private float getTimeTween(long value)
        {
            float timeValue = value * 0.1f;
            if (timeValue > 0.7f)
            {
                return 0.7f;
            }

            return timeValue;
        }

        /// <summary>
        /// Each option is priced from today's buy count for this slot and the count after the
        /// purchase, then the buttons are restyled for affordability.
        /// </summary>
        private void updateCosts(int rarity)
        {
            if (mDailyOfferIndex < 0)
            {
                return;
            }

            DailyOfferData pDailyOfferData = GameData.getInstance().getDailyOfferData();
            int buyCount = pDailyOfferData.getToDayBuyCount(mDailyOfferIndex);

            mOption1Cost = LogicGeneral.calcDailyOfferCosts(rarity, buyCount, /*+1: for current item quantity*/buyCount + 1);
            mOption2Cost = LogicGeneral.calcDailyOfferCosts(rarity, buyCount, /*+10: for current items quantity*/buyCount + OPTION_2_QUANTITY);

            mTxtOption1Price.text = mOption1Cost.ToString();
            mTxtOption2Price.text = mOption2Cost.ToString();

            checkPrice();
        }

        /// <summary>
        /// Gem balance is checked only when prices are recomputed, so spending gems elsewhere does
        /// not restyle the buttons until then.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();

            if (currencyGroup.canPayGem(ralderix.NetBigInteger.create(mOption1Cost)))
            {
                mBtnOption1.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mBtnOption1.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("6A1370FF");

                mBtnOption1.enabled = true;
            }
            else
            {
                mBtnOption1.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnOption1.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");

                mBtnOption1.enabled = false;
            }

            if (currencyGroup.canPayGem(ralderix.NetBigInteger.create(mOption2Cost)))
            {
                mBtnOption2.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mBtnOption2.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("6A1370FF");

                mBtnOption2.enabled = true;
            }
            else
            {
                mBtnOption2.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnOption2.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");

                mBtnOption2.enabled = false;
            }
        }

        /// <summary>
        /// Clamps to at least 1, so rank 0 is shown as "1".
        /// </summary>
        private string formatRank(int rank)
        {
            return ralderix.Utils.formatString("{0}", ralderix.MathUtils.max(1, rank));
        }

        public override void hidePanel()
        {
            if (mIsProcessing)
            {
                return;
            }

            base.hidePanel();
        }
    }
}
