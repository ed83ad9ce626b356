/*
 * Builds the store's cards once and keeps the hero offers in step with the daily offer data
 * through UpdateDailyOffersEvent. initialize creates three chest cards and one card per power-up.
 * It splits the shop items into equipment packs (reward type item) and other shop cards,
 * subscribes to the event, asks GameData to check the offers, then calls base.initialize. Each
 * later enable asks for the offers again while fewer than three offer cards exist. If
 * setTargetStore chose a section, the enable also scrolls to it one frame later.
 */
namespace IdleDefense
{
    using System.Collections;
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;
    using UnityEngine.UI;

    // The live store (MenuScene.storePanel): daily hero offers, chests, power-ups, equipment packs and in-app items.
    public class StorePanel : BasePanel
    {
        /// <summary>
        /// mContent is the scroll view's content; iEScrollToTargetStore moves it directly.
        /// </summary>
        [SerializeField] private ScrollRect mScrollView = null;
        [SerializeField] private RectTransform mContent = null;
        // The sections setTargetStore scrolls to: 0 offers, 1 chests, 2 power-ups, 3 equipment packs, 4 gems, 5 silo.
        [SerializeField] private RectTransform[] mStores = null;

        /// <summary>
        /// Offer cards are created here on every UpdateDailyOffersEvent; the other lists are filled
        /// once in initialize.
        /// </summary>
        [SerializeField] private Transform mDailyOfferList = null;
        [SerializeField] private Transform mChestList = null;
        [SerializeField] private Transform mPowerUpList = null;
        [SerializeField] private Transform mEquipmentPackList = null;
        [SerializeField] private Transform mShopItemList = null;

        [Header("* Prefabs")]
        [SerializeField] private CharacterOfferCard mCharacterCardPrefab = null;
        [SerializeField] private BuyChestCard mBuyChestCardPrefab = null;
        [SerializeField] private BuyPowerUpCard mBuyPowerUpCardPrefab = null;
        [SerializeField] private BuyEquipmentPack mBuyEquipmentPackPrefab = null;
        [SerializeField] private ShopItemCard mShopItemCardPrefab = null;

        public CustomParticleFX customFX;

        /// <summary>
        /// Chest and power-up cards are kept for getWoodenChest and getReadyPowerUp; shop and
        /// equipment cards are not kept.
        /// </summary>
        private List<BuyChestCard> mChestCards = new List<BuyChestCard>();
        private List<BuyPowerUpCard> mPowerUpCards = new List<BuyPowerUpCard>();
        /// <summary>
        /// Offer cards are passed to free() and obtain() on each offer update, not destroyed.
        /// </summary>
        private List<CharacterOfferCard> mOffers = new List<CharacterOfferCard>();
        /// <summary>
        /// -1 means no section is pending; any other value is consumed by the next OnEnable.
        /// </summary>
        private int mTargetStore = -1;

        public override void initialize()
        {
            GameData data = GameData.getInstance();

            // Three chest cards, set up with indexes 0 to 2.
            for (int i = 0; i < 3; i++)
            {
                BuyChestCard buyChestCard = UIHelper.instantiate<BuyChestCard>(mBuyChestCardPrefab, mChestList);
                buyChestCard.setData(i);
                mChestCards.Add(buyChestCard);
            }

            PowerUpGroup powerUpGroup = data.getPowerUpGroup();
            for (int i = 0; i < powerUpGroup.getTotalPowerUp(); i++)
            {
                BuyPowerUpCard buyPowerUpCard = UIHelper.instantiate<BuyPowerUpCard>(mBuyPowerUpCardPrefab, mPowerUpList);
                buyPowerUpCard.setData(powerUpGroup.getPowerUpByIndex(i), this, i);
                mPowerUpCards.Add(buyPowerUpCard);
            }

            List<ShopItemData> shopItems = data.getShopItemsGroup().getShopItems();
            for (int i = 0; i < shopItems.Count; i++)
            {
                // Items whose reward is an item go to the equipment packs; every other reward type
                // goes to the shop item list.
                if (shopItems[i].rewardType == ID.REWARD_TYPE_ITEM)
                {
                    UIHelper.instantiate<BuyEquipmentPack>(mBuyEquipmentPackPrefab, mEquipmentPackList).setData(shopItems[i], this);
                }
                else
                {
                    UIHelper.instantiate<ShopItemCard>(mShopItemCardPrefab, mShopItemList).setData(shopItems[i], this);
                }
            }

            // The listener is added before checkDailyOfferData, so an event raised by that check
            // already reaches updateDailyOffers.
            RGame.getInstance().getEventDispatcher().addListener<UpdateDailyOffersEvent>(updateDailyOffers);
            data.checkDailyOfferData(false);

            // Called last, after the cards and the listener are in place.
            base.initialize();
        }

        private void OnDestroy()
        {
            // Skips removal when RGame no longer exists at teardown.
            if (RGame.getInstance() != null)
            {
                RGame.getInstance().getEventDispatcher().removeListener<UpdateDailyOffersEvent>(updateDailyOffers);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Until the panel is initialized, the cards and the listener don't exist, so nothing
            // more is done.
            if (!mInitialized)
            {
                return;
            }

            // Fewer than three cards shows that offers are missing (none yet, or ids with no
            // matching hero), so GameData is asked again, with true where initialize passes false.
            if (mOffers.Count < 3)
            {
                GameData.getInstance().checkDailyOfferData(true);
            }

            if (mTargetStore >= 0)
            {
                StartCoroutine(iEScrollToTargetStore());
            }
        }

        private IEnumerator iEScrollToTargetStore()
        {
            // Without this frame the sections' positions may not yet reflect the layout.
            yield return null; // wait for the layout rebuild
            // An index past the end of mStores is ignored but still cleared below.
            if (mTargetStore < mStores.Length)
            {
                // Moves the content by the negated y of the section. For example, a section at y
                // -800 gives the content y 800. StopMovement cancels any scroll inertia that would
                // carry it off.
                mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, -mStores[mTargetStore].anchoredPosition.y);
                mScrollView.StopMovement();
            }
            // Cleared so later enables don't scroll again unless setTargetStore is called.
            mTargetStore = -1;
        }

        private void updateDailyOffers(UpdateDailyOffersEvent e)
        {
            GameData data = GameData.getInstance();
            DailyOfferData dailyOfferData = data.getDailyOfferData();

            // Releases the previous offer cards before rebuilding them from the current data.
            mOffers.free();

            for (int i = 0; i < dailyOfferData.countOffers(); i++)
            {
                CharacterData characterData = data.getAlliesGroup().getCharacterById(dailyOfferData.getCardId(i));
                // Offers whose id matches no ally get no card, which leaves fewer cards than
                // offers.
                if (characterData == null)
                {
                    continue;
                }

                CharacterOfferCard characterOfferCard = mOffers.obtain(mCharacterCardPrefab.gameObject, mDailyOfferList);
                characterOfferCard.SetActive(true);
                characterOfferCard.transform.Reset();
                // i is the offer's index in the data, not the card's position, so it stays correct
                // when an earlier offer was skipped.
                characterOfferCard.setData(characterData, i);
            }
        }

        /// <summary>
        /// Takes effect only on the next OnEnable, so it must be called before the panel is shown.
        /// </summary>
        public void setTargetStore(int pTargetStore)
        {
            mTargetStore = pTargetStore;
        }

        public void lockScrollView(bool pValue)
        {
            // true stops vertical scrolling; false allows it again.
            mScrollView.vertical = !pValue;
        }

        public BuyChestCard getWoodenChest()
        {
            for (int i = 0; i < mChestCards.Count; i++)
            {
                // Returns the first card whose type is 0, or null when no card has that type.
                if (mChestCards[i].getType() == 0)
                {
                    return mChestCards[i];
                }
            }
            return null;
        }

        public BuyPowerUpCard getReadyPowerUp()
        {
            for (int i = 0; i < mPowerUpCards.Count; i++)
            {
                // Returns the first power-up card, in group order, with stock above zero; null
                // when none has stock.
                if (mPowerUpCards[i].getData().getQuantityInStock() > 0)
                {
                    return mPowerUpCards[i];
                }
            }
            return null;
        }
    }
}
