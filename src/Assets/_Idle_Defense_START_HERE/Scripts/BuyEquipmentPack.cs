/*
 * A shop card for an equipment pack that the player either opens from owned stock or buys with
 * gems. setData stores the pack data and the store panel, wires the buy button and marks the card
 * initialized; updateInfo then fills the name and icon and picks the button state. While the card
 * is enabled it listens to the pack's onInfoChanged and the game's GemChangeEvent, and redraws
 * stock and affordability on each. Pressing buy grants the reward, either by consuming one owned
 * pack or by paying gems, and then hides the store panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ralderix;

namespace IdleDefense
{
    public class BuyEquipmentPack : MonoBehaviour
    {
        [Space(5)]
        [SerializeField]
        private Image mImgItemIcon;
        [SerializeField]
        private Text mTxtName;
        [SerializeField]
        private Text mTxtPrice;
        [SerializeField]
        private Button mBtnBuy;
        [SerializeField]
        private Image mImgCurrencyIcon;
        [SerializeField]
        private Text mTxtQuantity;
        private StorePanel mStorePanel;
        private ShopItemData mShopItemData;
        private bool mInitialzed;
        private bool mProcessing;

        private RGame mRGame
        {
            get { return RGame.getInstance(); }
        }

        public void setData(ShopItemData pData, StorePanel pStorePanel)
        {
            mStorePanel = pStorePanel;
            mShopItemData = pData;
            // OnEnable only subscribes once mShopItemData is set, so an inactive card gets its
            // handler there on activation; subscribing here as well would attach it twice.
            if (isActiveAndEnabled)
            {
                mShopItemData.onInfoChanged += onInfoChanged;
            }
            mBtnBuy.onClick.AddListener(btnBuy_Pressed);
            // The flag must be set before updateInfo, which returns early until setData has run.
            mInitialzed = true;
            updateInfo();
        }

        private void OnEnable()
        {
            if (mShopItemData != null)
            {
                mShopItemData.onInfoChanged += onInfoChanged;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().addListener<GemChangeEvent>(onGemChanged);
            }
            updateInfo();
        }

        private void OnDisable()
        {
            if (mShopItemData != null)
            {
                mShopItemData.onInfoChanged -= onInfoChanged;
            }
            if (mRGame != null)
            {
                mRGame.getEventDispatcher().removeListener<GemChangeEvent>(onGemChanged);
            }
        }

        private void updateInfo()
        {
            // OnEnable can run before setData, when mShopItemData is still null, so drawing is
            // skipped until then.
            if (!mInitialzed)
                return;
            mTxtName.text = Lang.get(mShopItemData.idName);
            mImgItemIcon.sprite = mShopItemData.getIcon();
            mImgItemIcon.SetNativeSize();
            // Price and affordability matter only when nothing is owned; owned packs keep the
            // green OPEN style set by checkAvailableToOpen.
            if (!checkAvailableToOpen())
                checkPrice();
        }

        /// <summary>
        /// Returns true when at least one pack is owned. With stock 3 it shows "x3", labels the
        /// button OPEN, hides the currency icon and styles it green. With stock 0 it hides the
        /// count and shows the display price with the currency icon, leaving the button style to
        /// checkPrice.
        /// </summary>
        private bool checkAvailableToOpen()
        {
            int stock = mShopItemData.getQuantityInStock();
            if (stock > 0)
            {
                mTxtQuantity.SetActive(true);
                mTxtQuantity.text = string.Format("x{0}", stock);
                mTxtPrice.text = "OPEN";
                mBtnBuy.enabled = true;
                mImgCurrencyIcon.gameObject.SetActive(false);
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnGreenMedium2");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("10581DFF");
            }
            else
            {
                mTxtQuantity.SetActive(false);
                mTxtPrice.text = mShopItemData.getDisplayPrice();
                mImgCurrencyIcon.gameObject.SetActive(true);
            }
            return stock > 0;
        }

        /// <summary>
        /// Enables the button with the purple style when the gem balance covers the pack's gem
        /// price, otherwise disables it with the grey style.
        /// </summary>
        private void checkPrice()
        {
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            if (cg.canPayGem(NetBigInteger.create((int)mShopItemData.getGemPrice())))
            {
                mBtnBuy.enabled = true;
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("6A1370FF");
            }
            else
            {
                mBtnBuy.enabled = false;
                mBtnBuy.GetComponent<Image>().sprite = SpritesCollection.instance.getCachedSprites("btnPurpleMedium2Disable");
                mBtnBuy.GetComponentInChildren<Outline>().effectColor = Utils.hexToColor("363636FF");
            }
        }

        /// <summary>
        /// Owned stock takes priority over buying: a pack is consumed if any is held, and gems are
        /// charged only when stock is zero.
        /// </summary>
        private void btnBuy_Pressed()
        {
            if (mProcessing) return;
            mProcessing = true;
            // Blocks further presses for half a second. The callback is looked up by its name
            // string, so renaming endProcessing breaks the reset.
            Invoke("endProcessing", 0.5f);
            int stock = mShopItemData.getQuantityInStock();
            CurrencyGroup cg = GameData.getInstance().getCurrencyGroup();
            if (stock > 0)
            {
                LogicGeneral.collectRewards(mShopItemData.rewardType, mShopItemData.rewardAmount, -1, true);
                // The reward is granted first, then one pack is taken from stock.
                mShopItemData.use(1);
                mStorePanel.hidePanel();
            }
            else if (cg.payGem(NetBigInteger.create((int)mShopItemData.getGemPrice())))
            {
                LogicGeneral.collectRewards(mShopItemData.rewardType, mShopItemData.rewardAmount, -1, true);
                mStorePanel.hidePanel();
            }
        }

        private void endProcessing()
        {
            mProcessing = false;
        }

        private void onInfoChanged()
        {
            updateInfo();
        }

        /// <summary>
        /// Only affordability can change with the gem balance, so just the stock and price checks
        /// are rerun, not the name and icon.
        /// </summary>
        private void onGemChanged(GemChangeEvent e)
        {
            if (!checkAvailableToOpen())
                checkPrice();
        }
    }
}
