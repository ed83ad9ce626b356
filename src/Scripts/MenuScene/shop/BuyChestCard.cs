/*
 * Drives one shop card per chest type: 0 is wooden (100 gems, plus a free chest on a timer), 1 is
 * silver (250) and 2 is golden (1000). setData must run before the card is enabled, because
 * OnEnable returns early otherwise. OnEnable creates the timer, refreshes the text and picks a
 * style: "Open" when chests are owned or the free timer has run out, and otherwise a price style
 * based on gem affordability. For the wooden type it also starts a once-per-second countdown, and
 * it listens for gem changes. Pressing the button opens the chest detail panel and waits for one
 * OpenedChestEvent to restyle the card.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ralderix;

namespace IdleDefense
{
	public class BuyChestCard : MonoBehaviour
	{
        [SerializeField] private Text mTxtQuantity;
        [SerializeField] private Text mTxtChestName;
        [SerializeField] private Image mImgCurrency;
        [SerializeField] private Text mTxtGemCost;
        [SerializeField] private Text mTxtChestStatus;
        [SerializeField] private Image mImgChestIcon;
        [SerializeField] private Button mBtnBuy;
        [SerializeField] private Animator mAnimatorButton;

        private int mChestType;
        /// <summary>
        /// Holds the remaining free-chest seconds as an int. While the card is enabled,
        /// onValueChange writes it into the status text as a formatted time.
        /// </summary>
        private ObservedValue<int> mTimer;
        private bool mIsTimeOut;
        private int mGemCost;
        private bool mInitialized;

        private RGame mRGame { get { return ralderix.RGame.getInstance(); } }

        /// <summary>
        /// One WaitForSeconds is reused by the countdown loop instead of creating a new one each
        /// second.
        /// </summary>
        private WaitForSeconds mDelayUpudate = new WaitForSeconds(1f);

        public void setData(int pRewardSetType)
        {
            mChestType = pRewardSetType;
            mInitialized = true;
        }

        public int getType()
        {
            return mChestType;
        }

        public Button getButton()
        {
            return mBtnBuy;
        }

        private void Start()
        {
            mBtnBuy.onClick.AddListener(btnOpenChest_Pressed);
        }

        /// <summary>
        /// This runs on both pause and resume, so the free timer is rechecked after time passes
        /// outside the app.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (mTimer != null)
            {
                checkAvailableToOpen();
            }
        }

        private void OnEnable()
        {
            if (!mInitialized)
            {
                return;
            }
            // The timer is created once and kept across disable/enable cycles.
            if (mTimer == null)
            {
                mTimer = new ObservedValue<int>(0);
            }
            // Subscribed on each enable and removed in OnDisable, so the handler is attached while
            // the card is active.
            mTimer.onValueChange += onValueChange;

            updateInfo();
            // A true result means the card already shows the "Open" style, so price styling is
            // only applied otherwise.
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }

            // The countdown loop runs only for the wooden chest.
            if (mChestType == 0)
            {
                StartCoroutine(iECustomUpdate());
            }

            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(this.onGemChanged);
            }
        }

        private void OnDisable()
        {
            if (mTimer != null)
            {
                mTimer.onValueChange -= onValueChange;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(this.onGemChanged);
            }
        }

        private IEnumerator iECustomUpdate()
        {
            yield return null;
            while (true)
            {
                // After the timer expires, mIsTimeOut stays true and the loop stops writing until
                // updateInfo or checkAvailableToOpen resets it.
                if (mChestType == 0 && !mIsTimeOut)
                {
                    float remainingSeconds = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                    // The value is truncated, so 59.7 seconds shows as 59.
                    mTimer.Value = (int)remainingSeconds;
                    if (remainingSeconds <= 0)
                    {
                        mIsTimeOut = true;
                        mTxtGemCost.text = "Open";
                        mTxtChestStatus.text = "Free Now";
                        mAnimatorButton.enabled = true;
                    }
                }
                yield return mDelayUpudate;
            }
        }

        private void onValueChange()
        {
            mTxtChestStatus.text = ralderix.Utils.FormatTimeHHMMss(mTimer.Value);
        }

        private bool checkAvailableToOpen()
        {
            RewardGroup r = GameData.getInstance().getRewardGroup();

            if (mChestType == 0)
            {
                int freeChestWoodCount = r.getChestQuantity(mChestType);
                float remainingSeconds = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                mTimer.Value = (int)remainingSeconds;
                // This is the default cost text. It is replaced by "Open" below when a free chest
                // is available.
                mTxtGemCost.text = 100.ToString();
                mTxtChestStatus.gameObject.SetActive(true);
                if (remainingSeconds <= 0)
                {
                    // An expired timer counts as one extra free chest: 2 stored chests plus an
                    // expired timer show "x3".
                    freeChestWoodCount++;
                    mIsTimeOut = true;
                    mAnimatorButton.enabled = true;
                }
                else
                {
                    // Rebind resets the animator's bound values before it is turned off while the
                    // timer is still counting.
                    mAnimatorButton.Rebind();
                    mAnimatorButton.enabled = false;
                    mIsTimeOut = false;
                }

                if (freeChestWoodCount > 0)
                {
                    mTxtQuantity.enabled = true;
                    mTxtGemCost.text = "Open";
                    mTxtChestStatus.text = "Free Now";
                    mTxtQuantity.text = "x" + freeChestWoodCount;
                }
                else
                {
                    mTxtQuantity.enabled = false;
                }
            }
            // This applies to every type. Owned chests or an expired timer give the green "Open"
            // style with the currency icon hidden; the false case is styled by the caller's
            // checkPrice.
            if (r.getChestQuantity(mChestType) > 0 || mIsTimeOut)
            {
                mTxtGemCost.text = "Open";
                mImgCurrency.SetActive(false);
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("10581DFF");
            }
            return (r.getChestQuantity(mChestType) > 0 || mIsTimeOut);
        }

        private void btnOpenChest_Pressed()
        {
            if (mRGame != null)
            {
                // The listener is removed again in onOpenedChest when the event arrives.
                mRGame.getEventDispatcher().addListener<OpenedChestEvent>(this.onOpenedChest);
            }
            // An expired wooden free chest opens at a cost of 0; every other press passes the
            // card's gem cost.
            if (mChestType == 0 && mIsTimeOut)
            {
                MenuScene.instance.showChestDetailPanel(mChestType, 0);
            }
            else
            {
                MenuScene.instance.showChestDetailPanel(mChestType, mGemCost);
            }
        }

        private void onGemChanged(GemChangeEvent e)
        {
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }
        }

        private void onOpenedChest(OpenedChestEvent e)
        {
            if (mRGame != null)
            {
                // Unsubscribing first means one press handles a single opened-chest event.
                mRGame.getEventDispatcher().removeListener<OpenedChestEvent>(this.onOpenedChest);
            }
            if (!checkAvailableToOpen())
            {
                checkPrice();
            }
            // This runs after the styling and rewrites the name, cost and quantity texts. It also
            // resets and recomputes mIsTimeOut.
            updateInfo();
        }

        private void updateInfo()
        {
            // Only the wooden branch can set the flag back to true.
            mIsTimeOut = false;
            if (mChestType == 2)
            {
                mGemCost = 1000;
                mImgChestIcon.sprite = SpritesCollection.instance.getCachedSprites("iconChestGolden");
                mTxtChestName.text = "Golden";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.gameObject.SetActive(false);
            }
            else if (mChestType == 1)
            {
                mGemCost = 250;
                mImgChestIcon.sprite = SpritesCollection.instance.getCachedSprites("iconChestSilver");
                mTxtChestName.text = "Silver";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.gameObject.SetActive(false);
            }
            else if (mChestType == 0)
            {
                mGemCost = 100;
                float remainingSeconds = GameData.getInstance().getRewardGroup().getFreechestRemainingSeconds();
                mTimer.Value = (int)remainingSeconds;
                mImgChestIcon.sprite = SpritesCollection.instance.getCachedSprites("iconChestWooden");
                mTxtChestName.text = "Wooden";
                mTxtGemCost.text = mGemCost.ToString();
                mTxtChestStatus.gameObject.SetActive(true);
                mIsTimeOut = false;
                if (remainingSeconds <= 0)
                {
                    mIsTimeOut = true;
                    mTxtGemCost.text = "Open";
                    mTxtChestStatus.text = "Free Now";
                }
            }
            RewardGroup r = GameData.getInstance().getRewardGroup();
            int q = r.getChestQuantity(mChestType);
            // With chests owned, the quantity shows "x" plus the count and the button reads
            // "Open". Otherwise the quantity text stays enabled but is emptied.
            if (q > 0)
            {
                mTxtQuantity.enabled = true;
                mTxtGemCost.text = "Open";
                mTxtQuantity.text = "x" + q;
            }
            else
            {
                mTxtQuantity.enabled = true;
                mTxtQuantity.text = string.Empty;
            }
        }

        private void checkPrice()
        {
            CurrencyGroup rCurrencyGroup = GameData.getInstance().getCurrencyGroup();
            // Only the look changes here: a purple style when affordable, and a disabled sprite
            // with a grey outline when not. The button's enabled flag is left as it is.
            if (rCurrencyGroup.canPayGem(ralderix.NetBigInteger.create(mGemCost)))
            {
                // The currency icon is shown in both branches because checkAvailableToOpen may
                // have hidden it.
                mImgCurrency.SetActive(true);
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("6A1370FF");
            }
            else
            {
                mImgCurrency.SetActive(true);
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = ralderix.Utils.hexToColor("363636FF");
            }
        }
	}
}
