/*
 * Builds the shop's lists once in create and keeps the daily character offers in step with
 * DailyOfferData. create fills the chest list with three chest cards. It fills the gem list with a
 * card per power-up, ten plain item cards and a silo card. It also subscribes updateDailyOffers to
 * UpdateDailyOffersEvent and asks GameData to check the offers. setUp has to supply MenuScene
 * before the chest or casino actions run. OnEnable waits until create has run, then asks again for
 * offers when fewer than three are shown and relabels the silo card.
 */
namespace IdleDefense
{
    using System.Collections.Generic;
    using ralderix;
    using UnityEngine;
    using UnityEngine.UI;


    public class ShopView : MonoBehaviour
    {
        public Transform dailyOfferList;
        public Transform chestList;
        public Transform gemList;

        public Button mBtnCasino;

        [Header("* Prefabs")]
        public CharacterOfferCard characterCardPrefab;
        public Button buttonBuyCardPrefab;
        public BuyChestCard buyChestCardPrefab;
        public ShopItemCard buyGemCardPreab;
        public BuyPowerUpCard buyPowerUpCardPreab;
        public BuyEquipmentPack buyEquipmentPackPrefab;

        private MenuScene mMenuScene;
        private GameManager mGameManager;
        private BigPopUpScene mScene;

        /// <summary>
        /// OnEnable can fire before create, when the lists do not exist yet.
        /// </summary>
        private bool mInitialized;

        private ShopItemCard mSiloCard;

        /// <summary>
        /// Offer cards currently shown; updateDailyOffers empties the list with free and refills it
        /// with obtain, and OnEnable reads its count.
        /// </summary>
        private List<CharacterOfferCard> mOffers = new List<CharacterOfferCard>();

        public void create(BigPopUpScene pScene)
        {
            mScene = pScene;

            GameData data = GameData.getInstance();

            BuyChestCard buyChestCard = ralderix.UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            // One card per chest type, 0 to 2.
            buyChestCard.setData(0);

            buyChestCard = ralderix.UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            buyChestCard.setData(1);

            buyChestCard = ralderix.UIHelper.instantiate<BuyChestCard>(buyChestCardPrefab, chestList);
            buyChestCard.setData(2);

            PowerUpGroup pPowerUpGroup = data.getPowerUpGroup();
            int numberOfPowerUp = pPowerUpGroup.getTotalPowerUp();
            for (int i = 0; i < numberOfPowerUp; i++)
            {
                BuyPowerUpCard pBuyPowerUpCard = ralderix.UIHelper.instantiate<BuyPowerUpCard>(buyPowerUpCardPreab, gemList);
                pBuyPowerUpCard.setData(pPowerUpGroup.getPowerUpByIndex(i), null, i);
            }

            for (int i = 0; i < 10; i++)
            {
                ShopItemCard pBuyGemCard = UIHelper.instantiate<ShopItemCard>(buyGemCardPreab, gemList);
            }

            mBtnCasino.onClick.AddListener(btnCasino_Pressed);

            mSiloCard = UIHelper.instantiate<ShopItemCard>(buyGemCardPreab, gemList);
            // Relies on child Text order: the first holds the name, and the second holds the
            // status set in OnEnable.
            Text[] texts = mSiloCard.GetComponentsInChildren<Text>();
            texts[0].text = "silo 12h";

            EventDispatcher dispatcher = RGame.getInstance().getEventDispatcher();
            dispatcher.addListener<UpdateDailyOffersEvent>(updateDailyOffers);

            // Called after subscribing, so any UpdateDailyOffersEvent it raises reaches
            // updateDailyOffers.
            GameData.getInstance().checkDailyOfferData(false);

            mInitialized = true;
        }

        void OnEnable()
        {
            if (!mInitialized)
            {
                return;
            }

            // Fewer than three offer cards triggers a fresh offer check.
            if (mOffers.Count < 3)
            {
                GameData.getInstance().checkDailyOfferData(true);
            }

            // Unity's bool test is false for an unset or destroyed card.
            if (mSiloCard)
            {
                GamePlayGroup gamePlayData = GameData.getInstance().getGamePlayGroup();
                bool isBuyed = gamePlayData.getSiloLevel() > 0;
                Text[] texts = mSiloCard.GetComponentsInChildren<Text>();
                texts[1].text = isBuyed ? "purchased" : "upgrade";
            }
        }

        /// <summary>
        /// Offers whose card id has no matching character are skipped, so fewer cards than
        /// countOffers can appear. Each shown card keeps its slot index i.
        /// </summary>
        internal void updateDailyOffers(UpdateDailyOffersEvent e)
        {
            GameData pData = GameData.getInstance();
            DailyOfferData pDailyOfferData = pData.getDailyOfferData();
            int numberOfOffer = pDailyOfferData.countOffers();

            mOffers.free();

            for (int i = 0; i < numberOfOffer; i++)
            {
                CharacterData pCharacterData
                    = pData.getAlliesGroup().getCharacterById(pDailyOfferData.getCardId(i));

                if (pCharacterData == null)
                {
                    continue;
                }

                CharacterOfferCard pCharacterOfferCard 
                    = mOffers.obtain(characterCardPrefab.gameObject, dailyOfferList);
                pCharacterOfferCard.SetActive(true);

                pCharacterOfferCard.transform.Reset();

                pCharacterOfferCard.setData(pCharacterData, i);
            }
        }

        private void buyGem()
        {
        }

        public void openChest(int pChestType, int pChestCost)
        {
            mMenuScene.showChestDetailPanel(pChestType, pChestCost);
        }

        /// <summary>
        /// Must run before openChest or the casino button is used, since both call mMenuScene.
        /// </summary>
        public void setUp(MenuScene pMenuScene, GameManager pGameManager)
        {
            mMenuScene = pMenuScene;
            mGameManager = pGameManager;
        }

        private void btnCasino_Pressed()
        {
            mMenuScene.showCasinoPanel();
        }

        /// <summary>
        /// Upgrades the silo only while its level is 0.
        /// </summary>
        private void buySilo()
        {
            GamePlayGroup gamePlayData = GameData.getInstance().getGamePlayGroup();
            bool isBuyed = gamePlayData.getSiloLevel() > 0;
            if (!isBuyed)
            {
                gamePlayData.upgradeSilo();
            }
        }
    }
}
