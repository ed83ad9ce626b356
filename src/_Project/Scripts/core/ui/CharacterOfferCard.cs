/*
 * Shows one character offered for gems: its icon, a price that grows with how many times this
 * offer slot was bought today, and an offer button. The button's sprite and outline show whether
 * the current gems cover that price. setData must run before the price means anything, and until
 * then OnEnable skips the affordability check. While enabled, the card follows the data's
 * onInfoChanged to update the price and GemChangeEvent to update affordability. Pressing the
 * button hands the data and the offer index to the menu's purchase panel.
 */
using ralderix;
using UnityEngine;
using UnityEngine.UI;

namespace IdleDefense
{
    public class CharacterOfferCard : MonoBehaviour
    {
        [SerializeField] private Image mImgIcon;
        [SerializeField] private Button mBtnOffer;
        [SerializeField] private Text mTxtCost;

        private CharacterData mData;
        private int mBaseCost;
        private int mBonusCost;
        private int mTotalCost;
        private int mOfferIndex;
        private bool mInitialized;

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }


        private void Start()
        {
            mBtnOffer.onClick.AddListener(btnOffer_Pressed);
        }

        /// <summary>
        /// These subscriptions are mirrored in OnDisable; setData swaps the data hook itself only
        /// while the card is active, so each handler is attached once.
        /// </summary>
        private void OnEnable()
        {
            if (mData != null)
            {
                mData.onInfoChanged += onInfoChanged;
            }

            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
            }

            if (!mInitialized)
            {
                return;
            }

            checkPrice();
        }

        private void OnDisable()
        {
            if (mData != null)
            {
                mData.onInfoChanged -= onInfoChanged;
            }

            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        /// <summary>
        /// Moves the onInfoChanged hook from the old data to the new one only when active; an
        /// inactive card is hooked on its next OnEnable. checkStatus must run before checkPrice
        /// because it computes mTotalCost.
        /// </summary>
        public void setData(CharacterData pData, int pIndex)
        {
            if (mData != null && isActiveAndEnabled)
            {
                mData.onInfoChanged -= onInfoChanged;
            }

            mData = pData;
            if (mData != null && isActiveAndEnabled)
            {
                mData.onInfoChanged += onInfoChanged;
            }

            mOfferIndex = pIndex;
            mImgIcon.sprite = pData.getUnlockedIcon();
            checkStatus();
            checkPrice();

            mInitialized = true;
        }

        private void btnOffer_Pressed()
        {
            MenuScene.instance.showPurchaseCharacterPanel(mData, mOfferIndex);
        }

        private void checkStatus()
        {
            // A negative offer index leaves the previous cost and text in place.
            if (mData == null || mOfferIndex < 0)
            {
                return;
            }

            var gameData = GameData.getInstance();
            DailyOfferData dailyOfferData = gameData.getDailyOfferData();
            int toDayBuyCount = dailyOfferData.getToDayBuyCount(mOfferIndex);
            getCost(mData.getRarity(), toDayBuyCount);
            mTxtCost.text = mTotalCost.ToString();
        }

        /// <summary>
        /// The total is a base price plus a per-purchase step times today's buy count. Example:
        /// rarity 1 bought twice today gives 100 + 10 × 2 = 120. Rarities outside 0 to 2 keep the
        /// base and bonus from the previous call.
        /// </summary>
        private void getCost(int rarity, int count)
        {
            switch (rarity)
            {
                case 0:
                    mBaseCost = 25;
                    mBonusCost = 5 * count;
                    break;
                case 1:
                    mBaseCost = 100;
                    mBonusCost = 10 * count;
                    break;
                case 2:
                    mBaseCost = 200;
                    mBonusCost = 25 * count;
                    break;
            }

            mTotalCost = mBaseCost + mBonusCost;
        }

        /// <summary>
        /// Invoke calls checkStatus by name after 0.1 seconds, so renaming that method breaks this
        /// without a compile error; the button's affordability look is not refreshed here.
        /// </summary>
        private void onInfoChanged()
        {
            Invoke("checkStatus", 0.1f);
        }

        private void onGemChanged(GemChangeEvent e)
        {
            checkPrice();
        }

        /// <summary>
        /// Uses the last computed mTotalCost, which is still 0 before setData runs.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup currencyGroup = GameData.getInstance().getCurrencyGroup();
            if (currencyGroup.canPayGem(NetBigInteger.create(mTotalCost)))
            {
                mBtnOffer.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mBtnOffer.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("6A1370FF");
            }
            else
            {
                mBtnOffer.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnOffer.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }
    }
}
